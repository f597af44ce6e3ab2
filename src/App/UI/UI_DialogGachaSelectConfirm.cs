/*
 * Asks the user to confirm choosing a gacha item. It shows a copy of the chosen item's display
 * state and its toy name. Yes closes the dialog and then runs OnOk, if set.
 */
namespace App.UI
{
	using global::System;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// ダイアログ：ガチャ選択実行確認
    /// </summary>
    public class UI_DialogGachaSelectConfirm : UI_Dialog
    {
		[Header("Private Reference")]
		[SerializeField]
		private UI_GachaItem objGachaItem;
		[SerializeField]
		private GameObject objToyName;

		public Action OnOk { get; set; }

        /// <summary>
        /// The setter copies each field onto the embedded view, but forces Inactive to false so the
        /// item is never shown dimmed here, whatever the source's state.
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
				this.objGachaItem.Inactive = false;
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

        private void Start()
        {
        }

        private void Update()
        {
        }

        public void OnButtonYesClick()
        {
            Debug.Log("ガチャ選択");
            // Closing first means the callback runs after this dialog is dismissed.
            Close();
            if (OnOk != null)
            {
                OnOk();
            }
        }
    }
}
