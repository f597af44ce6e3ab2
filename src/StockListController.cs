/*
 * Drives the stock screen, which has tabs for toys, presents, snacks, interiors and puzzle
 * presents. Start counts how many of each owned present, interior and puzzle present are placed in
 * the room, restores saved filter settings and opens the toy tab. InitializeList switches tabs.
 * Each list tab fills a virtual scroll view through an OnChanged callback, and filterList maps
 * each visible row to an index in the user's list. selectedListIndex holds that user-list index,
 * or -1 when nothing is selected. Put actions store the selection on App and load the Home scene;
 * take actions remove items from the room and update the counts.
 */
using Cymemex.Framework;
using UnityEngine;
using Cymemex.Library;
using UnityEngine.UI;
using App.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.Linq;
using Framework = Cymemex.Framework.Core;

public class StockListController : MonoBehaviour
{
	/// <summary>
	/// One tab's set of controls. The snack tab uses only controlPanel, because its items live
	/// under objSnackList instead of a scroll view.
	/// </summary>
	[System.Serializable] class StockListUI
	{
		public ScrollRect scrollView;
		public GameObject controlPanel;
		public GameObject itemOriginal;
		public Button btnTake;
		public Button btnPut;
		public Text dontHave;
	}
	[HeaderAttribute("Private Reference")]
	[SerializeField] private App.UI.UI_DialogOk takePresentDialog; 
	[SerializeField] private App.UI.UI_DialogTakeToy takeToyDialog;
	[SerializeField] private App.UI.UI_DialogTakeToyConfirm takeToyConfirmDialog;
	[SerializeField] private App.UI.UI_DialogOk takeInteriorDialog; 
	[SerializeField] private GameObject[] roomToys;
	[SerializeField] private Image[] imageRoomToys;
	[SerializeField] private Image[] imageRoomToyNothings;
	[SerializeField] private StockListUI toyUI;
	[SerializeField] private StockListUI presentUI;
	[SerializeField] private StockListUI snackUI;
	[SerializeField] private StockListUI interiorUI;
	[SerializeField] private StockListUI puzzlePresentUI;
	[SerializeField] private GameObject objSnackList;
	[SerializeField] private App.UI.UI_SnackStockItem snackItemOriginal;
	[SerializeField] private GameObject objStockListDetail;
	[SerializeField] private UI_ScrollExt scrStockListPresentDetailList;
	[SerializeField] private UI_ScrollPageSnap scrPageSnap;
	[SerializeField] private Button buttonTakeDetail;
    [SerializeField] private Button buttonPutDetail;
    /// <summary>
    /// True while the full-screen detail pager is open. Update reads it to keep selectedListIndex
    /// and the detail buttons in step with the current page.
    /// </summary>
    private bool isDetail = false;
	[SerializeField] private App.UI.UI_DialogPresentFilter DialogToyFilter;
	[SerializeField] private App.UI.UI_DialogPresentFilter DialogPresentFilter;
	[SerializeField] private Button buttonInfo;
	/// <summary>
	/// Display mode passed to every toy row. Start sets it to 1, and the switch button flips its
	/// sign, so it moves between 1 and -1.
	/// </summary>
	private int infoType;
	[SerializeField] private GameObject objSwitchSnackList;
	[SerializeField] private GameObject objSwitchSnackExplain;
	[SerializeField] private Button buttonSwitchSnackList;
	[SerializeField] private Button buttonSwitchSnackExplain;
	[SerializeField] private Button buttonHome;
    [SerializeField] private Button buttonBack;
    [SerializeField] private DoTweenController tweenPreparationInfo;
	
	/// <summary>
	/// An index into the full user list of the current tab, not a row number in the filtered view;
	/// -1 means no selection. Row callbacks compare it with item.listIdx to draw the highlight.
	/// </summary>
	private int selectedListIndex { get; set; }
	/// <summary>
	/// Must never be null once Start has run, because InitializeList hides the previous tab's
	/// controls before it shows the new tab.
	/// </summary>
	private StockListUI currentUI { get; set; }

	private List<int> filterList { get; set; } // 絞り込み後Index
	/// <summary>
	/// Maps a present id to its character attribute flags. Presents missing from this map show as
	/// None and never pass a character filter.
	/// </summary>
	private Dictionary<int, AppMain.CharaAttr> presentCategory { get; set; }
	private Dictionary<int, AppMain.CharaAttr> puzzlePresentCategory { get; set; }

	/// <summary>
	/// Maps a user-list index to the number of copies of that item now displayed in the room. Put
	/// stays enabled while the owned count exceeds this number, and take stays enabled while it is
	/// above zero.
	/// </summary>
	private Dictionary<int, int> displayPresentIdList { get; set; }
	private Dictionary<int, int> displayInteriorIdList { get; set; }
	private Dictionary<int, int> displayPuzzlePresentIdList { get; set; }
	
	private App.Entity.Table<App.Entity.Gallery> MasterGallerys {get {return Framework.I.App.master.gallerys;}}
    private App.Entity.Table<App.Entity.Toy> MasterToys {get {return Framework.I.App.master.toys;}}
    private App.Entity.Table<App.Entity.Present> MasterPresents {get {return Framework.I.App.master.presents;}}
    private App.Entity.Table<App.Entity.InteriorItem> MasterInterior {get {return Framework.I.App.master.interiorItem;}}
	private List<App.System.User.ToyItem> UserToys {get {return User.ToyList;}}
	private List<App.System.User.PresentItem> UserPresents {get {return User.PresentList;}}
	private List<App.System.User.InteriorItem> UserInteriors {get {return User.InteriorList;}}
	private App.Entity.Table<App.Entity.PuzzlePresent> MasterPuzzlePresents {get {return Framework.I.App.master.puzzlePresents;}}
	private List<App.System.User.PresentItem> UserPuzzlePresents {get {return User.PuzzlePresentList;}}
	
	private App.System.User User {get {return Framework.I.App.user;}}
	private AppMain App {get {return Framework.I.App;}}

    private App.System.UserTemporary UserTemporary { get { return App.userTemporary; } }

    /// <summary>
    /// Working filter and sort state for each tab. FilterStockList reads it, and the filter dialog
    /// writes it back along with UserTemporary.
    /// </summary>
    private StockListInfo stockListToy = new StockListInfo();
    private StockListInfo stockListPresent = new StockListInfo();
    private StockListInfo stockListInterior = new StockListInfo();
    private StockListInfo stockListPuzzlePresent = new StockListInfo();

    private Dictionary<int, App.UI.UI_DialogGalleryFilterItem> filterToyItems = new Dictionary<int, App.UI.UI_DialogGalleryFilterItem>();
    private Dictionary<int, App.UI.UI_DialogGalleryFilterItem> filterPresentItems = new Dictionary<int, App.UI.UI_DialogGalleryFilterItem>();
    private Dictionary<int, bool> rarityToyToggleStatus = new Dictionary<int, bool>();
    private Dictionary<int, bool> rarityPresentToggleStatus = new Dictionary<int, bool>();
    private Dictionary<int, bool> toyThemeStatus = new Dictionary<int, bool>();
    private Dictionary<int, bool> presentThemeStatus = new Dictionary<int, bool>();
    private bool toggleAllToyItems = true;
    private bool toggleAllPresentItems = true;
    private bool rarityToggle = false;

    void Awake()
    {
        // No row is selected until the user taps one.
        selectedListIndex = -1;
        if (IOSDevice.IsX || AndroidDevice.IsAcpectDouble)
        {
            // On the devices these two flags report, the parent of the room toy images is shifted
            // up by 50 units.
            roomToys[0].transform.parent.GetComponent<RectTransform>().anchoredPosition += new Vector2(0, 50);
        }
    }

    // Use this for initialization
    void Start ()
    {
        // Positions saved in UserTemporary by SaveScrollPosition are restored when each list is
        // built again.
        Debug.Log("temp toyPos: " + UserTemporary.stockListToyPosition);
        Debug.Log("temp presentPos: " + UserTemporary.stockListPresentPosition);

        Framework.I.App.PlayBgm(AppMain.Bgm.Home);
		
		// One key is made for each index of the user's present list, starting from zero. Each room
		// entry then adds one to the count for its index, and indexes with no key are skipped.
		// Example: 3 owned presents, with index 1 shown twice in the room, gives {0:0, 1:2, 2:0}.
		displayPresentIdList = new Dictionary<int, int>();
		for (int i = 0; i < UserPresents.Count; i++) {
			displayPresentIdList.Add(i, 0);
		}
		var displayPresent = User.room.displayPresents;
		for (int j = 0; j < displayPresent.Count; j++) {
			int userPresentIdx = displayPresent[j].presentListIndex;
			if (displayPresentIdList.ContainsKey(userPresentIdx)) {
				displayPresentIdList[userPresentIdx]++;
			}
		}
		
		// Interiors are counted the same way, by their index in the user's interior list.
		displayInteriorIdList = new Dictionary<int, int>();
		for (int i = 0; i < UserInteriors.Count; i++) {
			displayInteriorIdList.Add(i, 0);
		}
		var displayInteriors = User.room.displayInterior;
		for (int j = 0; j < displayInteriors.Count; j++) {
			int userInteriorIdx = displayInteriors[j].presentListIndex;
			if (displayInteriorIdList.ContainsKey(userInteriorIdx)) {
				displayInteriorIdList[userInteriorIdx]++;
			}
		}
		
		presentCategory = AppUtil.GetPresentSubMasterData().category;
		
		// Puzzle presents are counted the same way.
		displayPuzzlePresentIdList = new Dictionary<int, int>();
		for (int i = 0; i < UserPuzzlePresents.Count; i++) {
			displayPuzzlePresentIdList.Add(i, 0);
		}
		var displayPuzzlePresents = User.room.displayPuzzlePresents;
		for (int j = 0; j < displayPuzzlePresents.Count; j++) {
			int userPuzzlePresentIdx = displayPuzzlePresents[j].presentListIndex;
			if (displayPuzzlePresentIdList.ContainsKey(userPuzzlePresentIdx)) {
				displayPuzzlePresentIdList[userPuzzlePresentIdx]++;
			}
		}
		// The puzzle present detail page reads this map, and presents missing from it show as
		// None.
		puzzlePresentCategory = new Dictionary<int, AppMain.CharaAttr>();

        // init snacks
		InitializeSnackList();

        // Six rarity levels, keyed 0 to 5, are set up the first time so the filter dialog has a
        // toggle for each.
        int totalRarity = 6; // default

        //init dictionaries
        if (UserTemporary.stockListToy.rarityToggleStatus.Count == 0)
        {
            for (int num = 0; num < totalRarity; num++)
            {
                UserTemporary.stockListToy.rarityToggleStatus[num] = false;
            }
        }

        if (UserTemporary.stockListPresent.rarityToggleStatus.Count == 0)
        {
            for (int num = 0; num < totalRarity; num++)
            {
                UserTemporary.stockListPresent.rarityToggleStatus[num] = false;
            }
        }

        // The filter state is loaded from UserTemporary, but the sort order comes from the saved
        // preferences.
        stockListToy.Copy(UserTemporary.stockListToy, App.pref.ToySortType);
        stockListPresent.Copy(UserTemporary.stockListPresent, App.pref.PresentSortType);

        // The detail pager starts closed. With false, ShowDetail builds neither pager and only
        // hides the panel.
        ShowDetail(false);
        interiorUI.scrollView.gameObject.SetActive(false);
        puzzlePresentUI.scrollView.gameObject.SetActive(false);
        // presentUI is set as the current tab only so that the InitializeList call below has a
        // previous tab to hide before it opens the toy list.
        currentUI = presentUI;
        interiorUI.scrollView.gameObject.SetActive(false);
        interiorUI.scrollView.horizontalScrollbar.gameObject.SetActive(false);
        infoType = 1;
        InitializeList(toyUI);
	    // Type 0 opens the snack tab on its list view rather than on the explanation.
	    SetSwitchSnack(0);
	}
	
	void Update() {
        // The device back button acts only when no dialog is open, so a back press on an open
        // dialog does not also act on the screen behind it.
        if (global::App.System.BackButtonController.BackButtonDown()) {
            var topDialog = App.dialogManager.GetTopDialog();
            if (topDialog == null) {
                OnTerminalBackButtonClick();
            }
        }
        
        // While a pager is open, the selection follows the page on screen. The take and put
        // buttons are worked out again every frame from that page's counts. Example: 2 owned and 1
        // displayed enables both buttons.
        if (currentUI == presentUI && isDetail) {
			selectedListIndex = scrPageSnap.GetIndex();
			buttonTakeDetail.interactable = displayPresentIdList[selectedListIndex] > 0;
            buttonPutDetail.interactable = UserPresents[selectedListIndex].num > displayPresentIdList[selectedListIndex];
		}
        else if (currentUI == puzzlePresentUI && isDetail)
        {
            selectedListIndex = scrPageSnap.GetIndex();
            buttonTakeDetail.interactable = displayPuzzlePresentIdList[selectedListIndex] > 0;
            buttonPutDetail.interactable = UserPuzzlePresents[selectedListIndex].num > displayPuzzlePresentIdList[selectedListIndex];
        }
    }
	
	/// <summary>
	/// Saves the current tab's scroll index into its own UserTemporary field.
	/// GetCurrentIndexForSave gets the previous value, and a negative result leaves the stored
	/// position as it was. The snack tab has no entry here, so nothing is saved for it.
	/// </summary>
	private void SaveScrollPosition() {
        if (currentUI == toyUI) {
            int stockListPosition = currentUI.scrollView.GetComponent<UI_ScrollExt>().GetCurrentIndexForSave(UserTemporary.stockListToyPosition);
            if (stockListPosition >= 0) {
                UserTemporary.stockListToyPosition = stockListPosition;
            }

        } else if (currentUI == presentUI) {
            int stockListPosition = currentUI.scrollView.GetComponent<UI_ScrollExt>().GetCurrentIndexForSave(UserTemporary.stockListPresentPosition);
            if (stockListPosition >= 0) {
                UserTemporary.stockListPresentPosition = stockListPosition;
            }

        } else if (currentUI == puzzlePresentUI) {
            int stockListPosition = currentUI.scrollView.GetComponent<UI_ScrollExt>().GetCurrentIndexForSave(UserTemporary.stockListPuzzlePresentPosition);
            if (stockListPosition >= 0) {
                UserTemporary.stockListPuzzlePresentPosition = stockListPosition;
            }

        } else if (currentUI == interiorUI) {
            int stockListPosition = currentUI.scrollView.GetComponent<UI_ScrollExt>().GetCurrentIndexForSave(UserTemporary.stockListInteriorPresentPosition);
            if (stockListPosition >= 0) {
                UserTemporary.stockListInteriorPresentPosition = stockListPosition;
            }

        }
		
	}
	/*
	 * Initialize
	 */
	private void InitializeList(StockListUI newListUI) {
		// The old tab's scroll position must be saved before currentUI changes, or it would be
		// written to the new tab's field.
		SaveScrollPosition();
		currentUI.controlPanel.SetActive(false);
		if (currentUI != snackUI) {
			currentUI.scrollView.gameObject.SetActive(false);
			currentUI.scrollView.horizontalScrollbar.gameObject.SetActive(false);
		}
		else {
			objSnackList.SetActive(false);
		}
		
		currentUI = newListUI;
		currentUI.controlPanel.SetActive(true);

        // List tabs start with take and put disabled and with no selection, because
        // selectedListIndex refers to the old tab's user list.
        if (currentUI != snackUI)
        {
            currentUI.scrollView.horizontalScrollbar.gameObject.SetActive(true);
            currentUI.btnTake.interactable = false;
            currentUI.btnPut.interactable = false;

            selectedListIndex = -1;

            if (currentUI == toyUI) {
                InitilaizeToyList();
            }

            else if (currentUI == presentUI) {
                InitializePresentList();
            }

            else if (currentUI == interiorUI) {
                InitializeInteriorList();
            }
			
			else if (currentUI == puzzlePresentUI) {
				InitializePuzzlePresentList();
			}

            // The scroll view is shown only after the list has been rebuilt.
            currentUI.scrollView.gameObject.SetActive(true);
        }
        else {
            objSnackList.SetActive(true);
        }
    }
	
	// ぬいぐるみ系 //
    private void InitilaizeToyList()
    {
        // The row callback is bound before FilterStockList calls Initialize and Reload, so the
        // rows it builds use the toy renderer.
        currentUI.scrollView.GetComponent<UI_ScrollExt>().OnChanged = InitializeToyItem;

        FilterStockList(stockListToy);
		// Toy rows that already exist take on the current info mode. Rows built later get it from
		// InitializeToyItem.
		SetInfoType(infoType);
        InitilaizeRoomToy();
    }

    /// <summary>
    /// The scroll view calls this for each row it shows. The row index goes through filterList to
    /// the user-list index, and the in-use count is the number of play-area slots holding this toy.
    /// </summary>
    private void InitializeToyItem(int index, GameObject obj)
    {
        var realIndex = filterList[index]; //絞り込み前のIndex
        var item = obj.GetComponent<UI_ToyItem>();
        item.listIdx = realIndex;
        item.setNum(UserToys[realIndex].num, countUsedNum(realIndex));
        var toy = MasterToys[UserToys[realIndex].toyId];
        item.Name = toy.name;
        item.Info = infoType;
        item.CharaAttr = AppUtil.GetCharaAttr(toy);
        item.Time = AppUtil.GetPlayAreaStrokeTimeTotal(toy);
        item.New = false;

        // load preparation
        if ((item.CharaAttr & AppMain.CharaAttr.Kuma) == AppMain.CharaAttr.Kuma) {
	        item.Preparation = false;
        }
        else if ((item.CharaAttr & AppMain.CharaAttr.Kokuma) == AppMain.CharaAttr.Kokuma) {
	        item.Preparation = User.RoomLevel < 2;
        }
        else {
	        item.Preparation = User.RoomLevel < 3;
        }
        
        item.Selected = item.listIdx == selectedListIndex;
        
        // The thumbnail is set in a callback, so it may arrive after this method has returned.
        Framework.I.App.assetBundleController.LoadToyThumb(
            UserToys[realIndex].toyId,
            s => item.imageTumb.sprite = s);
    }
    
	/// <summary>
	/// Counts the play-area slots whose toyListIndex equals this index. It gives 0 when the toy is
	/// not placed.
	/// </summary>
	private int countUsedNum(int toyListIndex) {
		int count = 0;
        for (int i = 0; i < User.room.playArea.Length; i++) {
			if (User.room.playArea[i].toyListIndex == toyListIndex) {
				count++;
			}
        }
		return count;
	}
	
	//プレイエリアのオモチャ画像を設定 
	private void InitilaizeRoomToy() {
		// Room toy slots 1 and 2 are hidden until the room reaches level 2 and level 3. The loop
		// below still updates the images for every play-area slot.
		if (User.RoomLevel < 3) {
			roomToys[2].SetActive(false);
		}
		if (User.RoomLevel < 2) {
			roomToys[1].SetActive(false);
		}
		for (int i = 0; i < User.room.playArea.Length; i++) {
			if(User.room.playArea[i].toyListIndex != -1) {
				Debug.Log("部屋にオモチャ有り" + User.room.playArea[i].toyListIndex);
				SetRoomToy(true, i, User.room.playArea[i].toyListIndex);
			}
			else {
				Debug.Log("部屋にオモチャ無し");
				SetRoomToy(false, i);
			}
		}
    }

	/// <summary>
	/// Shows either the toy thumbnail or the empty-slot image for one play-area slot. A slot index
	/// past the end of imageRoomToys is ignored.
	/// </summary>
	private void SetRoomToy(bool isPut, int charaIdx, int listIdx = -1) {
		if (imageRoomToys.Length <= charaIdx) {
			return;
		}
		
		if (isPut && listIdx != -1) {
			var toy = MasterToys[UserToys[listIdx].toyId];
			Framework.I.App.assetBundleController.LoadToyThumb(
			    toy.id,
			    s => imageRoomToys[charaIdx].sprite = s);
			imageRoomToyNothings[charaIdx].gameObject.SetActive(false);
		}
		else {
			imageRoomToys[charaIdx].gameObject.SetActive(false);
			imageRoomToyNothings[charaIdx].gameObject.SetActive(true);
		}
	}
	
	// 飾り系 //
    private void InitializePresentList()
    {
        // Binds the present row renderer, then filters and sorts with the present tab's settings.
        currentUI.scrollView.GetComponent<UI_ScrollExt>().OnChanged = InitializePresentItem;
        FilterStockList(stockListPresent);
    }

    /// <summary>
    /// Fills one present row. The displayed count comes from displayPresentIdList, and the
    /// character attribute comes from presentCategory, or None when the present has no entry there.
    /// </summary>
    private void InitializePresentItem(int index, GameObject obj)
    {
        var realIndex = filterList[index]; //絞り込み前のIndex
        var item = obj.GetComponent<UI_PresentItem>();
        item.listIdx = realIndex;
        item.setNum(UserPresents[item.listIdx].num, displayPresentIdList[item.listIdx]);
        var userPresent = UserPresents[item.listIdx];
        var present = MasterPresents[userPresent.presentId];
        item.CharaAttr = AppMain.CharaAttr.None;
        if (presentCategory.ContainsKey(present.id)) {
            item.CharaAttr = presentCategory[present.id];
        }
        item.Selected = item.listIdx == selectedListIndex;
        // The old sprite is cleared first, because a reused row would otherwise keep showing
        // another item's image until the new load finishes.
        item.imageTumb.sprite = null;
        Framework.I.App.assetBundleController.LoadPresentThumb(UserPresents[item.listIdx].presentId, s => item.imageTumb.sprite = s);
    }
	
	// おやつ //
	private void InitializeSnackList() {
		// The template is switched on while copies are made and off afterward, so it stays hidden
		// itself.
		snackItemOriginal.gameObject.SetActive(true);
		for (int i = 0; i < Framework.I.App.master.snacks.Count; ++i) {
			var snackTable = Framework.I.App.master.snacks.GetByIndex(i);
			
            // The same attr value is read both as character flags and as a snack category. Each
            // known category is mapped to one character flag, and any other value keeps the raw
            // cast.
            AppMain.CharaAttr charaAttr = (AppMain.CharaAttr)snackTable.attr;
            ShopController.SnackCategory snackId = (ShopController.SnackCategory)snackTable.attr;
            switch (snackId)
            {
                case ShopController.SnackCategory.Kuma:
                    charaAttr = AppMain.CharaAttr.Kuma;
                    break;
                case ShopController.SnackCategory.Kokuma:
                    charaAttr = AppMain.CharaAttr.Kokuma;
                    break;
                case ShopController.SnackCategory.Tori:
                    charaAttr = AppMain.CharaAttr.Tori;
                    break;
                case ShopController.SnackCategory.Special:
                    charaAttr = AppMain.CharaAttr.Special;
                    break;
                default:
                    break;
            }
			
			// 所持していないキャラのおやつ非表示 //
			if((charaAttr & AppMain.CharaAttr.Special) != 0 && !User.ExistsSnack(snackTable.id)
			|| (charaAttr & AppMain.CharaAttr.Kokuma) != 0 && User.RoomLevel < 2
			|| (charaAttr & AppMain.CharaAttr.Tori) != 0 && User.RoomLevel < 3) {
				continue;
			}
			
			var obj = GameObjectExtensions.Instantiate(snackItemOriginal.gameObject);
			var item = obj.GetComponent<UI_SnackStockItem>();
			// Passing false keeps the copy's local layout as it was when it is moved under the
			// template's parent.
			item.transform.SetParent(snackItemOriginal.transform.parent, false);
			
			int num = User.GetSnackNum(snackTable.id);
			item.Name = snackTable.name;
			item.CharaAttr = charaAttr;
	        item.Stock = num;
            item.Have = num > 0;

            Framework.I.App.assetBundleController.LoadSnackThumb(snackTable.id, s => item.Thumb.sprite = s);
		}
		snackItemOriginal.gameObject.SetActive(false);
    }
	
	// インテリア //
    private void InitializeInteriorList()
    {
        // The interior list is never filtered or sorted, so filterList maps each row straight to
        // the same index.
        currentUI = interiorUI;
        interiorUI.scrollView.GetComponent<UI_ScrollExt>().OnChanged = InitializeInteriorItem;
		var userInteriors = UserInteriors;
		filterList = new List<int>(); // 絞り込みはしない
        for (int i = 0; i < userInteriors.Count; ++i) {
			filterList.Add(i);
		}
        interiorUI.scrollView.GetComponent<UI_ScrollExt>().Initialize(filterList.Count, false);
        interiorUI.scrollView.GetComponent<UI_ScrollExt>().Reload();

        interiorUI.dontHave.gameObject.SetActive(filterList.Count == 0);

        // A negative saved position is set to 0 before the list scrolls to it.
        if (UserTemporary.stockListInteriorPresentPosition < 0) { UserTemporary.stockListInteriorPresentPosition = 0; }
        interiorUI.scrollView.GetComponent<UI_ScrollExt>().SetScrollToIndex(UserTemporary.stockListInteriorPresentPosition);
    }

    /// <summary>
    /// Fills one interior row in the same way as a present row, but its character attribute is
    /// always None and it has no category lookup.
    /// </summary>
    private void InitializeInteriorItem(int index, GameObject obj)
    {
		var realIndex = filterList[index];
        var item = obj.GetComponent<UI_PresentItem>();
        item.listIdx = realIndex;
        item.setNum(UserInteriors[item.listIdx].num, displayInteriorIdList[item.listIdx]);
        var userInterior = UserInteriors[item.listIdx];
        var interiorItem = MasterInterior[userInterior.interiorId];
        item.CharaAttr = AppMain.CharaAttr.None;
        item.Selected = item.listIdx == selectedListIndex;
        item.imageTumb.sprite = null;
        Framework.I.App.assetBundleController.LoadInteriorThumb(UserInteriors[item.listIdx].interiorId, s => item.imageTumb.sprite = s);
    }
	
	// パズルのプレゼント //
	private void InitializePuzzlePresentList() {
        currentUI.scrollView.GetComponent<UI_ScrollExt>().OnChanged = InitializePuzzlePresentItem;
        
        FilterStockList(stockListPuzzlePresent);
    }
	
	/// <summary>
	/// Fills one puzzle present row. The displayed count comes from displayPuzzlePresentIdList, and
	/// the character attribute is always None.
	/// </summary>
	private void InitializePuzzlePresentItem(int index, GameObject obj) {
        var realIndex = filterList[index]; //絞り込み前のIndex
        var item = obj.GetComponent<UI_PresentItem>();
        item.listIdx = realIndex;
        item.setNum(UserPuzzlePresents[item.listIdx].num, displayPuzzlePresentIdList[item.listIdx]);
        var userPuzzlePresent = UserPuzzlePresents[item.listIdx];
        var puzzlePresent = MasterPuzzlePresents[userPuzzlePresent.presentId];
		
        item.CharaAttr = AppMain.CharaAttr.None;
        item.Selected = item.listIdx == selectedListIndex;
        item.imageTumb.sprite = null;
        Framework.I.App.assetBundleController.LoadPuzzlePresentThumb(UserPuzzlePresents[item.listIdx].presentId, s => item.imageTumb.sprite = s);
	}

    /// <summary>
    /// Each tab button goes through InitializeList, so the old tab's position is saved and the new
    /// one is rebuilt.
    /// </summary>
    public void OnToyListButtonClick()
    {
		InitializeList(toyUI);
    }

    public void OnPresentListButtonClick()
    {
		InitializeList(presentUI);
	}

	public void OnSnackListButtonClick()
	{
		InitializeList(snackUI);
	}
	
	public void OnInteriorListButtonClick()
	{
		InitializeList(interiorUI);
	}
	
	public void OnPuzzlePresentListButtonClick()
	{
		InitializeList(puzzlePresentUI);
	}

    /// <summary>
    /// The snack tab has no filter. Every other tab except the toy tab opens the present filter
    /// dialog with the present settings.
    /// </summary>
    public void OnButtonStockListFilterClick()
    {
        if (currentUI == snackUI) return;

        SaveScrollPosition();
        if (currentUI == toyUI) {
			// The first callback sets the saved position back to 0 when the filter really changed.
			// The second stores the chosen sort order in the preferences.
			FilterStockListDialog(stockListToy, UserTemporary.stockListToy, () => {
                UserTemporary.stockListToyPosition = 0;
				}, (dialog) => {
                App.pref.ToySortType = dialog.SortType;
            });
		}
		else {
			FilterStockListDialog(stockListPresent, UserTemporary.stockListPresent, () => {
                UserTemporary.stockListPresentPosition = 0;
				}, (dialog) => {
                App.pref.PresentSortType = dialog.SortType;
            });
		}
	}

    /// <summary>
    /// Opens the filter dialog. It gets copies of the rarity and theme dictionaries, so toggles the
    /// user changes and then cancels do not touch info.
    /// </summary>
    void FilterStockListDialog(StockListInfo info, StockListInfo utInfo, System.Action ResetPosition, System.Action<UI_DialogPresentFilter> OnFilter)
    {
        var dialog = Framework.I.App.OpenDialog<UI_DialogPresentFilter>(DialogPresentFilter, true);
        dialog.CharaAttr = info.itemCategory;
        dialog.SortType = info.itemSortType;
        dialog.rarityToggleStatus = new Dictionary<int, bool>(info.rarityToggleStatus);
        dialog.themeStatus = new Dictionary<int, bool>(info.themeStatus);
        dialog.filterItems = info.itemFilter;
        dialog.toggleAllThemeItems = info.toggleAll;
        dialog.stockListController = this;

        dialog.OnFilter = (dlgobj) => {
            // SequenceEqual compares the dictionaries pair by pair in their enumeration order. Any
            // change in category, sort, theme or rarity sends the list back to the top.
            if (info.itemCategory != dlgobj.CharaAttr || info.itemSortType != dlgobj.SortType
                || !info.themeStatus.SequenceEqual(dlgobj.themeStatus)
                || !info.rarityToggleStatus.SequenceEqual(dlgobj.rarityToggleStatus)
            ) {
                ResetPosition();
            }
            info.itemCategory = dlgobj.CharaAttr;
            info.itemSortType = dlgobj.SortType;
            OnFilter(dlgobj);
            info.itemFilter = dlgobj.filterItems;
            info.toggleAll = dlgobj.toggleAllThemeItems;
            info.rarityToggleStatus = dlgobj.rarityToggleStatus;
            info.themeStatus = dlgobj.themeStatus;

            // Every filter setting except the sort type is copied to UserTemporary, so it survives
            // scene changes. The sort type is kept in the preferences through OnFilter instead.
            utInfo.itemCategory = info.itemCategory;
            utInfo.rarityToggleStatus = info.rarityToggleStatus;
            utInfo.itemFilter = info.itemFilter;
            utInfo.toggleAll = info.toggleAll;
            utInfo.themeStatus = info.themeStatus;

            // The list is rebuilt only after info has the new values.
            FilterStockList(info);
        };
    }
	
	//おもちゃ・飾りをフィルタースクロールさせる
    private void FilterStockList(StockListInfo info)
    {
        if (currentUI == snackUI) return;

        var category = info.itemCategory;
        //rarity は外部から判定
        var sortType = info.itemSortType;

        if (currentUI == toyUI)
        {
            //box select
            List<int> selectList = new List<int>();
            // Collects the keys of the checked rarity toggles. Below, rarity narrows the list only
            // when two or more are checked.
            foreach (KeyValuePair<int, bool> t in stockListToy.rarityToggleStatus) {
                if (t.Value) selectList.Add(t.Key);
            }

            //toggle button init
            bool onoswitch = false;
            // The theme filter is used only when at least one theme toggle is on. Toys whose theme
            // has no toggle entry are then dropped as well.
            foreach (KeyValuePair<int, UI_DialogGalleryFilterItem> v in stockListToy.itemFilter) {
                if (v.Value.IsOn) { onoswitch = true; break; }
            }

            filterList = new List<int>();
            for (int i=0; i<UserToys.Count; i++) {
                var item = MasterToys[UserToys[i].toyId];
                
                // The rarity shown for a toy is that of its first nonzero present id, tried in the
                // order Kuma, Kokuma, Tori.
                int itemPresentId = -1;
                if (item.presentIdKuma != 0)  {
                    itemPresentId = item.presentIdKuma;
                } else if (item.presentIdKokuma != 0) {
                    itemPresentId = item.presentIdKokuma;
                } else if (item.presentIdTori != 0) {
                    itemPresentId = item.presentIdTori;
                }
                var itemRarity = MasterPresents[itemPresentId].rare;

                //skip if box is selected
                if (selectList.Count > 1 && !(selectList.Contains(itemRarity))) {continue;}

                //skip if toggle is on
                if (onoswitch) {
                    if (stockListToy.itemFilter.ContainsKey(MasterToys[item.id].themeId)) {
                        if (!stockListToy.itemFilter[MasterToys[item.id].themeId].IsOn) { continue; }
                    } else { continue; }
                }
           
                // A toy is kept if it shares any character flag with the chosen category. The
                // break keeps it from being added twice. Example: with category Kuma|Tori, a Tori
                // toy is added once when the loop reaches Tori. With category None, no check is
                // made and every toy is kept.
                if (category != AppMain.CharaAttr.None) {
                    foreach (AppMain.CharaAttr charaAttrVal in System.Enum.GetValues(typeof(AppMain.CharaAttr)))
                    {
                        if ((category & charaAttrVal) != 0 && (AppUtil.GetCharaAttr(item) & charaAttrVal) != 0)
                        {
                            filterList.Add(i);
                            break;
                        }
                    }
                } else {
                    filterList.Add(i);
                }
            }
            // New reverses the filtered order, so later entries in the user list come first. Theme
            // sorts by ascending themeId.
            if (sortType == AppMain.ItemSortType.New) {
                filterList.Reverse();
            } else if(sortType == AppMain.ItemSortType.Theme) {
                filterList.Sort((x, y) => MasterToys[UserToys[x].toyId].themeId - MasterToys[UserToys[y].toyId].themeId);
            }
            // The scroll view is set to the new row count and reloaded before scrolling, so the
            // saved index is checked against the current number of rows.
            currentUI.scrollView.GetComponent<UI_ScrollExt>().Initialize(filterList.Count, false);
            currentUI.scrollView.GetComponent<UI_ScrollExt>().Reload();

            if (UserTemporary.stockListToyPosition < 0) { UserTemporary.stockListToyPosition = 0; }
            currentUI.scrollView.GetComponent<UI_ScrollExt>().SetScrollToIndex(UserTemporary.stockListToyPosition);
        }
        else if (currentUI == presentUI)
        {
            //box select
            List<int> selectList = new List<int>();
            foreach (KeyValuePair<int, bool> t in stockListPresent.rarityToggleStatus) {
                if (t.Value) selectList.Add(t.Key);
            }

            //toggle button init
            bool onoswitch = false;
            foreach (KeyValuePair<int, UI_DialogGalleryFilterItem> v in stockListPresent.itemFilter) {
                if (v.Value.IsOn) { onoswitch = true; break; }
            }

            filterList = new List<int>();
            // Presents go through the same rarity, theme and category steps, with galleryId used
            // as the theme. A present missing from presentCategory fails any category other than
            // None.
            for (int i=0; i<UserPresents.Count; i++) {
                var item = UserPresents[i];
                //skip if box is selected
                if (selectList.Count > 1 && !(selectList.Contains(MasterPresents[item.presentId].rare))) {continue;}
                //skip if toggle is pressed
                if (onoswitch) {
                    if (stockListPresent.itemFilter.ContainsKey(MasterPresents[item.presentId].galleryId)) {
                        if (!stockListPresent.itemFilter[MasterPresents[item.presentId].galleryId].IsOn) { continue; }
                    } else { continue;}
                }

                if (category != AppMain.CharaAttr.None) {
                    foreach (AppMain.CharaAttr charaAttrVal in System.Enum.GetValues(typeof(AppMain.CharaAttr)))
                    {
                        if ((category & charaAttrVal) != 0 && presentCategory.ContainsKey(item.presentId) && (presentCategory[item.presentId] & charaAttrVal) != 0)
                        {
                            filterList.Add(i);
                            break;
                        }
                    }
                } else {
                    filterList.Add(i);
                }
            }
            if (sortType == AppMain.ItemSortType.New) {
                filterList.Reverse();
            } else if(sortType == AppMain.ItemSortType.Theme) {
                filterList.Sort((x, y) => MasterPresents[UserPresents[x].presentId].galleryId - MasterPresents[UserPresents[y].presentId].galleryId);
            }
            currentUI.scrollView.GetComponent<UI_ScrollExt>().Initialize(filterList.Count, false);
            currentUI.scrollView.GetComponent<UI_ScrollExt>().Reload();

            if (UserTemporary.stockListPresentPosition < 0) { UserTemporary.stockListPresentPosition = 0; }
            currentUI.scrollView.GetComponent<UI_ScrollExt>().SetScrollToIndex(UserTemporary.stockListPresentPosition);
        }
        else if (currentUI == puzzlePresentUI)
        {
            // Puzzle presents are not filtered. The empty-list label is shown when the user owns
            // none.
            filterList = new List<int>(); // 絞り込みはしない
            for (int i = 0; i < UserPuzzlePresents.Count; ++i) {
                filterList.Add(i);
            }
            currentUI.scrollView.GetComponent<UI_ScrollExt>().Initialize(filterList.Count, false);
            currentUI.scrollView.GetComponent<UI_ScrollExt>().Reload();

            if (UserTemporary.stockListPuzzlePresentPosition < 0) { UserTemporary.stockListPuzzlePresentPosition = 0; }
            currentUI.scrollView.GetComponent<UI_ScrollExt>().SetScrollToIndex(UserTemporary.stockListPuzzlePresentPosition);

            puzzlePresentUI.dontHave.gameObject.SetActive(filterList.Count == 0);
        }
    }
	// 情報切り替え //
	public void OnButtonStockListSwitchClick()
	{
		if (currentUI == toyUI) {
			// 現在の並びで表示項目切り替え, ソート時力尽きる前にすべてスクロールさせるのが手間だったので・・・ //
			SetInfoType(infoType * -1);
		}
    }
	
	/// <summary>
	/// Sets the mode on every toy row now in the scroll view. The template row is skipped because
	/// it is never shown.
	/// </summary>
	private void SetInfoType(int type) {
		infoType = type;
		foreach (UI_ToyItem item in currentUI.scrollView.gameObject.GetComponentsInChildren<UI_ToyItem>()) {
			if(item.gameObject != currentUI.itemOriginal) {
				item.Info = infoType;
			}
		}
	}
	
	public void OnSwitchSnackButtonClick(int type)
	{
		SetSwitchSnack(type);
	}
	
	/// <summary>
	/// Type 1 shows the snack explanation and the button that returns to the list. Any other value
	/// shows the list and the button that opens the explanation.
	/// </summary>
	public void SetSwitchSnack(int type) {
		if (type != 1) {
			objSwitchSnackList.SetActive(true);
			buttonSwitchSnackExplain.gameObject.SetActive(true);
			objSwitchSnackExplain.SetActive(false);
			buttonSwitchSnackList.gameObject.SetActive(false);
		}
		//一覧見る//
		else {
			objSwitchSnackList.SetActive(false);
			buttonSwitchSnackExplain.gameObject.SetActive(false);
			objSwitchSnackExplain.SetActive(true);
			buttonSwitchSnackList.gameObject.SetActive(true);
		}
	}
	
	/*
	 * Button Event
	 */
	
	public void OnButtonPreparationClick(GameObject obj) {
		// The preparation tooltip is placed 48 units above the clicked mark and its tween is
		// played.
		tweenPreparationInfo.gameObject.transform.position = obj.transform.position + new Vector3(0, 48, 0);
		tweenPreparationInfo.Play();
	}
	
    public void OnItemClick(UI_StockListItem obj)
    {
		SelectStockListItem(obj);
    }
    
	/// <summary>
	/// Any earlier selection is cleared and the scroll view is reloaded, so the old highlighted row
	/// is drawn again without its highlight. The tapped row's index then goes through filterList.
	/// Take is enabled when some copies are in use, and put is enabled when unused copies remain.
	/// Example: num 3 with usedNum 1 enables both.
	/// </summary>
	public void SelectStockListItem(UI_StockListItem obj, bool isSelect = true)
    {
        if (currentUI == snackUI) return;

        UI_ScrollExt scroll = currentUI.scrollView.GetComponent<UI_ScrollExt>();
		if (selectedListIndex >= 0) {
			selectedListIndex = -1;
	        scroll.Reload();
		}
		
        int obj_index = filterList[scroll.GetIndex(obj.gameObject)];
        if (selectedListIndex != obj_index)
        {
            selectedListIndex = obj_index;
            obj.Selected = true;
            currentUI.btnTake.interactable = obj.usedNum > 0;
            currentUI.btnPut.interactable = obj.num > obj.usedNum;
            
        }
        else
        {
            selectedListIndex = -1;
			currentUI.btnTake.interactable = false;
			currentUI.btnPut.interactable = false;
        }
    }

    /// <summary>
    /// A long press selects the item and opens the detail pager, but only if the item ended up
    /// selected. Interior rows do nothing here.
    /// </summary>
    public void OnPresentItemLongPress(UI_StockListItem obj)
    {
        if (currentUI == interiorUI)
        {
            return;
        }
        OnItemClick(obj);
        if (selectedListIndex == -1) {
			return;
		}
        ShowDetail(true);
    }

    /// <summary>
    /// The present tab gets the present pager. Any other tab gets the puzzle present pager.
    /// </summary>
    void ShowDetail(bool fg)
    {
        isDetail = fg;
        if (isDetail)
        {
            if (currentUI == presentUI)
            {
                InitializeStockListPresentDetail();
            }
            else
            {
                InitializeStockListPuzzlePresentDetail();
            }
        }
        objStockListDetail.SetActive(isDetail);
    }

    /// <summary>
    /// The pager lists the whole user present list, unfiltered, so selectedListIndex is also its
    /// page index. Listeners are removed before they are added, so each button has only one handler
    /// even when the pager is opened many times.
    /// </summary>
    void InitializeStockListPresentDetail()
    {
        scrStockListPresentDetailList.OnChanged = OnStockListPresentDetailItemChanged;
        scrStockListPresentDetailList.Initialize(UserPresents.Count, true);
        scrStockListPresentDetailList.Reload();
        scrStockListPresentDetailList.SetScrollToIndex(selectedListIndex);
        buttonTakeDetail.onClick.RemoveAllListeners();
        buttonTakeDetail.onClick.AddListener(OnButtonTakePresentClick);
        buttonPutDetail.onClick.RemoveAllListeners();
        buttonPutDetail.onClick.AddListener(OnButtonPutPresentClick);
    }

    void InitializeStockListPuzzlePresentDetail()
    {
        scrStockListPresentDetailList.OnChanged = OnStockListPuzzlePresentDetailItemChanged;
        scrStockListPresentDetailList.Initialize(UserPuzzlePresents.Count, true);
        scrStockListPresentDetailList.Reload();
        scrStockListPresentDetailList.SetScrollToIndex(selectedListIndex);
        buttonTakeDetail.onClick.RemoveAllListeners();
        buttonTakeDetail.onClick.AddListener(OnButtonTakePuzzlePresentClick);
        buttonPutDetail.onClick.RemoveAllListeners();
        buttonPutDetail.onClick.AddListener(OnButtonPutPuzzlePresentClick);
    }

    /// <summary>
    /// Fills one detail page from the present master. SetPageNo counts from 1, so index 0 of 5
    /// items reads as page 1 of 5.
    /// </summary>
    public void OnStockListPresentDetailItemChanged(int index, GameObject obj)
    {
        var item = obj.GetComponent<UI_StockListDetailItem>();
        var present = MasterPresents[UserPresents[index].presentId];
        item.Rarity = present.rare;
        // Presents missing from the map show as None, like the list row.
        item.CharaAttr = presentCategory.ContainsKey(present.id) ? presentCategory[present.id] : AppMain.CharaAttr.None;
        item.Name = present.name;
        item.Description = present.desc;
        Framework.I.App.assetBundleController.LoadPresentDetail(present.id, s => item.Thumb.sprite = s);
        item.SetPageNo(index + 1, UserPresents.Count);
    }

    /// <summary>
    /// Fills a puzzle present page. These pages have no description, and their attribute falls back
    /// to None when puzzlePresentCategory has no entry for the present.
    /// </summary>
    public void OnStockListPuzzlePresentDetailItemChanged(int index, GameObject obj)
    {
        var item = obj.GetComponent<UI_StockListDetailItem>();
        var puzzlePresent = MasterPuzzlePresents;
        Debug.Log("AAA " + puzzlePresent.Count + " " + UserPuzzlePresents.Count + " " + index);
        var userPuzzlePresentId = UserPuzzlePresents[index].presentId;
        var puzzlePresents = MasterPuzzlePresents[UserPuzzlePresents[index].presentId];
        
        item.Rarity = puzzlePresents.rare;
        item.CharaAttr = puzzlePresentCategory.ContainsKey(puzzlePresents.id) ? puzzlePresentCategory[puzzlePresents.id] : AppMain.CharaAttr.None;
        item.Name = puzzlePresents.name;
        item.Description = string.Empty;
        Framework.I.App.assetBundleController.LoadPuzzlePresentDetail(puzzlePresents.id, s => item.Thumb.sprite = s);
        item.SetPageNo(index + 1, UserPuzzlePresents.Count);
    }

    /// <summary>
    /// The device back button acts as a tap on the back button when the present pager is open, and
    /// as a tap on the home button otherwise.
    /// </summary>
    public void OnTerminalBackButtonClick() {
        if (currentUI == presentUI && isDetail) {
            AppUtil.EmulateButtonTweenPush(buttonBack);
        } else {
            AppUtil.EmulateButtonTweenPush(buttonHome);
        }
    }

    public void OnButtonBackClick()
    {
        ShowDetail(false);
    }

	// おもちゃを出す //
	public void OnButtonPutToyClick()
    {
        SaveScrollPosition();
		Framework.I.App.appState = AppMain.AppState.PutToyFromStock;
		Framework.I.App.selectedIndex = selectedListIndex;
        Framework.I.ChangeScene("Home"); 
    }
	
	// 飾りを置く //
	public void OnButtonPutPresentClick()
	{
        SaveScrollPosition();
		PutPresent();
	}
	
	/// <summary>
	/// Present, interior and puzzle present placing all follow the same pattern, each with its own
	/// app state.
	/// </summary>
	private void PutPresent() {
		Framework.I.App.appState = AppMain.AppState.PutPresentFromStock;
		Framework.I.App.selectedIndex = selectedListIndex;
		Framework.I.ChangeScene("Home");
	}
	
	//　キャラクター間インテリア置く //
	public void OnButtonPutInteriorClick()
	{
        SaveScrollPosition();
        PutInterior();
	}

	private void PutInterior() {
		Framework.I.App.appState = AppMain.AppState.PutInteriorFromStock;
		Framework.I.App.selectedIndex = selectedListIndex;
		Framework.I.ChangeScene("Home");
	}
	
	//　パズルのプレゼインテリア置く //
	public void OnButtonPutPuzzlePresentClick()
	{
        SaveScrollPosition();
        PutPuzzlePresent();
	}

	private void PutPuzzlePresent() {
		Framework.I.App.appState = AppMain.AppState.PutPuzzlePresentFromStock;
		Framework.I.App.selectedIndex = selectedListIndex;
		Framework.I.ChangeScene("Home");
	}
	
	/* 
	 * おもちゃをしまう
	 */
	public void OnButtonTakeToyClick()
    {
		int charaIdx = -1;
        for (int i = 0; i < User.room.playArea.Length; i++) {
			if (User.room.playArea[i].toyListIndex == selectedListIndex) {
				charaIdx = i;
				break;
			}
        }
		
		if (charaIdx == -1) {
			return;
		}
		
		CharacterState beforeChara;
		// When that slot holds a special present, the state checked comes from the first slot that
		// has one, in the order 0, 1, 2, and from slot 2 if neither 0 nor 1 does. Example: if
		// slots 1 and 2 both have one, slot 1 is used.
		if (User.room.playArea[charaIdx].specialPresentId > 0) {
			var receiveCharacter = charaIdx;
			if (User.room.playArea[0].specialPresentId > 0) {
				receiveCharacter = 0;
			}
			else if (User.room.playArea[1].specialPresentId > 0) {
				receiveCharacter = 1;
			}
			else {
				receiveCharacter = 2;
			}
			beforeChara = new CharacterState(User.room.playArea[receiveCharacter],receiveCharacter);
		} else {
			beforeChara = new CharacterState(User.room.playArea[charaIdx],charaIdx);
		}
		
		// A confirmation dialog appears only when play has already begun. Before play, the toy is
		// put away at once.
		if (beforeChara.State != AppMain.PlayAreaState.BeforePlay) {
			var dlg = App.OpenDialog<UI_DialogTakeToyConfirm>(takeToyConfirmDialog);
			var toy = MasterToys[UserToys[selectedListIndex].toyId];
			dlg.Name = toy.name;
			dlg.CharaAttrMix = AppUtil.GetPlayAreaCharaAttrMix(charaIdx);
			dlg.CharaAttr = AppUtil.GetPlayAreaCharaAttr(charaIdx);
			dlg.HeartLevel = User.room.playArea[charaIdx].heartLevel;
            dlg.SetPlayAreaState(beforeChara);

			Framework.I.App.assetBundleController.LoadToyThumb(UserToys[selectedListIndex].toyId, s => dlg.Thumb.sprite = s);
			
			dlg.OnYes = () => {
				Debug.Log("おもちゃをしまう確認OK" + selectedListIndex + ", " + UserToys[selectedListIndex].toyId);
				TakeToy(charaIdx);
			};
		}
		else {
			TakeToy(charaIdx);
		}
	}
	
	/// <summary>
	/// Puts the toy away through AppUtil, then redraws the rows, works out the buttons again from
	/// the new in-use count, and refreshes the room slot images.
	/// </summary>
	public void TakeToy(int charaIdx) {
		AppUtil.TakeToy(charaIdx);

		currentUI.scrollView.GetComponent<UI_ScrollExt>().Reload();
		if (selectedListIndex >= 0) {
			currentUI.btnTake.interactable = countUsedNum(selectedListIndex) > 0;
			currentUI.btnPut.interactable = UserToys[selectedListIndex].num > countUsedNum(selectedListIndex);
		}
		InitilaizeRoomToy();
		var dlg = App.OpenDialog<UI_DialogTakeToy>(takeToyDialog);
		dlg.CharaAttr = AppUtil.GetPlayAreaCharaAttr(charaIdx);
    }
	
	/* 
	 * 飾りをしまう 
	 */
	public void OnButtonTakePresentClick() {
		TakePresent();
		App.OpenDialog<UI_DialogOk>(takePresentDialog);
	}
	
	/// <summary>
	/// Removes the first room entry that displays the selected present, then takes one from that
	/// present's display count. The selection stays, so the buttons are worked out again from the
	/// new count.
	/// </summary>
	private void TakePresent() {
		var displayPresent = User.room.displayPresents;
        for (int i = 0; i < displayPresent.Count; i++)
        {
            if (displayPresent[i].presentListIndex == selectedListIndex)
            {
                User.room.displayPresents.Remove(User.room.displayPresents[i]);
                break;
            }
        }
		displayPresentIdList[selectedListIndex]--;
		
        currentUI.scrollView.GetComponent<UI_ScrollExt>().Reload();
        currentUI.btnTake.interactable = displayPresentIdList[selectedListIndex] > 0;
		currentUI.btnPut.interactable = UserPresents[selectedListIndex].num > displayPresentIdList[selectedListIndex];
	}
	
	/*
	 * インテリアをしまう
	 */
	public void OnButtonTakeInteriorClick() {
		TakeInterior();
        App.OpenDialog<UI_DialogOk>(takeInteriorDialog);
	}

	/// <summary>
	/// Does the same as TakePresent for the interior lists.
	/// </summary>
	void TakeInterior() {
		var displayInterior = User.room.displayInterior;
        for (int i = 0; i < displayInterior.Count; i++)
        {
            if (displayInterior[i].presentListIndex == selectedListIndex)
            {
                User.room.displayInterior.Remove(User.room.displayInterior[i]);
                break;
            }
        }
		displayInteriorIdList[selectedListIndex]--;
		
        currentUI.scrollView.GetComponent<UI_ScrollExt>().Reload();
        currentUI.btnTake.interactable = displayInteriorIdList[selectedListIndex] > 0;
		currentUI.btnPut.interactable = UserInteriors[selectedListIndex].num > displayInteriorIdList[selectedListIndex];
	}
	
	// パズルのプレゼントをしまう
	public void OnButtonTakePuzzlePresentClick() {
		TakePuzzlePresent();
		App.OpenDialog<UI_DialogOk>(takePresentDialog);
	}
	
	/// <summary>
	/// Does the same as TakePresent for the puzzle present lists.
	/// </summary>
	private void TakePuzzlePresent() {
		var displayPuzzlePresent = User.room.displayPuzzlePresents;
        for (int i = 0; i < displayPuzzlePresent.Count; i++)
        {
            if (displayPuzzlePresent[i].presentListIndex == selectedListIndex)
            {
                User.room.displayPuzzlePresents.Remove(User.room.displayPuzzlePresents[i]);
                break;
            }
        }
		displayPuzzlePresentIdList[selectedListIndex]--;
		
        currentUI.scrollView.GetComponent<UI_ScrollExt>().Reload();
        currentUI.btnTake.interactable = displayPuzzlePresentIdList[selectedListIndex] > 0;
		currentUI.btnPut.interactable = UserPuzzlePresents[selectedListIndex].num > displayPuzzlePresentIdList[selectedListIndex];
	}

    /*
     * グローバルメニュー
     */

    public void OnButtonHomeClick() {
        // Saves the scroll position before leaving, so it is restored on return.
        SaveScrollPosition();
        Framework.Instance.ChangeScene("Home"); 
    }

    public void OnButtonShopClick() { 
        SaveScrollPosition();
        Framework.Instance.ChangeScene("Shop"); 
    }

    /// <summary>
    /// Fills the theme toggles only for a tab that has none yet. Each tab gets its own copy, so
    /// later changes to one tab do not affect the other.
    /// </summary>
    public void SetDefaultThemes(Dictionary<int, bool> defaults) {
        if (stockListToy.themeStatus.Count == 0) {
            Debug.Log("Setting defaults for toys");
            stockListToy.themeStatus = new Dictionary<int, bool>(defaults);
        }

        if (stockListPresent.themeStatus.Count == 0) {
            Debug.Log("Setting defaults for presents");
            stockListPresent.themeStatus = new Dictionary<int, bool>(defaults);
        }
    }

    public void OnButtonGallaryClick() { 
        Framework.Instance.ChangeScene("Gallery");
    }
}
