/*
 * Shows one floor row: an asynchronously loaded thumbnail, the floor name, and a set of buy, move
 * and rate buttons chosen by the floor kind, the bought flag and whether this is the current
 * floor. Button clicks are republished as observables whose subjects are created lazily on first
 * subscription. A click raises nothing unless that observable has been requested. UpdateButton
 * switches a row to its bought state after a purchase.
 */
using System;
using Cymemex.Framework;
using UnityEngine;
using UnityEngine.UI;
using LSLibrary.AttributeLoader;
using UniRx;
using App.Entity;

namespace App.UI
{
	public class UI_DialogRoomRankListItem : MonoBehaviour
	{
		[ChildComponent("Thumb")] private Image             thumb;
		[ChildComponent("Lock")] private Image              lockImage;
		[ChildComponent("Description")] private Text        description;
		[ChildComponent("AlreadyRelease")] private Text      alreadyRelease;
		[ChildComponent("BuyCoin/Price")] private Text      coinPrice;
		[ChildComponent("BuyDia/Price")] private Text       diaPrice;
		[ChildComponent("BuyCoin")] private Button           buyCoin;
		[ChildComponent("BuyDia")] private Button            buyDia;
		[ChildComponent("Move")] private Button              move;
		[ChildComponent("Rate")] private Button              rate;
		[ChildComponent("Bg")]   private Image               bg;
		[ChildComponent("BgPink")]   private Image           bgPink;


		/// <summary>
		/// The floor this row was initialized with; the list reads its id and kind when handling
		/// buy and rate events.
		/// </summary>
		public App.Entity.Floor Json { get; private set; }

		/// <summary>
		/// Each subject stays null until its AsObservable method is called; until then the matching
		/// On method drops the event.
		/// </summary>
		private Subject<UI_DialogRoomRankListItem> buySubject = null;
		private Subject<Unit> moveSubject = null;
		private Subject<UI_DialogRoomRankListItem> rateSubject = null;


		/// <summary>
		/// The row with this id never shows a rate button, and its move button opens the gallery
		/// scene instead of raising the move event.
		/// </summary>
		private readonly int museumID = 999; 

		public void Initialize(App.Entity.Floor json, bool bought)
		{
			AttributeLoader.Load(this);
			this.Json = json;
			// The callback can run after Initialize returns; a null sprite hides the thumbnail
			// instead of leaving an empty image.
			Core.I.App.assetBundleController.LoadFloorSelectListIcon(json.id, (Sprite sprite) => {
				if (sprite == null) {
					thumb.gameObject.SetActive(false);
				} else {
					thumb.sprite = sprite;
				}
			});
			description.text = json.name;

			// 基本無料か課金かを判別
			var floorKind = (FloorKind)json.kind;
			// Kind 0 floors are always open and ignore the bought flag.
			if ((int)floorKind == 0)
			{
				buyDia.gameObject.SetActive(false);
				buyCoin.gameObject.SetActive(false);
				alreadyRelease.gameObject.SetActive(false);
				lockImage.gameObject.SetActive(false);
				move.gameObject.SetActive(true);
				if (json.id == museumID) {
					rate.gameObject.SetActive(false);
					// With the rate button hidden, the move button is set to local y 0.
					move.GetComponent<RectTransform> ().SetLocalPositionY (0);
				} else {
					rate.gameObject.SetActive(true);
				}
			}
			else
			{
				// For a kind other than 0, Coin or Dia, no price is set and the buy buttons keep
				// their prefab state; the lock, release, move and rate buttons still follow the
				// bought flag.
				if(floorKind == FloorKind.Coin)
				{
					buyDia.gameObject.SetActive(false);
					buyCoin.gameObject.SetActive(!bought);

					coinPrice.text = json.price + "枚";
				}
				else if(floorKind == FloorKind.Dia)
				{
					buyDia.gameObject.SetActive(!bought);
					buyCoin.gameObject.SetActive(false);

					diaPrice.text = json.price + "個";
				}

				alreadyRelease.gameObject.SetActive(bought);
				lockImage.gameObject.SetActive(!bought);
				move.gameObject.SetActive(bought);
				rate.gameObject.SetActive(bought);
			}

			// Both buy buttons raise the same event; the list tells coin from dia through
			// Json.kind.
			Observable.Merge(
				buyDia.OnClickAsObservable(),
				buyCoin.OnClickAsObservable()
			).Subscribe(_ => {
				OnBuy();
			}).AddTo(this);


			move.OnClickAsObservable().Subscribe(_ => {
				if (json.id == museumID) {
					Core.I.ChangeScene ("PuzzleGallary");
				} else {
					// Stores the zero-based floor index before raising the move event, which the
					// list turns into a change to the Home scene.
					Core.I.App.pref.CurrentFloor = json.id - 1;
					OnMove ();
				}
			}).AddTo(this);

			rate.OnClickAsObservable().Subscribe(_ => {
				OnRate();
			}).AddTo(this);

			//現在プレイ中ならMoveを表示しない。
			if (json.id == Core.I.App.pref.CurrentFloor + 1)
			{
				move.gameObject.SetActive(false);
				rate.GetComponent<RectTransform>().anchoredPosition = new Vector2(rate.GetComponent<RectTransform>().anchoredPosition.x, 0);
			}

			// The same current-floor test swaps the normal background for the pink one.
			if (Core.I.App.pref.CurrentFloor == json.id - 1) {
				bgPink.enabled = true;
				bg.enabled = false;
			}
		}

		/// <summary>
		/// 購入直後にボタンを表示するための処理
		/// </summary>
		public void UpdateButton()
        {
			// Acts only once FloorList contains the floor; unlike Initialize, it does not reapply
			// the museum or current-floor rules to the move and rate buttons.
			if (Core.I.App.user.FloorList.Contains(Json.id))
			{
				lockImage.gameObject.SetActive(false);
				alreadyRelease.gameObject.SetActive(true);
				buyDia.gameObject.SetActive(false);
				buyCoin.gameObject.SetActive(false);
				move.gameObject.SetActive(true);
				rate.gameObject.SetActive(true);
			}
		}

		private void OnBuy()
		{
			if (buySubject != null)
				buySubject.OnNext(this);
		}
		private void OnMove()
		{
			if (moveSubject != null)
				moveSubject.OnNext(UniRx.Unit.Default);
		}

		private void OnRate()
		{
			Debug.Log("12345 2");

			if (rateSubject != null)
				rateSubject.OnNext(this);
		}

		public IObservable<UI_DialogRoomRankListItem> BuyAsObservable()
		{
			// Each call returns the same subject, so all subscribers share one stream.
			return this.buySubject ?? (this.buySubject = new Subject<UI_DialogRoomRankListItem>());
		}

		public IObservable<Unit> MoveAsObservable()
		{
			return this.moveSubject ?? (this.moveSubject = new Subject<Unit>());
		}

		public IObservable<UI_DialogRoomRankListItem> RateAsObservable()
		{
			return this.rateSubject ?? (this.rateSubject = new Subject<UI_DialogRoomRankListItem>());
		}
	}
}
