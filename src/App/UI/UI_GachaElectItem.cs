/*
 * Fills one entry of a gacha selection result. Initialize writes the item id, toy name, character
 * attributes, present name and rarity into the embedded item view. It starts asynchronous
 * thumbnail loads that assign sprites when they arrive. Coin then sets the sale-price display.
 */
namespace App.UI
{
	using UnityEngine;
	using UnityEngine.UI;
	using Entity;

    /// <summary>
    /// 選択ガチャのアイテム
    /// </summary>
    public class UI_GachaElectItem : CoreAccessBehaviour
    {
		[Header("Private Reference")]
		[SerializeField]
		private UI_GachaItem objGachaItem;
		[SerializeField]
		private GameObject objCoin;
        [SerializeField]
        private Text textCoin;

		public UI_GachaItem GachaItem
		{
			get { return this.objGachaItem; }
			set
			{
				this.objGachaItem.NameToy = value.NameToy;
				this.objGachaItem.CharaAttr = value.CharaAttr;
				this.objGachaItem.ThumbToy.sprite = value.ThumbToy.sprite;
				this.objGachaItem.NamePresent = value.NamePresent;
				this.objGachaItem.ThumbPresent.sprite = value.ThumbPresent.sprite;
				this.objGachaItem.gachaItemId = value.gachaItemId;
				this.objGachaItem.Rarity = value.Rarity;
				this.objGachaItem.New = value.New;
				this.objGachaItem.Inactive = value.Inactive;
			}
		}

		public int Coin
		{
			get { return int.Parse(this.textCoin.text); }
			set
			{
				this.textCoin.text = string.Empty + value;
				// A positive amount dims the item and shows the coin panel. Zero or less undims
				// it, hides the panel and writes 0.
				if (value > 0)
				{
					objGachaItem.Inactive = true;
					objCoin.SetActive(true);
				}
				else
				{
					objGachaItem.Inactive = false;
					objCoin.SetActive(false);
					this.textCoin.text = string.Empty + 0;
				}
			}
		}

		public void Initialize(int index, bool isNew, bool isConvertToCoin, Toy toy, GachaItem gachaItem)
		{
			// The object is named after its position, so index 3 gives "GachaSelect3".
			gameObject.name = "GachaSelect" + index;
			GachaItem.gachaItemId = gachaItem.id;
			GachaItem.NameToy = toy.name;
			GachaItem.CharaAttr = toy.GetCharaAttr();
			ABCtrl.LoadToyThumb(toy.id, s => { GachaItem.ThumbToy.sprite = s; });
			// The first nonzero present id, checked in Kuma, Kokuma, Tori order, is used, and -1
			// if none is nonzero.
			var presentId = -1;
			if (toy.presentIdKuma != 0)
				presentId = toy.presentIdKuma;
			else if (toy.presentIdKokuma != 0)
				presentId = toy.presentIdKokuma;
			else if (toy.presentIdTori != 0)
				presentId = toy.presentIdTori;
			var present = Master.presents[presentId];
			GachaItem.NamePresent = present.name;
			// Rarity comes from the present, not the toy.
			GachaItem.Rarity = present.rare;
			ABCtrl.LoadPresentThumb(present.id, s => { GachaItem.ThumbPresent.sprite = s; });
			GachaItem.New = isNew;
			// When the item converts to coins, the toy's sell price is shown. For example, a
			// sellPrice of 50 sets Coin to 50, dims the item and shows the coin panel. Otherwise
			// Coin is 0.
			this.Coin = isConvertToCoin ? toy.sellPrice : 0;
		}
    }
}
