/*
 * One entry of the floor list. Initialize must run first: it fills the child fields, loads the
 * thumbnail and sets up price and buttons from the floor kind and the bought flag. Clicks are
 * forwarded through two lazily created subjects. Buy emits this item, and Move stores the chosen
 * floor in preferences and then emits. Clicks made before anyone calls BuyAsObservable or
 * MoveAsObservable are dropped. UpdateButton switches a purchased item to the move state by
 * checking the user's floor list.
 */
namespace App.UI
{
	using Cymemex.Framework;
	using UnityEngine;
	using ObdeNex.AttributeLoader;
	using UnityEngine.UI;
	using UniRx;
	using global::System;
	using App.System;
	using App.Entity;

	public class UI_FloorItem : MonoBehaviour
	{
		[ChildComponent("Thumb")]
		Image thumb;
		[ChildComponent("Lock")]
		Image lockImage;
		[ChildComponent("Description")]
		Text description;
		[ChildComponent("Dia")]
		GameObject dia;
		[ChildComponent("Coin")]
		GameObject coin;
		[ChildComponent("Price")]
		Text price;
		[ChildComponent("Buy")]
		Button buy;
		[ChildComponent("Move")]
		Button move;
		public Floor Json
		{
			get;
			private set;
		}
		Subject<UI_FloorItem> buySubject;
		Subject<Unit> moveSubject;
		public void Initialize(Floor json, bool bought)
		{
			// Must run before any child field is touched, because those fields are filled from
			// their ChildComponent attributes.
			AttributeLoader.Load(this);
			this.Json = json;
			Core.I.App.assetBundleController.LoadFloorSelectListIcon(json.id, (sprite) =>
			{
				if (sprite == null)
				{
					thumb.gameObject.SetActive(false);
				}
				else
				{
					thumb.sprite = sprite;
				}
			});
			description.text = json.name;
			// Default floors hide all price UI. Coin and Dia floors hide the other currency's icon
			// and format the price with separators, so 12000 becomes "12,000枚". A bought floor
			// also hides its price and icon. Unknown kinds leave everything as it was.
			switch ((FloorKind)json.kind)
			{

				case FloorKind.Default:
					dia.SetActive(false);
					coin.SetActive(false);
					price.gameObject.SetActive(false);
					break;
				case FloorKind.Coin:
					dia.SetActive(false);
					price.text = json.price.ToString("#,0") + "枚";
					if (bought)
					{
						price.gameObject.SetActive(false);
						coin.SetActive(false);
					}
					break;
				case FloorKind.Dia:
					coin.SetActive(false);
					price.text = json.price.ToString("#,0") + "個";
					if (bought)
					{
						price.gameObject.SetActive(false);
						dia.SetActive(false);
					}
					break;
				default:
					break;
			}
			lockImage.gameObject.SetActive(false);
			// Default floors are always movable and never buyable. Other kinds show exactly one of
			// buy or move.
			if ((FloorKind)json.kind == FloorKind.Default)
			{
				buy.gameObject.SetActive(false);
				move.gameObject.SetActive(true);
			}
			else
			{
				buy.gameObject.SetActive(!bought);
				move.gameObject.SetActive(bought);
			}
			// AddTo ties the subscription to this object's lifetime. Each further call of
			// Initialize adds another subscription.
			buy.OnClickAsObservable().Subscribe(_ => OnBuy())
			.AddTo(this);
			move.OnClickAsObservable().Subscribe(_ =>
			{
				// The preference holds the id minus one, so floor id 3 is stored as 2. It is set
				// before subscribers are notified.
				Core.I.App.pref.CurrentFloor = json.id - 1;
				this.OnMove();
			})
			.AddTo(this);

		}
		public void UpdateButton()
		{
			// Only acts once the floor is in the user's list. Otherwise the current display is
			// left unchanged.
			if (Core.I.App.user.FloorList.Contains(Json.id))
			{//床が購入済み
				lockImage.gameObject.SetActive(false);
				buy.gameObject.SetActive(false);
				move.gameObject.SetActive(true);
				coin.SetActive(false);
				dia.SetActive(false);
				price.gameObject.SetActive(false);
			}
		}
		void OnBuy()
		{
			// Null means nobody has subscribed yet, so the click is discarded.
			if (buySubject != null)
			{
				buySubject.OnNext(this);
			}
		}
		void OnMove()
		{
			if (moveSubject != null)
			{
				moveSubject.OnNext(Unit.Default);
			}
		}
		public IObservable<UI_FloorItem> BuyAsObservable()
		{
			// Created on the first request, and the same subject is returned afterwards.
			return buySubject ?? (buySubject = new Subject<UI_FloorItem>());
		}
		public IObservable<Unit> MoveAsObservable()
		{
			return moveSubject ?? (moveSubject = new Subject<Unit>());
		}

	}

}
