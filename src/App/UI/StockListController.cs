/*
 * A Unity screen that shows the user's stock on three tabs: toys, presents and snacks. Start
 * counts how many copies of each present are on display in the room, loads the
 * present-to-character map, builds the snack rows once, and then opens the toy tab. The toy and
 * present tabs share one pattern: filterStockList fills fillterList with indices into the user's
 * ToyList or PresentList, and the scroll view's OnChanged callback maps each row position through
 * that list to fill the row. selectedListIndex is an index into the underlying list, with -1
 * meaning nothing is selected. It drives the take and put buttons, the handoff to the Home scene
 * and the take actions, while Update handles the device back button and keeps the present detail
 * buttons in step with the paged view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static App.System.User;
using App.Entity;
using Cymemex.Library;

/// <summary>
/// 在庫リスト画面
/// </summary>
namespace App.UI {
    /// <summary>
    /// 持ちモノ管理
    /// </summary>
	public class StockListController : MonoBehaviour {

        #region Reference variables

        /// <summary>
        /// プレゼントをしまったダイアログ
        /// </summary>
        [SerializeField]
        [Header("Private Reference")]
        private UI_DialogOk takePresentDialog = null;

        /// <summary>
        /// オモチャをしまうダイアログ
        /// </summary>
        [SerializeField]
        private UI_DialogTakeToy takeToyDialog = null;

        /// <summary>
        /// オモチャをしまう確認ダイアログ
        /// </summary>
        [SerializeField]
        private UI_DialogTakeToyConfirm takeToyConfirmDialog = null;

        /// <summary>
        /// 部屋で使用しているオモチャのオブジェクト一覧
        /// </summary>
        [SerializeField]
        private GameObject[] roomToys = null;

        /// <summary>
        /// 部屋で使用しているオモチャの画像一覧
        /// </summary>
        [SerializeField]
        private Image[] imageRoomToys = null;

        /// <summary>
        /// 部屋で使用しているオモチャの未入荷画像一覧
        /// </summary>
        [SerializeField]
        private Image[] imageRoomToyNothings = null;

        /// <summary>
        /// オモチャ一覧UI情報
        /// </summary>
        [SerializeField]
        private StockListUI toyUI = null;

        /// <summary>
        /// プレゼント一覧UI情報
        /// </summary>
        [SerializeField]
        private StockListUI presentUI = null;

        /// <summary>
        /// おやつ一覧UI情報
        /// </summary>
        [SerializeField]
        private StockListUI snackUI = null;

        /// <summary>
        /// おやつリスト
        /// </summary>
        [SerializeField]
        private GameObject objSnackList = null;

        /// <summary>
        /// おやつ一覧アイテムオリジナル
        /// </summary>
        [SerializeField]
        private UI_SnackStockItem snackItemOriginal = null;

        /// <summary>
        /// プレゼント詳細表示オブジェクト
        /// </summary>
        [SerializeField]
        private GameObject objStockListDetail = null;

        /// <summary>
        /// プレゼント詳細スクロールビュー
        /// </summary>
        [SerializeField]
        private UI_ScrollExt scrStockListPresentDetailList = null;

        /// <summary>
        /// プレゼント詳細スクロールビュー
        /// </summary>
        [SerializeField]
        private UI_ScrollPageSnap scrPageSnap = null;

        /// <summary>
        /// プレゼント詳細画面の受け取るボタン
        /// </summary>
        [SerializeField]
        private UnityEngine.UI.Button buttonTakeDetail = null;

        /// <summary>
        /// プレゼント詳細画面の飾るボタン
        /// </summary>
        [SerializeField]
        private UnityEngine.UI.Button buttonPutDetail = null;

        /// <summary>
        /// 詳細画面表示フラグ
        /// </summary>
        private bool isDetail = false;

        /// <summary>
        /// おもちゃのふるいわけダイアログ
        /// </summary>
        [SerializeField]
        private UI_DialogToyFilter DialogToyFilter = null;

        /// <summary>
        /// プレゼントのふるいわけダイアログ
        /// </summary>
        [SerializeField]
        private UI_DialogPresentFilter DialogPresentFilter = null;

        /// <summary>
        /// ?ボタン
        /// </summary>
        [SerializeField]
        private UnityEngine.UI.Button buttonInfo = null;

        /// <summary>
        /// 情報種別
        /// </summary>
        private int infoType;

        /// <summary>
        /// おやつ一覧と解説の切り替え
        /// </summary>
        [SerializeField]
        private GameObject objSwitchSnackList = null;

        /// <summary>
        /// おやつ一覧と解説の切り替え
        /// </summary>
        [SerializeField]
        private GameObject objSwitchSnackExplain = null;

        /// <summary>
        /// おやつ一覧切り替えボタン
        /// </summary>
        [SerializeField]
        private UnityEngine.UI.Button buttonSwitchSnackList = null;

        /// <summary>
        /// おやつ解説切り替えボタン
        /// </summary>
        [SerializeField]
        private UnityEngine.UI.Button buttonSwitchSnackExplain = null;

        /// <summary>
        /// ホームボタン
        /// </summary>
        [SerializeField]
        private UnityEngine.UI.Button buttonHome = null;

        /// <summary>
        /// 戻るボタン
        /// </summary>
        [SerializeField]
        private UnityEngine.UI.Button buttonBack = null;

        /// <summary>
        /// 準備中インフォアニメ
        /// </summary>
        [SerializeField]
        private DoTweenController tweenPreparationInfo = null;

        /// <summary>
        /// StockListUI情報
        /// </summary>
        [Serializable]
        private class StockListUI {
            /// <summary>
            /// InitializeList reads only controlPanel from snackUI; the scroll view, template and
            /// buttons are used only for the toy and present tabs.
            /// </summary>
            public ScrollRect scrollView;
            public GameObject controlPanel;
            /// <summary>
            /// The row template is a child of the scroll view, so SetInfoType compares against it
            /// to leave it unchanged.
            /// </summary>
            public GameObject itemOriginal;
            public UnityEngine.UI.Button btnTake;
            public UnityEngine.UI.Button btnPut;
        }
        /// <summary>
        /// 選択中アイテム
        /// </summary>
        private int selectedListIndex { get; set; }

        /// <summary>
        /// 現在のUI情報
        /// </summary>
        private StockListUI currentUI { get; set; }

        /// <summary>
        /// おもちゃ一覧のフィルタカテゴリ
        /// </summary>
        private AppMain.CharaAttr toyItemCategory { get; set; }

        /// <summary>
        /// プレゼント一覧のフィルタカテゴリ
        /// </summary>
        private AppMain.CharaAttr presentItemCategory { get; set; }

        /// <summary>
        /// フィルター用
        /// </summary>
        private List<int> fillterList { get; set; }

        /// <summary>
        /// プレゼントのカテゴリ
        /// </summary>
        private Dictionary<int,AppMain.CharaAttr> presentCategory { get; set; }

        /// <summary>
        /// ディスプレイ中のプレゼントリスト
        /// </summary>
        private Dictionary<int,int> displayPresentIdList { get; set;}

        #endregion

        #region Unity event handling
        // Use this for initialization
        void Awake()
        {
            // -1 marks "no selection"; SelectStockListItem and TakeToy check for values of 0 or
            // more before using it as a list index.
            selectedListIndex = -1;
        }

        // Use this for initialization
        void Start () {
            SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.PlayBgm(AppMain.Bgm.Home);

            // Maps each PresentList index to the number of its copies on display in the room,
            // starting at 0 for every index so later lookups by any valid index find a key.
            this.displayPresentIdList = new Dictionary<int, int>();
            for (int i = 0; i < SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.PresentList.Count; i++) {
                displayPresentIdList.Add(i,0);
            }
            List<DisplayPresent> displayPresents = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.room.displayPresents;
            // Display entries whose presentListIndex is not a key are skipped. For example, three
            // presents with displayed indices [2, 2, 0] give {0:1, 1:0, 2:2}.
            for (int i = 0; i < displayPresents.Count; i++) {
                int id = displayPresents[i].presentListIndex;
                if (displayPresentIdList.ContainsKey(id)) {
                    displayPresentIdList[id]++;
                }
            }

            Dictionary<int,object> presentCategoryMst = AppUtil.GetPresentSubMasterData();
            // The sub-master entry under key 1 is cast to the present-id to character-attribute
            // map that the present filter, the rows and the detail pages all read; any other type
            // there throws at this cast.
            this.presentCategory = (Dictionary<int,AppMain.CharaAttr>)presentCategoryMst[1];

            // Snack rows are built only here, so switching to the snack tab later only shows and
            // hides them and does not refresh stock counts.
            InitializeSnackList();

            // Both filters start at None, which filterStockList treats as "show everything".
            toyItemCategory = AppMain.CharaAttr.None;
            presentItemCategory = AppMain.CharaAttr.None;
            // Sets isDetail to false and hides the detail panel, so Update does not read the
            // page-snap index before a detail view is opened.
            ShowDetail (false);
            // currentUI must be non-null before InitializeList, because that method first hides
            // the outgoing tab through currentUI; starting from presentUI hides the present tab
            // while the toy tab is shown.
            currentUI = presentUI;
            // infoType is set before InitializeList because the toy tab path passes it to
            // SetInfoType and to every row it fills.
            infoType = 1;
            InitializeList (toyUI);
            SetSwitchSnack(0);
        }
		
		// Update is called once per frame
		void Update () {
			// The back key is forwarded only when no dialog is on top, which leaves the key to the
			// open dialog.
			if (App.System.BackButtonController.BackButtonDown()){
				UI_Dialog topDlg = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.dialogManager.GetTopDialog();
				if (topDlg == null) {
					OnTerminalBackButtonClick();
				}
			}
            // While the present detail is open, the selection follows the snapped page every
            // frame. The detail list covers the whole PresentList, so the page index is used
            // directly as a PresentList index.
            if (currentUI == presentUI && isDetail) {
                selectedListIndex = scrPageSnap.GetIndex();
                // Take needs at least one copy on display. Put needs more copies owned than
                // displayed: owning 3 with 1 on display enables both, and owning 1 with 1 on
                // display enables only take.
                buttonTakeDetail.interactable = displayPresentIdList[selectedListIndex] > 0;
                buttonPutDetail.interactable = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.PresentList[selectedListIndex].num > displayPresentIdList[selectedListIndex];
            }
		}
        #endregion

        #region Method

        /// <summary>
        /// 一覧初期化
        /// </summary>
        private void InitializeList(StockListUI newListUI)
        {
            // Hides the outgoing tab. The snack tab has no scroll view of its own and hides
            // objSnackList instead.
            currentUI.controlPanel.SetActive(false);
            if (currentUI != snackUI) {
                currentUI.scrollView.gameObject.SetActive(false);
                currentUI.scrollView.horizontalScrollbar.gameObject.SetActive(false);
            } else {
                objSnackList.SetActive(false);
            }

            // The incoming tab always starts with no selection and with both action buttons
            // disabled, even if the same tab is chosen again.
            currentUI = newListUI;
            currentUI.controlPanel.SetActive(true);
            if (currentUI != snackUI) {
                currentUI.scrollView.horizontalScrollbar.gameObject.SetActive(true);
                currentUI.btnTake.interactable = false;
                currentUI.btnPut.interactable = false;
                selectedListIndex = -1;
                // The list initializer rebuilds fillterList and reloads the rows before the scroll
                // view is made visible.
                if (currentUI == toyUI) {
                    InitilaizeToyList();
                }
                else {
                    InitializePresentList();
                }
                currentUI.scrollView.gameObject.SetActive(true);
            } else {
                objSnackList.SetActive(true);
            }
        }

        /// <summary>
        /// おもちゃ一覧初期化
        /// </summary>
        private void InitilaizeToyList()
        {
            // The toy row callback is assigned before filterStockList calls Initialize and Reload,
            // so the scroll view uses it when it is rebuilt.
            currentUI.scrollView.GetComponent<UI_ScrollExt>().OnChanged = InitializeToyItem;
            filterStockList(toyItemCategory);
            // Reapplies the current info mode to the toy rows that already exist under the scroll
            // view.
            SetInfoType(infoType);
            InitilaizeRoomToy();
        }

        /// <summary>
        /// おもちゃ一覧アイテム初期化
        /// </summary>
        private void InitializeToyItem(int index, GameObject obj)
        {
            // index is a position in the filtered list. For example, if the filter kept [0, 3, 5],
            // row 1 shows ToyList[3].
            int itemListIndex = fillterList[index];
            UI_ToyItem item = obj.GetComponent<UI_ToyItem>();
            item.listIdx = itemListIndex;

            // The row receives the owned count and the number of play areas now holding this
            // ToyList entry.
            item.setNum(SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.ToyList[itemListIndex].num, countUsedNum(itemListIndex));

            Toy m = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.master.toys[SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.ToyList[itemListIndex].toyId];
			item.Name = m.name;
			item.Info = this.infoType;
            item.CharaAttr = AppUtil.GetCharaAttr(m);
            item.Time = AppUtil.GetPlayAreaStrokeTimeTotal(m);

            item.New = false;
            // Kuma toys are always available. Kokuma toys need RoomLevel 2 or more, and all others
            // need 3 or more. For example, at RoomLevel 2 a Tori toy is marked as in preparation.
            // The Kuma bit is tested first, so a toy that carries both Kuma and Kokuma is never
            // marked.
            if((item.CharaAttr & AppMain.CharaAttr.Kuma) == AppMain.CharaAttr.Kuma) {
                item.Preparation = false;
            }
            else if((item.CharaAttr & AppMain.CharaAttr.Kokuma) == AppMain.CharaAttr.Kokuma) {
                item.Preparation = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.RoomLevel<2;
            }
            else {
                item.Preparation = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.RoomLevel<3;
            }
            // The selection is compared by underlying list index, so the highlight still lands on
            // the right item when rows are reused or the filter changes.
            item.Selected = (item.listIdx == selectedListIndex);

            // The thumbnail arrives through the callback, which sets the sprite of this row object
            // whenever the load completes.
            SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.assetBundleController.LoadToyThumb(SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.ToyList[itemListIndex].toyId,
                delegate (Sprite s){
                    item.imageTumb.sprite = s;
                }
            );

		}

        /// <summary>
        /// 使用中の在庫オモチャアイテム数
        /// </summary>
        int countUsedNum(int toyListIndex)
        {
            // Counts how many play areas refer to this ToyList index. A toy owned twice and placed
            // in two areas gives 2, and an unplaced toy gives 0.
            int usedNum = 0;
            for(int i = 0; i < SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.room.playArea.Length; i++) {
                if(SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.room.playArea[i].toyListIndex == toyListIndex) {
                    usedNum++;
                }
            }
            return usedNum;
        }

        /// <summary>
        /// 部屋に使用中のオモチャ初期化
        /// </summary>
        private void InitilaizeRoomToy()
        {
            // Room slots 2 and 1 are hidden below RoomLevel 3 and 2, which matches the level rule
            // used for the Preparation flag.
            if (SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.RoomLevel < 3) {
                roomToys[2].SetActive(false);
            }
            if (SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.RoomLevel < 2) {
                roomToys[1].SetActive(false);
            }

            // Each play area index is used as the room slot index; a toyListIndex of -1 marks an
            // empty area.
            for (int i = 0; i < SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.room.playArea.Length; i++) {
                if (SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.room.playArea[i].toyListIndex != -1) {
                    Debug.Log("部屋にオモチャ有り" + SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.room.playArea[i].toyListIndex);
                    SetRoomToy(true, i, SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.room.playArea[i].toyListIndex);
                } else {
                    Debug.Log("部屋にオモチャ無し");
                    SetRoomToy(false, i);
                }
            }
        }

        /// <summary>
        /// 部屋に使用中のオモチャ設定
        /// </summary>
        private void SetRoomToy(bool isPut, int charaIdx, int listIdx=-1)
        {
            // Play areas without a matching slot image are skipped. The placeholder array is
            // indexed with the same index, so it is expected to be at least as long.
            if(imageRoomToys.Length <= charaIdx) {
                return;
            }

            // A placed toy loads its thumbnail into the slot and hides the placeholder. An empty
            // area or a missing index hides the slot image and shows the placeholder.
            if (isPut && listIdx!=-1) {
                Toy toy = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.master.toys[SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.ToyList[listIdx].toyId];
                SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.assetBundleController.LoadToyThumb(toy.id, delegate (Sprite s) {
                    imageRoomToys[charaIdx].sprite = s;
                });
                imageRoomToyNothings[charaIdx].gameObject.SetActive(false);
            }
            else {
                imageRoomToys[charaIdx].gameObject.SetActive(false);
                imageRoomToyNothings[charaIdx].gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// プレゼント一覧初期化
        /// </summary>
        private void InitializePresentList()
        {
            // As with toys, the callback is set before filterStockList reloads the view. The
            // present tab has no info mode and no room slots to refresh.
            currentUI.scrollView.GetComponent<UI_ScrollExt>().OnChanged = InitializePresentItem;
            filterStockList (presentItemCategory);
        }

        /// <summary>
        /// プレゼント一覧アイテム初期化
        /// </summary>
        private void InitializePresentItem(int index, GameObject obj)
        {
            int itemListIndex = fillterList[index];
            UI_PresentItem item = obj.GetComponent<UI_PresentItem>();
            item.listIdx = itemListIndex;

            // The row receives the owned count and the number on display, taken from the count map
            // built in Start and updated by TakePresent.
            item.setNum(SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.PresentList[item.listIdx].num, displayPresentIdList[item.listIdx]);

            Present m = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.master.presents[SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.PresentList[item.listIdx].presentId];
            // A present whose id is not in the category map is shown with the None attribute.
            item.CharaAttr = AppMain.CharaAttr.None;
            if (presentCategory.ContainsKey(m.id)) {
                item.CharaAttr = presentCategory[m.id];
            }

			item.Selected = (item.listIdx == selectedListIndex);

            //画像ロード
            item.imageTumb.sprite = null;
            // The sprite was cleared just above so that a reused row does not keep the previous
            // present's image while this load is pending.
            SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.assetBundleController.LoadPresentThumb(SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.PresentList[item.listIdx].presentId,
                delegate (Sprite s) {
                    item.imageTumb.sprite = s;
                }
            );
        }

        /// <summary>
        /// おやつ一覧初期化
        /// </summary>
        private void InitializeSnackList()
        {
            // The template is switched on while it is cloned so the copies start active, and it is
            // switched off again at the end so it never shows as a row.
            snackItemOriginal.gameObject.SetActive (true);
            for (int i = 0; i < SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.master.snacks.Count; i++) {
                Snack m = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.master.snacks.GetByIndex(i);
                // Known SnackCategory values are mapped to the matching CharaAttr flag. Any other
                // value keeps the raw attr cast directly to CharaAttr.
                AppMain.CharaAttr attr = (AppMain.CharaAttr)m.attr;
                switch ((ShopController.SnackCategory)m.attr) {
                case ShopController.SnackCategory.Kuma:
                    attr = AppMain.CharaAttr.Kuma;
                    break;
                case ShopController.SnackCategory.Kokuma:
                    attr = AppMain.CharaAttr.Kokuma;
                    break;
                case ShopController.SnackCategory.Tori:
                    attr = AppMain.CharaAttr.Tori;
                    break;
                case ShopController.SnackCategory.Special:
                    attr = AppMain.CharaAttr.Special;
                    break;
                default:
                    break;
                }

                // && binds tighter than ||, so a snack is skipped when it is special and the user
                // has none, when it is Kokuma below RoomLevel 2, or when it is Tori below
                // RoomLevel 3. For example, at RoomLevel 2 a Tori snack is not listed.
                if ((attr & AppMain.CharaAttr.Special) != 0 && !SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.ExistsSnack(m.id) ||
                    ((attr & AppMain.CharaAttr.Kokuma) != 0 && SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.RoomLevel < 2) ||
                    ((attr & AppMain.CharaAttr.Tori) != 0 && SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.RoomLevel < 3)
                    ) {
                    continue;
                }
                // Each copy is placed under the template's parent, which keeps the list's layout,
                // and false keeps the template's local transform values.
                UI_SnackStockItem o = GameObjectExtensions.Instantiate(snackItemOriginal.gameObject).GetComponent<UI_SnackStockItem>();
                o.transform.SetParent(snackItemOriginal.transform.parent, false);

                int stock = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.GetSnackNum(m.id);
                o.Name = m.name;
                o.CharaAttr = attr;
                o.Stock = stock;
                // Have is true only when the stock count is above zero, so snacks with no stock
                // are still listed.
                o.Have = stock > 0;

                SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.assetBundleController.LoadSnackThumb(m.id,
                    delegate (Sprite s) {
                        o.Thumb.sprite = s;
                    }
                );
            }
            snackItemOriginal.gameObject.SetActive (false);
        }

        /// <summary>
        /// おもちゃ一覧ボタン押下
        /// </summary>
        public void OnToyListButtonClick()
        {
            // The three tab buttons all go through InitializeList, which resets the selection on
            // each switch.
            InitializeList (toyUI);
        }

        /// <summary>
        /// プレゼント一覧ボタン押下
        /// </summary>
        public void OnPresentListButtonClick()
        {
            InitializeList (presentUI);
        }

        /// <summary>
        /// おやつ一覧ボタン押下
        /// </summary>
        public void OnSnackListButtonClick()
        {
            InitializeList (snackUI);
        }

        /// <summary>
        /// フィルタボタン押下
        /// </summary>
        public void OnButtonStockListFilterClick()
        {
            // Snacks have no filter, so the button does nothing on the snack tab.
            if(currentUI == snackUI) {
                return;
            }

			if (currentUI == toyUI) {
				// The dialog opens with the tab's current category. OnFilter saves the new choice
				// and filters again. Each tab keeps its own category, so returning to a tab
				// reapplies its last filter.
				UI_DialogToyFilter dlg = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.OpenDialog<UI_DialogToyFilter> (DialogToyFilter);
				dlg.CharaAttr = toyItemCategory;
				dlg.OnFilter = delegate(UI_DialogToyFilter dlgobj) {
					toyItemCategory = dlgobj.CharaAttr;
					filterStockList (toyItemCategory);
				};
			} else {
				UI_DialogPresentFilter dlg = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.OpenDialog<UI_DialogPresentFilter> (DialogPresentFilter);
				dlg.CharaAttr = presentItemCategory;
				dlg.OnFilter = delegate(UI_DialogPresentFilter dlgobj) {
					presentItemCategory = dlgobj.CharaAttr;
					filterStockList (presentItemCategory);
				};
			}
        }

        /// <summary>
        /// リストフィルタ
        /// </summary>
        void filterStockList(AppMain.CharaAttr category)
        {
            // Rebuilds fillterList for the current tab and resizes the scroll view. The snack tab
            // is left unchanged.
            if(currentUI == snackUI) {
                return;
            }

            if (currentUI == toyUI) {
				List<ToyItem> stockList = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.ToyList;
				fillterList = new List<int> ();
				for (int i = 0; i < stockList.Count; i++) {
					// A None category keeps every index. Otherwise each enum value is tested, and
					// an item is kept once any flag is shared by the category and the item. For
					// example, the category Kuma|Tori keeps a Tori toy at the Tori value. The
					// break stops the same index from being added twice.
					if(category != AppMain.CharaAttr.None) {
						foreach(AppMain.CharaAttr attr in Enum.GetValues(typeof(AppMain.CharaAttr))) {
							if((category & attr) != AppMain.CharaAttr.None) {
								Toy m = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.master.toys [stockList [i].toyId];
								if ((AppUtil.GetCharaAttr (m) & attr) != AppMain.CharaAttr.None) {
									fillterList.Add (i);
									break;
								}
							}
						}
					}else {
						fillterList.Add (i);
					}
				}
			} else {
				List<PresentItem> stockList = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.PresentList;
				fillterList = new List<int> ();
				for (int i = 0; i < stockList.Count; i++) {
					if(category != AppMain.CharaAttr.None) {
						PresentItem item = stockList[i];
						foreach(AppMain.CharaAttr attr in Enum.GetValues(typeof(AppMain.CharaAttr))) {
							// With a filter set, a present whose id is missing from the category
							// map never matches and is dropped.
							if((category & attr) != AppMain.CharaAttr.None && presentCategory.ContainsKey(item.presentId) && (presentCategory[item.presentId]&attr)!=AppMain.CharaAttr.None) {
								fillterList.Add (i);
								break;
							}
						}
					}else {
						fillterList.Add (i);
					}
				}
			}
            // Resizes the scroll view to the filtered count before reloading, so a filter that
            // matches nothing gives an empty list.
            currentUI.scrollView.GetComponent<UI_ScrollExt>().Initialize(fillterList.Count);
            currentUI.scrollView.GetComponent<UI_ScrollExt>().Reload();
        }

        /// <summary>
        /// 情報切り替えボタン押下
        /// </summary>
        public void OnButtonStockListSwitchClick()
        {
            if (currentUI == toyUI) {
                // Flips the sign of the mode (1 → -1 → 1) and applies it, but only on the toy tab.
                SetInfoType(infoType*-1);
            }
        }

        /// <summary>
        /// 情報種別をセット
        /// </summary>
        void SetInfoType(int type)
        {
            infoType = type;

            // Only rows that already exist under the scroll view are updated here; rows filled
            // later get the mode from InitializeToyItem.
            UI_ToyItem[] itemList = currentUI.scrollView.gameObject.GetComponentsInChildren<UI_ToyItem> ();
            foreach(UI_ToyItem item in itemList) {
                if (item.gameObject != currentUI.itemOriginal) {
                    item.Info = infoType;
                }
            }
        }

        /// <summary>
        /// おやつ一覧と解説の切り替えボタン押下
        /// </summary>
        public void OnSwitchSnackButtonClick(int type)
        {
            SetSwitchSnack(type);
        }

        /// <summary>
        /// おやつ一覧と解説の切り替え
        /// </summary>
        /// <param name="type">0:一覧、1:解説</param>
        public void SetSwitchSnack(int type)
        {
            // Any type other than 1 shows the list. In each state the visible button is the one
            // that switches to the other view.
            if (type != 1) {
                objSwitchSnackList.SetActive (true);
                buttonSwitchSnackExplain.gameObject.SetActive(true);
                objSwitchSnackExplain.SetActive (false);
                buttonSwitchSnackList.gameObject.SetActive(false);
            } else {
                objSwitchSnackList.SetActive (false);
                buttonSwitchSnackExplain.gameObject.SetActive(false);
                objSwitchSnackExplain.SetActive (true);
                buttonSwitchSnackList.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// 準備中インフォボタン押下
        /// </summary>
        public void OnButtonPreparationClick(GameObject obj)
        {
            // Moves the info tween to the tapped object's position, raised by 48 on the y axis,
            // before playing it.
            tweenPreparationInfo.gameObject.transform.position = obj.transform.position + new UnityEngine.Vector3(0,48,0);
            tweenPreparationInfo.Play();
        }


        /// <summary>
        /// アイテム選択
        /// </summary>
        public void OnItemClick (UI_StockListItem obj)
        {
            SelectStockListItem (obj);
        }

        /// <summary>
        /// おもちゃ・プレゼント・おやつアイテム選択
        /// </summary>
        public void SelectStockListItem (UI_StockListItem obj,bool isSelect=true)
        {
            // Snack rows cannot be selected.
            if(currentUI == snackUI) {
                return;
            }

            UI_ScrollExt scroll = currentUI.scrollView.GetComponent<UI_ScrollExt> ();
            // Clears the old selection and reloads the rows so the previous highlight is redrawn
            // as unselected before the new one is set.
            if (selectedListIndex >= 0) {
                selectedListIndex = -1;
                scroll.Reload ();
            }
            // The row's position in the scroll view is mapped through fillterList to the
            // underlying list index.
            int selectedIndex = fillterList[scroll.GetIndex(obj.gameObject)];
            if (selectedListIndex != selectedIndex) {
                selectedListIndex = selectedIndex;
                obj.Selected = true;
                // Buttons are enabled from the row's own counts. For example, num 3 with usedNum 1
                // enables both take and put.
                currentUI.btnTake.interactable = obj.usedNum>0;
                currentUI.btnPut.interactable = (obj.num > obj.usedNum);
            } else {
                selectedListIndex = -1;
                currentUI.btnTake.interactable = false;
                currentUI.btnPut.interactable = false;

            }


        }

        /// <summary>
        /// プレゼント長押し
        /// </summary>
        public void OnPresentItemLongPress (UI_StockListItem obj)
        {
        }

        /// <summary>
        /// 表示詳細の切り替え
        /// </summary>
        /// <param name="fg">詳細を表示するかどうか</param>
        void ShowDetail(bool fg) {
            // The detail list is filled before the panel is activated.
            isDetail = fg;
            if (isDetail) {
                InitializeStockListPresentDetail();
            }
            objStockListDetail.SetActive(isDetail);
        }

        /// <summary>
        /// プレゼント詳細のスクロールビュー初期化
        /// </summary>
        void InitializeStockListPresentDetail() {
            // The detail view covers the whole PresentList and ignores the filter, which is why
            // Update can use the page index directly as a list index.
            scrStockListPresentDetailList.OnChanged = OnStockListPresentDetailItemChanged;

            scrStockListPresentDetailList.Initialize(SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.PresentList.Count);
            scrStockListPresentDetailList.Reload();

            // Opens the detail view on the currently selected present.
            scrStockListPresentDetailList.SetScrollToIndex(selectedListIndex);
        }

        /// <summary>
        /// プレゼント詳細のスクロールビュー変更時の処理
        /// </summary>
        /// <param name="index">インデックス番号</param>
        /// <param name="obj">対象オブジェクト</param>
        public void OnStockListPresentDetailItemChanged(int index, GameObject obj) {
            UI_StockListDetailItem item = obj.GetComponent<UI_StockListDetailItem>();

            // index is used directly as a PresentList index because the detail list is not
            // filtered.
            Present m = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.master.presents[SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.PresentList[index].presentId];
            item.Rarity = m.rare;
            item.CharaAttr = presentCategory[m.id];
            item.Name = m.name;
            item.Description = m.desc;
            //詳細画像初期化
            SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.assetBundleController.LoadPresentDetail(m.id,
                delegate (Sprite s) {
                    item.Thumb.sprite = s;
                }
            );

            // Page numbers are one-based. For example, index 0 of five presents shows as page 1 of
            // 5.
            item.SetPageNo(index + 1, SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.PresentList.Count);
        }

		/// <summary>
		/// 端末「戻る」ボタンを押した時
		/// </summary>
		public void OnTerminalBackButtonClick()
		{
            // The back key presses the on-screen back button while the present detail is open, and
            // the home button otherwise.
            if (currentUI == presentUI && isDetail) {
                AppUtil.EmulateButtonTweenPush(buttonBack);
            }
            else {
                AppUtil.EmulateButtonTweenPush(buttonHome);
            }
        }

        /// <summary>
        /// 戻るボタン押下
        /// </summary>
        public void OnButtonBackClick()
        {
            // Closing the detail also clears isDetail, which stops Update from following the page
            // index.
            ShowDetail(false);
        }

        /// <summary>
        /// おもちゃを飾るボタン押下
        /// </summary>
        public void OnButtonPutToyClick()
        {
            // Passes the state and the selected ToyList index to the Home scene through the shared
            // App object before loading it.
            SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.appState = AppMain.AppState.PutToyFromStock;
            SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.selectedIndex = selectedListIndex;
            SingletonMonoBehaviour<Cymemex.Framework.Core>.I.ChangeScene ("Home");
        }

        /// <summary>
        /// プレゼントを飾るボタン押下
        /// </summary>
        public void OnButtonPutPresentClick()
        {
            PutPresent();
        }

        void PutPresent()
        {
            // Same handoff as for toys, with the present state and the selected PresentList index.
            SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.appState = AppMain.AppState.PutPresentFromStock;
            SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.selectedIndex = selectedListIndex;
            SingletonMonoBehaviour<Cymemex.Framework.Core>.I.ChangeScene ("Home");
        }

        /// <summary>
        /// オモチャをしまうボタン押下
        /// </summary>
        public void OnButtonTakeToyClick()
        {
            // Finds the first play area that holds the selected toy. If none holds it, nothing
            // happens.
            int charaIdx = -1;
            for(int i = 0; i < SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.room.playArea.Length; i++) {
                if(SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.room.playArea[i].toyListIndex == selectedListIndex) {
                    charaIdx = i;
                    break;
                }
            }
            if (charaIdx == -1) {
                return;
            }

            CharacterState state;
            //２体ユニコーンモードだったら
            if(SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.room.playArea[charaIdx].specialPresentId > 0) {
                // The state is built from the first of areas 0 and 1 with a special present, or
                // from area 2 if neither has one. For example, with areas 1 and 2 both special and
                // charaIdx 2, setIndex becomes 1.
                int setIndex = charaIdx;
                if (SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.room.playArea[0].specialPresentId > 0) {
                    setIndex = 0;
                }
                else if (SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.room.playArea[1].specialPresentId > 0) {
                    setIndex = 1;
                }
                else {
                    setIndex = 2;
                }
                state = new CharacterState(SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.room.playArea[setIndex],setIndex);
            }
            else {
                state = new CharacterState(SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.room.playArea[charaIdx],charaIdx);
            }

            // An area that is already past BeforePlay asks for confirmation. The dialog shows the
            // name, attributes and heart level of the area found above, not of setIndex, and
            // TakeToy runs only when the user confirms.
            if (state.State != AppMain.PlayAreaState.BeforePlay) {
                UI_DialogTakeToyConfirm confirmDlg = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.OpenDialog<UI_DialogTakeToyConfirm>(takeToyConfirmDialog);

                Toy m = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.master.toys[SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.ToyList[selectedListIndex].toyId];
                confirmDlg.Name = m.name;
                confirmDlg.CharaAttrMix = AppUtil.GetPlayAreaCharaAttrMix(charaIdx);
                confirmDlg.CharaAttr = AppUtil.GetPlayAreaCharaAttr(charaIdx);
                confirmDlg.HeartLevel = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.room.playArea[charaIdx].heartLevel;

                confirmDlg.SetPlayAreaState(state);

                SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.assetBundleController.LoadToyThumb(SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.ToyList[selectedListIndex].toyId,
                    delegate (Sprite s) {
                        confirmDlg.Thumb.sprite = s;
                    }
                );

                confirmDlg.OnYes = delegate () {
                    Debug.Log("おもちゃをしまう確認OK"+selectedListIndex + ", " + SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.ToyList[selectedListIndex].toyId);
                    TakeToy(charaIdx);
                };
            }
            else {
                // An area still in BeforePlay is cleared without asking.
                TakeToy(charaIdx);
            }
        }

        public void TakeToy(int charaIdx)
        {
            // After the shared take, the rows are reloaded so the used counts refresh, and the
            // buttons are recomputed from the new counts.
            AppUtil.TakeToy(charaIdx);

            currentUI.scrollView.GetComponent<UI_ScrollExt>().Reload();
            if (selectedListIndex >= 0) {
                currentUI.btnTake.interactable = (countUsedNum(selectedListIndex) > 0);
                currentUI.btnPut.interactable = (SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.ToyList[selectedListIndex].num > countUsedNum(selectedListIndex));
            }
            // Refreshes the room slots so the freed area shows its placeholder.
            InitilaizeRoomToy();

            UI_DialogTakeToy dlg = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.OpenDialog<UI_DialogTakeToy>(takeToyDialog);
            // The result dialog takes its attribute from the area that was just cleared.
            dlg.CharaAttr = AppUtil.GetPlayAreaCharaAttr(charaIdx);
        }

        /// <summary>
        /// プレゼントをしまうボタン押下
        /// </summary>
        public void OnButtonTakePresentClick()
        {
            TakePresent ();
            // The notice dialog opens only after the stock data and the buttons have been updated.
            SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.OpenDialog<UI_DialogOk>(takePresentDialog);
        }

        void TakePresent()
        {
            //ディスプレイ中のプレゼントを消す
            List<DisplayPresent> displayPresents = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.room.displayPresents;
            // Removes only the first room display entry for the selected present, so one tap takes
            // back one copy.
            for (int i = 0; i < displayPresents.Count; i++) {
                if (displayPresents[i].presentListIndex == selectedListIndex) {
                    SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.room.displayPresents.Remove(SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.room.displayPresents[i]);
                    break;
                }
            }
            // Keeps the count map in step with the removal. For example, 2 displayed becomes 1,
            // and take stays enabled.
            displayPresentIdList[selectedListIndex]--;

            currentUI.scrollView.GetComponent<UI_ScrollExt>().Reload();
            currentUI.btnTake.interactable = displayPresentIdList[selectedListIndex] > 0;
            currentUI.btnPut.interactable = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.PresentList[selectedListIndex].num > displayPresentIdList[selectedListIndex];
        }

        /// <summary>
        /// Homeボタン押下
        /// </summary>
        public void OnButtonHomeClick()
        {
            // Returns to the Home scene without setting an app state or a selected index.
            SingletonMonoBehaviour<Cymemex.Framework.Core>.Instance.ChangeScene("Home");
        }

        /// <summary>
        /// ショップボタン押下
        /// </summary>
        public void OnButtonShopClick()
        {
            // Opens the Shop scene.
            SingletonMonoBehaviour<Cymemex.Framework.Core>.Instance.ChangeScene("Shop");
        }
        #endregion
	}
}
