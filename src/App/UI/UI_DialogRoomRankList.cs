/*
 * Builds a scrollable list with one item per floor in the master data, leaving out floors that the
 * user has not bought and that have expired. Each item's buy, move and rate events are wired here.
 * A buy opens a confirm dialog, calls the buy API, and then shows either a failure message or a
 * completion dialog whose OK refreshes the item's buttons. Once the list is built and a few frames
 * have passed, the view either tweens to the current floor or, if the auto-move preference is off,
 * just hides the block image. OnClose saves the user before invoking OnOk.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cymemex.Framework;
using UnityEngine;
using UnityEngine.UI;
using LSLibrary.AttributeLoader;
using UniRx;
using UniRx.Diagnostics;
using DG.Tweening;
using App.Entity;

namespace App.UI
{
    public class UI_DialogRoomRankList : UI_Dialog
    {
		[Header("Private Reference")]
		[SerializeField] private UI_DialogUseKeyRanking DialogUseKeyRanking;
		[SerializeField] private UI_DialogRoomScoreResult DialogRoomScoreResult;
		[SerializeField] private RoomScoringController  ScoreController;
		[SerializeField] private UI_DialogFloorConfirm confirmDialogPrefab;
		[SerializeField] private UI_DialogFloorComplete completeDialogPrefab;
		[ChildComponent("Item")] private UI_DialogRoomRankListItem itemPrefab;
	    [ChildComponent("ButtonClose")] private Button          close;
		[ChildComponent("ScrollView")] private ScrollRect       scrollRect ;
	    [ChildComponent("ScrollView/Contents")] private RectTransform  contents;
		/// <summary>
		/// Stays visible while the list is prepared; it is hidden at the end of Start or when the
		/// scroll tween to the current floor completes.
		/// </summary>
		[ChildComponent("Block")] private Image                 block;
		[ChildComponent("ButtonArea", false)] private LayoutElement     buttonArea;
		[ChildComponent("CheckImage", false)] private Image             checkImage;
		[ChildComponent("CheckButton", false)] private Button          checkButton;
		
		UniRx.Diagnostics.Logger logger = new UniRx.Diagnostics.Logger("UI_DialogRoomRankList");

		// reference to the generated list items
		private List<UI_DialogRoomRankListItem> items = new List<UI_DialogRoomRankListItem>();
		/// <summary>
		/// Invoked only from OnClose, after the save and Close; the close button wired in Awake
		/// calls Close directly and does not invoke it.
		/// </summary>
		public Action OnOk { get; set; }

		private AppMain App
		{
			get { return Cymemex.Framework.Core.I.App; }
		}

		private App.System.User User
		{
			get { return Cymemex.Framework.Core.I.App.user; }
		}
		
		void Awake()
		{
			AttributeLoader.Load(this);

			close.OnClickAsObservable().Subscribe(_ => this.Close()).AddTo(this);
		}
		
		IEnumerator Start()
		{
			yield return null;

			// Taken once so every floor's expiry is checked against the same moment.
			var date = DateTime.Now;

			AttributeLoader.Load(this);
			// The template is activated so its clones start active, then deactivated after the
			// loop so only the clones show in the shared parent.
			itemPrefab.gameObject.SetActive(true);
            foreach(var floor in Core.I.App.master.floors)
            {
				bool bought = Core.I.App.user.FloorList.Contains(floor.id);
				if(!bought)
				{
					// Only unbought floors are filtered by expiry; a bought floor is listed even
					// after it expires.
					if (floor.IsExpired(date)) continue;//期限切れの部屋は除く
				}

				var item = itemPrefab.gameObject.Instantiate().GetComponent<UI_DialogRoomRankListItem>();
				// Passing false keeps the clone's local layout values so the grid under the
				// template's parent positions it.
				item.transform.SetParent(itemPrefab.transform.parent, false);

				item.Initialize(floor, bought);

				item.BuyAsObservable().Subscribe(currentItem => {
						var dialog = Core.I.App.dialogManager.OpenDialog(confirmDialogPrefab);
						dialog.Initialize(currentItem.Json);
						dialog.YesAsObservable().Subscribe(_ => {
							// The purchase runs only after the user confirms; the confirm and
							// complete subscriptions are tied to their own dialogs, not to this
							// list.
							Core.I.App.api.BuyFloor(currentItem.Json.id, (bool result) => {
								if (!result)
								{
									ShowBuyFailedDialog(currentItem.Json);
									return;
								}

								//購入完了ダイアログ表示
								var completeDialog = Core.I.App.dialogManager.OpenDialog(completeDialogPrefab);
								completeDialog.Initialize(currentItem.Json);
								completeDialog.OkAsObservable().Subscribe(__ =>
									{
										// UpdateButton runs when GetFloor replies, whatever the
										// result; it changes the buttons only if the user's
										// FloorList now contains the floor.
										Core.I.App.api.GetFloor((bool _result) => {
											currentItem.UpdateButton();
										});
									}
								).AddTo(completeDialog);
							});
						}).AddTo(dialog);
					}
				).AddTo(this);

				item.MoveAsObservable().Subscribe(_ => {
					Core.I.ChangeScene("Home");
				}).AddTo(this);

				item.RateAsObservable().Subscribe(rateItem => {
					OnButtonRateClick(rateItem.Json.id);
				}).AddTo(this);

				items.Add(item);
			}
			
			itemPrefab.gameObject.SetActive(false);
			buttonArea.minHeight = 143;

			checkImage.enabled = Core.I.App.pref.AutoMoveCurrentFloor;
			checkButton.OnClickAsObservable().Subscribe(_ => {
				// XOR with true toggles the stored preference.
				Core.I.App.pref.AutoMoveCurrentFloor ^= true;
				checkImage.enabled = Core.I.App.pref.AutoMoveCurrentFloor;
				// Turning the option on scrolls at once; turning it off leaves the scroll position
				// as it is.
				if(checkImage.enabled) MoveCurrentFloor();
			}).AddTo(this);

			// Waits five frames before the content height is read, in MoveCurrentFloor or when the
			// block is hidden.
			for(int i = 0; i < 5; i++)
				yield return null;

			if (checkImage.enabled)
				MoveCurrentFloor();
			else
				block.gameObject.SetActive(false);

		}

		public void MoveCurrentFloor() {
			// pref.CurrentFloor is zero-based and floor ids are one-based, hence the id - 1
			// comparison; if no item matches, index is -1 and takes the first-half branch.
			var index = items.FindIndex( 0, items.Count, (one) => {
					return (one.Json.id - 1 == Core.I.App.pref.CurrentFloor);
				});
			int itemCount = items.Count;

			var gridComponent = contents.GetComponent<GridLayoutGroup>();
			float cellSizeY = (gridComponent.cellSize.y + gridComponent.spacing.y);
			float TotalSizeY = contents.GetComponent<RectTransform>().sizeDelta.y;
			// Example: cell height plus spacing 200 and a content height of 2000 give 200 / (2000
			// - 800) ≈ 0.167 per item.
			float toFromRate = cellSizeY / (TotalSizeY - cellSizeY * 4); //画面内に収まるアイテム数

			float verticalNormalizedPosition = 0f;
			// itemCount / 2 is integer division. With 10 items and index 2, the result is 0.5 +
			// 0.167 × 3 = 1.0. Earlier items get values above 0.5, toward the top of the
			// ScrollRect.
			if(index < itemCount / 2) { //前半
				verticalNormalizedPosition = 0.5f + toFromRate * (itemCount / 2 - index);
			} else { //後半
				verticalNormalizedPosition = 0.5f - toFromRate * (index - itemCount / 2);
			}
			// Clamped to the 0..1 range of verticalNormalizedPosition, where 1 is the top.
			if(verticalNormalizedPosition < 0f)
				verticalNormalizedPosition = 0f;
			if(verticalNormalizedPosition > 1f)
				verticalNormalizedPosition = 1f;
			
			// Tweens for one second with OutCubic easing; the block is hidden only in OnComplete.
			DOTween.To(()=> scrollRect.verticalNormalizedPosition, value=> scrollRect.verticalNormalizedPosition = value, verticalNormalizedPosition, 1.0f).SetEase(Ease.OutCubic).OnComplete(
				()=>
				{
					block.gameObject.SetActive(false);
				});
		}
		
		/// <summary>
		/// Kind 1 compares the price with Coin, kind 2 compares it with Dia, and any other kind
		/// shows only the base message.
		/// </summary>
		private void ShowBuyFailedDialog(Floor json)
		{
			string text = "購入に失敗しました";
			if (json.kind == 1)
			{
				if(Core.I.App.user.Coin < json.price)
					text += "\nコインが足りません";
			}
			else if (json.kind == 2)
			{
				if (Core.I.App.user.Dia < json.price)
					text += "\nダイヤが足りません";
			}
			Core.I.App.dialogManager.OpenOkDialog(text);
		}

        /// <summary>
        /// Converts the one-based floor id to the zero-based CurrentFloor. It also sets scoreRoom
        /// before changing to Home, then runs OnClose, which saves the user and fires OnOk.
        /// </summary>
        public void OnButtonRateClick(int floor)
        {
            Debug.Log("Rateボタンをクリック");
			
			Core.I.App.api.AddMissionCount(AppMain.MissionType.RoomRate, 1);
			Core.I.App.pref.CurrentFloor = floor - 1;

			//overlaystuff to show, when changing scene
			Core.I.App.userTemporary.scoreRoom = true;

			Core.I.ChangeScene("Home");
			this.OnClose ();

        }

        public void OnButtonViewHighscore()
        {
            Debug.Log("Highscoreボタンをクリック");
			Core.I.ChangeScene ("RoomRanking");
        }

		/// <summary>
		/// The order is save, close, then callback.
		/// </summary>
		public void OnClose()
		{
			Core.I.App.user.Save();
			this.Close ();

			if (OnOk != null)
				OnOk ();

		}
    }
}
