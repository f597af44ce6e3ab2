/*
 * Shows a pack-shop board with the time left on the pack that ends soonest, and opens the pack
 * shop dialog on click. The board stays hidden while visiting. It appears only once the tutorial
 * flag is set and either a pack is unexpired or the debug flag is on.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Cymemex.Framework;
using App.UI;

public class UI_Pack : MonoBehaviour
{
	[SerializeField]
	private GameObject fukubukuro;
	[SerializeField]
	private GameObject normal;
	[SerializeField]
	private Text textDate;

	private GameObject DialogPackShopPrefab;
	private UI_DialogPackShop DialogPackShop;
	
	public Action OnPackShopFinish { get; set; }

	void Awake()
	{
		if (Core.I.App.userTemporary.isVisiting)
		{
			this.gameObject.SetActive(false);
			return;
		}

		DialogPackShopPrefab = Resources.Load("Prefabs/UI_DialogPackShop") as GameObject;
		DialogPackShop = DialogPackShopPrefab.GetComponent<UI_DialogPackShop>();

		BoardUpdate();

		// Observable.Return emits one value, so this is a single refresh one second later, not a
		// repeating timer. AddTo ties it to this object's lifetime.
		Observable.Return(1).Delay(TimeSpan.FromSeconds(1)).Subscribe(_ =>
		{
			BoardUpdate();
		}).AddTo(this);

		var rect = textDate.GetComponent<RectTransform>();
		var pos = rect.anchoredPosition;
		pos.y += 10f;
		rect.anchoredPosition = pos;
	}

	private void BoardUpdate()
	{
		var date = DateTime.Now;

		if (CheckDate(date))
		{
			ShowBoard(true);
			textDate.text = GetNearExpireProduct(date).GetRemainText(date);
		}
		else
		{
			ShowBoard(false);
		}
	}

	private void ShowBoard(bool show)
	{
		// fukubukuro is hidden in both cases; only normal follows show.
		fukubukuro.SetActive(false);
		normal.SetActive(show);
	}

	private bool CheckDate(DateTime currentDate)
	{
		if (!Core.I.App.user.Tutorial)
		{
			return false;
		}

		if (Core.I.App.pref.DebugPackShow)
		{
			return true;
		}
		
		foreach (var product in Core.I.App.master.packProducts)
		{
			if (product.IsExpired(currentDate)) continue;

			return true;
		}
		return false;
	}

	private App.Entity.PackProduct GetNearExpireProduct(DateTime currentDate)
	{
		// Keeps the product with the smallest time to its endDate, skipping expired ones unless
		// the debug flag is set. For example, packs ending in 2 h and 5 h give the 2 h one.
		// Returns null when none qualifies.
		var remain = TimeSpan.MaxValue;
		App.Entity.PackProduct remainProduct = null;
		foreach (var product in Core.I.App.master.packProducts)
		{
			if (!Core.I.App.pref.DebugPackShow && product.IsExpired(currentDate)) continue;

			var newSpan = DateTime.Parse(product.endDate) - currentDate;
			if (newSpan < remain)
			{
				remain = newSpan;
				remainProduct = product;
			}
		}
		return remainProduct;
	}

	public void OnButtonPackShopClick()
	{
		var dialog = Core.I.App.OpenDialog<UI_DialogPackShop>(DialogPackShop);
		dialog.OnOk = () =>
		{
			if (OnPackShopFinish != null)
			{
				OnPackShopFinish();
			}
		};
	}
}
