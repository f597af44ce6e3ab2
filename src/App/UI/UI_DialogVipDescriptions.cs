/*
 * Lists VIP description entries from master data and routes taps on them. Start loads child
 * references through attributes, then clones the Item template once per master entry under the
 * template's parent. It subscribes each clone's click: three set url values buy the first or
 * second vip product or run a receipt check, and any other url opens a detail dialog for that
 * entry. It also turns the OK button into a close button and swaps its label image.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace App.UI
{
	public class UI_DialogVipDescriptions : UI_Dialog
	{
		[SerializeField]
		UI_DialogVipDescriptionDetail detailPrefab;

		[LSLibrary.AttributeLoader.ChildComponent("Item", true)]
		UI_DialogVipDescriptionItem itemPrefab;

		void Start()
		{
			LSLibrary.AttributeLoader.AttributeLoader.Load(this, false);

			// The template is active only while cloning, so every copy starts active; the template
			// is hidden again after the loop.
			itemPrefab.gameObject.SetActive(true);

			foreach (var master in Cymemex.Framework.Core.I.App.master.vipDescription)
			{
				var item = GameObject.Instantiate(itemPrefab);
				item.transform.SetParent(itemPrefab.transform.parent, false);
				item.Initialize(master);
				// AddTo(this) ties each click subscription to this dialog's lifetime.
				item.ClickAsObservable()
					.Subscribe(json =>
					{
						// 特殊なURLは、アプリ内課金へ遷移する
						if (json.url == "page/vip_week.html")
						{
							// The week url buys vip index 0 and the month url buys index 1, so the
							// vip master order decides which product each one buys.
							Cymemex.Framework.Core.I.App.iAPController.BuyItem(Cymemex.Framework.Core.I.App.master.vip.GetByIndex(0).productId);
						}
						else if (json.url == "page/vip_month.html")
						{
							Cymemex.Framework.Core.I.App.iAPController.BuyItem(Cymemex.Framework.Core.I.App.master.vip.GetByIndex(1).productId);
						}
						else if (json.url == "page/vip_restore.html")
						{
							Cymemex.Framework.Core.I.App.iAPManager.GoogleReceiptCheck();
						}
						else
						{
							var dlg = Cymemex.Framework.Core.I.App.dialogManager.OpenDialog<UI_DialogVipDescriptionDetail>(detailPrefab, true);
							var component = dlg.GetComponent<UI_DialogVipDescriptionDetail>();
							component.Initialize(json);
						}
					})
					.AddTo(this);
			}

			itemPrefab.gameObject.SetActive(false);

			// Ok ボタンを閉じるボタンに見せかける
			var windowCtrl = GetComponent<UI_WindowController>();
			// Close is wired to OnOk, so the OK button dismisses the dialog.
			windowCtrl.OnOk.AsObservable()
				.Subscribe(_ =>
				{
					Close();
				})
				.AddTo(this);

			buttonImage.enabled = false;
			textImage.sprite = cancelSprite;
		}

		[SerializeField]
		Sprite cancelSprite;

		[LSLibrary.AttributeLoader.ChildComponent("ButtonOk", false)]
		Image buttonImage;

		[LSLibrary.AttributeLoader.ChildComponent("ButtonOk/Image", false)]
		Image textImage;
	}
}
