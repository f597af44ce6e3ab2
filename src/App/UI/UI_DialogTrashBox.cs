/*
 * Lists the presents in the user's trash box. Start drops entries older than TrashBoxDelTime and
 * builds the list by cloning a template row for each entry. Opening a row either converts the
 * present to coins at once, when the user already holds the maximum, or asks for a diamond-paid
 * confirmation and reports the entry's index through OnOpen. OnClose is called after the dialog
 * closes.
 */
using UnityEngine;
using System.Collections.Generic;
using Cymemex.Framework;
using static App.System.User;
using App.Entity;
using CharaAttr = AppMain.CharaAttr;

namespace App.UI
{
    public class UI_DialogTrashBox : UI_Dialog
    {
        /// <summary>OnClose押すボタン</summary>
        public global::System.Action OnClose { get; set; }
        /// <summary>
        /// Receives the entry's position in TrashBoxList, found when the row was clicked.
        /// </summary>
        public global::System.Action<int> OnOpen { get; set; }

        [UnityEngine.HeaderAttribute("Private Reference")]
        [SerializeField]
        private UI_DialogPresentToCoin DialogPresentToCoin;
        [SerializeField]
        private UI_DialogTrashBoxConfirm DialogTrashBoxConfirm;

        [SerializeField]
        private UI_TrashBoxItem itemOriginal;

        [SerializeField]
        private GameObject textEmpty = null;

        /// <summary>
        /// Maps a present id to its character attribute and is filled in Start; the confirm
        /// dialog's image is chosen from it.
        /// </summary>
        Dictionary<int, CharaAttr> presentCategoryList;

        UI_TrashBoxItem selectItem { get; set; }

        // Use this for initialization
        void Start()
        {
            // The list loaded here must be ready before any row is clicked, because the confirm
            // path reads it.
            presentCategoryList = AppUtil.GetPresentSubMasterData().category;

            // An entry is removed once trashDate plus TrashBoxDelTime lies in the past, so expired
            // items never show up.
            Core.I.App.user.TrashBoxList.RemoveAll(x => x.trashDate + AppMain.TrashBoxDelTime < global::System.DateTime.Now);

            updateList();
        }

        // Update is called once per frame
        void Update()
        {
        }

        public void updateList()
        {
            // 現在の子要素を消す
            itemOriginal.transform.parent.gameObject.SetActive(false);
            // The template row is kept so that it can be cloned again. Unity defers Destroy to the
            // end of the frame, so the old rows still exist while the new ones are created.
            foreach (Transform child in itemOriginal.transform.parent)
                if (child.gameObject != itemOriginal.gameObject) Destroy(child.gameObject);

            // リストを生成
            List<TrashBoxItem> list = Core.I.App.user.TrashBoxList;
            if (list.Count > 0)
            {
                // The template is activated before cloning because clones copy its active state;
                // it is hidden again once every row has been made.
                itemOriginal.gameObject.SetActive(true);

                for (int i = 0; i < list.Count; i++)
                {
                    TrashBoxItem trashItem = list[i];
                    // Each entry's present id must exist in the master presents, or this lookup
                    // fails.
                    Present present = Core.I.App.master.presents[trashItem.presentId];

                    UI_TrashBoxItem item = itemOriginal.gameObject.Instantiate().GetComponent<UI_TrashBoxItem>();
                    item.transform.SetParent(itemOriginal.transform.parent, false);
                    item.name = "TrashBoxItem" + i;

                    // The row keeps the entry object itself, so that a click can find the entry's
                    // current position again.
                    item.trashItem = trashItem;
                    item.presentId = trashItem.presentId;

                    item.Name = present.name;
                    Core.I.App.assetBundleController.LoadPresentThumb(present.id, s =>
                    {
                        item.Thumb.sprite = s;
                    });

                    item.Time = trashItem.trashDate;
                    // Every row shows the same fixed diamond price.
                    item.Dia = AppMain.TrashBoxOpenDia;
                }

                itemOriginal.gameObject.SetActive(false);

                textEmpty.SetActive(false);
            }
            else
            {
                itemOriginal.gameObject.SetActive(false);

                textEmpty.SetActive(true);
            }

            itemOriginal.transform.parent.gameObject.SetActive(true);
        }

        /// <summary>押してボタン</summary>
        public void OnButtonTrashBoxItemOpenClick(UI_TrashBoxItem item)
        {
            Debug.Log("開く" + item.name);

            // The position is looked up at click time, because the list may have shrunk since the
            // rows were built.
            int tmpIdx = FindTrashBoxIndex(item.trashItem);

            int presentListIdx = AppUtil.FindPresentListIndex(item.presentId);
            // マスターからアイテムを探す
            Present present = Core.I.App.master.presents[item.presentId];

            // When the user already holds at least PresentItemMax of this present, it is sold for
            // its sellPrice instead of being opened.
            if (presentListIdx >= 0 && Core.I.App.user.PresentList[presentListIdx].num >= AppMain.PresentItemMax)
            {
                // MEMO: コインチャレンジで所持金を増やさないため、直接加算しない
                Core.I.App.api.AddCoin(present.sellPrice);

                // The entry is removed before saving, and the list is rebuilt afterwards so that
                // the sold row disappears.
                if (tmpIdx >= 0) Core.I.App.user.TrashBoxList.RemoveAt(tmpIdx);

                Core.I.App.user.Save();

                var dlg = this.OpenDialog<UI_DialogPresentToCoin>(DialogPresentToCoin);
                dlg.Name = item.Name;
                dlg.Coin = present.sellPrice;
                
                updateList();
            }
            else
            {
                var dlg = this.OpenDialog<UI_DialogTrashBoxConfirm>(DialogTrashBoxConfirm);
                // The character image is chosen from the category of the present at that position.
                dlg.CharaAttr = presentCategoryList[Core.I.App.user.TrashBoxList[tmpIdx].presentId];
                dlg.Dia = item.Dia;
                // tmpIdx is captured when the row is clicked and passed to OnOpen once the user
                // confirms.
                dlg.OnOk = () => { if (OnOpen != null) OnOpen(tmpIdx);};
            }
        }
        

        /// <summary>押してボタン</summary>
        public void OnButtonCloseClick()
        {
            Close();

            if (OnClose != null)
            {
                OnClose();
            }
        }

        /// <summary>
        /// A linear scan that returns the first position whose entry is == the given one, or -1 if
        /// none is.
        /// </summary>
        public int FindTrashBoxIndex(TrashBoxItem trashItem)
        {
            for(int i = 0; i < Core.I.App.user.TrashBoxList.Count; i++)
            {
                if (Core.I.App.user.TrashBoxList[i] == trashItem) return i;
            }

            return -1;
        }
    }
}
