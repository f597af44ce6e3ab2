/*
 * Dialog that gathers gallery filter settings: a completion state, character attribute flags, a
 * sort order and an on/off choice for each theme. Toggle click handlers update the flag and sort
 * properties, and their setters mirror the values back onto the toggles. Start builds one theme
 * item for each unexpired gallery. When OK is pressed, the whole dialog is passed to OnFilter so
 * the caller can read every setting, and then the dialog closes. filterItems and
 * toggleAllGalleryItems are public so choices can carry over between openings, and Start reuses
 * earlier toggle states by gallery id.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using App.Entity;
using Cymemex.Framework;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace App.UI
{
    /// <summary>
    /// ギャラリーフィルタダイアログ
    /// </summary>
    public class UI_DialogGalleryFilter : UI_Dialog
    {
        #region Exposed to the editor.

        [Header("Private Reference")]
        [SerializeField]
        private Toggle toggleComplete;

        [SerializeField]
        private Toggle toggleUnComplete;

        [SerializeField]
        private Toggle toggleKuma;

        [SerializeField]
        private Toggle toggleKoKuma;

        [SerializeField]
        private Toggle toggleTori;

        [SerializeField]
        private Toggle toggleSpecial;

        [SerializeField]
        private Toggle toggleSpecialPresent;

        [SerializeField]
        private Toggle toggleAllTheme;

        [SerializeField]
        private Toggle toggleNew;

        [SerializeField]
        private Toggle toggleOld;

        [SerializeField]
        private Toggle toggleTheme;

        /// <summary>
        /// Template cloned once per theme in Start. It is switched active only while cloning, so
        /// the copies start active, and is hidden again afterwards.
        /// </summary>
        [SerializeField]
        private GameObject itemPrefab;

        /// <summary>
        /// アイテムリスト
        /// </summary>
        public Dictionary<int, UI_DialogGalleryFilterItem> filterItems = new Dictionary<int, UI_DialogGalleryFilterItem>();

        /// <summary>
        /// テーマフィルタ全選択チェックボックスのオン/オフ
        /// </summary>
        public bool toggleAllGalleryItems = true;
        #endregion Exposed to the editor.

        #region State
        private List<int> galleryItemsToShow = new List<int>();

        /// <summary>
        /// フィルターコールバック
        /// </summary>
        public Action<UI_DialogGalleryFilter> OnFilter { get; set; }        

        /// <summary>
        /// フィルター状態フィルター
        /// </summary>
        private GalleryController.FilterState _filterState;
        /// <summary>
        /// フィルター状態
        /// </summary>
        public GalleryController.FilterState FilterState
        {
            get
            {
                return _filterState;
            }
            set
            {
                _filterState = value;

                // Zero clears both completion toggles. A nonzero value only switches on the
                // toggles whose flags are present and leaves the other toggle as it is.
                if (value == 0)
                {
                    toggleComplete.isOn = false;
                    toggleUnComplete.isOn = false;
                }
                else
                {
                    if ((value & GalleryController.FilterState.Complete) == GalleryController.FilterState.Complete)
                    {
                        toggleComplete.isOn = true;
                    }
                    if ((value & GalleryController.FilterState.UnComplete) == GalleryController.FilterState.UnComplete)
                    {
                        toggleUnComplete.isOn = true;
                    }
                }
            }
        }

        /// <summary>
        /// アトリビュートフィルター
        /// </summary>
        private AppMain.CharaAttr _charaAttr;
        /// <summary>
        /// アトリビュート
        /// </summary>
        public AppMain.CharaAttr CharaAttr
        {
            get
            {
                return _charaAttr;
            }
            set
            {
                _charaAttr = value;

                // Each of the five attribute toggles mirrors its own bit, on or off. For example,
                // Kuma | Tori turns on toggleKuma and toggleTori and turns off the other three.
                if ((value & AppMain.CharaAttr.Kuma) == AppMain.CharaAttr.Kuma)
                {
                    toggleKuma.isOn = true;
                }
                else
                {
                    toggleKuma.isOn = false;
                }
                if ((value & AppMain.CharaAttr.Kokuma) == AppMain.CharaAttr.Kokuma)
                {
                    toggleKoKuma.isOn = true;
                }
                else
                {
                    toggleKoKuma.isOn = false;
                }
                if ((value & AppMain.CharaAttr.Tori) == AppMain.CharaAttr.Tori)
                {
                    toggleTori.isOn = true;
                }
                else
                {
                    toggleTori.isOn = false;
                }
                if ((value & AppMain.CharaAttr.Special) == AppMain.CharaAttr.Special)
                {
                    toggleSpecial.isOn = true;
                }
                else
                {
                    toggleSpecial.isOn = false;
                }
                if ((value & AppMain.CharaAttr.SpecialPresent) == AppMain.CharaAttr.SpecialPresent)
                {
                    toggleSpecialPresent.isOn = true;
                }
                else
                {
                    toggleSpecialPresent.isOn = false;
                }
            }
        }

        /// <summary>
        /// ソートオーダーフィルター
        /// </summary>
        private GalleryController.SortOrder _sortOrder;
        /// <summary>
        /// ソートオーダー
        /// </summary>
        public GalleryController.SortOrder SortOrder
        {
            get
            {
                return _sortOrder;
            }
            set
            {
                _sortOrder = value;

                // Only the toggle matching the new order is switched on; the other two are not
                // changed here.
                if (value == 0)
                {
                    toggleNew.isOn = true;
                }
                else if (value == GalleryController.SortOrder.Old)
                {
                    toggleOld.isOn = true;
                }
                else if (value == GalleryController.SortOrder.Theme)
                {
                    toggleTheme.isOn = true;
                }
            }
        }
        #endregion State
        #region MonoBehaviour
        private void Start()
        {
            // Restores the select-all toggle from the value kept across openings.
            toggleAllTheme.isOn = toggleAllGalleryItems;

            // Themes are listed by name with the 『 and 』 brackets trimmed from both ends, so 『A』
            // sorts as A. Names are compared through CultureInfoCompare with the ja-JP culture and
            // IgnoreWidth.
            var ci = new CultureInfo("ja-JP");
            var com = new CultureInfoCompare(ci, CompareOptions.IgnoreWidth);
            var galleryList = SingletonMonoBehaviour<Core>.I.App.master.gallerys.OrderBy(g => g.name.Trim('『').Trim('』'), com).ToList();
            // The current time is read once, so every gallery is checked for expiry against the
            // same moment.
            DateTime time = DateTime.Now;
            itemPrefab.gameObject.SetActive(true);
            foreach (Gallery gallery in galleryList)
            {
                // Expired galleries get no item, and any earlier entry for them in filterItems is
                // left untouched.
                if (gallery.IsExpired(time))
                {
                    continue;
                }
                var obj = itemPrefab.gameObject.Instantiate().GetComponent<UI_DialogGalleryFilterItem>();
                // New themes default to on. A theme already in filterItems keeps the on state of
                // its previous item, so choices survive reopening the dialog.
                bool toggle = true;
                if (filterItems.ContainsKey(gallery.id))
                {
                    toggle = filterItems[gallery.id].GetToggle().isOn;
                }
                obj.Initialize(gallery, toggle);
                // Clones sit beside the template under its parent; false keeps their local layout
                // rather than their world position.
                obj.transform.SetParent(itemPrefab.transform.parent, false);

                obj.ValueChangedAsObservable().Subscribe(currentItem =>
                {
                });
                // The entry is added or overwritten, so each gallery id maps to the newest item.
                if (!filterItems.ContainsKey(gallery.id))
                {
                    filterItems.Add(gallery.id, obj);
                }
                else
                {
                    filterItems[gallery.id] = obj;
                }
            }
            itemPrefab.gameObject.SetActive(false);
        }
        #endregion MonoBehaviour
        #region Public Method

        /// <summary>
        /// フィルター状態の切り替え
        /// </summary>
        /// <param name="toggle"></param>
        public void OnFilterStateClick(Toggle toggle)
        {
            GalleryController.FilterState fs;
            // Only the two completion toggles are handled; any other toggle returns without a
            // change.
            if (toggle == toggleComplete)
            {
                fs = GalleryController.FilterState.Complete;
            }
            else if (toggle == toggleUnComplete)
            {
                fs = GalleryController.FilterState.UnComplete;
            }
            else
            {
                return;
            }
            // Sets or clears just this flag through the FilterState setter. For example, Complete
            // with UnComplete switched on gives Complete | UnComplete.
            if (toggle.isOn)
            {
                FilterState |= fs;
            }
            else
            {
                FilterState &= ~fs;
            }
        }

        /// <summary>
        /// ソートオーダーの切り替え
        /// </summary>
        /// <param name="toggle"></param>
        public void OnSortOrderClick(Toggle toggle)
        {
            // Acts only when the clicked toggle is on; a toggle being switched off leaves
            // SortOrder unchanged.
            if (toggle == toggleNew && toggle.isOn)
            {
                SortOrder = GalleryController.SortOrder.New;
            }
            else if (toggle == toggleOld && toggle.isOn)
            {
                SortOrder = GalleryController.SortOrder.Old;
            }
            else if (toggle == toggleTheme && toggle.isOn)
            {
                SortOrder = GalleryController.SortOrder.Theme;
            }
        }

        /// <summary>
        /// アトリビュートの切り替え
        /// </summary>
        /// <param name="toggle"></param>
        public void OnFilterClick(Toggle toggle)
        {
            AppMain.CharaAttr attr;
            // Maps the clicked toggle to its attribute bit; an unknown toggle returns with no
            // change.
            if (toggle == toggleKuma)
            {
                attr = AppMain.CharaAttr.Kuma;
            }
            else if (toggle == toggleKoKuma)
            {
                attr = AppMain.CharaAttr.Kokuma;
            }
            else if (toggle == toggleTori)
            {
                attr = AppMain.CharaAttr.Tori;
            }
            else if (toggle == toggleSpecial)
            {
                attr = AppMain.CharaAttr.Special;
            }
            else if (toggle == toggleSpecialPresent)
            {
                attr = AppMain.CharaAttr.SpecialPresent;
            }
            else
            {
                return;
            }
            // Adds or removes only that bit, so other attributes stay as they were. The setter
            // then resyncs all five toggles.
            if (toggle.isOn)
            {
                CharaAttr |= attr;
            }
            else
            {
                CharaAttr &= ~attr;
            }
        }

        /// <summary>
        /// フィルター決定ボタンクリック
        /// </summary>
        public void OnOkClick()
        {
            // The callback receives the dialog itself and reads the chosen settings before Close
            // runs.
            if (OnFilter != null)
            {
                OnFilter(this);
            }
            Close();
        }

        /// <summary>
        /// テーマフィルタ全選択ボタンクリック
        /// </summary>
        /// <param name="toggle"></param>
        public void OnToggleAllClick(Toggle toggle)
        {
            // Remembered so the next Start shows the same select-all state.
            toggleAllGalleryItems = toggle.isOn;
            // Every theme item's toggle is set to the select-all state.
            foreach (var item in filterItems)
            {
                item.Value.GetToggle().isOn = toggle.isOn;
            }
        }
        #endregion public Method
    }
}
