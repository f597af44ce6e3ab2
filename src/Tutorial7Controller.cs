/*
 * Drives the shop tutorial step. It builds the shop from master data filtered by sale dates, user
 * level and character tab, then walks the player through buying one item and placing it in the
 * room before loading the next tutorial scene. InitializeShop fills per-toy lookup tables and the
 * product list, filterShopList narrows that list into filterList for the scroll view, and
 * OnItemChanged and updateShopDetail render rows and the detail panel from filterList and
 * selectedListIndex. The Tutorial23 coroutine waits on the flags isOk1, isOk2 and isOk3, which the
 * buy button and the purchase dialog's callbacks set.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Cymemex.Framework;
using Cymemex.Library;
using App;
using App.Entity;
using App.UI;

/// <summary>
/// Tutorial variant of the shop screen; only the Kuma tab is filled here, and snack products are
/// left out of the list.
/// </summary>
public class Tutorial7Controller : TutorialBaseController
{

	[Header ("Private Reference")]
	[SerializeField] private UI_DialogTutorialToyGet DialogShopComplete; 
	[SerializeField] private UI_ShopDetail shopDetail;
	[SerializeField] private DoTweenController tweenShopDetail;
	[SerializeField] private DoTweenController tweenShopDetailImage;
	/// <summary>
	/// Overlays shown over the Kokuma and Tori tabs while the room level is too low; clicking one
	/// is meant to reach OnButtonDisableTabClick.
	/// </summary>
	[SerializeField] private GameObject objDisableKokumaTab;
	[SerializeField] private GameObject objDisableToriTab;
	/// <summary>
	/// Tooltip that OnButtonDisableTabClick moves next to the clicked disabled tab before playing
	/// it.
	/// </summary>
	[SerializeField] private DoTweenController tweenDisableTabInfo;
	[SerializeField] private UI_ShopItem shopItemOriginal;
	[SerializeField] private GameObject objShopList;
	/// <summary>
	/// Its OnChanged callback is set to OnItemChanged in InitializeShop, so each row it shows is
	/// filled from filterList by index.
	/// </summary>
	[SerializeField] private UI_ScrollExt scrShopList;
	[SerializeField] private GameObject objOyatuList;

	[SerializeField] private GameObject objTabKokuma;
	[SerializeField] private GameObject objTabTori;
	[SerializeField] private GameObject objTabSnack;

	// プレゼントの種類.
	private Dictionary<int, AppMain.CharaAttr> presentCategoryList;

	// プレゼントの開放レベル. 後々、開放設定が調整されると思われ独自で持つことにした.
	private Dictionary<int, int> presentOpenLevelList;

	// おもちゃの種類. 後々、開放設定が調整されると思われ独自で持つことにした.
	private Dictionary<int, AppMain.CharaAttr> toyCategoryList;

	// おもちゃIDごとのアルバムに使用するID.
	private Dictionary<int, int> toyGalleryList;

	// おもちゃIDごとの所持数.
	private Dictionary<int, int> toyNumList;

	// おもちゃIDごとの最大所持数.
	private Dictionary<int, int> toyMaxNumList;

	// 開放レベルに達していないアイテムか.
	private Dictionary<int, bool> productPreparationList;

	// 購入ボタンが押されたか.
	private bool isOk1;

	// ショップリストで表示しているアイテムのリスト. productのID(App.Entity.Product.id).
	private List<int> filterList;

	// ショップリストで選択しているアイテムのインデックス.
	private int selectedListIndex {
		get;
		set;
	}

	// 商品リスト.
	private List<int> productList;

	/// <summary>
	/// BGM first, then the base Initialize, then the shop tables, so the lists exist before any row
	/// callback or the tutorial coroutine reads them.
	/// </summary>
	private void Start()
	{
		SingletonMonoBehaviour<Core>.I.App.PlayBgm (AppMain.Bgm.Shop, false);
		Initialize ();

		InitializeShop ();

		StartCoroutine (Tutorial23 ());
	}

	/// <summary>
	/// Builds every lookup used later, then shows the Kuma tab, sorts it and fills the detail panel
	/// in the unselected state.
	/// </summary>
	private void InitializeShop()
	{
		// プレゼント情報の取得.
		var presentData = AppUtil.GetPresentSubMasterData ();
		presentCategoryList = presentData.category;
		presentOpenLevelList = presentData.openLevel;

		toyCategoryList = new Dictionary<int, AppMain.CharaAttr>();
		toyGalleryList = new Dictionary<int, int>();

		toyNumList = new Dictionary<int, int> ();
		toyMaxNumList = new Dictionary<int, int> ();

		productPreparationList = new Dictionary<int, bool> ();

		// おもちゃ情報を取得.
		for(var i=0; i<Master.toys.Count; i++) {
			var toy = Master.toys.GetByIndex(i);
			var toyMaxNum = 0;

			// Each character with a present id adds its flag and raises the max count by one; a
			// toy with Kuma and Tori presents ends up with Kuma|Tori and a maximum of 2.
			if(toy.presentIdKuma > 0) {
				if(!toyCategoryList.ContainsKey(toy.id)) toyCategoryList[toy.id] = AppMain.CharaAttr.None;
				toyCategoryList[toy.id] |= AppMain.CharaAttr.Kuma;
				toyMaxNum++;
			}
			if(toy.presentIdKokuma > 0) {
				if(!toyCategoryList.ContainsKey(toy.id)) toyCategoryList[toy.id] = AppMain.CharaAttr.None;
				toyCategoryList[toy.id] |= AppMain.CharaAttr.Kokuma;
				toyMaxNum++;
			}
			if(toy.presentIdTori > 0) {
				if(!toyCategoryList.ContainsKey(toy.id)) toyCategoryList[toy.id] = AppMain.CharaAttr.None;
				toyCategoryList[toy.id] |= AppMain.CharaAttr.Tori;
				toyMaxNum++;
			}

			// Sold-out checks compare this owned count with the maximum; the tutorial purchase
			// raises the owned count by hand so the list stays current.
			toyNumList[toy.id] = User.GetToyNum(toy.id);
			toyMaxNumList[toy.id] = toyMaxNum;

			// The gallery id comes from the first present that exists in the master, checked in
			// the order Kuma, Kokuma, Tori.
			var presentId = -1;
			if(toy.presentIdKuma > 0 && Master.presents[toy.presentIdKuma] != null) {
				presentId = toy.presentIdKuma;
			} else if(toy.presentIdKokuma > 0 && Master.presents[toy.presentIdKokuma] != null) {
				presentId = toy.presentIdKokuma;
			} else if(toy.presentIdTori > 0 && Master.presents[toy.presentIdTori] != null) {
				presentId = toy.presentIdTori;
			}
			toyGalleryList[toy.id] = Master.presents[presentId].galleryId;
		}

		// 現在の時間.
		var now = System.DateTime.Now;

		// 商品リストの作成.
		productList = new List<int>();
		// A product is on sale only when both dates are non-empty and now falls within the open
		// and end times, ends included; an empty openDate excludes it.
		for(var i=0; i<Master.products.Count; i++) {
			// 販売期間外のアイテムは除外.
			var productData = Master.products.GetByIndex (i);
			var isOnSale = false;
			if(0 < productData.openDate.Length) {
				var openTime = System.DateTime.Parse(productData.openDate);
				if(openTime.CompareTo (now) <= 0 && 0 < productData.endDate.Length) {
					var endTime = System.DateTime.Parse(productData.endDate);
					if(endTime.CompareTo (now) >= 0) {
						isOnSale = true;
					}
				}
			}
			if(!isOnSale) {
				continue;
			}

			if(productData.IsCategorySnack ()) {
				continue;
			}

			productList.Add(productData.id);

			// 開放レベルに達していないアイテムはフラグを立てて、開放済みのアイテムの後に表示する.
			var preparation = false;
			// Locked if the user level is below either the product's own open level or the open
			// level of the toy or present it sells.
			if(User.Level < productData.openLevel) {
				preparation = true;
			}
			if(productData.IsCategoryToy()) {
				var toyData = Master.toys[productData.itemId];
				if(User.Level < toyData.openLevel) {
					preparation = true;
				}
			} else if(productData.IsCategoryPresent()) {
				var present = Master.presents[productData.itemId];
				if(User.Level < presentOpenLevelList[present.id]) {
					preparation = true;
				}
			}
			productPreparationList[productData.id] = preparation;
		}

		scrShopList.OnChanged = OnItemChanged;
		// The Kokuma overlay shows below room level 2 and the Tori overlay below room level 3.
		objDisableKokumaTab.SetActive(User.RoomLevel < 2);
		objDisableToriTab.SetActive(User.RoomLevel < 3);
		filterShopList(ShopController.ShopItemCategory.Kuma);

		// Unlocked items come before locked ones, then by ascending product id; with ids 5 locked,
		// 8 and 3 unlocked, the order is 3, 8, 5.
		filterList.Sort ((a, b) => {
			var productA = Master.products[a];
			var productB = Master.products[b];
			var preparationA = productPreparationList[productA.id] ? 1 : 0;
			var preparationB = productPreparationList[productB.id] ? 1 : 0;
			if(preparationA != preparationB) {
				return preparationA - preparationB;
			}
			return productA.id - productB.id;
		});
		
			scrShopList.Reload();
		updateShopDetail();
	}

	/// <summary>
	/// Fills one scroll row. Every flag is reset first because row objects are reused for different
	/// indices.
	/// </summary>
	public void OnItemChanged(int index, GameObject obj)
	{
		var data = Master.products[filterList[index]];
		var currencyKind = data.GetKind ();
		var shopItem = obj.GetComponent<UI_ShopItem> ();
		shopItem.productId = data.id;
		shopItem.galleryId = 0;
		shopItem.haveNum = 0;
		shopItem.Dia = currencyKind.IsDiaOrBoth () ? data.priceDia : 0;
		shopItem.Coin = currencyKind.IsCoinOrBoth () ? data.priceCoin : 0;
		shopItem.CharaAttr = AppMain.CharaAttr.None;
		shopItem.Selected = false;
		shopItem.Soldout = false;
		shopItem.Preparation = false;
		shopItem.Event = false;
		shopItem.New = false;
		shopItem.Recommend = 0;
		shopItem.Buy = false;
		// Preparation is set from the product level here and again below from the toy or present
		// level, so either lock marks the row.
		if(User.Level < data.openLevel) {
			shopItem.Preparation = true;
		}

		// A product counts as new until its id is added to User.productSelected, which happens on
		// first click.
		var isNew = User.productSelected.IndexOf(data.id) == -1;

		// Buyable if any currency the product accepts covers its price; a coin-or-dia product is
		// buyable with enough of either.
		if((currencyKind.IsCoinOrBoth () && (data.priceCoin <= User.Coin)) ||
		   (currencyKind.IsDiaOrBoth () && (data.priceDia <= User.Dia))) {
			shopItem.Buy = true;
		}

		if (data.IsCategoryToy ()) {
			var toy = Master.toys [data.itemId];
			shopItem.gameObject.name = "Toy" + toy.id;
			// The thumbnail arrives through a callback, so the sprite is set whenever loading
			// finishes rather than before this method returns.
			TutorialBaseController.ABCtrl.LoadToyThumb(toy.id, (s) => { 
				shopItem.Thumb.sprite = s;
			});
			shopItem.CharaAttr = toyCategoryList[toy.id];
			if(User.Level < toy.openLevel) {
				shopItem.Preparation = true;
			}
			// Sold out once the owned count reaches the number of characters the toy serves.
			shopItem.Soldout = (toyNumList [toy.id] >= toyMaxNumList [toy.id]);
			if(!shopItem.Preparation && !shopItem.Soldout) {
				shopItem.New = isNew;
			}
		} else if (data.IsCategoryPresent ()) {
			var present = Master.presents [data.itemId];
			shopItem.gameObject.name = "Present" + present.id;
				TutorialBaseController.ABCtrl.LoadPresentThumb(present.id, (s) => { 
				shopItem.Thumb.sprite = s;
			});
			if(User.Level < presentOpenLevelList[present.id]) {
				shopItem.Preparation = true;
			}
			shopItem.Soldout = User.GetPresentNum(present.id) >= AppMain.PresentItemMax;
			if(!shopItem.Preparation && !shopItem.Soldout) {
				shopItem.New = isNew;
			}
		}
	}

	/// <summary>
	/// ショップリストの更新.
	/// </summary>
	/// <param name="category">リスト</param>
	private void filterShopList(ShopController.ShopItemCategory category)
	{
		SelectShopItem (null, false);
			if (category != ShopController.ShopItemCategory.Oyatu) {
			// Each tab maps to one character flag; a product is kept when its toy or present
			// category shares that flag.
			var attr = AppMain.CharaAttr.None;
			switch (category) {
			case ShopController.ShopItemCategory.Kuma:
				attr = AppMain.CharaAttr.Kuma;
					break;
			case ShopController.ShopItemCategory.Kokuma:
				attr = AppMain.CharaAttr.Kokuma;
					break;
			case ShopController.ShopItemCategory.Tori:
				attr = AppMain.CharaAttr.Tori;
					break;
				}

			filterList = new List<int> ();
			for (var i = 0; i < productList.Count; i++) {
				var product = Master.products [productList [i]];

				// Locked items are still shown if they unlock at the next level; anything two or
				// more levels away is hidden. Master.toys is indexed by itemId here only for
				// toy products.
				if (User.Level < product.openLevel ||
				   (product.IsCategoryToy () && User.Level < Master.toys [product.itemId].openLevel)) {
						// With user level 4, a product opening at 5 stays listed as locked, while
						// one opening at 6 is skipped.
						if (User.Level + 1 < product.openLevel) {
							continue;
						}
					}

				if (product.IsCategoryToy ()) {
					if ((toyCategoryList [product.itemId] & attr) != 0) {
						filterList.Add (productList [i]);
					}
				} else if (product.IsCategoryPresent ()) {
					if ((presentCategoryList [product.itemId] & attr) != 0) {
						filterList.Add (productList [i]);
					}
				}
			}

			// Only non-Oyatu tabs rebuild the list and switch the shop list on and the snack list
			// off; the Oyatu category only clears the selection.
			scrShopList.Initialize (filterList.Count, true);
				scrShopList.Reload ();
					objShopList.SetActive (true);
					objOyatuList.SetActive (false);
		}
	}

	/// <summary>
	/// 商品のボタンをクリックした時.
	/// </summary>
	/// <param name="obj">オブジェクト</param>
	public void OnButtonShopItemClick(UI_ShopItemBase shopItem)
	{
		Debug.Log(shopItem.name);
		// The first click records the product as seen and clears the New badge on that row right
		// away.
		if(User.productSelected.IndexOf(shopItem.productId) == -1) {
			User.productSelected.Add(shopItem.productId);
			if(shopItem is UI_ShopItem) {
				var shopItemBase = (UI_ShopItem)shopItem;
				shopItemBase.New = false;
			}
		}

		SelectShopItem (shopItem);
	}

	/// <summary>
	/// Toggles the highlighted row: clicking the selected row again, or passing isSelect false,
	/// clears the selection to -1.
	/// </summary>
	public void SelectShopItem(UI_ShopItemBase shopItem, bool isSelect = true)
	{
			// Reloading redraws all rows, which resets the previous row's Selected flag through
			// OnItemChanged.
			if (selectedListIndex != -1) {
				scrShopList.Reload ();
			}

		// -2 stands for no clicked item, so it never matches a real index or the -1 used for no
		// selection.
		var index = -2;
		if (shopItem != null) {
				index = scrShopList.GetIndex (shopItem.gameObject);
			}

		if (selectedListIndex != index && isSelect != false) {
				selectedListIndex = index;
			shopItem.Selected = true;
			} else {
				selectedListIndex = -1;
			}

			updateShopDetail ();
	}

	/// <summary>
	/// タブを無効にしている時にタブをクリックした時.
	/// </summary>
	/// <param name="obj">オブジェクト</param>
	public void OnButtonDisableTabClick(GameObject obj)
	{
		// Places the tooltip at the tab's position shifted by -1 on x and 30 on y.
		tweenDisableTabInfo.gameObject.transform.position = obj.transform.position + new Vector3(-1.0f, 30.0f, 0.0f);
		tweenDisableTabInfo.Play ();
	}
	
	/// <summary>
	/// Shows an empty panel when the shop list is visible with nothing selected; otherwise it
	/// describes filterList[selectedListIndex].
	/// </summary>
	private void updateShopDetail()
	{
			if (objShopList.activeSelf && selectedListIndex == -1) {
			// 未選択状態.
			shopDetail.None = true;
			shopDetail.SetBuy(false, false, ShopController.CurrencyKind.None, 0, 0, 0, 0);
			}
			else {
				var productId = filterList [selectedListIndex];
			shopDetail.None = false;
			tweenShopDetail.Play ();
			tweenShopDetailImage.Play ();

				var product = Master.products [productId];
				var kind = product.GetKind ();

					var soldout = false;
				// Sold-out rules match OnItemChanged: toys by owned count against their maximum,
				// presents by count against AppMain.PresentItemMax.
				if (product.IsCategoryToy () && (toyNumList [product.itemId] >= toyMaxNumList [product.itemId]) ||
					product.IsCategoryPresent () && (User.GetPresentNum (product.itemId) >= AppMain.PresentItemMax)) {
					soldout = true;
					}

					var buy = false;
					if((kind.IsCoinOrBoth () && (product.priceCoin <= User.Coin)) ||
						(kind.IsDiaOrBoth () && (product.priceDia <= User.Dia))) {
						buy = true;
					}

				shopDetail.SetBuy(soldout, buy, kind, product.priceDia, User.Dia, product.priceCoin, User.Coin);
				shopDetail.Dia = kind.IsDiaOrBoth () ? product.priceDia : 0;
				shopDetail.Coin = kind.IsCoinOrBoth () ? product.priceCoin : 0;
				shopDetail.Event = false;
				if (product.IsCategoryToy ()) {
						var toy = Master.toys [product.itemId];
						shopDetail.Name = toy.name;
						shopDetail.Time = AppUtil.GetPlayAreaStrokeTimeTotal (toy);
						shopDetail.Stock = User.GetToyNum (toy.id);
					TutorialBaseController.ABCtrl.LoadToyImage(toy.id, (s) => { 
						shopDetail.Thumb.sprite = s;
					});
					} else if (product.IsCategorySnack ()) {
						var snack = Master.snacks [product.itemId];
						shopDetail.Name = snack.name;
						shopDetail.Time = 0;
						shopDetail.Stock = User.GetSnackNum (snack.id);
					TutorialBaseController.ABCtrl.LoadSnackImage(snack.id, (s) => { 
						shopDetail.Thumb.sprite = s;
					});
					} else if (product.IsCategoryPresent ()) {
						var present = Master.presents [product.itemId];
						shopDetail.Name = present.name;
						shopDetail.Time = 0;
						var num = 0;
						// Stock is the count of the first entry in User.PresentList with this
						// present id, or 0 if none matches.
						for (var i = 0; i < User.PresentList.Count; i ++) {
							if (User.PresentList[i].presentId == present.id) {
						num = User.PresentList[i].num;
								break;
							}
						}
						shopDetail.Stock = num;
					TutorialBaseController.ABCtrl.LoadPresentImage(present.id, (s) => { 
						shopDetail.Thumb.sprite = s;
					});
					}
				}
	}

	/// <summary>
	/// ショップ商品購入ボタンをクリックした時.
	/// </summary>
	public void OnButtonShopBuyClick()
	{
			if (objShopList.activeSelf && selectedListIndex == -1) {
				return;
			}

		var productId = filterList [selectedListIndex];
		var product = Master.products [productId];
		// Returns only when both prices exceed the balance, so being able to pay either one lets
		// the click through.
		if ((product.priceCoin > User.Coin) && (product.priceDia > User.Dia)) {
			return;
		}
		isOk1 = true;
	}

	//===================================================================================
	//	Tutorial.
	//===================================================================================

	public IEnumerator Tutorial23()
	{
		message.gameObject.SetActive (true);
		SetGeneralButtonActive(true);
		yield return message.MessageProc("おみせに やってきました");
		yield return message.MessageProc("リラックマたちが 遊ぶアイテムを 買うことができます");
		yield return message.MessageProc("今は リラックマの アイテムだけ 買えます");
		yield return message.MessageProc("コリラックマと キイロイトリが遊ぶアイテムは");
		yield return message.MessageProc("たくさんプレゼントを 集めると 選べるように なります");

		cursor.gameObject.SetActive (true);
		cursor.transform.position = objTabKokuma.transform.position;
		yield return new WaitForSeconds (1.0f);
		cursor.transform.position = objTabTori.transform.position;
		yield return new WaitForSeconds (1.0f);
		cursor.gameObject.SetActive (false);

		yield return message.MessageProc("おやつは ハートが減った時に元に戻すことが できるアイテムです");
		cursor.gameObject.SetActive (true);
		cursor.transform.position = objTabSnack.transform.position;
		yield return new WaitForSeconds (1.0f);
		cursor.gameObject.SetActive (false);
		yield return message.MessageProc("ハートが減ったら 買ってみましょう");
		yield return message.MessageProc("では…");

		yield return message.MessageProc("すきなものを買ってみましょう");
		yield return message.MessageProc("右にもアイテムがたくさんありますよ");
		yield return message.MessageProc("おすすめは レモンのハチのコスチューム です");

		// General buttons stay off while the player browses, so only the shop itself takes input
		// until the buy click.
		SetGeneralButtonActive(false);
		message.gameObject.SetActive (false);

		var isOk2 = false;
		var isOk3 = false;
		// Polls each frame until OnButtonShopBuyClick sets isOk1; selectedListIndex is read right
		// after, so it refers to the row selected at that click.
		while (!isOk1) {
			yield return new WaitForEndOfFrame();
		}
		SetGeneralButtonActive(true);

		var productId = filterList [selectedListIndex];
		var product = Master.products [productId];

		// 商品購入.
		{
			var price    = 0;
			var resource = Master.products [productId].GetKind ();

			// 価格取得.
			if (resource.IsCoinOrBoth () && (User.Coin >= Master.products [productId].priceCoin)) {
				resource = ShopController.CurrencyKind.Coin;
				price = Master.products [productId].priceCoin;
			} else if (resource.IsDiaOrBoth () && (User.Dia >= Master.products [productId].priceDia)) {
				resource = ShopController.CurrencyKind.Dia;
				price = Master.products [productId].priceDia;
			}

			// 所持金減算.
			if (resource == ShopController.CurrencyKind.Coin) {
				User.Coin -= price;
			} else if (resource == ShopController.CurrencyKind.Dia) {
				User.Dia -= price;
			}
		}

		{
			var itemId = Master.products [productId].itemId;
			// The purchase is recorded as one toy, and the local owned count is raised to match so
			// the reloaded row and detail show the new stock.
			TutorialBaseController.Api.AddToy (itemId, 1);
		}
		var toy = Master.toys[product.itemId];
		toyNumList[toy.id] += 1;
		yield return new WaitForEndOfFrame();

		var dlg = SingletonMonoBehaviour<Core>.I.App.OpenDialog (DialogShopComplete, true);
		dlg.Name = toy.name;
		dlg.CharaAttr = toyCategoryList[toy.id];
		TutorialBaseController.ABCtrl.LoadToyThumb(toy.id, (s) => {
			dlg.Thumb.sprite = s;
		});

		// The dialog's callbacks set the remaining flags: isOk2 when it has opened, isOk3 when the
		// player places the toy.
		dlg.onOpened = () => {
			isOk2 = true;
		};

		dlg.OnPlace = () => {
			// A found toy index (zero or more) becomes the app's selected index before the dialog
			// closes.
			var toyListIndex = AppUtil.FindToyListIndex (toy.id);
			if(toyListIndex >= 0) {
				SingletonMonoBehaviour<Core>.I.App.selectedIndex = toyListIndex;
			}
			dlg.Close ();
			isOk3 = true;
		};

		// Reloading after the count change lets the row and panel show the updated stock and
		// sold-out state.
		scrShopList.Reload ();
		updateShopDetail ();

		while (!isOk2) {
			yield return new WaitForEndOfFrame();
		}

		message.gameObject.SetActive (true);
		yield return StartCoroutine (message.MessageProc("さっそく おへやに置いてみましょう"));

		SetGeneralButtonActive(false);
		
		// Passes the tutorial cursor to the dialog before waiting for the place action.
		dlg.Cursor = cursor;

		while (!isOk3) {
			yield return new WaitForEndOfFrame();
		}

		SingletonMonoBehaviour<Core>.I.ChangeScene("Tutorial8");
	}
}
