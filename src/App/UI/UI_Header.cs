/*
 * Drives the header bar. Each frame it mirrors the gift flag, shows either the countdown to the
 * next key or the full marker, and eases the displayed coin and dia counts toward the values last
 * set through Coin and Dia. Key lights one icon per key held and disables the add-key button at
 * the maximum. The buttons open the menu, key-lack and dia-shop dialogs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Cymemex.Framework;

namespace App.UI
{
	public class UI_Header : MonoBehaviour
	{
		[Header("Private Reference")]
		[SerializeField]
		private UI_DialogMenu dlgMenu;

		[SerializeField]
		private UI_DialogKeyLack dlgKeyLack;

		[SerializeField]
		private UI_DialogDiaShop DialogDiaShop;
		[SerializeField]
		private Text textCoin = null;
		[SerializeField]
		private Text textDia = null;
		[SerializeField]
		private GameObject objDiaOver = null;
		[SerializeField]
		private Text textTime = null;
		[SerializeField]
		private GameObject objKeyNextTime = null;
		[SerializeField]
		private GameObject objKeyFull = null;
		[SerializeField]
		private Button buttonAddKey = null;
		[SerializeField]
		private GameObject[] objKey = null;

		private int currentCoin;
		private int nextCoin;
		private bool initCoin = true;

		private int currentDia;
		private int nextDia;
		private bool initDia = true;

		[SerializeField]
		private GameObject objExistsGift;

		[SerializeField]
		private HomeController objHome;

		/// <summary>
		/// The first assignment is shown at once. Later ones only move the target that Update
		/// animates toward, so the label can trail the real value for a few frames.
		/// </summary>
		public int Coin
		{
			set
			{
				if (initCoin)
				{
					nextCoin = value;
					currentCoin = value;
					initCoin = false;

					SetCoinText(currentCoin);
				}
				else
				{
					nextCoin = value;
				}
			}
		}

		public int Dia
		{
			set
			{
				if (initDia)
				{
					nextDia = value;
					currentDia = value;
					initDia = false;

					SetDiaText(currentDia);
				}
				else
				{
					nextDia = value;
				}
			}
		}

		/// <summary>
		/// Icons whose index is below the value are shown; for example, 2 lights objKey[0] and
		/// objKey[1]. At or above AppMain.KeyMax the add-key button is disabled.
		/// </summary>
		public int Key
		{
			set
			{
				for (int i = 0; i < objKey.Length; i++) {
					objKey [i].SetActive (i < value);
				}
				if (value >= AppMain.KeyMax) {
					buttonAddKey.interactable = false;
				} else {
					buttonAddKey.interactable = true;
				}

			}
		}

		// Use this for initialization
		void Start()
		{
			UpdateGiftCount();
		}

		void UpdateGiftCount()
		{
			if (Core.I.App.userTemporary.giftExists)
			{
				objExistsGift.SetActive(true);
			}
			else
			{
				objExistsGift.SetActive(false);
			}
		}

		// Update is called once per frame
		public void Update()
		{
			UpdateGiftCount();

			if (Core.I.App.user.Key < AppMain.KeyMax)
			{
				// Time left is GetKeyTime minus the time since the last key. Only Minutes and
				// Seconds are formatted, so 4 min 5 s shows as 4:05 and any hours are dropped.
				TimeSpan span = Core.I.App.GetKeyTime - (DateTime.Now - Core.I.App.user.LastGetKeyTime);
				textTime.text = string.Format("{0:0}:{1:00}",span.Minutes, span.Seconds);
				objKeyNextTime.gameObject.SetActive(true);
				objKeyFull.gameObject.SetActive(false);
			}
			else
			{
				objKeyNextTime.gameObject.SetActive(false);
				objKeyFull.gameObject.SetActive(true);
			}

			if (currentCoin != nextCoin)
			{
				// A gap of one or less snaps to the target, and so does any decrease, since its
				// difference is negative. Larger rises move 30% of the way each frame: 100 toward
				// 200 gives 130, then 151, then 166.
				if (nextCoin - currentCoin <= 1)
				{
					currentCoin = nextCoin;
				}
				else
				{
					currentCoin = Mathf.RoundToInt(Mathf.Lerp(currentCoin, nextCoin, 0.3f));
				}
				SetCoinText(currentCoin);
			}
			if (currentDia != nextDia)
			{
				if (nextDia - currentDia <= 1)
				{
					currentDia = nextDia;
				}
				else
				{
					currentDia = Mathf.RoundToInt(Mathf.Lerp(currentDia, nextDia, 0.3f));
				}
				SetDiaText(currentDia);
			}
		}

		public void SetCoinText(int coin)
		{
			if (coin <= 999999)
			{
				textCoin.text = "" + coin;
			}
			else{
				textCoin.text = "999999+";
			}
		}

		/// <summary>
		/// Values above 9999 show as 9999 with objDiaOver turned on. Coins, by contrast, show the
		/// text 999999+.
		/// </summary>
		public void SetDiaText(int dia)
		{
			if (dia <= 9999)
			{
				textDia.text = "" + dia;
				objDiaOver.SetActive(false);
			}
			else{
				textDia.text = "9999";
				objDiaOver.SetActive(true);
			}
		}

		/// <summary>
		/// Requires the clicked button to carry a DoTweenController, which is played after the menu
		/// gets the home controller.
		/// </summary>
		public void OnButtonMenuClick(GameObject button)
		{
			var dialog = Core.I.App.OpenDialog<UI_DialogMenu>(dlgMenu);
			dialog.homeController = objHome;

			button.GetComponent<Cymemex.Library.DoTweenController>().Play();
		}

		public void OnButtonGetKeyClick()
		{
			Core.I.App.OpenDialog<UI_DialogKeyLack>(dlgKeyLack);
		}

		public void OnButtonGetDiaClick()
		{
			var dialog = Core.I.App.OpenDialog<UI_DialogDiaShop>(DialogDiaShop);
			dialog.OnOk = () =>
			{
			};
		}
	}
}
