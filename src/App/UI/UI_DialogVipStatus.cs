/*
 * A dialog showing the VIP course, price and expiry. After one frame it binds its child
 * components, restyles the OK button as a close button and fills the three fields with
 * placeholders. It then asks the API for the status so the placeholders can be replaced. The check
 * and cancel buttons each open a web-view dialog on a benefits page or a cancellation page, and
 * those subscriptions end together with this component.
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
	public class UI_DialogVipStatus : UI_Dialog
	{
		public Action OnClose{ get; set; }
		public Action OnCheck{ get; set; }
		public Action OnCancel{ get; set; }
		public bool AutoClose;
		[ChildComponent("ButtonOk", false)] private Image okImage;
		[ChildComponent("ButtonOk", false)] private UI_ButtonTween tween;
		[ChildComponent("Check", false)] private Button check;
		[ChildComponent("Cancel", false)] private Button cancel;
		[ChildComponent("RightText1", false)] private Text course;
		[ChildComponent("RightText2", false)] private Text monery;
		[ChildComponent("RightText3", false)] private Text expire;
		[SerializeField] private Sprite closeSprite;
		public string text{ get; set; }

		[SerializeField] private UI_DialogWebView dialogWebViewPrefab;

		private static Logger logger = new Logger("UI_DialogVipStatus");

		IEnumerator Start()
		{
			if (!string.IsNullOrEmpty(text)) {
				GetComponentInChildren<Text>().text = text;
			}
			yield return null;

			AttributeLoader.Load(this,false);

			okImage.sprite = closeSprite;
			Action<Image> DisableChilds = (image) => {
				for(var i=0;i<image.transform.GetChildCount();i++) {
					image.transform.GetChild(i).gameObject.SetActive(false);
				}
			};
			DisableChilds(okImage);
			tween.seId = AppMain.Se.ButtonCancel;

			// The dashes remain if the status call never answers or reports type 0.
			course.text = "---";
			expire.text = "---";
			monery.text = "---";
			Core.I.App.api.VipGetStatus((result, type, expire_date, code) =>
			{
				// Type 1 shows the one-week course label, and any other nonzero type shows the
				// one-month label. The price is read from the VIP master at the index equal to
				// type, so type 2 reads vip[2].
				if (type != 0) 
				{
					var expireDate = DateTime.Parse(expire_date);
					course.text = (type == 1 ) ? "１週間コース" : "１ヶ月コース";
					// The month and day are printed without zero padding, so month 3 appears as 3
					// rather than 03.
					expire.text = expireDate.ToString("yyyy/M/d");
					monery.text = Core.I.App.master.vip[type].price.ToString() + "円";
				}
			});

			check.OnClickAsObservable().Subscribe((u) =>
			{
				var dlg = this.OpenDialog<UI_DialogWebView>(dialogWebViewPrefab);
				dlg.url = Core.I.App.api.BaseUrl + "page/vip_benefits.html";
			}).AddTo(this);

			cancel.OnClickAsObservable().Subscribe((u) =>
			{
				var dlg = this.OpenDialog<UI_DialogWebView>(dialogWebViewPrefab);
				dlg.url = Core.I.App.api.BaseUrl + "page/vip_cancel.html";
			}).AddTo(this);
		}

		public void OnCloseClick()
		{
			logger.Log("OnClose");

			if (OnClose != null)
			{
				OnClose();
			}
			if (AutoClose)
			{
				Close();
			}
		}
		public void OnCheckClick()
		{
			logger.Log("OnCheck");

			if (OnCheck != null)
			{
				OnCheck();
			}
			if (AutoClose)
			{
				Close();
			}
		}
		public void OnCancelClick()
		{
			logger.Log("OnCancel");

			if (OnCancel != null)
			{
				OnCancel();
			}
			if (AutoClose)
			{
				Close();
			}
		}
	}
}
