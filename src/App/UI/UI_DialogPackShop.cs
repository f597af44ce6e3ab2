/*
 * Lists pack products for purchase. On Start it swaps the title sprite inside a fixed date window,
 * hides the template item and requests pack data, building the list only if that request succeeds.
 * Initialize clones the template for each unexpired master pack, or for every pack when the debug
 * preference is on. Each clone's buy stream opens a confirmation whose OK forwards to this
 * dialog's OnOk.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using App.Entity;

namespace App.UI
{
	public class UI_DialogPackShop : UI_Dialog
	{
		[Header("Private Reference")]
		[SerializeField] Image imageTitle;
		[SerializeField] Sprite fukubukuroTitle;
		[SerializeField] UI_PackShopItem itemOriginal;
		[SerializeField] UI_DialogPackShopConfirm DialogPackShopConfirm;

		public Action OnOk { get; set; }

		private void Start()
		{
			DateTime dateTimeNow   = DateTime.Now;
			DateTime dateTimeStart = new DateTime (2016, 12, 13);
			DateTime dateTimeEnd   = new DateTime (2017, 1, 5);

			// Both bounds are strict, so the exact start or end moment keeps the default sprite.
			if (dateTimeStart < dateTimeNow && dateTimeEnd > dateTimeNow) {
				imageTitle.sprite = fukubukuroTitle;
			}

			itemOriginal.gameObject.SetActive(false);
			SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.api.GetPack((isSuccess) =>
			{
				if(isSuccess)
				{
					Debug.Log("まとめて販売購入回数取得成功");
					Initialize();
				}
				else
				{
					Debug.Log("まとめて販売購入回数取得失敗");
				}
			});
		}

		public void Initialize()
		{
			var now = DateTime.Now;
			// The template is made active so that clones start active; it is hidden again after
			// the loop.
			itemOriginal.gameObject.SetActive(true);
			for(int i = 0; i < SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.master.packProducts.Count; i++)
			{
				PackProduct json = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.master.packProducts.GetByIndex(i);
				if(!SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.pref.DebugPackShow && json.IsExpired(now)){
					continue;
				}

				var item = itemOriginal.gameObject.Instantiate().GetComponent<UI_PackShopItem>();
				item.Initialize(json);

				item.transform.SetParent(itemOriginal.transform.parent, false);
				// The name uses the master index, so skipped packs leave gaps, e.g. PackShopItem0
				// then PackShopItem2.
				item.gameObject.name = "PackShopItem" + i;
				item.BuyAsObservable().Subscribe(product =>
				{
					var dlg = OpenDialog<UI_DialogPackShopConfirm>(DialogPackShopConfirm);
					dlg.Initialize(product);
					dlg.OnOk = ()=>
					{
						if(OnOk != null)
						{
							OnOk();
						}
					};
				}).AddTo(this);
			}

			itemOriginal.gameObject.SetActive(false);
		}

		public void OnButtonBuyClick(UI_PackShopItem item)
		{
			var dlg = OpenDialog<UI_DialogPackShopConfirm>(DialogPackShopConfirm);
			dlg.OnOk = ()=>
			{
				if(OnOk != null)
				{
					OnOk();
				}
			};
		}

		public void OnButtonCloseClick()
		{
			Close();

			if(OnOk != null)
			{
				OnOk();
			}
		}
	}
}
