/*
 * Runs the gallery screen, which has three views: the gallery grid, a per-gallery list of
 * presents, and a paged present detail view. Initialize builds per-gallery lookup tables from
 * master data and the user's owned presents and toys. It then orders galleries into galleryList
 * and narrows them into filterList. Both scroll views of galleries index into filterList through
 * selectedGalleryListIndex, so a rebuilt filterList changes what each index means. SetDisplay
 * switches views and decides which lists to rebuild. CultureInfoCompare supplies the culture-aware
 * name comparison used for the theme sort.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Cymemex.Framework;
using App.UI;


public class GalleryController : CoreAccessBehaviour
{

    /// <summary>
    /// Which of the three views is showing; None is only the value before the first SetDisplay
    /// call.
    /// </summary>
    public enum DisplayType
    {
        None,
        GalleryList,
        GalleryPresentList,
        GalleryPresentDetail,
    }

    /// <summary>
    /// Bit flags, so both completion states can be set at once (value 3); filterGalleryList tests
    /// each bit with a mask.
    /// </summary>
    [Flags]
    public enum FilterState
    {
        None = 0x00,
        Complete = 0x01,
        UnComplete = 0x02,
    };
    /// <summary>
    /// Order applied to filterList at the end of filterGalleryList; New and Old sort by gallery id,
    /// Theme by gallery name.
    /// </summary>
    public enum SortOrder {
    	New,
		Old,
		Theme
    }

    // ギャラリーお下がり情報
    [System.Serializable]
    class GalleryPresentDetailHeader
    {
        /// <summary>
        /// Scene references for the header of the present detail view, filled in through the
        /// inspector.
        /// </summary>
        public Text textGalleryTitle;
        public GameObject objEvent;
        public Image imageGalleryTumb;

        /// <summary>
        /// Write-only: it sets the label text directly and keeps no copy of the title.
        /// </summary>
        public string GalleryTitle
        {
            set
            {
                textGalleryTitle.text = value;
            }
        }

        public Image GalleryThumb
        {
            get
            {
                return imageGalleryTumb;
            }
            set
            {
                imageGalleryTumb = value;
            }
        }

        /// <summary>
        /// Reads and writes the active state of objEvent rather than a stored flag, so the badge
        /// and the property can't disagree.
        /// </summary>
        public bool Event
        {
            get
            {
                return objEvent.activeSelf;
            }
            set
            {
                objEvent.SetActive(value);
            }
        }
    }

    [HeaderAttribute("Private Reference")]
    [SerializeField]
    private UI_DialogGalleryFilter DialogGalleryFilter;

    [SerializeField]
    private GameObject objGalleryList;
    [SerializeField]
    private GameObject objGalleryPresentList;
    [SerializeField]
    private GameObject objGalleryPresentDetail;

    [SerializeField]
    private GalleryPresentDetailHeader galleryPresentDetailHeader;

    /// <summary>
    /// Completion filter last chosen in the filter dialog; reset to None by Initialize.
    /// </summary>
    private FilterState selectFilterState = FilterState.None;
    private AppMain.CharaAttr selectCharaAttr = AppMain.CharaAttr.None;
    /// <summary>
    /// Current view; SetDisplay reads the old value before overwriting it, so the order of those
    /// steps matters.
    /// </summary>
    private DisplayType selectDisplay = DisplayType.None;

    [SerializeField]
    private UI_ScrollExt scrGalleryTopList;
    [SerializeField]
    private UI_ScrollExt scrGalleryPresentTopList;
    [SerializeField]
    private UI_ScrollPageSnap scrPageSnapGalleryPresentTopList;
    [SerializeField]
    private UI_ScrollExt scrGalleryPresentList;
    [SerializeField]
    private UI_ScrollExt scrGalleryPresentDetailList;

    /// <summary>
    /// Gallery id to the present ids listed in that gallery, in master order, with hidden presents
    /// left out; its counts are the totals shown as collection rates.
    /// </summary>
    private Dictionary<int, List<int>> galleryPresentList = null;
    /// <summary>
    /// Gallery id to the ids of presents the user owns in that gallery; Initialize creates an entry
    /// for every master gallery, so the lookup by id doesn't fail for those galleries.
    /// </summary>
    private Dictionary<int, List<int>> galleryPresentExistList = null;
    /// <summary>
    /// Keyed by a toy's themeId and compared against gallery ids in filterGalleryList; holds the
    /// ids of owned toys.
    /// </summary>
    private Dictionary<int, List<int>> galleryToyExistList = null;
    /// <summary>
    /// Subset of galleryPresentList that the detail view may page through: presents whose open
    /// level is reached or that are owned.
    /// </summary>
    private Dictionary<int, List<int>> galleryPresentEnableList = null;
    private Dictionary<int, List<int>> presentToyList = null;
    private Dictionary<int, AppMain.CharaAttr> presentCategoryList = null;
    /// <summary>
    /// Present id to the user level needed to show it; it is looked up without a key check, so
    /// every listed present needs an entry.
    /// </summary>
    private Dictionary<int, int> presentOpenLevelList = null;

    [SerializeField]
    private Script_SpriteStudio_ControlPrefab GalleryHeader1;
    [SerializeField]
    private Script_SpriteStudio_ControlPrefab GalleryHeader2;
    [SerializeField]
    private Button buttonHome;
    [SerializeField]
    private Button buttonBack;
    [SerializeField]
    private Button buttonBackDetail;

    [SerializeField]
    private UI_DialogSummary DialogSummaryGallery;

    /// <summary>
    /// Starts at New, its default value, so the first build of filterList lists galleries by
    /// descending id.
    /// </summary>
    private SortOrder sortOrder;

    /// <summary>
    /// Per-gallery state of the owner filter items, keyed by gallery id; handed to the dialog and
    /// taken back from it so the choices persist between openings.
    /// </summary>
    [SerializeField]
    private Dictionary<int, UI_DialogGalleryFilterItem> filterItems = new Dictionary<int, UI_DialogGalleryFilterItem>();

    private bool toggleAllGalleryItems = true;

    /// <summary>
    /// Index into filterList of the gallery being viewed; it is shared by the present top list, the
    /// present list and the detail view.
    /// </summary>
    private int selectedGalleryListIndex
    {
        get;
        set;
    }

    /// <summary>
    /// Index into the full galleryPresentList entry of the selected gallery, not into the enabled
    /// subset.
    /// </summary>
    private int selectedGalleryPresentListIndex
    {
        get;
        set;
    }

    /// <summary>
    /// Gallery ids actually displayed, after filtering and sorting; every scroll index in this
    /// class is an index into it.
    /// </summary>
    private List<int> filterList
    {
        get;
        set;
    }

    /// <summary>
    /// Unlocked, unexpired gallery ids, with running events first; filterGalleryList always starts
    /// from this list.
    /// </summary>
    private List<int> galleryList
    {
        get;
        set;
    }

    /// <summary>
    /// Gallery id to whether it was an ongoing event when InitializeGalleryList ran, which picks
    /// the item layout in OnGalleryTopItemChanged.
    /// </summary>
    private Dictionary<int, bool> galleryEventList
    {
        get;
        set;
    }

    private void Awake()
    {
        // Runs in Awake, so it is called before Start and therefore before Initialize reads the
        // gallery data.
        SingletonMonoBehaviour<Core>.I.App.api.CheckEventGallery();
    }

    private void Start()
    {
        // BGM設定
        SingletonMonoBehaviour<Core>.I.App.PlayBgm(AppMain.Bgm.Gallery);

        // Builds the data and shows the gallery list before the explanation dialog can open above
        // it.
        this.Initialize();

        // 召喚解説
        if (!SingletonMonoBehaviour<Core>.I.App.pref.Gallery)
        {
            // Shown only while the Gallery preference is false; the OK handler sets it true, so
            // the dialog appears only until it has been confirmed once.
            UI_DialogSummary dlg = SingletonMonoBehaviour<Core>.I.App.OpenDialog<UI_DialogSummary>(DialogSummaryGallery);

            dlg.onOpened = () =>
            {

            };

            dlg.onOk = () =>
            {
                dlg.Close();

                SingletonMonoBehaviour<Core>.I.App.pref.Gallery = true;
            };
        }
    }

    private void Update()
    {
        //「端末のボタン処理」BackButtonの制御
        if (App.System.BackButtonController.BackButtonDown())
        {
            //先頭にダイアログがないならば、
            App.UI.UI_Dialog dlg = SingletonMonoBehaviour<Core>.I.App.dialogManager.GetTopDialog();

            // The device back key acts only when no dialog is on top, so an open dialog handles
            // the key itself.
            if (dlg == null)
            {
                //遷移無しで「端末での戻るボタンを押す処理」を行う
                OnTerminalBackButtonClick();
            }
        }

        // お下がりリストの先頭Indexを追跡
        if (selectDisplay == DisplayType.GalleryPresentList
            && selectedGalleryListIndex != scrPageSnapGalleryPresentTopList.GetIndex())
        {
            // When the user swipes the snapping gallery strip to another page, the new index
            // becomes the selected gallery and its present list is rebuilt; the comparison limits
            // this to frames where the page actually changed.
            selectedGalleryListIndex = scrPageSnapGalleryPresentTopList.GetIndex();

            InitializeGalleryPresentListList();
        }
    }

    //Systemから
    public void OnTerminalBackButtonClick()
    {
        // Simulates a press of the on-screen button for the current view, so the device key goes
        // through the same handlers and button animation as a tap.
        switch (selectDisplay)
        {
            case DisplayType.GalleryList:
                AppUtil.EmulateButtonTweenPush(buttonHome);
                break;


            case DisplayType.GalleryPresentList:
                // ダイアログ削除
                AppUtil.EmulateButtonTweenPush(buttonBack);
                break;


            case DisplayType.GalleryPresentDetail:
                // ダイアログ削除
                AppUtil.EmulateButtonTweenPush(buttonBackDetail);
                break;
        }
    }

    /// <summary>
    /// 「ギャラリー」→「ホーム」に遷移
    /// </summary>
    public void OnButtonHomeClick()
    {
        // ホーム画面へ
        Core.Instance.ChangeScene("Home");
    }

    /// <summary>
    /// 「ギャラリー」→「かいカード」に遷移
    /// </summary>
    public void OnButtonStockListClick()
    {
        // Leaves the gallery by loading another scene; no state of this controller is saved.
        Core.Instance.ChangeScene("StockList");
    }

    private void Initialize()
    {
        // Both headers start hidden; SetDisplay at the end of Initialize turns on the one that
        // matches the view.
        GalleryHeader1.gameObject.SetActive(false);
        GalleryHeader2.gameObject.SetActive(false);

        //お下がり詳細はあらかじめ高さを計算しておく
        UI_MinSizeFitterGrid elm = objGalleryPresentList.GetComponentInChildren<UI_MinSizeFitterGrid>();
        // The fitters run once here while the views are built, so the list and detail layouts have
        // their heights before they are first shown.
        if (elm)
            elm.Exec();

        UI_MinSizeFitterGrid fit_detail = objGalleryPresentDetail.GetComponentInChildren<UI_MinSizeFitterGrid>();
        if (fit_detail)
            fit_detail.Exec();

        //ギャラリー情報
        galleryPresentList = new Dictionary<int, List<int>>();
        //ギャラリー所属してるお下がり情報
        galleryPresentExistList = new Dictionary<int, List<int>>();
        //ギャラリー所属してるトイ情報
        galleryToyExistList = new Dictionary<int, List<int>>();
        //ギャラリー所属してる表示可能なお下がり情報
        galleryPresentEnableList = new Dictionary<int, List<int>>();

        // Present-to-toy, present-to-category and present-to-open-level tables all come from one
        // call and are kept for the rest of the scene.
        AppUtil.PresentSubMaster subMaster = AppUtil.GetPresentSubMasterData();
        presentToyList = subMaster.toy;
        presentCategoryList = subMaster.category;
        presentOpenLevelList = subMaster.openLevel;

        //ユーザーのギャラリー情報
        //key = ギャラリーID
        //value = お下がりIDのリスト
        foreach (var gallery in Master.gallerys)
        {
            // Pre-creates an empty list per master gallery, so later lookups by any master gallery
            // id find an entry even when nothing belongs to it.
            galleryPresentList[gallery.id] = new List<int>();
            galleryPresentExistList[gallery.id] = new List<int>();
        }

        foreach (var present in Master.presents)
        {
            // This one gallery and present id pair is left out here and also when counting owned
            // presents, so it affects neither totals nor owned counts.
            if (present.galleryId == 55 && present.id == 1134)
            {
                continue;
            }
            // The indexer lookup that follows relies on this call leaving an entry for galleryId,
            // including galleries absent from the master gallery list.
            galleryPresentList.AddByNewIfNotContainsKey(present.galleryId);

            //ギャラリー非表示フラグが立っていれば、リストに追加しない
            if (present.hiddenInGallery == 1)
            {
                continue;
            }

            galleryPresentList[present.galleryId].Add(present.id);

            galleryPresentExistList.AddByNewIfNotContainsKey(present.galleryId);
        }

        //所持お下がり数のデータ作成
        foreach (var item in User.PresentList)
        {
            App.Entity.Present present = Master.presents[item.presentId];

            //ギャラリー非表示フラグが立っていれば、リストに追加しない
            if (present.hiddenInGallery == 1 || (present.galleryId == 55 && present.id == 1134))
            {
                continue;
            }

            galleryPresentExistList.AddByNewIfNotContainsKey(present.galleryId);

            galleryPresentExistList[present.galleryId].Add(present.id);
        }

        //所持トイ数のデータ作成
        foreach (var item in User.ToyList)
        {
            // Toys are grouped by their themeId, which filterGalleryList treats as a gallery id.
            App.Entity.Toy toy = Master.toys[item.toyId];

            galleryToyExistList.AddByNewIfNotContainsKey(toy.themeId);

            galleryToyExistList[toy.themeId].Add(toy.id);
        }

        //実際に表示されているお下がり配列作成
        foreach (var galleryId in galleryPresentList.Keys)
        {
            foreach (var presentId in galleryPresentList[galleryId])
            {
                // A present is enabled when the user's level reaches its open level or when the
                // user already owns it. Example: open level 10 at user level 8 enables it only if
                // it is owned.
                if (User.Level >= presentOpenLevelList[presentId] || galleryPresentExistList[galleryId].IndexOf(presentId) != -1)
                {
                    galleryPresentEnableList.AddByNewIfNotContainsKey(galleryId);
                    galleryPresentEnableList[galleryId].Add(presentId);
                }
            }
        }

        // galleryList must exist before filterGalleryList runs, since filtering starts from it.
        InitializeGalleryList();

        // Item contents are filled lazily: the scroll view calls this handler with a list index
        // and the item object to populate.
        scrGalleryTopList.OnChanged = OnGalleryTopItemChanged;

        selectFilterState = FilterState.None;
        selectCharaAttr = AppMain.CharaAttr.None;
        filterGalleryList(selectFilterState, selectCharaAttr);

        SetDisplay(DisplayType.GalleryList);
    }

    private void InitializeGalleryList()
    {
        // The time is read once, so every gallery is judged against the same moment.
        var nowDate = DateTime.Now;

        galleryList = new List<int>();
        galleryEventList = new Dictionary<int, bool>();

        List<int> gList = new List<int>(); //通常ギャラリー
        List<int> gEList = new List<int>(); //イベントギャラリー
        var gallerytmpMap = new Dictionary<int, int>();

        //ユーザーの開放しているギャラリー
        foreach (App.System.User.GalleryItem galleryItem in User.GalleryList)
        {
            // Used only as a set of unlocked gallery ids; the key and the value are the same.
            gallerytmpMap[galleryItem.galleryId] = galleryItem.galleryId;
        }

        //マスターデータにユーザーの開放しているギャラリー情報からリストを作る
        foreach (App.Entity.Gallery master in Master.gallerys)
        {
            // Locked galleries are skipped; iterating master data rather than the user's list
            // keeps master order for normal galleries.
            if (!gallerytmpMap.ContainsKey(master.id))
            {
                continue;
            }

            //期間外のギャラリーの場合、リストに追加しない
            if (master.IsExpired(nowDate))
            {
                continue;
            }

            //期間中のイベントギャラリーの場合、イベントギャラリーのリストに追加する
            if (!IsEvent(master, nowDate))
            {
                // Galleries whose event has ended but which have not expired are listed as normal
                // galleries.
                gList.Add(master.id);
            }
            else
            {
                gEList.Add(master.id);
            }
        }

        //イベントギャラリーをソートする
        gEList.Sort((a0, b0) => { return Master.gallerys[a0].CompareOpenEvent(Master.gallerys[b0]); });

        // Event galleries are added first, so they come before normal ones in galleryList.
        foreach (int galleryId in gEList)
        {
            galleryList.Add(galleryId);
            galleryEventList.Add(galleryId, true);
        }

        foreach (int galleryId in gList)
        {
            galleryList.Add(galleryId);
            galleryEventList.Add(galleryId, false);
        }
    }

    public void OnGalleryTopItemChanged(int index, GameObject obj)
    {
        // Shared by the top list and the present top list, so index is always a position in
        // filterList.
        App.Entity.Gallery galleryMaster = Master.gallerys[filterList[index]];
        var item = obj.GetComponent<UI_GalleryItem>();
        //ギャラリー内のお下がり収集率を更新
        int obtainNum = galleryPresentExistList[galleryMaster.id].Count;
        int totalNum = galleryPresentList[galleryMaster.id].Count;

        if (galleryEventList[galleryMaster.id] == false)
        {
            //ギャラリー情報
            item.galleryId = galleryMaster.id;
            item.Name = galleryMaster.name;

            item.SetCompleteNum(obtainNum, totalNum);

            // The sprite is assigned in the callback, so an item can briefly show the thumbnail
            // from its previous use.
            ABCtrl.LoadGalleryThumb(
                galleryMaster.id,
                (Sprite s) =>
            {
                item.Thumb.sprite = s;
            }
            );

            // Keeps recycled items in step with ToggleNames; only the non-event layout applies the
            // setting here.
            item.ToggleName(showThemeNames);

            //EVENT
            item.Event = false;
            item.eventId = 0;
        }
        else
        {
            //ギャラリー情報
            item.galleryId = galleryMaster.id;
            item.Name = galleryMaster.name;

            item.SetCompleteNum(obtainNum, totalNum);

            ABCtrl.LoadGalleryThumb(
                galleryMaster.id,
                (Sprite s) =>
            {
                item.Thumb.sprite = s;
            }
            );

            //EVENT
            item.Event = true;
            // Event items carry their gallery id as eventId; normal items get 0, which
            // OnButtonEventClick checks.
            item.eventId = galleryMaster.id;

            item.SetTerm(galleryMaster.openEventDate.ToDateTime(), galleryMaster.endEventDate.ToDateTime());
        }
    }

    /// <summary>
    /// Returns the inverse of IsExpiredEvent for the given time, so true means the event has not
    /// ended.
    /// </summary>
    private bool IsEvent(App.Entity.Gallery gallery, DateTime currentDate)
    {
        //イベント中であればtrue
        if (gallery.IsExpiredEvent(currentDate))
        {
            return false;
        }

        return true;
    }

    private void InitializeGalleryPresentList()
    {
        //ギャラリー情報
        scrGalleryPresentTopList.OnChanged = OnGalleryTopItemChanged;
        // Reuses the top list's item handler and filterList, so both strips show the same
        // galleries in the same order.
        scrGalleryPresentTopList.Initialize(filterList.Count);
        scrGalleryPresentTopList.Reload();

        // Scrolls to the gallery the user tapped, which keeps the strip and the present list below
        // it in step.
        scrGalleryPresentTopList.SetScrollToIndex(selectedGalleryListIndex);

        InitializeGalleryPresentListList();
    }

    private void InitializeGalleryPresentListList()
    {
        scrGalleryPresentList.OnChanged = OnGalleryPresentItemChanged;

        // Uses the full present list, so presents that are locked or not owned still appear as
        // items.
        var galleryPresentMaster = galleryPresentList[filterList[selectedGalleryListIndex]];
        scrGalleryPresentList.Initialize(galleryPresentMaster.Count);
        scrGalleryPresentList.Reload();
    }

    public void OnGalleryPresentItemChanged(int index, GameObject obj)
    {
        var galleryPresentMaster = galleryPresentList[filterList[selectedGalleryListIndex]];

        App.Entity.Present presentMaster = Master.presents[galleryPresentMaster[index]];
        var item = obj.GetComponent<UI_GalleryPresentItem>();

        // Renames the item after its index, which makes recycled item objects easy to tell apart
        // in the hierarchy.
        item.gameObject.name="Present"+index;
        
        item.presentId = presentMaster.id;
        item.presentIdx = index;

        item.Name = presentMaster.name;

        item.Preparation = false;
        item.CharaAttr = AppMain.CharaAttr.None;
        // Defaults to None when the category table has no entry for this present.
        if (presentCategoryList.ContainsKey(presentMaster.id))
        {
            item.CharaAttr = presentCategoryList[presentMaster.id];
        }
        // Presents above the user's level are shown with the Preparation marker instead of being
        // left out, unlike the detail view.
        if (User.Level < presentOpenLevelList[presentMaster.id])
        {
            item.Preparation = true;
        }

        ABCtrl.LoadPresentThumb(
            presentMaster.id,
            (Sprite s) =>
        {
            item.Thumb.sprite = s;
        }
        );

        // Set to true when the present id is found in the owned list of the selected gallery.
        item.Exist = (galleryPresentExistList[filterList[selectedGalleryListIndex]].IndexOf(presentMaster.id) == -1 ? false : true);
    }

    private void InitializeGalleryPresentDetail()
    {
        App.Entity.Gallery galleryMaster = Master.gallerys[filterList[selectedGalleryListIndex]];
        galleryPresentDetailHeader.GalleryTitle = galleryMaster.name;
        // Unlike the top list, the event badge here is worked out again from the current time, so
        // it can differ from galleryEventList.
        galleryPresentDetailHeader.Event = IsEvent(galleryMaster, DateTime.Now);

        ABCtrl.LoadGalleryThumb(
            galleryMaster.id,
            (Sprite s) =>
        {
            galleryPresentDetailHeader.GalleryThumb.sprite = s;
        }
        );

        // Maps the tapped item from the full list to its position in the enabled list so the
        // detail view opens on it. Example: full [11,12,13], enabled [11,13], tapped index 2 gives
        // present 13 and enabled index 1.
        int selectedPresentId = galleryPresentList[filterList[selectedGalleryListIndex]][selectedGalleryPresentListIndex];
        int selectedEnableIndex = galleryPresentEnableList[filterList[selectedGalleryListIndex]].IndexOf(selectedPresentId);

        var galleryPresentMaster = galleryPresentEnableList[filterList[selectedGalleryListIndex]];

        scrGalleryPresentDetailList.OnChanged = OnGalleryPresentDetailItemChanged;
        // The detail view pages only through enabled presents, so locked unowned ones can't be
        // viewed in detail.
        scrGalleryPresentDetailList.Initialize(galleryPresentMaster.Count);
        scrGalleryPresentDetailList.Reload();

        scrGalleryPresentDetailList.SetScrollToIndex(selectedEnableIndex);
    }

    public void OnGalleryPresentDetailItemChanged(int index, GameObject obj)
    {
        var item = obj.GetComponent<UI_GalleryDetailItem>();

        App.Entity.Gallery galleryMaster = Master.gallerys[filterList[selectedGalleryListIndex]];
        var galleryPresentMaster = galleryPresentEnableList[filterList[selectedGalleryListIndex]];

        var selectedPresentId = galleryPresentMaster[index];
        var selectedPreent = Master.presents[selectedPresentId];

        item.GalleryPresentDetail.Exist = (galleryPresentExistList[galleryMaster.id].IndexOf(selectedPreent.id) == -1 ? false : true);
        item.GalleryPresentDetail.Rarity = selectedPreent.rare;
        // Looked up without a key check, unlike the list view, so each enabled present needs a
        // category entry.
        item.GalleryPresentDetail.CharaAttr = presentCategoryList[selectedPreent.id];
        item.GalleryPresentDetail.Name = selectedPreent.name;
        item.GalleryPresentDetail.Description = selectedPreent.desc;

        ABCtrl.LoadPresentDetail(
            selectedPreent.id,
            (Sprite s) =>
        {
            item.GalleryPresentDetail.Thumb.sprite = s;
        }
        );

        // The page number is taken from the full list. Example: enabled index 1 is present 13,
        // which sits at full index 2, giving page 3 of 3 even though only two pages exist.
        int enablePresentId = galleryPresentEnableList[filterList[selectedGalleryListIndex]][index];
        int selectedIndex = galleryPresentList[filterList[selectedGalleryListIndex]].IndexOf(enablePresentId);

        item.SetPageNo(selectedIndex + 1, galleryPresentList[galleryMaster.id].Count);

        List<int> toyList = presentToyList[selectedPreent.id];

        // Fills one toy slot per entry of the present's toy list and hides any spare slots; toys
        // beyond the slot count are not shown.
        for (var i = 0; i < item.GalleryPresentToyItems.Length; i++)
        {
            var toyItem = item.GalleryPresentToyItems[i];

            if (i < toyList.Count)
            {
                toyItem.gameObject.SetActive(true);

                App.Entity.Toy toy = Master.toys[toyList[i]];
                toyItem.Name = toy.name;

                int num = 0;
                AppMain.CharaAttr cat = AppMain.CharaAttr.None;

                // Each nonzero character-specific present id adds that character's flag, so a toy
                // can show several characters at once.
                if (toy.presentIdKuma != 0)
                {
                    cat |= AppMain.CharaAttr.Kuma;
                    num++;
                }
                if (toy.presentIdKokuma != 0)
                {
                    cat |= AppMain.CharaAttr.Kokuma;
                    num++;
                }
                if (toy.presentIdTori != 0)
                {
                    cat |= AppMain.CharaAttr.Tori;
                    num++;
                }

                toyItem.CharaAttr = cat;

                ABCtrl.LoadToyThumb(
                    toy.id,
                    (Sprite s) =>
                {
                    toyItem.Thumb.sprite = s;
                }
                );
            }
            else
            {
                toyItem.gameObject.SetActive(false);
            }
        }
    }


    /// <summary>
    /// Toggles headers and panels for the chosen view; only the present list and detail views
    /// rebuild their scroll contents.
    /// </summary>
    private void SetDisplay(DisplayType type)
    {
        switch (type)
        {
            //「ギャラリー」
            case DisplayType.GalleryList:
                GalleryHeader1.gameObject.SetActive(true);
                GalleryHeader2.gameObject.SetActive(false);

                objGalleryList.SetActive(true);
                objGalleryPresentList.SetActive(false);
                objGalleryPresentDetail.SetActive(false);
                break;

            //「お下がり一覧」
            case DisplayType.GalleryPresentList:
                // Returning from the detail view skips the rebuild, so the present list keeps its
                // scroll position and selection.
                if (selectDisplay != DisplayType.GalleryPresentDetail)
                    InitializeGalleryPresentList();

                GalleryHeader1.gameObject.SetActive(false);
                GalleryHeader2.gameObject.SetActive(true);

                objGalleryList.SetActive(false);
                objGalleryPresentList.SetActive(true);
                objGalleryPresentDetail.SetActive(false);
                break;

            //「お下がりの詳細画面」
            case DisplayType.GalleryPresentDetail:
                GalleryHeader1.gameObject.SetActive(false);
                GalleryHeader2.gameObject.SetActive(true);

                // The detail panel is turned on over the present list, which this case leaves
                // active.
                InitializeGalleryPresentDetail();
                objGalleryPresentDetail.SetActive(true);
                break;
        }

        // Updated last, so the checks above still see the view being left.
        selectDisplay = type;
    }

    /// <summary>
    /// 一つ前のダイアログに戻る
    /// </summary>
    public void OnButtonBackClick()
    {
        switch (selectDisplay)
        {
            case DisplayType.GalleryList:
                //キャンセルボタンを表示していないので走らない
                break;

            case DisplayType.GalleryPresentList:
                // Back from the present list returns to the gallery list, whose contents are not
                // rebuilt here.
                SetDisplay(DisplayType.GalleryList);
                break;

            case DisplayType.GalleryPresentDetail:
                SetDisplay(DisplayType.GalleryPresentList);
                break;
        }
    }

    /// <summary>
    /// ギャラリートップ画面で「全てのお下がりが揃えられたギャラリー」を選択し、状態を「ギャラリーお下がり一覧」に変化
    /// </summary>
    public void OnButtonGalleryItemClick(UI_GalleryItem galleryItem)
    {
        // The item's position in the top scroll view is used as an index into filterList.
        selectedGalleryListIndex = scrGalleryTopList.GetIndex(galleryItem.gameObject);

        SetDisplay(DisplayType.GalleryPresentList);
    }

    /// <summary>
    /// ギャラリートップ画面でイベントギャラリーのイベントボタンを選択
    /// </summary>
    public void OnButtonEventClick(UI_GalleryItem galleryItem)
    {
        Debug.Log("イベントボタンをクリック" + galleryItem.eventId);

        if (galleryItem.eventId < 1)
        {
            return;
        }
    }

    /// <summary>
    /// ギャラリーお下がり一覧画面で「ギャラリーアイテム」を選択し、お下がり一覧を更新
    /// </summary>
    public void OnButtonGalleryPresentTopItemClick(UI_GalleryItem galleryItem)
    {
        // Changes only the selected gallery and its present list; the strip itself is not
        // reloaded.
        selectedGalleryListIndex = scrGalleryPresentTopList.GetIndex(galleryItem.gameObject);

        InitializeGalleryPresentListList();
    }

    /// <summary>
    /// ギャラリーお下がり一覧画面で「お下がり」を選択し、状態を「お下がりの詳細」に変化
    /// </summary>
    public void OnButtonGalleryPresentItemClick(UI_GalleryPresentItem galleryPresentItem)
    {
        // Stores a full-list index, which InitializeGalleryPresentDetail maps onto the enabled
        // list.
        selectedGalleryPresentListIndex = scrGalleryPresentList.GetIndex(galleryPresentItem.gameObject);

        SetDisplay(DisplayType.GalleryPresentDetail);
    }

    /// <summary>
    /// ギャラリートップ画面で「絞り込み」を選択し、ダイアログを表示
    /// </summary>
    public void OnButtonGalleryListFilterClick()
    {
        //絞り込みを選択し、ダイアログを表示
        UI_DialogGalleryFilter dlg = SingletonMonoBehaviour<Core>.I.App.OpenDialog<UI_DialogGalleryFilter>(DialogGalleryFilter);

        // The dialog is seeded with the current choices so it opens showing them.
        dlg.FilterState = selectFilterState;
        dlg.CharaAttr = selectCharaAttr;
        //前回のフィルタ状態を保存してあれば復元
        dlg.filterItems = filterItems;
        dlg.SortOrder = sortOrder;
        dlg.toggleAllGalleryItems = toggleAllGalleryItems;
        // The filter runs only through this callback, so closing the dialog another way leaves
        // filterList as it was.
        dlg.OnFilter = (UI_DialogGalleryFilter dlgobj) =>
        {
            selectFilterState = dlgobj.FilterState;
            selectCharaAttr = dlgobj.CharaAttr;
            //リストの選択状態を保存
            filterItems = dlgobj.filterItems;
            //ソート条件を保存
            sortOrder = dlgobj.SortOrder;
            //全て選択状態を保存
            toggleAllGalleryItems = dlg.toggleAllGalleryItems;
            //フィルタリストを作りなおす
            filterGalleryList(selectFilterState, selectCharaAttr, filterItems);
        };
    }

    /// <summary>
    /// Rebuilds filterList from galleryList through the owner, ownership, category and completion
    /// filters, then sorts it and resets the top scroll view to the new count. filterItems is null
    /// on the first call from Initialize, which turns off the owner filter.
    /// </summary>
    private void filterGalleryList(FilterState state, AppMain.CharaAttr category, Dictionary<int, UI_DialogGalleryFilterItem> filterItems = null)
    {

        bool hasFilterOwner = false;

        //自キャラによる検索フィルターがONになっているか
        if (filterItems != null)
        {
            // The owner filter applies only when at least one item is on; with all items off,
            // every gallery passes this step.
            foreach (KeyValuePair<int, UI_DialogGalleryFilterItem> item in filterItems)
            {
                if (item.Value.IsOn)
                {
                    hasFilterOwner = true;
                    break;
                }
            }
        }
        filterList = new List<int>();
        for (int i = 0; i < galleryList.Count; i++)
        {
            int galleryId = Master.gallerys[galleryList[i]].id;

            //検索フィルター：キャラによるフィルター
            if (hasFilterOwner && filterItems[galleryId] != null && filterItems[galleryId].IsOn == false)
            {
                continue;
            }

            //ステータスがどのカテゴリにも属さない場合は、フィルターに直接指定する場合のみ表示
            //トイ（Kuma or Kokuma or Tori）
            if (!galleryToyExistList.ContainsKey(galleryId) && galleryPresentExistList.ContainsKey(galleryId))
            {
                if (galleryPresentExistList[galleryId].Count == 0)
                {
                    continue;
                }
            }
            else if (galleryToyExistList.ContainsKey(galleryId) && !galleryPresentExistList.ContainsKey(galleryId))
            {
                if (galleryToyExistList[galleryId].Count == 0)
                {
                    //トイは実装しているが、お下がり実装はまだの元ギャラリー
                    continue;
                }
            }
            else //２つのギャラリーエントリーを両方持っているかギャラリーはない
            {
                //どちらも持っている場合
                // トイ（Kuma or Kokuma or Tori）>= 1 && お下がり （Kuma or Kokuma or Tori）>= 1
            }

            //キャラ属性でフィルター
            if (category != AppMain.CharaAttr.None)
            {
                //絞り込みカテゴリに属するかしないか
                bool isAnyCategory = false;
                // Keeps a gallery when any listed present shares at least one flag with the chosen
                // category.
                for (int j = 0; j < galleryPresentList[galleryId].Count; j++)
                {
                    int presentId = galleryPresentList[galleryId][j];
                    if ((presentCategoryList[presentId] & category) != 0)
                    {
                        isAnyCategory = true;
                        break;
                    }
                }
                if (!isAnyCategory)
                {
                    continue;
                }
            }

            //絞り込みがない場合
            if (state == FilterState.None)
            {
                filterList.Add(galleryList[i]);
            }
            else if ((state & FilterState.Complete) != 0 && galleryPresentExistList[galleryId].Count == galleryPresentList[galleryId].Count)
            {
                filterList.Add(galleryList[i]);
            }
            else if ((state & FilterState.UnComplete) != 0)
            {
                if (galleryPresentExistList[galleryId].Count == galleryPresentList[galleryId].Count)
                {
                    //既に完成している場合
                    continue;
                }

                if (category == AppMain.CharaAttr.None)
                {
                    filterList.Add(galleryList[i]);
                }
                else
                {
                    // With a category chosen, an incomplete gallery is kept only when one of its
                    // unowned presents is in that category.
                    for (int j = 0; j < galleryPresentList[galleryId].Count; j++)
                    {
                        int presentId = galleryPresentList[galleryId][j];
                        if (galleryPresentExistList[galleryId].IndexOf(presentId) == -1 && (presentCategoryList[presentId] & category) != 0)
                        {
                            filterList.Add(galleryList[i]);
                            break;
                        }
                    }
                }
            }
        }

        //ソート新しい順
        if (sortOrder == SortOrder.New)
        {
            // Sorts by gallery id ascending and then reverses it. Example: [3,1,2] becomes [1,2,3]
            // and then [3,2,1].
            filterList.Sort();//idの小さい順でソート
            filterList.Reverse();//逆順にする
        }
        //ソート古い順
        else if (sortOrder == SortOrder.Old)
        {
            filterList.Sort();//idの小さい順でソート
        }
        //ソートテーマ順
        else if (sortOrder == SortOrder.Theme)
        {
            CultureInfo ci_ja = new CultureInfo("ja-JP");
            CultureInfoCompare comparer = new CultureInfoCompare(ci_ja, CompareOptions.IgnoreKanaType);
            // Strips the opening bracket from both ends and then the closing one before comparing,
            // so bracketed titles sort by their inner text. OrderBy keeps the original order when
            // two names compare as equal.
            filterList = filterList.OrderBy(g => Master.gallerys[g].name.Trim(new Char[] { '『' }).Trim(new Char[] { '』' }), comparer).ToList();
        }

        // Resets the item count so the top list shows the new filterList.
        scrGalleryTopList.Initialize(filterList.Count);
    }



    public void ToggleNames()
    {
        // Flips the setting and applies it to the item objects that exist now; items filled later
        // pick it up in OnGalleryTopItemChanged.
        showThemeNames = !showThemeNames;

        foreach (var item in scrGalleryTopList.GetComponentsInChildren<UI_GalleryItem>())
        {
            item.ToggleName(showThemeNames);
        }

    }

    private bool showThemeNames;
}



/// <summary>
/// Compares strings with a given culture's CompareInfo and options; with IgnoreKanaType, hiragana
/// and katakana forms of the same text compare as equal.
/// </summary>
public class CultureInfoCompare : IComparer, IComparer<string>
{
    private CultureInfo _compareInfo;
    private CompareOptions _compareOptions;

    public CultureInfoCompare(CultureInfo culture, CompareOptions options)
    {
        _compareInfo = culture;
        _compareOptions = options;
    }

    #region IComparer<string> implementation

    public int Compare(string x, string y)
    {
        // Returns a negative, zero or positive value, the same as CompareInfo.Compare.
        return _compareInfo.CompareInfo.Compare(x, y, _compareOptions);
    }

    #endregion


    #region IComparer implementation

    public int Compare(object x, object y)
    {
        // The non-generic form compares the ToString results of both arguments through the string
        // overload.
        return Compare(x.ToString(), y.ToString());
    }

    #endregion


    }
