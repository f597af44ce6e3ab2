/*
 * Confirmation dialog for spending a key. Yes closes and invokes OnYes only when the user holds at
 * least one key. Otherwise it opens the key-shortage dialog, whose OK refreshes the displayed key
 * count. No closes and then invokes OnNo.
 */
namespace App.UI
{
	using ObdeNex.AttributeLoader;
	using Cymemex.Framework;
	using global::System;
	using UniRx;
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;

	public class UI_DialogUseKeyRanking : UI_Dialog
	{
		[Header("Private Reference")]
		[SerializeField] UI_DialogKeyLack DialogKeyLack;
		[SerializeField] UI_KeyStock objKeyStock;
		[SerializeField] Image icon;


		AppMain App
		{
			get { return Core.I.App; }
		}

		App.System.Preferences Pref
		{
			get { return this.App.pref; }
		}

		public Action OnNo { get; set; }
		public Action OnYes { get; set; }


		public int Key
		{
			get
			{
				return objKeyStock.Key;
			}
			set
			{
				objKeyStock.Key = value;
			}
		}



		void Start()
		{
		}

		public void SetImage(int id)
		{
			// The sprite arrives through a callback. A missing sprite hides the icon instead of
			// showing an empty image.
			Core.I.App.assetBundleController.LoadFloorBuyConfirm(id, (sprite) =>
			{
				if (sprite == null)
				{
					icon.gameObject.SetActive(false);
				}
				else
				{
					icon.sprite = sprite;
				}
			});
			icon.SetNativeSize();
		}
		public void OnButtonNoClick()
		{
			Close();
			if (this.OnNo != null)
				this.OnNo();
		}

		public void OnButtonYesClick()
		{
			// Zero or negative keys keep this dialog open and route to the shortage dialog
			// instead.
			if (Core.I.App.user.Key > 0)
			{
				Debug.Log("カギが足りる");
				Close();
				if (this.OnYes != null)
					this.OnYes();

			}
			else
			{
				Debug.Log("カギが足りない");
				var dialog = base.OpenDialog<UI_DialogKeyLack>(DialogKeyLack);
				dialog.OnOk = () =>
				{
					// Re-syncs the displayed stock with the user's current count, which may have
					// changed while the shortage dialog was open.
					Key = Core.I.App.user.Key;
				};
			}
		}

	}


}
