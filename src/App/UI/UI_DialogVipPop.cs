/*
 * A VIP prompt dialog with two buttons. After one frame it binds the child images, gives them the
 * close and detail sprites, hides their children and swaps their positions. The yes handler opens
 * the VIP purchase dialog. Both handlers then run their optional callback and close the dialog
 * when AutoClose is set.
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
	public class UI_DialogVipPop : UI_Dialog
	{
		public Action OnYes{ get; set; }
		public Action OnNo{ get; set; }
		public bool AutoClose;
		[ChildComponent("ButtonNo", false)] private Image yesImage;
		[ChildComponent("ButtonYes", false)] private Image noImage;
		[SerializeField] private Sprite detailSprite;
		[SerializeField] private Sprite closeSprite;
		public string text{ get; set; }

		[SerializeField] private UI_DialogVipBuyCheck vipBuyCheckPrefab;

		private static Logger logger = new Logger("UI_DialogVipStatus");

		IEnumerator Start()
		{
			if (!string.IsNullOrEmpty(text)) {
				GetComponentInChildren<Text>().text = text;
			}
			yield return null;

			AttributeLoader.Load(this,false);

			yesImage.sprite = closeSprite;
			noImage.sprite = detailSprite;

			Action<Image> DisableChilds = (image) => {
				for(var i=0;i<image.transform.GetChildCount();i++) {
					image.transform.GetChild(i).gameObject.SetActive(false);
				}
			};
			DisableChilds(yesImage);
			DisableChilds(noImage);

			// The swap exchanges the two images' local positions, so each button appears where the
			// other one was laid out.
			var pos = yesImage.transform.localPosition;
			yesImage.transform.localPosition = noImage.transform.localPosition;
			noImage.transform.localPosition = pos;
		}

		public void OnYesClick()
		{
			logger.Log("OnYesClick");
			// The purchase dialog opens before the callback runs and before this dialog may close.
			this.OpenDialog<UI_DialogVipBuyCheck>(vipBuyCheckPrefab);

			if (OnYes != null)
			{
				OnYes();
			}
			if (AutoClose)
			{
				Close();
			}
		}
		public void OnNoClick()
		{
			logger.Log("OnNoClick");

			if (OnNo != null)
			{
				OnNo();
			}
			if (AutoClose)
			{
				Close();
			}
		}
	}
}
