/*
 * Shows the result of one gacha draw. It copies a drawn item's display state into its own embedded
 * item view and fills in the toy name. When the item converts to coins, it swaps the name panel
 * for a coin panel and dims the item. Pressing OK closes the dialog and then runs OnOk, if one is
 * set.
 */
namespace App.UI
{
	using global::System;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// ダイアログ：ガチャ実行完了
    /// </summary>
    public class UI_DialogGachaComplete : UI_Dialog
    {
		[Header("Private Reference")]
		[SerializeField]
		private UI_GachaItem objGachaItem;
		[SerializeField]
		private GameObject objToyName;
		[SerializeField]
		private GameObject objCoin;
        [SerializeField]
        private Text textCoin;

		public Action OnOk { get; set; }

        /// <summary>
        /// The setter copies each field of the given view onto the embedded one instead of
        /// replacing the reference, so the serialized view stays where it is in the hierarchy.
        /// </summary>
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

		public string Name
		{
			get { return this.objToyName.GetComponentInChildren<Text>().text; }
			set
			{
				this.objToyName.GetComponentInChildren<Text>().text = value;
			}
		}

        public int Coin
        {
            get { return int.Parse(this.textCoin.text); }
            set
            {
                // The label's current text is used as the format template, and the value fills its
                // {0} slot.
                this.textCoin.text = string.Format(this.textCoin.text, value);
				// A positive amount dims the item and shows the coin panel in place of the toy
				// name. Zero or a negative amount restores the name panel and writes 0 to the
				// label.
				if (value > 0)
				{
					objGachaItem.Inactive = true;
					objToyName.SetActive(false);
					objCoin.SetActive(true);
				}
				else
				{
					objGachaItem.Inactive = false;
					objToyName.SetActive(true);
					objCoin.SetActive(false);
					this.textCoin.text = string.Empty + 0;
				}
			}
		}

        private void Start()
        {
        }

        private void Update()
        {
        }

        public void OnButtonOkClick()
        {
            // Close comes first, so the callback runs with this dialog already closed.
            Close();
            if (OnOk != null)
            {
                OnOk();
            }
        }
    }
}
