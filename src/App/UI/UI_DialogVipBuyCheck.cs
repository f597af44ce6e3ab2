/*
 * A dialog for buying a VIP plan. After waiting one frame it binds its child components, restyles
 * the OK button as a close button, and shows a web page in a margin area of the canvas once the
 * window has opened. The week and month buttons buy the first or second VIP master entry, and
 * restore runs a receipt check. The description link closes the web view while a descriptions
 * dialog is open and reopens it when that dialog's OK fires. Each button then runs its optional
 * callback and closes the dialog if AutoClose is set.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using Cymemex.UniRxExtention;
using LSLibrary.AttributeLoader;
using UniRx;
using UniRx.Diagnostics;
using Cymemex.Framework;
using Cymemex.Framework.Log;
using App.UI;
using Logger = UniRx.Diagnostics.Logger;

namespace App.UI
{
	public class UI_DialogVipBuyCheck : UI_Dialog
	{
		[SerializeField] private UI_DialogVipDescriptions descriptionsPrefab;
		public bool AutoClose;
		public Action OnClose{ get; set; }
		public Action OnWeek{ get; set; }
		public Action OnMonth{ get; set; }
		public Action OnDescriptionLink{ get; set; }
		public Action OnRestore{ get; set; }
		[ChildComponent("ButtonOk", false)] private Image okImage;
		[ChildComponent("ButtonOk", false)] private UI_ButtonTween tween;
		[SerializeField] private Sprite closeSprite;
		public string text{ get; set; }
		[SerializeField] private RectTransform viewRectTransform;
		[SerializeField] private Canvas canvas;

		private static Logger logger = new Logger("UI_DialogVipBuyCheck");

		IEnumerator Start()
		{
			if (!string.IsNullOrEmpty(text)) {
				GetComponentInChildren<Text>().text = text;
			}
			// okImage and tween are filled by AttributeLoader.Load after this one-frame wait, so
			// they are null before it.
			yield return null;

			AttributeLoader.Load(this,false);

			okImage.sprite = closeSprite;
			// Hides every child of the OK button, so only the close sprite is visible.
			Action<Image> DisableChilds = (image) => {
				for(var i=0;i<image.transform.GetChildCount();i++) {
					image.transform.GetChild(i).gameObject.SetActive(false);
				}
			};
			DisableChilds(okImage);
			tween.seId = AppMain.Se.ButtonCancel;

			// The web view is opened only after the window's open step completes, and it is fitted
			// to viewRectTransform within canvas.
			GetComponent<UI_WindowController>().onOpened = () => 
			{
				Core.I.App.webViewController.SetMarginsInCanvas(viewRectTransform, canvas);
				Core.I.App.webViewController.Open(Core.I.App.api.BaseUrl + "page/vip_buy_check.html");
			};
		}

		void OnDestroy()
		{
			// Closing here means the web view does not stay up after the dialog is destroyed.
			Core.I.App.webViewController.Close();
		}

		public void OnCloseClick()
		{
			logger.Log("OnClose");

			Core.I.App.webViewController.Close();

			if (OnClose != null)
			{
				OnClose();
			}
			if (AutoClose)
			{
				Close();
			}
		}
		public void OnWeekClick()
		{
			logger.Log("OnWeek");

			Core.I.App.iAPController.BuyItem(Core.I.App.master.vip.GetByIndex(0).productId);

			if (OnWeek != null)
			{
				OnWeek();
			}
			if (AutoClose)
			{
				Close();
			}
		}
		public void OnMonthClick()
		{
			logger.Log("OnMonth");

			Core.I.App.iAPController.BuyItem(Core.I.App.master.vip.GetByIndex(1).productId);

			if (OnMonth != null)
			{
				OnMonth();
			}
			if (AutoClose)
			{
				Close();
			}
		}
		public void OnRestoreClick()
		{
			logger.Log("OnRestore");

			Core.I.App.iAPManager.GoogleReceiptCheck();

			if (OnRestore != null)
			{
				OnRestore();
			}
			if (AutoClose)
			{
				Close();
			}
		}
		public void OnDescriptionLinkClick()
		{
			logger.Log("OnDescriptionLink");
			Core.I.App.webViewController.Close();

			var dlg = Core.I.App.dialogManager.OpenDialog<UI_DialogVipDescriptions>(descriptionsPrefab);
			dlg.GetComponent<UI_WindowController>().OnOk.AsObservable().Subscribe((u) =>
			{
				Core.I.App.webViewController.SetMarginsInCanvas(viewRectTransform, canvas);
				Core.I.App.webViewController.Open(Core.I.App.api.BaseUrl + "page/vip_buy_check.html");
			}).AddTo(dlg);

			if (OnDescriptionLink != null)
			{
				OnDescriptionLink();
			}
		}
	}
}
