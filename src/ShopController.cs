/*
 * Runs a shop screen in one of two modes, chosen by the serialized shopType: a normal shop that
 * sells toys, presents and time-limited snacks, and an interior shop that sells furniture and
 * presents. Start calls Initialize, which builds per-toy lookup tables and productList (the
 * product ids that may be listed) from master data, then fills filterList for the chosen tab,
 * sorts it and passes its count to the scroll view. The scroll view's OnChanged callback then
 * fills each row. A list selection is kept as selectedListIndex, a position in filterList, while a
 * snack selection is kept as the selectItem object. updateShopDetail and updateInteriorShopDetail
 * read these to fill the detail panel. Each buy button sends an api request whose success callback
 * opens a completion dialog and then refreshes the sort, the list and the detail panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Cymemex.Library;
using Cymemex.Framework;
using App.Entity;
using App.UI;
using App.System;
using DG.Tweening;
using System;

/// <summary>
/// ショップ
/// </summary>
public class ShopController : MonoBehaviour
{
	#region Consts
	public enum PackCurrencyKind 
    {
        None,
        Coin,
        Dia,
        RealMoney
    }

	public enum ShopCategory {
		None,
		Toy,
		Snack,
		Present
	}

	/// <summary>
	/// Each value is a power of two, but the code only uses them one at a time as tabs.
	/// OnButtonShopListFilter checks incoming ints with Enum.IsDefined, which accepts only the
	/// declared values 0, 1, 2, 4 and 8, so a combined value such as 3 is ignored.
	/// </summary>
	[Flags]
	public enum ShopItemCategory {
		None = 0,
		Kuma = 1,
		Kokuma = 2,
		Tori = 4,
		Oyatu = 8
	}

    // ショップのカテゴリに紐づく列に意味を追加
    public enum SnackCategory {
        // NOTICE常にTableデータのCategory列と合わせる必要がある.+1単位でずれてる.
        None,   // クマくん
        /// <summary>
        /// A snack's attr column is cast straight to this enum in MakeSnackListInSale, so attr 1
        /// reads as Kuma, 2 as Kokuma, 3 as Tori and 4 as Special.
        /// </summary>
        Kuma,   // コクマーン
        Kokuma, // トリ鳥
        Tori,   // たべもの
        Special // おすすめ.
    };

    #region Interior
    public enum ShopType
    {
        Normal,
        Interior
    }

    /// <summary>
    /// Product.GetKind and InteriorShop.GetKind return these values. The display, affordability
    /// checks and price sort pick which prices to use through IsDiaOrBoth and IsCoinOrBoth.
    /// </summary>
    public enum CurrencyKind
    {
        None,
        Coin,
        Dia,
        Both,
        GachaTicket
    }

    /// <summary>
    /// filterShopListInterior compares a tab's integer value with each InteriorShop row's
    /// interiorKind, so these values must match that column. For example, Limited (2) lists the
    /// rows whose interiorKind is 2.
    /// </summary>
    public enum InteriorCategory
    {
        None,
        Normal,
        Limited,
        Special
    }
    #endregion     
    #endregion

    /// <summary>
    /// 購入確認ダイアログ
    /// </summary>
    [Header("Private Reference")]
	[SerializeField] UI_DialogDiaShop DialogDiaShop;

	/// <summary>
	/// 購入完了ダイアログ（ぬいぐるみ）
	/// </summary>
	[SerializeField] UI_DialogShopComplete DialogShopComplete;

	/// <summary>
	/// 購入完了ダイアログ（おやつ）
	/// </summary>
	[SerializeField] UI_DialogShopSnackComplete DialogShopSnackComplete;

	/// <summary>
	/// パック
	/// </summary>
	[SerializeField] UI_Pack objPack;

	/// <summary>
	/// ショップ詳細
	/// </summary>
	[SerializeField] UI_ShopDetail shopDetail;

	/// <summary>
	/// ショップ詳細出現トゥイーン
	/// </summary>
	[SerializeField] DoTweenController tweenShopDetail;

	/// <summary>
	/// ショップ詳細画像トゥイーン
	/// </summary>
	[SerializeField] DoTweenController tweenShopDetailImage;

	/// <summary>
	/// 無効（こくまタブ）
	/// </summary>
	[SerializeField] GameObject objDisableKokumaTab;

	/// <summary>
	/// 無効（とりタブ）
	/// </summary>
	[SerializeField] GameObject objDisableToriTab;

	/// <summary>
	/// 無効タブ説明出現トゥイーン
	/// </summary>
	[SerializeField] DoTweenController tweenDisableTabInfo;

	/// <summary>
	/// ソートボタン
	/// </summary>
	[SerializeField] Button buttonSort;

	/// <summary>
	/// おやつリスト
	/// </summary>
	[SerializeField] GameObject objSnackButtons;

	/// <summary>
	/// おやつタイム
	/// </summary>
	[SerializeField] Text textSnackTime;

	/// <summary>
    /// 残り時間ラベル
    /// </summary>
	[SerializeField] Text textSnackTimeEnd;

    /// <summary>
    /// 販売開始ラベル
    /// </summary>
	[SerializeField] Text textSnackTimeOpen;

	/// <summary>
	/// ソートの種類の文言
	/// </summary>
	[SerializeField] string[] strSortTypes;

	/// <summary>
	/// ショップアイテムオリジナル
	/// </summary>
	[SerializeField] UI_ShopItem shopItemOriginal;

	/// <summary>
	/// ショップ一覧
	/// </summary>
	[SerializeField] GameObject objShopList;

	/// <summary>
	/// スクロール
	/// </summary>
	[SerializeField] UI_ScrollExt scrShopList;

	/// <summary>
	/// おやつアイテムオリジナル
	/// </summary>
	[SerializeField] UI_SnackItem oyatuItemOriginal;

	/// <summary>
	/// おやつ一覧
	/// </summary>
	[SerializeField] GameObject objOyatuList;

	/// <summary>
	/// 切り替え（おやつ一覧）
	/// </summary>
	[SerializeField] GameObject objSwitchSnackList;

	/// <summary>
	/// 切り替え（おやつ説明）
	/// </summary>
	[SerializeField] GameObject objSwitchSnackExplain;

	/// <summary>
	/// 切り替えボタン（おやつ一覧）
	/// </summary>
	[SerializeField] Button buttonSwitchSnackList;

	/// <summary>
	/// 切り替えボタン（おやつ一覧）無効
	/// </summary>
	[SerializeField] Button buttonSwitchSnackListDisable;

	/// <summary>
	/// 切り替えボタン（おやつ説明）
	/// </summary>
	[SerializeField] Button buttonSwitchSnackExplain;

	/// <summary>
	/// ショップタイプ
	/// </summary>
	[SerializeField] ShopType shopType = ShopType.Normal;

	/// <summary>
	/// リストで選択してるショップアイテム
	/// </summary>
	App.UI.UI_ShopItemBase selectItem { set; get; }

	/// <summary>
	/// リストで選択している何番目か
	/// </summary>
	int selectedListIndex { set; get; }

	/// <summary>
	/// リストに出すフィルター
	/// </summary>
	List<int> filterList { set; get; }

	/// <summary>
	/// おもちゃ＋ぬいぐるみプランのマスタ
	/// </summary>
	List<int> productList { set; get; }

	/// <summary>
	/// ショップのタブ
	/// </summary>
	ShopItemCategory selectTab;

	/// <summary>
	/// ソートの種類
	/// </summary>
	int sortType;

	/// <summary>
	/// 販売中のおやつプロダクとID
	/// </summary>
	int enableSnackProductId;

	/// <summary>
	/// 次に掲載予定のおやつプロダクトID
	/// </summary>
	int nextSnackProductId;

	/// <summary>
	/// インテリアショップのタブ
	/// </summary>
	InteriorCategory selectInteriaTab;

	/// <summary>
	/// These shortcuts read through Core.I.App on every access, so they always return whatever
	/// master data, user data and asset loader the app holds at that moment.
	/// </summary>
	Master Master { get { return Core.I.App.master; } }
	User User { get { return Core.I.App.user; } }
	AssetBundleController ABCtrl { get { return Core.I.App.assetBundleController; } }

	/// <summary>
	/// ぬいぐるみ種類
	/// </summary>
	Dictionary<int, AppMain.CharaAttr> presentCategoryList;

	/// <summary>
	/// プレゼント種類
	/// </summary>
	Dictionary<int, int> presentOpenLevelList;

	/// <summary>
	/// おもちゃ種類
	/// </summary>
	Dictionary<int, AppMain.CharaAttr> toyCategoryList;

	/// <summary>
	/// おもちゃのギャラリー
	/// </summary>
	Dictionary<int, int> toyGalleryList;


	/// <summary>
	/// おもちゃの所持数
	/// </summary>
	Dictionary<int, int> toyNumList;

	/// <summary>
	/// おもちゃインデムの最大数
	/// </summary>
	Dictionary<int, int> toyMaxNumList;

	/// <summary>
	/// インテリアインデムの最大数
	/// </summary>
	Dictionary<int, int> interiorNumList;

	/// <summary>
	/// 準備中のやつかどうか
	/// </summary>
	Dictionary<int, bool> productPreparationList;
		
	/// <summary>
	/// 初期化
	/// </summary>
	void Start()
	{
		/// ショップBGM
		Core.I.App.PlayBgm( AppMain.Bgm.Shop, false );

		// Initialize builds every dictionary and list that the row callbacks, the filters and the
		// sorts index into, so it has to run before any list refresh.
		Initialize();
        
		// The purchase dialogs' OnPlace handlers set appState to a Put…FromShop state before
		// switching to Home; this line resets it to Normal when the shop loads.
		Core.I.App.appState = AppMain.AppState.Normal;
	}

	void Update() {
		if (selectTab == ShopItemCategory.Oyatu) {
		}
	}

	/// <summary>
	/// Shows the countdown to the end of the snack schedule on sale, or else the countdown to the
	/// next one opening. When neither id is set, the text keeps the "??:??:??" that
	/// InitializeSnackList wrote.
	/// </summary>
	void UpdateSnackTime()
	{
		if (enableSnackProductId > 0) {
			textSnackTime.text = GetRemainTime();
		} else if (nextSnackProductId > 0) {
			textSnackTime.text = GetNextTime();
		}
	}

	string GetRemainTime()
	{
		SnackProductSchedule snackProduct = Master.snackProductSchedules[enableSnackProductId];

		// endDate is parsed as a local time and compared with DateTime.Now. When the time is up,
		// InitializeSnackList runs again to pick the next schedule and rebuild the snack rows.
		TimeSpan ts = DateTime.Parse(snackProduct.endDate) - DateTime.Now;
		if (ts.TotalSeconds <= 0) {
			InitializeSnackList();
			return "00:00:00";
		}

		// Hours come from TotalHours, so a span longer than a day is shown as a large hour count
		// rather than with a day field. For example, 26h 5m 9s formats as "26:05:09".
		return string.Format("{0:00}:{1:00}:{2:00}", ts.TotalHours, ts.Minutes, ts.Seconds);
	}

	/// <summary>
	/// Mirrors GetRemainTime but counts down to openDate of the next scheduled snack sale, and
	/// rebuilds the snack list once that moment passes.
	/// </summary>
	string GetNextTime()
	{
		SnackProductSchedule snackProduct = Master.snackProductSchedules[nextSnackProductId];

		TimeSpan ts = DateTime.Parse(snackProduct.openDate) - DateTime.Now;
		if (ts.TotalSeconds <= 0) {
			InitializeSnackList();
			return "00:00:00";
		}

		return string.Format("{0:00}:{1:00}:{2:00}", ts.TotalHours, ts.Minutes, ts.Seconds);
		
	}


	/// <summary>
	/// 初期化
	/// </summary>
	void Initialize()
	{
		// The present category flags and open levels come from AppUtil's present sub-master. Later
		// code looks both dictionaries up by present id.
		var presentSubMaster = AppUtil.GetPresentSubMasterData();
		presentCategoryList = presentSubMaster.category;
		presentOpenLevelList = presentSubMaster.openLevel;;

		// Every toy and product table is rebuilt from scratch here, so calling Initialize again
		// discards the earlier counts and flags.
		toyCategoryList = new Dictionary<int, AppMain.CharaAttr>();
		toyGalleryList = new Dictionary<int, int>();
		toyNumList = new Dictionary<int, int>();
		toyMaxNumList = new Dictionary<int, int>();
		productPreparationList = new Dictionary<int, bool>();

		interiorNumList = new Dictionary<int, int>();

		// For each toy, one CharaAttr flag is ORed in for each positive present id, and count
		// records how many there were; count becomes the toy's maximum. For example,
		// presentIdKuma=12, presentIdKokuma=0, presentIdTori=30 gives Kuma|Tori with a maximum of
		// 2. A toy with no present ids gets no category entry and a maximum of 0.
		for (int i = 0; i < Master.toys.Count; i++)
		{
			var m = Master.toys.GetByIndex(i);
			int count = 0;

			if (m.presentIdKuma > 0)
			{
				if (!toyCategoryList.ContainsKey(m.id))
				{
					toyCategoryList[m.id] = AppMain.CharaAttr.None;
				}
				toyCategoryList[m.id] |= AppMain.CharaAttr.Kuma;
				count++;
			}
			if (m.presentIdKokuma > 0)
			{
				if (!toyCategoryList.ContainsKey(m.id))
				{
					toyCategoryList[m.id] = AppMain.CharaAttr.None;
				}
				toyCategoryList[m.id] |= AppMain.CharaAttr.Kokuma;
				count++;
			}
			if (m.presentIdTori > 0)
			{
				if (!toyCategoryList.ContainsKey(m.id))
				{
					toyCategoryList[m.id] = AppMain.CharaAttr.None;
				}
				toyCategoryList[m.id] |= AppMain.CharaAttr.Tori;
				count++;
			}

			// The owned count is cached here and compared with toyMaxNumList to decide whether a
			// toy is full. Purchases later update this cache directly.
			toyNumList[m.id] = User.GetToyNum(m.id);
			toyMaxNumList[m.id] = count;

			// The gallery id comes from the first present that exists, checked in the order Kuma,
			// Kokuma, Tori. If none exists it is 0. Only the theme sort reads toyGalleryList.
			int galleryPresentId = -1;
			if (m.presentIdKuma > 0 && Master.presents[m.presentIdKuma] != null)
			{
				galleryPresentId = m.presentIdKuma;
			}
			else if (m.presentIdKokuma > 0 && Master.presents[m.presentIdKokuma] != null)
			{
				galleryPresentId = m.presentIdKokuma;
			}
			else if (m.presentIdTori > 0 && Master.presents[m.presentIdTori] != null)
			{
				galleryPresentId = m.presentIdTori;
			}
			toyGalleryList[m.id] = galleryPresentId > 0 ? Master.presents[galleryPresentId].galleryId : 0;
		}

		// One timestamp is taken so that every expiry check in the loops below uses the same
		// moment.
		DateTime now = DateTime.Now;

		productList = new List<int>();

        // ノーマルショップ.
        if( shopType == ShopType.Normal )
        {
			// Expired products are skipped, and so are snack products, which InitializeSnackList
			// handles through its own schedule table.
			var products = ShopUtility.GetMaster<Table<Product>>(shopType);
			for (int i = 0; i < products.Count; i++) {
				Product product = products.GetByIndex(i);
				if (product.IsExpired(now)) {
					continue;
				}
				// 有効なプランに対して処理(おやつは別リストで処理)
				if (product.IsCategorySnack()) {
					continue;
				}

				// すでにぬいぐるみの数が満タンだったらリストに表示しない
				Toy toy = product.IsCategoryToy() ? Master.toys[product.itemId] : null;
				// A toy product whose toy is already full is left out of productList, so it stays
				// hidden until Initialize runs again. For example, owning 2 of a maximum of 2
				// hides it. A toy with a maximum of 0 is hidden for the same reason.
				if (toy != null && toyNumList[toy.id] >= toyMaxNumList[toy.id]) {
					continue;
				}

				// productList holds product ids, not table indices; every later lookup indexes the
				// master table by id.
				productList.Add(product.id);

				// 準備中
				bool p = false;
				// A product is "in preparation" when the user's level is below the product's own
				// open level, or below the open level of the toy or present it sells. Every id
				// added to productList gets an entry here, which the filters and sorts rely on.
				if (User.Level < product.openLevel) {
					p = true;
				}

				// おもちゃ
				if (product.IsCategoryToy()) {
					// toy is set here because this branch uses the same IsCategoryToy test that
					// looked the toy up above.
					if (User.Level < toy.openLevel) {
						p = true;
					}
				}
				// プレゼント
				else if (product.IsCategoryPresent()) {
					Present present = Master.presents[product.itemId];
					// The open level for a present comes from the sub-master dictionary, looked up
					// by present id, rather than from the present row.
					if (User.Level < presentOpenLevelList[present.id]) {
						p = true;
					}
				}
				productPreparationList[product.id] = p;
			}

            // おやつ
			InitializeSnackList();
        // 家具ショップ
        }else
        {
            // Interior products are filtered only by expiry. Items already at the maximum stay in
            // productList and are shown as sold out by the row callback.
            var products = ShopUtility.GetMaster<Table<InteriorShop>>(shopType);

            for (int i = 0; i < products.Count; i++)
            {
                InteriorShop product = products.GetByIndex(i);
                if (product.IsExpired(now))
                {
                    continue;
                }

                productList.Add(product.id);

                // 準備中
                bool p = false;
                // The preparation flag for interior rows depends only on the product's open level.
                if (User.Level < product.openLevel)
                {
                    p = true;
                }

                productPreparationList[product.id] = p;
            }
        }
		
		// The overlay that disables the Kokuma tab appears while RoomLevel is below 2. The
		// interior branch below hides it again.
		objDisableKokumaTab.SetActive(User.RoomLevel < 2);

        if( shopType == ShopType.Normal )
        {
			// The row callback is assigned before the first filter, because the filter initializes
			// and reloads the scroll list that fills its rows through this callback.
			scrShopList.OnChanged = OnItemChanged;
			// selectTab starts at None, so this first call to Kuma differs from the current tab
			// and is not skipped by the same-tab check.
			filterShopList(ShopItemCategory.Kuma);
			// ショップ詳細更新
			updateShopDetail();
        }else
        {
            // Interior rows are filled by a different callback that reads the InteriorShop table
            // instead of Product.
            scrShopList.OnChanged = OnItemInteriorChanged;

            objDisableKokumaTab.SetActive(false);

            // selectInteriaTab starts at None, so opening on Limited passes the same-tab check and
            // builds the list.
            filterShopListInterior(InteriorCategory.Limited);
            // ショップ詳細更新
            updateInteriorShopDetail();
        }

		// Resets the sort to mode 0, writes its label on the sort button, re-sorts the filtered
		// list and reloads the rows.
		SetSortType(0);

		// After a pack purchase finishes, the rows are reloaded. The reload resets the highlight,
		// so selectItem is marked selected again before the detail panel is refreshed.
		objPack.OnPackShopFinish = () => {
			scrShopList.Reload();

			// 選択リセットよろしくなり再設定
			if (selectItem != null) {
				selectItem.Selected = true;
			}
			updateShopDetail();
		};
	}

	/// <summary>
	/// おやつの初期化
	/// </summary>
	void InitializeSnackList()
	{
		// Both ids are cleared before the scan, and 0 means "none found".
		DateTime now = DateTime.Now;

		enableSnackProductId = 0;
		nextSnackProductId = 0;
		// nextOpenDate starts at DateTime.MaxValue, so the first future opening is accepted and
		// later ones replace it only if they open earlier.
		DateTime nextOpenDate = DateTime.MaxValue;

		for (int i = 0; i < Master.snackProductSchedules.Count; ++i)
		{
			SnackProductSchedule product = Master.snackProductSchedules.GetByIndex(i);

			// NOTE nextSnackProductIdを探す
			if (product.openDate.Length >= 1) 
            {
				DateTime openDate = DateTime.Parse(product.openDate);
				if (openDate.CompareTo(now) > 0) 
                {
					if (openDate < nextOpenDate) 
                    {
						nextOpenDate = openDate;
						nextSnackProductId = product.id;
					}
				}
			}

			// NOTE enableSnackProductIdを探す
			if (product.endDate.Length >= 1
				&& (product.openDate.Length < 1 || DateTime.Parse(product.openDate) <= now)
				&& now < DateTime.Parse(product.endDate))
			{
				// The first schedule in table order that is open now wins, and break ends the
				// scan. For example, with A opening tomorrow, B on sale and C opening in an hour,
				// next is A and C is never examined. The next id is only used when nothing is on
				// sale.
				enableSnackProductId = product.id;

				break;
			}
		}

        // 販売中
		if (enableSnackProductId > 0) 
        {
            // While a sale runs, the "time left" label shows. In the other two cases the "opens
            // in" label shows.
            textSnackTimeEnd.gameObject.SetActive(true);
            textSnackTimeOpen.gameObject.SetActive(false);
        // 次回の予定
		} else if (nextSnackProductId > 0) 
        {
            textSnackTimeEnd.gameObject.SetActive(false);
            textSnackTimeOpen.gameObject.SetActive(true);
        // 販売中ではないはず
        }else
        {
            textSnackTimeEnd.gameObject.SetActive(false);
            textSnackTimeOpen.gameObject.SetActive(true);

            // With neither an active nor an upcoming schedule, a placeholder is shown;
            // UpdateSnackTime then leaves it unchanged because both ids are 0.
            textSnackTime.text = "??:??:??";
        }

		// 0番目は除外する
		foreach( Transform t in oyatuItemOriginal.transform.parent.transform ){
			if ( t.gameObject == oyatuItemOriginal.gameObject ) {
				// 原本は残す.
				continue;
			}
			// Only siblings of the template are removed; the template itself is kept so that later
			// rebuilds can clone it again.
			Destroy( t.gameObject );
		}

		// 表示したいものを複製して表示する.
		oyatuItemOriginal.gameObject.SetActive( true );
		if (enableSnackProductId > 0) {
			MakeSnackListInSale();
			// Type 0 shows the snack list. Type 3 matches no specific case in SetSwitchSnack, so
			// it shows the explanation with the disabled list button.
			SetSwitchSnack(0);
		} else {
			SetSwitchSnack(3);
		}
		oyatuItemOriginal.gameObject.SetActive( false );

		// The old snack rows were destroyed, so the selection is cleared before the detail panel
		// is refreshed to its empty state.
		selectItem = null;
		// ショップ詳細更新
		updateShopDetail();
	}

	/// <summary>
	/// Builds one row for each positive product id in the active schedule, up to four. Each row is
	/// a clone of the template placed under the same parent.
	/// </summary>
	void MakeSnackListInSale() {
		SnackProductSchedule snackProduct = Master.snackProductSchedules[enableSnackProductId];

		List<int> productIds = new List<int>();
		// Slots with a value of 0 or below are skipped, so a schedule can list fewer than four
		// snacks.
		if (snackProduct.productId1 > 0) {
			productIds.Add(snackProduct.productId1);
		}
		if (snackProduct.productId2 > 0) {
			productIds.Add(snackProduct.productId2);
		}
		if (snackProduct.productId3 > 0) {
			productIds.Add(snackProduct.productId3);
		}
		if (snackProduct.productId4 > 0) {
			productIds.Add(snackProduct.productId4);
		}

		for (int i = 0; i < productIds.Count; ++i) {
			// 購入対象の商品ID.
			var snackProductId = productIds[i];

			// 購入対象のおやつアイテム.
			SnackProduct sp = Master.snackProducts[snackProductId];

			// おやつリストに1つアイテムを追加する.
			UI_SnackItem item = oyatuItemOriginal.gameObject.Instantiate().GetComponent<UI_SnackItem>();
			// worldPositionStays false lets the clone take its layout from the parent instead of
			// keeping its world position.
			item.transform.SetParent(oyatuItemOriginal.transform.parent, false);

			item.productId = sp.id;
			// Snacks are priced only in diamonds, so the coin price is fixed at 0 and Buy depends
			// only on the diamond balance.
			item.Dia = (int)sp.priceDia;
			item.Coin = 0;

			item.Selected = false;
			item.Soldout = false;
			item.Preparation = false;

			item.Buy = sp.priceDia <= User.Dia;

			Snack snack = Master.snacks[sp.itemId];
			item.name = "Oyatu";
			item.snackId = snack.id;
			item.Name = snack.name;

			// Any attr that matches no case leaves CharaAttr as it was on the cloned template.
			switch((SnackCategory)snack.attr){
				case SnackCategory.Kuma: 
					item.CharaAttr = AppMain.CharaAttr.Kuma;
				break;
				case SnackCategory.Kokuma: 
					item.CharaAttr = AppMain.CharaAttr.Kokuma;
				break;
				case SnackCategory.Tori: 
					item.CharaAttr = AppMain.CharaAttr.Tori;
				break;
				case SnackCategory.Special: 
					item.CharaAttr = AppMain.CharaAttr.Special;
				break;
			}

			item.Stock = User.GetSnackNum(snack.id);
    
			// The thumbnail arrives later through the callback, which sets it on this row.
			ABCtrl.LoadSnackThumb(snack.id, (Sprite s) => { item.Thumb.sprite = s; });
    
			// Tori snacks need RoomLevel 3 and Kokuma snacks need RoomLevel 2. Together with the
			// snack's open level, any one of these marks the row as in preparation.
			if (item.CharaAttr == AppMain.CharaAttr.Tori && User.RoomLevel < 3) {
				item.Preparation = true;
			}
			if (item.CharaAttr == AppMain.CharaAttr.Kokuma && User.RoomLevel < 2) {
				item.Preparation = true;
			}

			// 準備中
			if (User.Level < snack.openLevel) {
				item.Preparation = true;
			}
    
            // 売り切れ中.
			item.Soldout = User.GetSnackNum(snack.id) >= AppMain.SnackItemMax;
		}
	}
		
	/// <summary>
	/// Scans snackProducts in table order and returns the id of the first product that sells this
	/// snack, or -1 when none does.
	/// </summary>
	public int FindSnackProductId(int snackId) {
		for (int i = 0; i < Master.snackProducts.Count; ++i) {
			SnackProduct p = Master.snackProducts.GetByIndex(i);
			if (p.itemId == snackId) {
				return p.id;
			}
		}
		return -1;
	}

	/// <summary>
	/// おもちゃリストの更新（コールバック）
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="Obj">Object.</param>
	public void OnItemChanged( int index, GameObject obj )
	{
		// index is the row's position in the scroll view. It is mapped through filterList to a
		// product id, then to the master row.
		Product product = ShopUtility.GetMaster<Table<Product>>(shopType)[filterList[index]];
		CurrencyKind kind = product.GetKind();

        var item = obj.GetComponent<UI_ShopItem>();
		item.productId = product.id;
		item.galleryId = 0;
		item.haveNum = 0;
		item.Dia = kind.IsDiaOrBoth() ? (int)product.priceDia : 0;
		item.Coin = kind.IsCoinOrBoth() ? (int)product.priceCoin : 0;

		// Every display flag is set explicitly before the rules below, so a row's look depends
		// only on the current product and state.
		item.CharaAttr = AppMain.CharaAttr.None;

		// 選択中かどうか
		item.Selected = selectedListIndex == index ? true : false;

		// もういっぱい
		item.Soldout = false;

		// 準備中
		item.Preparation = false;

		// イベント
		item.Event = false;

		// new
		item.New = false;

		// 当選
		item.Recommend = 0;

		// 買える
		item.Buy = false;

		// 準備中
		if (User.Level < product.openLevel) {
			item.Preparation = true;
		}

		// notSelect is true while the product id is not in User.productSelected; it decides
		// whether the New badge may show.
		bool notSelect = User.productSelected.IndexOf(product.id) == -1;

		// The row is marked buyable when either currency the product accepts is covered by the
		// user's balance.
		if ((kind.IsCoinOrBoth() && product.priceCoin <= User.Coin) || ((kind.IsDiaOrBoth()) && product.priceDia <= User.Dia)) {
			item.Buy = true;
		}

		if (product.IsCategoryToy()) {
			Toy toy = Master.toys[product.itemId];
			item.name = "Toy" + toy.id;
			ABCtrl.LoadToyThumb(toy.id, (Sprite s) => { item.Thumb.sprite = s; });

			// 属性
			item.CharaAttr = toyCategoryList[toy.id];

			// 準備中
			if (User.Level < toy.openLevel) {
				item.Preparation = true;
			}

			// Full is judged from the cached counts, which BuyToy's callback increments.
			item.Soldout = toyNumList[toy.id] >= toyMaxNumList[toy.id];;

			// もういっぱい
			if (item.Soldout) {
				// Taking the id out of productList keeps the toy off the list at the next
				// refilter, while the current filterList is unchanged.
				productList.Remove(product.id);
			}

			if (item.Soldout) {
				// もういっぱい
				if (notSelect) {
					// A full product is recorded as seen, so it will not show New again.
					User.productSelected.Add(product.id);
					notSelect = false;
				}
			} else {
				if (!item.Preparation && !item.Soldout) {
					// Recommend shows only at the exact level where the product opens. For
					// example, with open level 5 and user level 5, isRecommend 2 gives Recommend
					// 2; at level 6 the row falls through to the New check.
					if (toy.isRecommend == 1 && User.Level == product.openLevel) {
						// NOTICE 当選中、直後はこっち.
						item.Recommend = 1;
					}else if ( toy.isRecommend == 2 && User.Level == product.openLevel) {
						// NOTICE 当選確定後はこっち.
						item.Recommend = 2;
					}else {
						// 新着
						item.New = notSelect;
					}
				}
			}
		}
		// プレゼント
		else if (product.IsCategoryPresent ()) {
			Present present = Master.presents [product.itemId];
			item.name = "Present" + present.id;

			ABCtrl.LoadPresentThumb (present.id, (Sprite s) => { item.Thumb.sprite = s; });

			// 準備中
			if (User.Level < presentOpenLevelList[present.id]) {
				item.Preparation = true;
			}

			// Presents have no per-item maximum; every present uses the global PresentItemMax.
			item.Soldout = User.GetPresentNum(product.itemId) >= AppMain.PresentItemMax;

			// もういっぱい
			if (item.Soldout) {
				if (notSelect) {
					User.productSelected.Add (product.id);
					notSelect = false;
				}
			} else {
				// 新着
				if (!item.Preparation) {
					item.New = notSelect;
				}
			}
		}
	}

    /// <summary>
    /// おもちゃリストの更新.
    /// </summary>
    /// <param name="index">Index.</param>
    /// <param name="Obj">Object.</param>
    public void OnItemInteriorChanged( int index, GameObject obj )
	{
        // Same steps as OnItemChanged, but reads the InteriorShop table and tracks seen items in
        // User.productInteriorSelected.
        var product = ShopUtility.GetMaster<Table<InteriorShop>>(shopType)[filterList[index]];
        var kind = product.GetKind();

        var item = obj.GetComponent<UI_ShopItem>();
		item.productId = product.id;
		item.galleryId = 0;
		item.haveNum = 0;
        item.Dia    = kind.IsDiaOrBoth()    ? product.priceDia  : 0;
        item.Coin   = kind.IsCoinOrBoth()   ? product.priceCoin : 0;

        item.CharaAttr = AppMain.CharaAttr.None;

		// 選択中かどうか
		item.Selected       = selectedListIndex == index? true : false;

		// もういっぱい
		item.Soldout        = false;

		// 準備中
		item.Preparation    = false;

		// イベント
		item.Event = false;

		// new
		item.New            = false;

		// 当選
		item.Recommend = 0;

		// 買える
		item.Buy            = false;

		// 準備中
		if (User.Level < product.openLevel){
			item.Preparation = true;
		}

		// The interior shop keeps its own seen list, so viewing an item here does not clear New in
		// the normal shop.
		bool notSelect = User.productInteriorSelected.IndexOf(product.id) == -1;

		if ( (kind.IsCoinOrBoth() && product.priceCoin <= User.Coin) || ((kind.IsDiaOrBoth() ) && product.priceDia <= User.Dia)) {
			item.Buy = true;
		}

        // 家具
        if( product.category == 1)
        {
			var interior = Master.interiorItem [product.itemId];
			item.name = "Present" + interior.id;

			ABCtrl.LoadInteriorThumb (interior.id, (Sprite s) => { item.Thumb.sprite = s; });

			// Inside this category 1 branch, the condition picks GetInteriorNum. In the branch
			// below it picks GetPresentNum, so each kind is counted from its own inventory.
			item.Soldout = (product.category == 1 ? User.GetInteriorNum (interior.id) : User.GetPresentNum (interior.id)) >= AppMain.PresentItemMax;
		}
		else {
			Present present = Master.presents [product.itemId];
			item.name = "Present" + present.id;

			ABCtrl.LoadPresentThumb (present.id, (Sprite s) => { item.Thumb.sprite = s; });

			item.Soldout = (product.category == 1 ? User.GetInteriorNum (present.id) : User.GetPresentNum (present.id)) >= AppMain.PresentItemMax;
        }

        // もういっぱい
        if ( item.Soldout ){
			if (notSelect) {
				// A sold-out interior row is recorded as seen, the same way as in the normal shop.
				User.productInteriorSelected.Add (product.id);
				notSelect = false;
			}
		}else
        {
            // 新着
			if (!item.Preparation) {
				item.New = notSelect;
			}
		}
	}

	/// <summary>
	/// ホームボタン
	/// </summary>
	public void OnButtonHomeClick()
	{
		// Leaves the shop by loading the Home scene.
		Core.I.ChangeScene("Home");
	}

	/// <summary>
	/// 持ち物一覧ボタン
	/// </summary>
	public void OnButtonStockListClick()
	{
		// Loads the StockList scene.
		Core.I.ChangeScene("StockList");
	}

	/// <summary>
	/// ショップ画面リストのフィルター
	/// </summary>
	/// <param name="cate">カテゴリ種類</param>
	public void OnButtonShopListFilter(int cate)
	{
		// Only declared values pass, so 3 is rejected. 0 (None) passes and yields an empty list,
		// because every product's flags ANDed with None give None.
		if(Enum.IsDefined(typeof(ShopItemCategory), cate) )
		{
			filterShopList( (ShopItemCategory)cate );
		}
	}

    /// <summary>
    /// インテリアショップ画面リストのフィルター
    /// </summary>
    /// <param name="cate">カテゴリ種類</param>
    public void OnButtonInteriaShopListFilter(int cate)
    {
        // Accepts only 0 to 3, the declared InteriorCategory values; anything else leaves the list
        // unchanged.
        if (Enum.IsDefined(typeof(InteriorCategory), cate))
        {
            filterShopListInterior((InteriorCategory)cate);
        }
    }

    /// <summary>
    /// インテリアショップリストのフィルター
    /// </summary>
    /// <param name="category">Category.</param>
    /// <param name="forced">強制で更新するかどうか</param>
    void filterShopListInterior( InteriorCategory category, bool forced = false )
    {
        // 同じタブで再度来た場合は、強制での更新ではないならwして何もしない
        if ( !forced && selectInteriaTab == category )
        {
            // Clicking the tab that is already shown does nothing. Purchase callbacks pass
            // forced=true to rebuild the list under the same tab.
            return;
        }
        // 選択取り消し
        SelectShopItem( null, false );
		// Both kinds of selection are cleared so the detail panel does not point at a row that may
		// no longer exist.
		SelectShopItemOyatu (null, false);
        // 選択したカテゴリを保持しておく
        selectInteriaTab = category;

        // リストに表示するぬいぐるみ・プレゼントをフィルターする
        filterList = new List<int>();
        for (int i = 0; i < productList.Count; ++i) 
        {
            // productList holds ids, so each entry is looked up by id in the interior master
            // table.
            var product = ShopUtility.GetMaster<Table<InteriorShop>>(shopType)[productList[i]];

			// 準備中だったら簡単なの以外表示しない
			if (productPreparationList [product.id] && User.Level + 1 < product.openLevel) {
				// A locked item appears only when it opens at most one level above the user's. For
				// example, at level 4 an item opening at level 5 shows as locked, while one
				// opening at level 6 is hidden.
				continue;
			}

            // リストに出すものをフィルターする
            if ((int)selectInteriaTab == product.interiorKind )
            {
				// The stored value is the product id, not an index, so rows resolve through the
				// master table.
				filterList.Add (productList [i]);
            }
        }

        // フィルター済みのリストリストを並び替える
        SortShopList(sortType);

		// The scroll view is resized to the filtered count before the reload redraws the visible
		// rows.
		scrShopList.Initialize( filterList.Count, true );

        // フィルター済みのリストを即時 表示リフレッシュさせる
		scrShopList.Reload();

		// おやつ初期化
		objShopList.SetActive(true);
		// The interior shop always shows the product list and sort button and hides the snack
		// panels.
		objOyatuList.SetActive(false);
		buttonSort.gameObject.SetActive(true);
		objSnackButtons.SetActive(false);
    }
    
    /// <summary>
    /// ショップリストのフィルター
    /// </summary>
    /// <param name="category">Category.</param>
	/// <param name="forced">強制で更新するかどうか</param>
	void filterShopList( ShopItemCategory category, bool forced = false )
	{
		// 同じタブで再度来た場合は、強制での更新ではないならwして何もしない
		if ( !forced && selectTab == category )
		{
			// The same early return as the interior filter; passing forced=true rebuilds the
			// current tab.
			return;
		}

		// 選択取り消し
		SelectShopItem( null, false );
		// Both the index selection and the object selection are cleared before switching tabs.
		SelectShopItemOyatu (null, false);

		// 選択したカテゴリを保持しておく
		selectTab = category;

		// The Oyatu tab only swaps which panels are visible. filterList keeps the previous tab's
		// contents, and the snack rows come from InitializeSnackList.
		if (category != ShopItemCategory.Oyatu) {
			// 属性をセット
			AppMain.CharaAttr attr = AppMain.CharaAttr.None;
			// Only Kuma, Kokuma and Tori map to a flag. Any other category leaves attr as None,
			// which matches no product.
			switch( category )
			{ 
			case ShopItemCategory.Kuma:		attr = AppMain.CharaAttr.Kuma;		break;
			case ShopItemCategory.Kokuma:	attr = AppMain.CharaAttr.Kokuma;	break;
			case ShopItemCategory.Tori:		attr = AppMain.CharaAttr.Tori;		break;
			}

			// リストに表示するぬいぐるみ・プレゼントをフィルターする
			filterList = new List<int>();

			for( int i = 0; i < productList.Count; ++i )
			{
				var product = ShopUtility.GetMaster<Table<Product>>(shopType)[productList[i]];

				// 準備中だったら簡単なの以外表示しない
				if (productPreparationList [product.id] && User.Level + 1 < product.openLevel) {
					// The same one-level look-ahead rule for locked items as in the interior
					// filter.
					continue;
				}

				// リストに出すものをフィルターする（おもちゃ）
				if (product.IsCategoryToy() ) {
					// A toy is listed when any of its character flags matches the tab. For
					// example, a Kuma|Tori toy appears under both the Kuma and Tori tabs.
					if( (toyCategoryList[product.itemId] & attr) != AppMain.CharaAttr.None )
					{
						filterList.Add(productList[i]);
					}
				}

				// リストに出すものをフィルターする（プレゼント）
				else if (product.IsCategoryPresent()) {
					// Presents are matched through the sub-master's category flags, looked up by
					// present id, which is the product's itemId.
					if( (presentCategoryList[product.itemId] & attr) != AppMain.CharaAttr.None )
					{
						filterList.Add(productList[i]);
					}
				}
			}

			// フィルター済みのリストリストを並び替える
			SortShopList( sortType );

			// The scroll count is set after sorting, so the reload shows the rows in sorted order.
			scrShopList.Initialize( filterList.Count, true );

			// フィルター済みのリストを即時 表示リフレッシュさせる
			scrShopList.Reload();

			// おやつ初期化
			objShopList.SetActive(true);
			// The snack panels are hidden whenever a character tab is shown.
			objOyatuList.SetActive(false);
			buttonSort.gameObject.SetActive(true);
			objSnackButtons.SetActive(false);
		} else {
			// おやつ初期化
			objShopList.SetActive(false);
			// The product list and sort button are hidden while the snack panels show.
			objOyatuList.SetActive(true);
			buttonSort.gameObject.SetActive(false);
			objSnackButtons.SetActive(true);
		}
	}

	public void OnSwitchSnackButtonClick(int type) {
		// UI entry point that passes the button's integer straight to SetSwitchSnack.
		SetSwitchSnack(type);
	}
	/// <summary>
	/// おやつの切り替えボタン
	/// </summary>
	public void SetSwitchSnack(int type) {
		// Type 0 shows the snack list, type 1 shows the explanation with a working list button,
		// and any other value shows the explanation with the disabled list button on top.
		if (type == 0) {
			objSwitchSnackList.SetActive(true);

			buttonSwitchSnackExplain.gameObject.SetActive(true);
			objSwitchSnackExplain.SetActive(false);
			buttonSwitchSnackList.gameObject.SetActive(false);
			buttonSwitchSnackListDisable.gameObject.SetActive(false);
		}
		else if (type == 1) {
			objSwitchSnackList.SetActive(false);

			buttonSwitchSnackExplain.gameObject.SetActive(false);
			objSwitchSnackExplain.SetActive(true);
			buttonSwitchSnackList.gameObject.SetActive(true);
			buttonSwitchSnackListDisable.gameObject.SetActive(false);
		} else {
			objSwitchSnackList.SetActive(false);

			buttonSwitchSnackExplain.gameObject.SetActive(false);
			objSwitchSnackExplain.SetActive(true);
			buttonSwitchSnackList.gameObject.SetActive(true);
			buttonSwitchSnackListDisable.gameObject.SetActive(true);
		}
			
	}

	/// <summary>
	/// ショップリストのアイテムボタン
	/// </summary>
	/// <param name="shopItem">Shop item.</param>
	public void OnButtonShopItemClick( UI_ShopItemBase shopItem )
	{
        // Logs the clicked row's GameObject name.
        Debug.Log(shopItem.name);

		// NewをOFFにする
		if (User.productSelected.IndexOf(shopItem.productId) == -1 && shopType == ShopType.Normal) {
            User.productSelected.Add(shopItem.productId);

            if (shopItem is UI_ShopItem)
            {
                var spItem = (UI_ShopItem)shopItem;
                spItem.New = false;
            }
        }

        if ( User.productInteriorSelected.IndexOf(shopItem.productId) == -1 && shopType == ShopType.Interior ) 
        {
            User.productInteriorSelected.Add(shopItem.productId);

            if (shopItem is UI_ShopItem)
            {
				var spItem = (UI_ShopItem)shopItem;
                spItem.New = false;
            }
        }

		// 選択する
		if (objOyatuList.activeSelf) {
			SelectShopItemOyatu(shopItem);
		} else {
			SelectShopItem( shopItem );
		}
	}


	/// <summary>
	/// Works like a toggle on selectItem. Clicking A selects it, clicking A again clears the
	/// selection, and isSelect=false clears it in every case.
	/// </summary>
	public void SelectShopItemOyatu (UI_ShopItemBase shopItem, bool isSelect = true)
	{
		// 以前選択していたアイテムの選択解除
		if( selectItem != null )
		{
			// The highlight on the previous object is removed before the new choice is compared.
			selectItem.Selected = false;
		}

		// 同じものを選択したかどうかで分ける
		if (selectItem != shopItem && isSelect != false) 
        {
			// 新たに選択する
			selectItem = shopItem;

			// Only a snack row that differs from the current selection gets here and is
			// highlighted.
			selectItem.Selected = true;

		} else 
        {
			// 選択解除
			selectItem = null;
		}

		// ショップ詳細更新
		updateShopDetail ();
	}

	/// <summary>
	/// ショップアイテムの選択リストの選択
	/// </summary>
	/// <param name="shopItem">Shop item.</param>
	public void SelectShopItem( UI_ShopItemBase shopItem, bool isSelect = true  )
	{
		// 先に選択解除する(これをしないと新しく追加される同じものが選択されてしまう)
		if (selectedListIndex != -1)
		{
			// The index is cleared and the rows are reloaded so every visible row redraws
			// unselected. The old index is then restored so the toggle below can compare against
			// it.
			int selectedIndex = selectedListIndex;

			selectedListIndex = -1;
			scrShopList.Reload();
			selectedListIndex = selectedIndex;
		}

		// 今回選択したアイテムのインデックスを取る
		int selectItemIndex = -2;	// 初期は選択してませんから.
		// -2 stands for "no item". It can never equal a stored index, and -1 already means "none
		// selected".
		if( shopItem != null )
		{
			// 選択していたらindex.
			selectItemIndex = scrShopList.GetIndex( shopItem.gameObject );
		}

		// 同じものを選択したかどうかで分ける
		if ( selectedListIndex != selectItemIndex && isSelect != false  )
		{
			// 新たに選択する
			selectedListIndex = selectItemIndex;
			// The new index is kept and the clicked row is highlighted. Choosing the same row
			// again falls to the else branch and clears the selection.
			shopItem.Selected = true;
		}
		else 
        {
			// 選択解除
			selectedListIndex = -1;
		}
		// ショップ詳細更新
        if( shopType == ShopType.Normal )
        {
			// Each shop type has its own detail routine, because the product tables differ.
			updateShopDetail();
        }else
        {
            updateInteriorShopDetail();
        }
	}

	/// <summary>
	/// ショップ詳細更新
	/// </summary>
	void updateShopDetail()
	{
		// 未選択の場合
		if ( objShopList.activeSelf && selectedListIndex == -1 || objOyatuList.activeSelf && selectItem == null ) {
			// && binds tighter than ||, so the panel is empty when the visible list has no
			// selection of its own kind.
			shopDetail.None = true;
			shopDetail.SetBuy(false, false, CurrencyKind.None, 0, 0, 0, 0);
		}
		// 選択した場合
		else {
			shopDetail.None = false;
			// Both tweens play on every refresh while something is selected, including refreshes
			// after a purchase.
			tweenShopDetail.Play(); 
			tweenShopDetailImage.Play();

			// 通常のぬいぐるみ購入リストならば.
			if (!objOyatuList.activeSelf) {
				// リスト上の選択インデックスから選択商品を逆引きして取得（なぜここで取るのか）
				int productId = filterList[selectedListIndex];
	            // selectedListIndex must be a valid position in the current filterList; the
	            // product is looked up by the id stored there.
	            var product  = ShopUtility.GetMaster<Table<Product>>(shopType)[productId];
	            var kind     = product.GetKind();

				bool maxFlg = false;
				bool canBuyFlg = false;

				// すでに最大数に達しているかどうか
				if (
					(product.IsCategoryToy() && toyNumList[product.itemId] >= toyMaxNumList[product.itemId])
					|| (product.IsCategoryPresent() && User.GetPresentNum(product.itemId) >= AppMain.PresentItemMax)
				) {
					// Toys are full against their own cached maximum, presents against
					// PresentItemMax.
					maxFlg = true;
				}

				// 買えるかどうか
				if (
					(kind.IsCoinOrBoth() && product.priceCoin <= User.Coin) 
					|| ((kind.IsDiaOrBoth()) && product.priceDia <= User.Dia)
				) {
					// The same either-currency rule as the row's Buy flag, so the row and the
					// detail panel agree.
					canBuyFlg = true;
				}

				// 購入に関する情報を更新
	            shopDetail.SetBuy(maxFlg, canBuyFlg, kind, (int)product.priceDia, User.Dia, (int)product.priceCoin, User.Coin);
	            shopDetail.Dia      = kind.IsDiaOrBoth() ? product.priceDia : 0;
	            shopDetail.Coin     = kind.IsCoinOrBoth() ? product.priceCoin : 0;
				// The Event flag is cleared on every refresh.
				shopDetail.Event = false;

				// おもちゃ
				if (product.IsCategoryToy()) {
					// A toy's detail shows its total play time, computed by AppUtil, and its owned
					// count read fresh from User.
					Toy toy = Master.toys[product.itemId];
					// 名前
					shopDetail.Name = toy.name;

					// プレイ時間
					shopDetail.Time = AppUtil.GetPlayAreaStrokeTimeTotal(toy);

					// 所持数
					shopDetail.Stock = User.GetToyNum(toy.id);

					// 画像
					ABCtrl.LoadToyImage(toy.id, (Sprite s) => { shopDetail.Thumb.sprite = s; });
				}
				// プレゼント
				else if (product.IsCategoryPresent()) {
					Present present = Master.presents[product.itemId];
					// 名前
					shopDetail.Name = present.name;

					// プレイ時間
					shopDetail.Time = 0;

					// 所持数
					int num = 0;
					// The present's owned count is found by a linear search of User.PresentList
					// and stays 0 when the present is not there.
					for (int i = 0; i < User.PresentList.Count; ++i) {
						if (User.PresentList[i].presentId == present.id) {
							num = User.PresentList[i].num;
							break;
						}
					}
						
					shopDetail.Stock = num;

					// 画像
					ABCtrl.LoadPresentImage(present.id, (Sprite s) => { shopDetail.Thumb.sprite = s; });

				}
			}
			// おやついっぱい用.
			else {
				// The snack detail is keyed by the selected row's product id, which
				// MakeSnackListInSale set from the snack product.
				int productId = selectItem.productId;
				SnackProduct product = Master.snackProducts[productId];

				// もういっぱい
				// どっちでも買えるかどうか(もらえるかどうか)
				shopDetail.SetBuy(User.GetSnackNum(product.itemId) >= AppMain.SnackItemMax, product.priceDia <= User.Dia, CurrencyKind.Dia, (int)product.priceDia, User.Dia, (int)product.priceCoin, User.Coin);
				shopDetail.Dia      = product.priceDia;
				shopDetail.Coin     = 0;
				shopDetail.Event = false;

				// Only snack rows can be selected while the snack panel shows, so the cast matches
				// the rows MakeSnackListInSale creates.
				UI_SnackItem p = (UI_SnackItem)selectItem;
				Snack snack = Master.snacks[p.snackId];

				shopDetail.Name = snack.name;
				shopDetail.Time = 0;

				// 所持数
				shopDetail.Stock = User.GetSnackNum(snack.id);

				// 画像
				ABCtrl.LoadSnackImage(snack.id, (Sprite s) => { shopDetail.Thumb.sprite = s; });
			}
		}
	}

    /// <summary>
    /// ショップ詳細更新
    /// </summary>
    void updateInteriorShopDetail()
    {
        // 未選択の場合
        if (objShopList.activeSelf && selectedListIndex == -1)
        {
            // Only the product list exists in the interior shop, so the index alone decides
            // whether anything is selected.
            shopDetail.None = true;
            shopDetail.SetBuy(false, false, CurrencyKind.None, 0, 0, 0, 0);
        }
        // 選択した場合
        else
        {
            shopDetail.None = false;
            tweenShopDetail.Play();
            // Plays the same detail tweens as the normal shop.
            tweenShopDetailImage.Play();

            // リスト上の選択インデックスから選択商品を逆引きして取得（なぜここで取るのか）
            int productId = filterList[selectedListIndex];

            var product = ShopUtility.GetMaster<Table<InteriorShop>>(shopType)[productId];
            // Currency kind for interior products comes from InteriorShop.GetKind.
            var kind = product.GetKind();

            bool maxFlg = false;
            bool canBuyFlg = false;

            // すでに最大数に達しているかどうか
            if ( (User.GetInteriorNum(product.itemId) >= AppMain.PresentItemMax) )
            {
                // The full flag is set when GetInteriorNum for the row's item id reaches
                // PresentItemMax.
                maxFlg = true;
            }

            // 買えるかどうか
            if (
                (kind.IsCoinOrBoth() && product.priceCoin <= User.Coin)
                || ((kind.IsDiaOrBoth()) && product.priceDia <= User.Dia)
            )
            {
                // The same either-currency rule as the interior row callback.
                canBuyFlg = true;
            }

            // 購入に関する情報を更新
            shopDetail.SetBuy(maxFlg, canBuyFlg, kind, product.priceDia, User.Dia, product.priceCoin, User.Coin);
            shopDetail.Dia        = kind.IsDiaOrBoth() ? product.priceDia : 0;
            shopDetail.Coin       = kind.IsCoinOrBoth() ? product.priceCoin : 0;
            // Event is cleared here as well.
            shopDetail.Event      = false;

            // 家具
            if (product.category == 1)
            {
                // Category 1 rows are furniture from interiorItem; the other rows are presents.
                var interior = Master.interiorItem [product.itemId];
                // 名前
                shopDetail.Name = interior.name;

				// プレイ時間
				shopDetail.Time = 0;

				// 所持数
				int num = 0;
				// The owned furniture count comes from a linear search of User.InteriorList,
				// defaulting to 0.
				for (int i = 0; i < User.InteriorList.Count; ++i) {
					if (User.InteriorList[i].interiorId == interior.id) {
						num = User.InteriorList[i].num;
						break;
					}
				}
					
				shopDetail.Stock = num;

				ABCtrl.LoadInteriorImage(interior.id, (Sprite s) => 
                    { 
                        shopDetail.Thumb.sprite = s;
                        // SetNativeSize resizes the image to the loaded sprite, since furniture
                        // images differ in shape.
                        shopDetail.Thumb.SetNativeSize ();
                    });
			}
			// プレゼント
			else {
				Present present = Master.presents[product.itemId];
				// 名前
				shopDetail.Name = present.name;

				// プレイ時間
				shopDetail.Time = 0;

				// 所持数
				int num = 0;
				for (int i = 0; i < User.PresentList.Count; ++i) {
					if (User.PresentList[i].presentId == present.id) {
						num = User.PresentList[i].num;
						break;
					}
				}
					
				shopDetail.Stock = num;

				// 画像
				ABCtrl.LoadPresentThumb(present.id, (Sprite s) => 
					{ 
						shopDetail.Thumb.sprite = s;
						// The present image is resized to the loaded thumbnail in the same way.
						shopDetail.Thumb.SetNativeSize ();
					});

			}
        }
    }

	/// <summary>
	/// ダイヤ交換ショップボタン
	/// </summary>
	public void OnButtonDiaShopClick()
	{
		// Opens the diamond shop dialog through the app's dialog handling.
		Core.I.App.OpenDialog(DialogDiaShop, true);
	}

	/// <summary>
	/// ショップ購入ボタン
	/// </summary>
	public void OnButtonShopBuyClick()
	{
		// 未選択の場合
		if (objShopList.activeSelf && selectedListIndex == -1 || objOyatuList.activeSelf && selectItem == null) {
			// The same "nothing selected" test as updateShopDetail.
			return;
		}

		if (!objOyatuList.activeSelf) {
			// リスト上の選択インデックスから選択商品を逆引きして取得（なぜここで取るのか）
			int productId = filterList[selectedListIndex];
			// The product is resolved from the selected filter position before the request is
			// sent.
			Product product = ShopUtility.GetMaster<Table<Product>>(shopType)[productId];

			// 所持額が足りていないのであれば機能しない（UIでボタン無効にすりゃいいや。いやでもオブジェクト毎にやると面倒くさい）
			if (product.priceCoin > User.Coin && product.priceDia > User.Dia ) {
				// The click is refused only when both prices exceed the balances; if either one is
				// covered, the request goes ahead.
				return;
			}

			// おもちゃを購入
			if ( product.IsCategoryToy() ) {
				// The callback runs when the server answers. On failure it returns before changing
				// any state.
				Core.I.App.api.BuyToy(productId, (isSuccess) => {
					if (!isSuccess) {
						return;
					}
					// おもちゃの取得、所持数の更新
					var toy = Master.toys[product.itemId];
					// The cached count goes up by one so the full checks and sorts see the
					// purchase without running Initialize again.
					toyNumList[toy.id] = toyNumList[toy.id] + 1;

					// ダイアログ表示
					var dlg = Core.I.App.OpenDialog(DialogShopComplete, true);
					dlg.Name = toy.name;
					dlg.CharaAttr = toyCategoryList[toy.id];
					ABCtrl.LoadToyThumb(toy.id, (Sprite s) => { dlg.Thumb.sprite = s; });

					// Placing the toy finds it in the user's toy list, stores its position in
					// selectedIndex and the PutToyFromShop state, and switches to Home. If the toy
					// is not found, the dialog closes without leaving.
					dlg.OnPlace = () =>
					{
						Debug.Log("ホーム　誰に与える？（ショップ経由）");
						// これだけ描画されて、後はショップは非表示になる
						int index = AppUtil.FindToyListIndex(toy.id);
						if (index >= 0)
						{
							// ここら辺でこういう処理をしてデータをパスしていくの？
							Core.I.App.appState = AppMain.AppState.PutToyFromShop;
							Core.I.App.selectedIndex = index;
							// カメラとかもホームに変わっちゃうんだよなー
							Core.I.ChangeScene("Home");
						}
					};

					// 満タンになった場合
					if (toyNumList[toy.id] >= toyMaxNumList[toy.id]) {
						// 場所を保持する
						Vector2 pos = scrShopList.ScrollPosition;
						// When the toy becomes full, the list is rebuilt under the same tab with
						// forced=true, and the scroll position saved just before is restored so
						// the view does not jump.
						if (shopType == ShopType.Normal)
                        {
							filterShopList(selectTab, true);
                        }else
                        {
                            filterShopListInterior(selectInteriaTab, true);
                        }
						scrShopList.ScrollPosition = pos;

						// Stops every running DOTween tween without completing them.
						DOTween.KillAll(false);
					}

					// ソート更新
					SortShopList(sortType);
					// Reloading after the re-sort redraws the visible rows with the new counts.
					scrShopList.Reload();

					// ショップ詳細更新
					updateShopDetail();
				});
			}
			// プレゼント（ぬいぐるみ）を購入
			else if ( product.IsCategoryPresent() ) {
				// ぬいぐるみ購入のAPI
				Core.I.App.api.BuyPresent(productId, (isSuccess) => {
					// A failed present purchase changes nothing on screen.
					if (!isSuccess) {
						return;
					}

					// ぬいぐるみの取得、所持数の更新
					var present = Master.presents[product.itemId];

					// ダイアログ表示
					var dlg = Core.I.App.OpenDialog(DialogShopComplete, true);
					dlg.Name = present.name;
					// The completion dialog shows the present's character flags from the
					// sub-master.
					dlg.CharaAttr = presentCategoryList[present.id];
					ABCtrl.LoadPresentThumb(present.id, (Sprite s) => { dlg.Thumb.sprite = s; });
					// Placement works like the toy case, using the present list index and the
					// PutPresentFromShop state.
					dlg.OnPlace = () =>
					{
						Debug.Log("ホーム　誰に与える？（ショップ経由）");

						// プレゼントだった
						{
							// これだけ描画されて、後はショップは非表示になる
							int index = AppUtil.FindPresentListIndex(product.itemId);
							if (index >= 0)
							{
								// ここら辺でこういう処理をしてデータをパスしていくの？
								Core.I.App.appState = AppMain.AppState.PutPresentFromShop;
								Core.I.App.selectedIndex = index;
								// カメラとかもホームに変わっちゃうんだよなー
								Core.I.ChangeScene("Home");
							}
						}
					};

					// ソート更新
					SortShopList(sortType);
					// Presents keep no local count; the refreshed rows and detail read
					// User.GetPresentNum.
					scrShopList.Reload();

					// ショップ詳細更新
					updateShopDetail();
				});
			}
		} else {
			// 購入対象の商品ID.
			var snackProductId = selectItem.productId;

			// 購入対象のおやつアイテム.
			SnackProduct product = Master.snackProducts[snackProductId];

			// 所持額が足りていないのであれば機能しない（UIでボタン無効にすりゃいいや。いやでもオブジェクト毎にやると面倒くさい）
			if (product.priceDia > User.Dia) {
				// Snacks cost only diamonds, so only the diamond balance is checked.
				return;
			}

			// The row is captured before the request, so the callback updates the row that was
			// bought even if the selection changes meanwhile.
			UI_SnackItem oyatuItem = (UI_SnackItem)selectItem;
			// おやつを購入
			Core.I.App.api.BuySnack(snackProductId, (isSuccess) => {

				if (!isSuccess) {
					return;
				}

				// ダイアログ表示
				var dlg = Core.I.App.OpenDialog(DialogShopSnackComplete, true);

				Snack snack = Master.snacks[product.itemId];
				dlg.Name = snack.name;
				dlg.CharaAttr = oyatuItem.CharaAttr;
    
				ABCtrl.LoadSnackThumb(snack.id, (Sprite s) => { dlg.Thumb.sprite = s; });

				// The stock and sold-out state are read back from User after the purchase, so the
				// row reflects the server's result.
				oyatuItem.Stock = User.GetSnackNum(snack.id);
    
                // 売り切れ中.
				oyatuItem.Soldout = User.GetSnackNum(snack.id) >= AppMain.SnackItemMax;

				// ショップ詳細更新
				updateShopDetail();
			});
		}

	}


    /// <summary>
    /// インテリアショップ購入ボタン
    /// </summary>
    public void OnButtonInteriorShopBuyClick()
    {
        // 未選択の場合
        if (objShopList.activeSelf &&  selectedListIndex == -1 || objOyatuList.activeSelf && selectItem == null)
        {
            // The same guard as the normal buy button; in the interior shop only the index part
            // can apply.
            return;
        }

        // リスト上の選択インデックスから選択商品を逆引きして取得（なぜここで取るのか）
        int productId = filterList[selectedListIndex];
        // The interior product is resolved from the selected filter position.
        InteriorShop product = ShopUtility.GetMaster<Table<InteriorShop>>(shopType)[productId];

        // 所持額が足りていないのであれば機能しない（UIでボタン無効にすりゃいいや。いやでもオブジェクト毎にやると面倒くさい）
        if (product.priceCoin > User.Coin && product.priceDia > User.Dia)
        {
            // The same rule as the normal shop: the request is refused only when neither price is
            // covered.
            return;
        }

		// カテゴリ3限定だったらダイヤ消費を限定ポイントにしないといけない
		Core.I.App.api.BuyInterior(productId, (isSuccess) => {
            // On failure the callback returns without opening a dialog or refreshing.
            if (!isSuccess)
            {
                return;
            }

            // データ
            if (product.category == 1)
            {
                var interior = Master.interiorItem [product.itemId];

				// ダイアログ表示
				var dlg = Core.I.App.OpenDialog(DialogShopComplete, true);
				dlg.Name = interior.name;

				// NOTICE インテリアには属性がありません.
				dlg.CharaAttr = AppMain.CharaAttr.None;
				// The furniture thumbnail loads into the completion dialog through a callback.
				ABCtrl.LoadInteriorThumb(interior.id, (Sprite s) => { dlg.Thumb.sprite = s; });
				// Placing furniture uses its interior list index and the PutInteriorFromShop state
				// before switching to Home.
				dlg.OnPlace = () =>
				{
					Debug.Log("ホーム　誰に与える？（ショップ経由）");
					// これだけ描画されて、後はショップは非表示になる
					int index = AppUtil.FindInteriorListIndex(product.itemId);
					if (index >= 0)
					{
						// ここら辺でこういう処理をしてデータをパスしていくの？
						Core.I.App.appState = AppMain.AppState.PutInteriorFromShop;
						Core.I.App.selectedIndex = index;
						// カメラとかもホームに変わっちゃうんだよなー
						Core.I.ChangeScene("Home");
					}
				};
            }else
            {
				var present = Master.presents [product.itemId];

				// ダイアログ表示
				var dlg = Core.I.App.OpenDialog(DialogShopComplete, true);
				dlg.Name = present.name;

				// For a present row, itemId is the present id, so the thumbnail is loaded by
				// itemId.
				ABCtrl.LoadPresentThumb(product.itemId, (Sprite s) => { dlg.Thumb.sprite = s; });
				dlg.OnPlace = () =>
				{
					Debug.Log("ホーム　誰に与える？（ショップ経由）");
					// これだけ描画されて、後はショップは非表示になる
					int index = AppUtil.FindPresentListIndex(product.itemId);
					if (index >= 0)
					{
						// ここら辺でこういう処理をしてデータをパスしていくの？
						Core.I.App.appState = AppMain.AppState.PutPresentFromShop;
						Core.I.App.selectedIndex = index;
						// カメラとかもホームに変わっちゃうんだよなー
						Core.I.ChangeScene("Home");
					}
				};
            }

			// ソート更新
			SortShopList(sortType);
			// The list is re-sorted and reloaded so counts and sold-out flags reflect the
			// purchase.
			scrShopList.Reload();

			// ショップ詳細更新
			updateInteriorShopDetail();
		}, product.category == 3);
    }
		
	/// <summary>
	/// 無効タブボタン
	/// </summary>
	/// <param name="obj">タブのオブジェクト</param>
	public void OnButtonDisableTabClick(GameObject obj)
	{
		// Moves the info popup to the clicked disabled tab, offset by (-1, 30, 0) in world units,
		// then plays its appear tween.
		tweenDisableTabInfo.gameObject.transform.position = obj.transform.position + new Vector3(-1, 30, 0);
		tweenDisableTabInfo.Play();
	}

	/// <summary>
	/// ソートボタン
	/// </summary>
	public void OnButtonSortClick()
	{
		// Steps to the next sort mode; SetSortType wraps past the last label back to 0.
		SetSortType(sortType + 1);
	}

	/// <summary>
	/// ソートの種類をセットしてボタンの文言を更新する
	/// </summary>
	/// <param name="type">Type.</param>
	void SetSortType( int type )
	{
		sortType = type;
		// The mode wraps within the label array. With three labels, 3 becomes 0 and -1 becomes 2.
		// A mode with no matching branch in the sort leaves the current order unchanged.
		if (sortType < 0) {
			sortType = strSortTypes.Length - 1;
		} else if (sortType >= strSortTypes.Length) {
			sortType = 0;
		}

		// The button label is read from the first Text component among the button's children.
		buttonSort.GetComponentInChildren<Text>().text = strSortTypes[sortType];

		// ソート更新
		SortShopList(sortType);
		scrShopList.Reload();
	}

	/// <summary>
	/// ショップ一覧のソート
	/// </summary>
	void SortShopList( int type )
	{
        // 家具だったら.
        if( shopType == ShopType.Interior )
        {
            // Interior products live in a different table, so their sorting is handled separately.
            SortInteriorShopList(type);
            return;
        }

		// 新着順 ( 名称 や 価格の設定ミスで順序が壊れないように要注意)
        if (type == 0)
        {
			Debug.Log ("ソート：新着順");
         
			filterList.Sort (delegate(int a0, int b0) {
                var a = ShopUtility.GetMaster<Table<Product>>(shopType)[a0];
                var b = ShopUtility.GetMaster<Table<Product>>(shopType)[b0];

                // 未達成受講状態かどうか
                int aPreparation = productPreparationList[a.id] ? 1 : 0;
                int bPreparation = productPreparationList[b.id] ? 1 : 0;
				// An item in preparation scores 1 and an available one 0, so available items
				// always sort first; ties fall to the id.
				int prepration = aPreparation - bPreparation;
				if ( prepration != 0 ){
					return prepration;
				}

				// A higher id is taken as newer, so ids sort ascending as the "new arrival" order.
				return a.id - b.id;
			});
		}
		// 価格順
		else if (type == 1) {
			Debug.Log ("ソート：価格順");

			filterList.Sort(delegate(int a0, int b0) {
                var a = ShopUtility.GetMaster<Table<Product>>(shopType)[a0];
                var b = ShopUtility.GetMaster<Table<Product>>(shopType)[b0];

				// 未達成受講状態かどうか
				int aPreparation = productPreparationList[a.id] ? 1 : 0;
				int bPreparation = productPreparationList[b.id] ? 1 : 0;
				int prepration = aPreparation - bPreparation;
				if ( prepration != 0 ){
					return prepration;
				}

				CurrencyKind aKind = a.GetKind();
				CurrencyKind bKind = b.GetKind();
				if (aKind == bKind) {
					// Products with the same currency kind are compared by diamond price when the
					// kind is Dia and by coin price otherwise. For example, two coin items at 300
					// and 120 sort 120 first.
					int aPrice = aKind != CurrencyKind.Dia ? a.priceCoin : a.priceDia;
					int bPrice = aKind != CurrencyKind.Dia ? b.priceCoin : b.priceDia;

					if (aPrice == bPrice) {
						return a.id - b.id;
					} else {
						return aPrice - bPrice;
					}
				} else {
					// When the kinds differ, a sorts after b only if a is the Dia-priced one. For
					// example, a coin 300 item comes before a Dia 50 item.
					return aKind == CurrencyKind.Dia ? 1 : -1;
				}
			});
		}
		// テーマ順
		else if (type == 2) {
			Debug.Log ("ソート：テーマ順");

			filterList.Sort(delegate(int a0, int b0) {
                var a = ShopUtility.GetMaster<Table<Product>>(shopType)[a0];
                var b = ShopUtility.GetMaster<Table<Product>>(shopType)[b0];

				// 未達成受講状態かどうか
				int aPreparation = productPreparationList[a.id] ? 1 : 0;
				int bPreparation = productPreparationList[b.id] ? 1 : 0;
				int prepration = aPreparation - bPreparation;
				if ( prepration != 0 ){
					return prepration;
				}

				// Toys use the gallery id Initialize stored; presents read galleryId from their
				// master row.
				int aGalleryId = a.IsCategoryToy() ? toyGalleryList[a.itemId] : Master.presents[a.itemId].galleryId;
				int bGalleryId = b.IsCategoryToy() ? toyGalleryList[b.itemId] : Master.presents[b.itemId].galleryId;

				// Items in the same gallery are ordered by coin price, then diamond price, then
				// id.
				if (aGalleryId == bGalleryId) {
					if (a.priceCoin == b.priceCoin) {
						if (a.priceDia == b.priceDia) {
							return a.id - b.id;
						} else {
							return (int)(a.priceDia - b.priceDia);
						}
					} else {
						return (int)(a.priceCoin - b.priceCoin);
					}
				} else {
					return aGalleryId - bGalleryId;
				}
			});
		}
		// 所持数順
		else if (type == 3) {
			Debug.Log ("ソート：所持数順");


			filterList.Sort(delegate(int a0, int b0) {
                var a = ShopUtility.GetMaster<Table<Product>>(shopType)[a0];
                var b = ShopUtility.GetMaster<Table<Product>>(shopType)[b0];

				// 未達成受講状態かどうか
				int aPreparation = productPreparationList[a.id] ? 1 : 0;
				int bPreparation = productPreparationList[b.id] ? 1 : 0;
				int prepration = aPreparation - bPreparation;
				if ( prepration != 0 ){
					return prepration;
				}

				// おもちゃ
				int aNum;
				int aMaxNum;
				int bNum;
				int bMaxNum;
				// Toys compare against their own cached maximum, presents against PresentItemMax.
				if (a.IsCategoryToy()) {
					aNum = toyNumList[a.itemId];
					aMaxNum = toyMaxNumList[a.itemId];
				} else {
					aNum = User.GetPresentNum(a.itemId);
					aMaxNum = AppMain.PresentItemMax;
				}
				if (b.IsCategoryToy()) {
					bNum = toyNumList[b.itemId];
					bMaxNum = toyMaxNumList[b.itemId];
				} else {
					bNum = User.GetPresentNum(b.itemId);
					bMaxNum = AppMain.PresentItemMax;
				}

				// 満タンは最後に持ってくる
				int aFull = aNum < aMaxNum ? 0 : 1;
				int bFull = bNum < bMaxNum ? 0 : 1;
				// Full items go last, then fewer owned first. For example, a at 1/2, b at 0/3 and
				// c at 2/2 sort as b, a, c.
				int full = aFull - bFull;
				if ( full != 0 ){
					return full;
				}

				if (aNum == bNum) {
					return a.id - b.id;
				} else {
					return aNum - bNum;
				}
			});
		}
    }
    
    /// <summary>
    /// インテリアショップ一覧のソート
    /// </summary>
    void SortInteriorShopList( int type )
    {
        // 新着順 ( 名称 や 価格の設定ミスで順序が壊れないように要注意)
        if (type == 0)
        {  
            Debug.Log("ソート：新着順");

            // Same newest-first rule as the normal shop, reading the InteriorShop table.
            filterList.Sort( delegate(int a0, int b0) {
                var a = ShopUtility.GetMaster<Table<InteriorShop>>(shopType)[a0];
                var b = ShopUtility.GetMaster<Table<InteriorShop>>(shopType)[b0];

                // 未達成受講状態かどうか
                int aPreparation = productPreparationList[a.id] ? 1 : 0;
                int bPreparation = productPreparationList[b.id] ? 1 : 0;
                int prepration = aPreparation - bPreparation;
                if (prepration != 0)
                {
                    return prepration;
                }

                return a.id - b.id;
            });
        }
            // 価格順
        else if (type == 1) {
            Debug.Log("ソート：価格順");

            filterList.Sort(delegate(int a0, int b0) {
                var a = ShopUtility.GetMaster<Table<InteriorShop>>(shopType)[a0];
                var b = ShopUtility.GetMaster<Table<InteriorShop>>(shopType)[b0];

                // 未達成受講状態かどうか
                int aPreparation = productPreparationList[a.id] ? 1 : 0;
                int bPreparation = productPreparationList[b.id] ? 1 : 0;
                int prepration = aPreparation - bPreparation;
                if (prepration != 0)
                {
                    return prepration;
                }

                CurrencyKind aKind = a.GetKind();
                CurrencyKind bKind = b.GetKind();
                // The same currency-kind rule as the normal shop's price sort.
                if (aKind == bKind) {
                    int aPrice = aKind != CurrencyKind.Dia ? a.priceCoin : a.priceDia;
                    int bPrice = aKind != CurrencyKind.Dia ? b.priceCoin : b.priceDia;

                    if (aPrice == bPrice) {
                        return a.id - b.id;
                    } else {
                        return aPrice - bPrice;
                    }
                } else {
                    return aKind == CurrencyKind.Dia ? 1 : -1;
                }
            });
        }
            // 所持数順
        else if (type == 2) {
            Debug.Log("ソート：所持数順");

            filterList.Sort(delegate(int a0, int b0) {
                var a = ShopUtility.GetMaster<Table<InteriorShop>>(shopType)[a0];
                var b = ShopUtility.GetMaster<Table<InteriorShop>>(shopType)[b0];

                // 未達成受講状態かどうか
                int aPreparation = productPreparationList[a.id] ? 1 : 0;
                int bPreparation = productPreparationList[b.id] ? 1 : 0;
                int prepration = aPreparation - bPreparation;
                if (prepration != 0)
                {
                    return prepration;
                }

				int aNum;
				int aMaxNum;
				int bNum;
				int bMaxNum;
				// Interior counts always come from GetInteriorNum against PresentItemMax, with
				// full items last and then fewer owned first.
				aNum = User.GetInteriorNum(a.itemId);
				aMaxNum = AppMain.PresentItemMax;
				bNum = User.GetInteriorNum(b.itemId);
				bMaxNum = AppMain.PresentItemMax;

                // 満タンは最後に持ってくる
                int aFull = aNum < aMaxNum ? 0 : 1;
                int bFull = bNum < bMaxNum ? 0 : 1;
                int full = aFull - bFull;
                if (full != 0)
                {
                    return full;
                }

                if (aNum == bNum) {
                    return a.id - b.id;
                } else {
                    return aNum - bNum;
                }
            });
        }
    }    

	/// <summary>
	/// 縦方向スクロールに使われているスクロールバーのValueが変更された時に呼ばれる
	/// </summary>
	public void OnScrollValueChanged(ScrollRect rect)
	{
		// While the page-snap component reports movement, any list selection is cleared.
		// isSelect=false sends SelectShopItem to its clearing branch.
		bool isMove = rect.gameObject.GetComponent<UI_ScrollPageSnap>().isMove;
		if ( isMove )
		{
			// 選択取り消し
			SelectShopItem( null, false );
		}
	}
}
