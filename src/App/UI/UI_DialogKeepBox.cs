/*
 * Shows the player's keep box: each entry in the user's KeepBoxList becomes a clone of a template
 * row with a thumbnail, keep date and category attribute. Opening an entry has two outcomes. If
 * the player already holds PresentItemMax of that present, the entry is sold for its sell price,
 * removed and saved, and the list is rebuilt. Otherwise a key confirmation appears, and yes passes
 * the entry's keep-box index to OnOpen. Closing calls OnClose after Close.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Cymemex.Library;
using UnityEngine.EventSystems;


using static App.System.User;

using App.Entity;

using static AppMain;

namespace App.UI
{
    public class UI_DialogKeepBox : UI_Dialog
    {
        [Header("Private Reference")]
        [SerializeField]
        private UI_DialogPresentToCoin DialogPresentToCoin;

        [SerializeField]
        private UI_DialogUseKey DialogUseKeyOpenPresent;

        [SerializeField]
        private UI_KeepBoxItem itemOriginal;

        [SerializeField]
        private GameObject textEmpty;

        private UI_KeepBoxItem selectItem{ get; set;}
        
        /// <summary>
        /// Maps present ids to a category attribute. It is loaded in Start, and updateList looks up
        /// every entry's presentId in it.
        /// </summary>
        private Dictionary<int,CharaAttr> presentCategoryList;

        public Action OnClose{ get; set; }

        /// <summary>
        /// Receives the entry's position in KeepBoxList, or -1 if it was no longer there when the
        /// button was pressed.
        /// </summary>
        public Action<int> OnOpen{ get; set; }
        
        private void Start () {
            // Must be assigned before updateList, which indexes this dictionary.
            presentCategoryList = AppUtil.GetPresentSubMasterData().category;
            updateList();
        }

        private void Update () {
            
        }

        public void updateList(){

            // The container stays hidden while old rows are destroyed and new ones are added, and
            // is shown again at the end.
            itemOriginal.transform.parent.gameObject.SetActive(false);
            foreach(Transform child in itemOriginal.transform.parent.transform){
                // Every child except the template is a row from an earlier build, so rebuilding
                // starts from an empty list.
                if(child.gameObject != itemOriginal.gameObject){
                    Destroy(child.gameObject);
                }
            }

            List<KeepBoxItem> keepList = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.KeepBoxList;

            // An empty keep box shows textEmpty instead of rows.
            if(keepList.Count > 0){
                itemOriginal.gameObject.SetActive(true);
                for (int i = 0; i < keepList.Count; i++) {
                    KeepBoxItem keepItem = keepList[i];
                    // Each entry's presentId must exist in the master presents, or this lookup
                    // fails.
                    Present keepPresent = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.master.presents[keepItem.presentId];

                    UI_KeepBoxItem item = itemOriginal.gameObject.Instantiate().GetComponent<UI_KeepBoxItem>();
                    item.transform.SetParent (itemOriginal.transform.parent, false);
                    item.gameObject.name = "KeepBoxItem" + i;

                    item.keepItem = keepItem;
                    item.presentId = keepItem.presentId;

                    // The thumbnail loads asynchronously and is assigned to this row whenever the
                    // callback arrives.
                    SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.assetBundleController.LoadPresentThumb(keepPresent.id, (Sprite s) => {
                        item.Thumb.sprite = s;
                    });
                    item.Time = keepItem.keepDate;
                    // The presentId must also be a key in presentCategoryList.
                    item.CharaAttr = presentCategoryList[keepItem.presentId];
                }
                itemOriginal.gameObject.SetActive(false);
                textEmpty.SetActive(false);
            }else{
                itemOriginal.gameObject.SetActive(false);
                textEmpty.SetActive(true);
            }
            itemOriginal.transform.parent.gameObject.SetActive(true);
        }

        public void OnButtonKeepBoxItemOpenClick(UI_KeepBoxItem item){
            UnityEngine.Debug.Log("開く" + item.name);
            // Captured before any removal, so the value passed to OnOpen later reflects the list
            // as it is now.
            int tmpIdx = FindKeepBoxIndex(item.keepItem);


            // Negative when the player holds none of this present, which always leads to the key
            // dialog.
            int prdIdx = AppUtil.FindPresentListIndex(item.presentId);
            Present keepPresent = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.master.presents[item.presentId];
            // プレゼントいっぱいにもって入れば強制的に売る
            if(prdIdx>=0 && SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.PresentList[prdIdx].num >= AppMain.PresentItemMax ){
                // The held count has reached the cap, so the entry is converted to coins at
                // sellPrice instead of being opened.
                SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.api.AddCoin(keepPresent.sellPrice);

                // An index of -1 skips removal, but the coins are still added.
                if(tmpIdx >=0){ 
                    SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.KeepBoxList.RemoveAt(tmpIdx);
                }
                // Saves the removal before the list is rebuilt.
                SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.Save();

                UI_DialogPresentToCoin d = this.OpenDialog<UI_DialogPresentToCoin>(DialogPresentToCoin);
                d.Name =  SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.master.presents[item.presentId].name;
                d.Coin = keepPresent.sellPrice;

                // Rebuilding removes the sold row from the display.
                updateList();
			}else{
				// The dialog shows the current key count, and OnOpen runs only if the player
				// answers yes.
				UI_DialogUseKey d = this.OpenDialog<UI_DialogUseKey>(DialogUseKeyOpenPresent);
				d.Key = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.Key;
				d.OnYes = ()=>{
                    if(this.OnOpen != null){
                        this.OnOpen(tmpIdx);
                    }
				};
			}
        }

        public void OnButtonCloseClick(){
            Close();
            // Close runs first, so OnClose handlers see the dialog already closing.
            if(this.OnClose != null){
                this.OnClose();
            }
        }

        public int FindKeepBoxIndex(KeepBoxItem keepItem){
            // A linear search that returns the first position matching with ==, or -1 when there
            // is none.
            for (int i = 0; i < SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.KeepBoxList.Count; i++) {
                if(SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.KeepBoxList[i] == keepItem){
                    return i;
                }
            }
            return -1;
        }
    }
}
