/*
 * Offers the player three ways to get keys when short: confirm, exchange through a dia dialog, or
 * watch a video ad. Every frame, Update copies the remaining free-ad count from the temporary user
 * state into FreeAdKey. Its setter refreshes the label and enables the ad button only while that
 * count is above zero. Each successful route closes this dialog and then invokes OnOk.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App.UI
{
	public class UI_DialogKeyLack : UI_Dialog
	{
		[Header("Private Reference")]
		[SerializeField] private UI_DialogKeyFromDia DialogKeyFromDia;
		[SerializeField] private UI_DialogKeyFromAdComplete DialogKeyFromAd;
		[SerializeField] private Button buttonAd;
		[SerializeField] private Text textFreeAdKey;

		public global::System.Action OnNo { get; set; }
		public global::System.Action OnOk { get; set; }

		private int _freeAdKey;
		public int FreeAdKey
		{
			get { return _freeAdKey; }
			set 
			{
                // colorText starts as clear to mark "not yet captured", so the label's original
                // color is stored on the first set and restored whenever the count is positive.
                if(colorText == Color.clear)
                {
                    colorText = textFreeAdKey.color;
                }
				_freeAdKey = value;
				textFreeAdKey.text = "" + value;

				if(_freeAdKey > 0)
				{
					buttonAd.interactable = true;
                    textFreeAdKey.color = colorText;
				}
				else
				{
					buttonAd.interactable = false;
				}
			}
		}

        Color colorText = Color.clear;

		private void Start()
		{
		}

		private void Update()
		{
			FreeAdKey = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.userTemporary.freeAdKey;
		}

		public void OnButtonOkClick()
		{
			Close(); 

			if(OnOk != null)
			{
				OnOk();
			}
		}

		public void OnButtonDiaClick()
		{
			Debug.Log("ダイヤ交換");

			var dlg = OpenDialog<UI_DialogKeyFromDia>(DialogKeyFromDia);
			dlg.Dia = AppMain.KeyGetFromDia;
			dlg.OnOk = ()=>
			{
				Close();

				if(OnOk != null)
				{
					OnOk();
				}
			};
		}

		public void OnButtonAdClick()
		{
			Debug.Log("無料で獲得");

            // The same method is passed for both callbacks.
            SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.videoAdManager.Show(AddKey, AddKey);
		}

		void AddKey()
		{
			SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.api.AddKey("key_add_ad", 1, (isSuccess) =>
			{
				// On failure the method returns with no message, and this dialog stays open.
				if(!isSuccess)
				{
				return;
			}

			var dlg = OpenDialog<UI_DialogKeyFromAdComplete>(DialogKeyFromAd);
			dlg.Key = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.Key;
			dlg.OnOk = ()=>
			{
				Close();

				if(OnOk != null)
				{
					OnOk();
				}
			};

			});
		}
	}
}
