/*
 * Collects debug actions and editable values on one shared object. Public methods fire single
 * actions, such as server requests through Framework.Core.I.App.api, ad components found in the
 * loaded scene, or static helpers. Properties read and write live values such as the time scale,
 * preference flags and user timestamps. Attributes on each member give it a category, a display
 * label and a sort priority, and the nested attribute classes at the end hold that metadata. Most
 * members assume the app core is already set up, and server results come back only through
 * callbacks that log them.
 */
using System.ComponentModel;
using System;
using UnityEngine;
using UniRx;

using Framework = Cymemex.Framework;

public class SROptions {
	/// <summary>
	/// Created once during type initialisation, so every read of Current returns the same instance.
	/// The paid-date, subscription-id and likes values set on it therefore persist between calls.
	/// </summary>
	private static readonly SROptions _current = new SROptions();

	/// <summary>Singleton-like accessor for the currently selected options.</summary>
	public static SROptions Current { get { return _current; } }

	/// <summary>
	/// Seeds year, month and day so the DateTime built in SetSubscriptionPaidDate is valid before
	/// any edit, because a month or day of 0 would make that constructor throw. Hour, minute and
	/// second keep their default of 0.
	/// </summary>
	public SROptions() {
		SubscriptionYear = 2016;
		SubscriptionMonth = 1;
		SubscriptionDay = 1;
	}
	
	[CategoryAttribute("Common")]
	public void ShowLoading() {
		Framework.Core.I.App.ShowLoading(true);
	}
	
	public void HideLoading() {
		Framework.Core.I.App.ShowLoading(false);
	}

	/// <summary>
	/// The order matters: bundles and master data are dropped first, then a fresh user is created
	/// and saved, so the saved data is the reset state. The scene change comes last, so loading
	/// starts from the cleared data.
	/// </summary>
	[CategoryAttribute("Common")]
	[SROptions.DisplayNameAttribute("ClearSaveDataAndMasterData")]
	[SROptions.Sort(0)]
	public void ClearSaveDataAndMasterData() {
		Framework.Core.I.assetBundleManager.UnloadAllAssetBundle(true);
		Framework.Core.I.App.CleanMasterData();
		Framework.Core.I.App.InitUser();
		Framework.Core.I.App.user.Save();
		Framework.Core.I.ChangeScene("Invoke");
	}
	
	/// <summary>
	/// This call passes no callback, so success or failure is not reported here. AddCoin1000
	/// differs only in the amount and the sort priority.
	/// </summary>
	[CategoryAttribute("Users")]
	[SROptions.DisplayNameAttribute("AddCoin100")]
	[SROptions.Sort(0)]
	public void AddCoin100() {
		Framework.Core.I.App.api.AddCoin(100);
	}
	
	[CategoryAttribute("Users")]
	[SROptions.DisplayNameAttribute("AddCoin1000")]
	[SROptions.Sort(10)]
	public void AddCoin1000() {
		Framework.Core.I.App.api.AddCoin(1000);
	}
	
	/// <summary>
	/// The result is only logged, with a tag naming the amount. AddDia1000 is the same call with
	/// 1000.
	/// </summary>
	[CategoryAttribute("Users")]
	[SROptions.DisplayNameAttribute("AddDia100")]
	[SROptions.Sort(20)]
	public void AddDia100() {
		Framework.Core.I.App.api.AddDia(100, (result) => {
			Debug.Log($"AddDia100: {result}");
		});
	}
	
	[CategoryAttribute("Users")]
	[SROptions.DisplayNameAttribute("AddDia1000")]
	[SROptions.Sort(30)]
	public void AddDia1000() {
		Framework.Core.I.App.api.AddDia(1000, (result) => {
			Debug.Log($"AddDia1000: {result}");
		});
	}

	/// <summary>
	/// Sends a fixed key identifier with a count of 1 and logs the success flag.
	/// </summary>
	[CategoryAttribute("Users")]
	[SROptions.DisplayNameAttribute("AddKey")]
	[SROptions.Sort(40)]
	public void AddKey() {
		Framework.Core.I.App.api.AddKey("key_add_ad", 1, (isSuccess) => {
			Debug.Log($"AddKey: {isSuccess}");
		});
	}

	/// <summary>
	/// The five AddChirashi entries differ only in amount (1, 5, 7, 10, 20); priorities 50 to 54
	/// keep them in amount order. Both callback values are logged.
	/// </summary>
	[CategoryAttribute("Users")]
	[SROptions.DisplayNameAttribute("AddChirashi1")]
	[SROptions.Sort(50)]
	public void AddChirashi1() {
		Framework.Core.I.App.api.AddChirashi(1, (result, exchanged) => {
			Debug.Log($"AddChirashi1: {result} {exchanged}");
		});
	}

	[CategoryAttribute("Users")]
	[SROptions.DisplayNameAttribute("AddChirashi5")]
	[SROptions.Sort(51)]
	public void AddChirashi5() {
		Framework.Core.I.App.api.AddChirashi(5, (result, exchanged) => {
			Debug.Log($"AddChirashi5: {result} {exchanged}");
		});
	}

	[CategoryAttribute("Users")]
	[SROptions.DisplayNameAttribute("AddChirashi7")]
	[SROptions.Sort(52)]
	public void AddChirashi7() {
		Framework.Core.I.App.api.AddChirashi(7, (result, exchanged) => {
			Debug.Log($"AddChirashi7: {result} {exchanged}");
		});
	}
	
	[CategoryAttribute("Users")]
	[SROptions.DisplayNameAttribute("AddChirashi10")]
	[SROptions.Sort(53)]
	public void AddChirashi10() {
		Framework.Core.I.App.api.AddChirashi(10, (result, exchanged) => {
			Debug.Log($"AddChirashi10: {result} {exchanged}");
		});
	}
	
	[CategoryAttribute("Users")]
	[SROptions.DisplayNameAttribute("AddChirashi20")]
	[SROptions.Sort(54)]
	public void AddChirashi20() {
		Framework.Core.I.App.api.AddChirashi(20, (result, exchanged) => {
			Debug.Log($"AddChirashi20: {result} {exchanged}");
		});
	}

	/// <summary>
	/// Priority 59 places this after every AddChirashi entry in the same category.
	/// </summary>
	[CategoryAttribute("Users")]
	[SROptions.DisplayNameAttribute("GetChirashi")]
	[SROptions.Sort(59)]
	public void GetChirashi() {
		Framework.Core.I.App.api.GetChirashi((result) => {
			Debug.Log($"GetChirashi: {result}");
		});
	}

	/// <summary>
	/// The two numeric arguments (1 and -1) are passed through unchanged. The callback logs a fixed
	/// text only, so isSuccess does not appear in the log.
	/// </summary>
	[CategoryAttribute("Users")]
	[SROptions.DisplayNameAttribute("UseKey")]
	public void UseKey() {
		Framework.Core.I.App.api.UseKey(
			"present_open",
			1,
			-1,
			(isSuccess) => {
				Debug.Log($"UseKey");
			});
	}

	/// <summary>
	/// The callback logs a fixed text only and does not print result.
	/// </summary>
	[CategoryAttribute("Users")]
	[SROptions.DisplayNameAttribute("GetKey")]
	public void GetKey() {
		Framework.Core.I.App.api.GetKey((result) => {
			Debug.Log($"GetKey");
		});
	}

	/// <summary>
	/// Only sets the in-memory room level; this method does not call Save, which is a separate
	/// entry below.
	/// </summary>
	[CategoryAttribute("Users")]
	[SROptions.DisplayNameAttribute("OpenRoom")]
	public void OpenRoom() {
		Framework.Core.I.App.user.RoomLevel = 3;
	}

	/// <summary>
	/// Priority 100000 is above every other explicit priority in this category, where the next
	/// highest is 59.
	/// </summary>
	[CategoryAttribute("Users")]
	[SROptions.DisplayNameAttribute("Save")]
	[SROptions.Sort(100000)]
	public void Save() {
		Framework.Core.I.App.user.Save();
	}

	/// <summary>
	/// FindObjectOfType returns null when no such component is in the loaded scenes. This entry and
	/// the other scene-lookup entries below therefore need the component present before they are
	/// used.
	/// </summary>
	[CategoryAttribute("Ad")]
	[SROptions.DisplayNameAttribute("Applovin IsValid")]
	public void ApplovinIsValid() {
		var player = GameObject.FindObjectOfType<ApplovinVideo>();
		Debug.Log($"Applovin IsValid = {player.IsValid}");
	}

	[CategoryAttribute("Ad")]
	[SROptions.DisplayNameAttribute("Applovin Play")]
	public void ApplovinPlay() {
		var player = GameObject.FindObjectOfType<ApplovinVideo>();
		player.Play();
	}

	[CategoryAttribute("Ad")]
	[SROptions.DisplayNameAttribute("Applovin Insterstitial IsValid")]
	public void ApplovinInterstitialIsValid() {
		var player = GameObject.FindObjectOfType<Ad.ApplovinInterstitial>();
		Debug.Log($"Applovin Interstitial IsValid = {player.IsValid}");
	}

	[CategoryAttribute("Ad")]
	[SROptions.DisplayNameAttribute("Applovin Insterstitial Show")]
	public void ApplovinInterstitialShow() {
		var player = GameObject.FindObjectOfType<Ad.ApplovinInterstitial>();
		player.Show();
	}

	/// <summary>
	/// Reads a static manager rather than searching the scene, so this works without a scene
	/// component.
	/// </summary>
	[CategoryAttribute("Ad")]
	[SROptions.DisplayNameAttribute("AdColony IsValid")]
	public void AdColonyIsValid() {
		Debug.Log($"AdColony IsValid = {App.System.AdColonyManager.IsAvalilable}");
	}

	[CategoryAttribute("Ad")]
	[SROptions.DisplayNameAttribute("AdColony Play")]
	public void AdColonyPlay() {
		// Both flags are passed as false; their meaning lives in the manager.
		App.System.AdColonyManager.ShowAd(false, false);
	}

	[CategoryAttribute("Ad")]
	[SROptions.DisplayNameAttribute("Maio IsValid")]
	public void MaioIsValid() {
		var player = GameObject.FindObjectOfType<MaioVideo>();
		Debug.Log($"Maio IsValid = {player.IsValid}");
	}

	[CategoryAttribute("Ad")]
	[SROptions.DisplayNameAttribute("Maio Play")]
	public void MaioPlay() {
		var player = GameObject.FindObjectOfType<MaioVideo>();
		player.Play();
	}
	
	[CategoryAttribute("Ad")]
	[SROptions.DisplayNameAttribute("UnityAds IsValid")]
	public void UnityAdsIsValid() {
		Debug.Log($"UnityAds IsValid = {App.System.UnityAdsManager.CanPlay()}");
	}

	[CategoryAttribute("Ad")]
	[SROptions.DisplayNameAttribute("UnityAds Play")]
	public void UnityAdsPlay() {
		// Passes null for all three arguments, so nothing runs on completion here.
		App.System.UnityAdsManager.Play(null, null, null);
	}

	[CategoryAttribute("Ad")]
	[SROptions.DisplayNameAttribute("Play on VideoAdManager")]
	public void VideoAdManagerPlay() {
		// Show receives null for both arguments, so nothing here observes the outcome.
		var player = GameObject.FindObjectOfType<App.System.VideoAdManager>();
		player.Show(null, null);
	}

	/// <summary>
	/// FindWithTag returns the first active object with that tag, or null if none is active, and
	/// throws if the tag is not defined. GetComponent then returns null when the component is
	/// missing.
	/// </summary>
	[CategoryAttribute("Ad")]
	[SROptions.DisplayNameAttribute("Nend Interstitial")]
	public void NendInterstitial() {
		var player = GameObject.FindWithTag("NendInterstitial").GetComponent<Ad.NendInterstitial>();
		player.Show();
	}

	[CategoryAttribute("Ad")]
	[SROptions.DisplayNameAttribute("Nend Interstitial Native")]
	public void NendInterstitialNative() {
		var player = GameObject.FindWithTag("NendInterstitialNative").GetComponent<Ad.NendFullboard>();
		player.Show();
	}

	[CategoryAttribute("Ad")]
	[SROptions.DisplayNameAttribute("Admob Interstitial")]
	public void AdmobInterstitial() {
		var player = GameObject.FindWithTag("AdmobInterstitial").GetComponent<Ad.AdmobInterstitial>();
		player.Show();
	}
	
	[CategoryAttribute("Ad")]
	[SROptions.DisplayNameAttribute("Admob Interstitial Native")]
	public void AdmobInterstitialNative() {
		// Looks up the same component type as the entry above, under a different tag.
		var player = GameObject.FindWithTag("AdmobInterstitialNative").GetComponent<Ad.AdmobInterstitial>();
		player.Show();
	}

	/// <summary>
	/// The getter casts debugWaitTime with (int), which truncates toward zero: a stored 2.9 reads
	/// as 2. The setter writes a whole number back.
	/// </summary>
	[CategoryAttribute("Ad")]
	[SROptions.DisplayNameAttribute("Interstitial Wait Time")]
	public int WaitSeconds {
		get {
			return (int)HomeAdController.debugWaitTime;
		}
		set {
			HomeAdController.debugWaitTime = value;
		}
	}

	[CategoryAttribute("Ad")]
	[SROptions.DisplayNameAttribute("FAN Interstitial")]
	public void FacebookInterstitial() {
		var player = GameObject.FindWithTag("FANInterstitial").GetComponent<Ad.FANInterstitial>();
		player.Show();
	}

	[CategoryAttribute("Ad")]
	[SROptions.DisplayNameAttribute("FAN IsValid")]
	public void FacebookIsValid() {
		// Reads IsReady from the same tagged component that the entry above shows.
		var player = GameObject.FindWithTag("FANInterstitial").GetComponent<Ad.FANInterstitial>();
		Debug.Log($"Facebook IsValid {player.IsReady}");
	}
	

	[CategoryAttribute("Time")]
	[SROptions.DisplayNameAttribute("Game Time")]
	public float GameTime {
		get {
			return Time.timeScale;
		}
		set {
			Time.timeScale = value;
		}
	}

	[CategoryAttribute("Json")]
	[SROptions.DisplayNameAttribute("Tips")]
	public void ShowTips() {	
		// Walks the tips by index from 0 to Count-1 and logs id, title and desc for each. An empty
		// collection logs nothing.
		for(int i = 0; i < Framework.Core.I.App.master.tips.Count; i++) {
			var master = Framework.Core.I.App.master.tips.GetByIndex(i);
			Debug.LogFormat("id: {0} title: {1} description: {2}", master.id, master.title, master.desc);
		}
	}

	/// <summary>
	/// Not cached: every access runs a fresh scene search, so each Au entry below looks the helper
	/// up again and gets null if it is absent.
	/// </summary>
	AuMarketHelper au { get { return GameObject.FindObjectOfType<AuMarketHelper>(); } } 

	[CategoryAttribute("Au")]
	[SROptions.DisplayNameAttribute("Bind")]
	[SROptions.Sort(0)]
	public void AuMarketBind() {
		au.Bind();
	}

	[CategoryAttribute("Au")]
	[SROptions.DisplayNameAttribute("UnBind")]
	[SROptions.Sort(1)]
	public void AuMarketUnBind() {
		au.Unbind();
	}

	[CategoryAttribute("Au")]
	[SROptions.DisplayNameAttribute("join monthly account")]
	[SROptions.Sort(400)]
	public void AuMarketJoinMontylyAccount() {
		au.JoinMonthlyAccount();
	}

	[CategoryAttribute("Au")]
	[SROptions.DisplayNameAttribute("resign monthly account")]
	[SROptions.Sort(401)]
	public void AuMarketResignMonthlyAccount() {
		au.ResignMonthlyAccount();
	}
	
	[CategoryAttribute("Au")]
	[SROptions.DisplayNameAttribute("authorize license")]
	[SROptions.Sort(402)]
	public void AuMarketAuthorizeLicense() {
		au.AuthorizeLicense();
	}

	[CategoryAttribute("Review")]
	public void ShowReviewRatedKey() {
		Debug.Log(Review.RatedKey);
	}
	
	[CategoryAttribute("Review")]
	public void ShowReview() {
		Review.DebugShow();
	}

	[CategoryAttribute("Review")]
	[DisplayName("レビュー後のダイヤギフト")]
    public void AddDiaGiftByReview() {
		// The callback ignores its result, so nothing is logged for this request.
		Framework.Core.I.App.api.AddDiaGiftByReview((_) => {});
	}
	
	// 定期購読
	private int subscriptionId = 1;

	/// <summary>
	/// Backs the buy, get, finish and paid-date calls below. The backing field starts at 1, so
	/// changing it retargets all of them.
	/// </summary>
	[CategoryAttribute("Subscription")]
	[SROptions.DisplayNameAttribute("定期購読ID")]
	public int SubscriptionId {
		get { return subscriptionId; }
		set { subscriptionId = value; }
	}

	[CategoryAttribute("Subscription")]
	[SROptions.DisplayNameAttribute("購入")]
	public void BuySubscription() {
		// The two string arguments are sent empty. The callback logs both the result and the code.
		Framework.Core.I.App.api.BuySubscription(SubscriptionId, "", "", (result,code) => {
			Debug.Log($"result {result} {code}");
		});
	}

	[CategoryAttribute("Subscription")]
	[SROptions.DisplayNameAttribute("データ取得")]
	public void GetSubscription() {
		Framework.Core.I.App.api.GetSubscription(SubscriptionId, (result) => {
			Debug.Log($"result {result}");
		});
	}
	
	[CategoryAttribute("Subscription")]
	[SROptions.DisplayNameAttribute("受取")]
	public void FinishSubscrition() {
		Framework.Core.I.App.api.FinishSubscription(SubscriptionId, (result) => {
			Debug.Log($"result {result}");
		});
	}

	[CategoryAttribute("Subscription")]
	[SROptions.DisplayNameAttribute("強制受取")]
	public bool CanReceive {
		// Reads and writes the preference flag directly; no server call is made.
		get { return Framework.Core.I.App.pref.DebugSubscriptionCanReceive; }
		set { Framework.Core.I.App.pref.DebugSubscriptionCanReceive = value; }
	}
	
	/// <summary>
	/// The six paid-date parts are plain integers with no range check here. Validation happens only
	/// when SetSubscriptionPaidDate builds the DateTime.
	/// </summary>
	[CategoryAttribute("Subscription PaidDate")]
	[SROptions.DisplayNameAttribute("年")]
	[SROptions.Sort(0)]
	public int SubscriptionYear { get; set; }
	
	[CategoryAttribute("Subscription PaidDate")]
	[SROptions.DisplayNameAttribute("月")]
	[SROptions.Sort(1)]
	public int SubscriptionMonth { get; set; }

	[CategoryAttribute("Subscription PaidDate")]
	[SROptions.DisplayNameAttribute("日")]
	[SROptions.Sort(2)]
	public int SubscriptionDay { get; set; }
	
	[CategoryAttribute("Subscription PaidDate")]
	[SROptions.DisplayNameAttribute("時")]
	[SROptions.Sort(3)]
	public int SubscriptionHour { get; set; }
	
	[CategoryAttribute("Subscription PaidDate")]
	[SROptions.DisplayNameAttribute("分")]
	[SROptions.Sort(4)]
	public int SubscriptionMinite { get; set; }
	
	[CategoryAttribute("Subscription PaidDate")]
	[SROptions.DisplayNameAttribute("秒")]
	[SROptions.Sort(5)]
	public int SubscriptionSecond { get; set; }

	[CategoryAttribute("Subscription PaidDate")]
	[SROptions.DisplayNameAttribute("設定")]
	[SROptions.Sort(6)]
	public void SetSubscriptionPaidDate() {
		// The DateTime constructor throws ArgumentOutOfRangeException for invalid parts, for
		// example month 13, hour 24, or day 31 with month 4. Nothing catches it, so no request is
		// sent in that case.
		var time = new DateTime(SubscriptionYear, SubscriptionMonth, SubscriptionDay, SubscriptionHour, SubscriptionMinite, SubscriptionSecond);
		// HH gives a 24-hour clock, and "/" in a custom format is replaced by the current
		// culture's date separator.
		Debug.Log(time.ToString("yyyy/MM/dd HH:mm:ss"));
		// The refresh through GetSubscriptions starts only inside the set callback, so it runs
		// after the server has answered. It runs whatever result value came back.
		Framework.Core.I.App.api.SetSubscriptionPaidDateForDebug(SubscriptionId, time, (result) => {
			Debug.Log($"set result {result}");
			Framework.Core.I.App.api.GetSubscriptions(()=>{
				Debug.Log($"get finish ");
			});
		});
	}

	[CategoryAttribute("Pack")]
	[SROptions.DisplayNameAttribute("強制表示")]
	public bool ShowPack {
		// A direct preference toggle, like CanReceive above.
		get { return Framework.Core.I.App.pref.DebugPackShow; }
		set { Framework.Core.I.App.pref.DebugPackShow = value; }
	}

	[CategoryAttribute("IAP")]
	[SROptions.DisplayNameAttribute("リストア")]
	public void Restore() {
		// Both IAP entries here delegate entirely to the purchase manager.
		Framework.Core.I.App.iAPManager.RestorePurchase();
	}

	[CategoryAttribute("IAP")]
	[SROptions.DisplayNameAttribute("課金削除")]
	public void ClearPurchase() {
		Framework.Core.I.App.iAPManager.ClearPurchase();
	}

	[CategoryAttribute("CustomUrlScheme")]
	[SROptions.DisplayNameAttribute("チェック")]
	public void CustomUrlSchemeCheck() {
		// Logs Result from the scene component, so the component must be present.
		var checker = GameObject.FindObjectOfType<CustomUrlScheme>();
		Debug.Log(checker.Result);
	}

	/// <summary>
	/// The four URL-gift entries differ only in the campaign key they send. Each logs "Finished"
	/// once its callback runs, without checking result.
	/// </summary>
	[CategoryAttribute("CustomUrlScheme")]
	[SROptions.DisplayNameAttribute("Get Dia")]
	public void CustomUrlSchemeGetDia() {
		Framework.Core.I.App.api.AddGiftFromUrl("campaign_test_dia", (result) => {
			Debug.Log("Finished");
		});
	}

	[CategoryAttribute("CustomUrlScheme")]
	[SROptions.DisplayNameAttribute("Get Coin")]
	public void CustomUrlSchemeGetCoin() {
		Framework.Core.I.App.api.AddGiftFromUrl("campaign_test_coin", (result) => {
			Debug.Log("Finished");
		});
	}

	[CategoryAttribute("CustomUrlScheme")]
	[SROptions.DisplayNameAttribute("Get Toy")]
	public void CustomUrlSchemeGetToy() {
		Framework.Core.I.App.api.AddGiftFromUrl("campaign_test_item", (result) => {
			Debug.Log("Finished");
		});
	}

	[CategoryAttribute("CustomUrlScheme")]
	[SROptions.DisplayNameAttribute("Get Present")]
	public void CustomUrlSchemeGetPresent() {
		Framework.Core.I.App.api.AddGiftFromUrl("campaign_test_present", (result) => {
			Debug.Log("Finished");
		});
	}

	[CategoryAttribute("IAP")]
	[SROptions.DisplayNameAttribute("終わっていないトランザクションを閉じる(iOSのみ)")]
	public void CloseUnfinishedTransaction() {
		iOSCloseUnfinishedTransaction.Run();
	}
	
	[CategoryAttribute("IAP")]
	[SROptions.DisplayNameAttribute("レシートチェック")]
	public void CheckAppReceipt() {
		Framework.Core.I.App.iAPManager.CheckAppReceipt();
	}

	[CategoryAttribute("IAP")]
	[SROptions.DisplayNameAttribute("レシート更新")]
	public void RefreshAppReceipt() {
		Framework.Core.I.App.iAPManager.RefreshAppReceipt();
	}

	/// <summary>
	/// Each VIP purchase entry starts a store purchase with a fixed product identifier; the two
	/// entries differ only in that identifier and their priority.
	/// </summary>
	[CategoryAttribute("VIP")]
	[SROptions.DisplayNameAttribute("購入（一週間）")]
	[SROptions.Sort(0)]
	public void BuyVipSubscriptionWeekly() {
		Framework.Core.I.App.iAPController.BuyItem("jp.co.meltarix.rilakkuma.atsumete.vip1");
	}

	[CategoryAttribute("VIP")]
	[SROptions.DisplayNameAttribute("購入（一ヶ月）")]
	[SROptions.Sort(10)]
	public void BuyVipSubscriptionMontyly() {
		Framework.Core.I.App.iAPController.BuyItem("jp.co.meltarix.rilakkuma.atsumete.vip2");
	}

	[CategoryAttribute("VIP")]
	[SROptions.DisplayNameAttribute("所持状態にする")]
	[SROptions.Sort(20)]
	public bool HasVipSubscription {
		// Reads and writes the controller's flag in memory; no store purchase takes place.
		get {
			return Framework.Core.I.App.iAPController.hasVip.Value;
		}
		set {
			Framework.Core.I.App.iAPController.hasVip.Value = value;
		}
	}
	
	[CategoryAttribute("VIP")]
	[SROptions.DisplayNameAttribute("購入を有効にする")]
	[SROptions.Sort(20)]
	public bool DataStoreVip {
		get {
			// Both accessors search the scene on every use and need a DataStore present.
			return GameObject.FindObjectOfType<DataStore>().vip;
		}
		set {
			GameObject.FindObjectOfType<DataStore>().vip= value;
		}
	}

	[CategoryAttribute("VIP")]
	[SROptions.DisplayNameAttribute("Popの表示日時をログに出力")]
	[SROptions.Sort(30)]
	public void VipShowLog() {
		// Logs the gacha time first and the cleaning time second.
		Debug.LogFormat("VipPop ガチャ={0} 掃除={1}",
		                Framework.Core.I.App.user.NextGachaVipPopTime,
		                Framework.Core.I.App.user.NextClearningVipPopTime);
	}

	[CategoryAttribute("VIP")]
	[SROptions.DisplayNameAttribute("ガチャポップの時間")]
	[SROptions.Sort(40)]
	public string VipNextGachaPopTime {
		// The getter and setter both use the current culture, so the text the getter shows parses
		// back in the setter.
		get {
			return Framework.Core.I.App.user.NextGachaVipPopTime.ToString();
		}
		set {
			DateTime v;
			// TryParse returns false on text that cannot be read; the stored time is then left
			// unchanged and no message is logged.
			if(DateTime.TryParse(value, out v)) {
				Framework.Core.I.App.user.NextGachaVipPopTime = v;
			}
		}
	}

	[CategoryAttribute("VIP")]
	[SROptions.DisplayNameAttribute("掃除ポップの時間")]
	[SROptions.Sort(50)]
	public string VipNextClearningPopTime {
		get {
			return Framework.Core.I.App.user.NextClearningVipPopTime.ToString();
		}
		set {
			DateTime v;
			// Same rule as the gacha time: unparsable input leaves the value untouched.
			if(DateTime.TryParse(value, out v)) {
				Framework.Core.I.App.user.NextClearningVipPopTime = v;
			}
		}
	}

	[CategoryAttribute("VIP")]
	[SROptions.DisplayNameAttribute("ポップ時間をリセット")]
	[SROptions.Sort(60)]
	public void VipResetPopTime() {
		// Sets both times to the earliest value DateTime can hold.
		Framework.Core.I.App.user.NextClearningVipPopTime = DateTime.MinValue;
		Framework.Core.I.App.user.NextGachaVipPopTime = DateTime.MinValue;
	}

	[CategoryAttribute("VIP")]
	[SROptions.DisplayNameAttribute("ポップ時間を現在時刻に設定")]
	[SROptions.Sort(60)]
	public void VipSetNowPopTime() {
		// Both times get the current local time.
		Framework.Core.I.App.user.NextClearningVipPopTime = DateTime.Now;
		Framework.Core.I.App.user.NextGachaVipPopTime = DateTime.Now;
	}

	[CategoryAttribute("VIP")]
	[SROptions.DisplayNameAttribute("起動時の有効期限切れをチェックする")]
	[SROptions.Sort(60)]
	public bool CheckVipStatusByStore {
		get {
			// The getter reports whatever CanShowVipExpireDialog decides, so it may not echo the
			// last value set.
			return Framework.Core.I.App.pref.CanShowVipExpireDialog();
		}
		set {
			if(value) {
				// For true, moves the last-shown time back by VipExpireShowTime minutes; with 60
				// it becomes now minus 60 minutes. For false, it becomes the current time. The
				// value is logged afterward.
				Framework.Core.I.App.pref.LastVipExpireShowTime = DateTime.Now.AddMinutes((double)Framework.Core.I.App.pref.VipExpireShowTime * -1);
			} else {
				Framework.Core.I.App.pref.LastVipExpireShowTime = DateTime.Now;
			}

			Debug.Log (Framework.Core.I.App.pref.LastVipExpireShowTime);
		}
	}

	[CategoryAttribute("VIP")]
	[SROptions.DisplayNameAttribute("Vipを購入していない状態にする")]
	[SROptions.Sort(60)]
	public void VipSetLastVipExpireShowTimeDefault() {
		// The round trip through ToString and Parse drops the sub-second part. The stored value is
		// therefore just below DateTime.MaxValue, not equal to it.
		Framework.Core.I.App.pref.LastVipExpireShowTime = DateTime.Parse (DateTime.MaxValue.ToString());
	}


	[CategoryAttribute("SNS")]
	[SROptions.DisplayNameAttribute("Twitterログアウト")]
	[SROptions.Sort(0)]
	public void LogoutTwitter() {
		// Delegates to a static logout helper.
		SWorker.SocialWorker.LogoutTwitter();
	}

	[CategoryAttribute("Puzzle")]
	[SROptions.DisplayNameAttribute("Clear")]
	[SROptions.Sort(0)]
	public void PuzzleClear() {
		var ui = GameObject.FindObjectOfType<global::App.UI.UI_PuzzleMove>();
		// Unlike most scene lookups here, a missing UI is checked, so this entry does nothing
		// rather than throwing.
		if(ui != null) {
			ui.Clear();
		}
	}

	[CategoryAttribute("Puzzle")]
	[SROptions.DisplayNameAttribute("Video")]
	[SROptions.Sort(10)]
	public void PuzzleVideo() {
		// Needs the reward-video component in the scene; a null lookup is not checked.
		var player = GameObject.FindObjectOfType<Ad.AdmobRewardVideo>();
		player.Show();
	}

	[CategoryAttribute("Chirasi")]
	[SROptions.DisplayNameAttribute("チラシ追加")]
	[SROptions.Sort(0)]
	public void ChirashiAdd() {
		// Same request as AddChirashi1, but the callback ignores both values.
		Framework.Core.I.App.api.AddChirashi(1, (result,excahnge) => {});
	}

	[CategoryAttribute("Device")]
	[SROptions.DisplayNameAttribute("SetSSCameraSize")]
	[SROptions.Sort(0)]
	public void SetSSCameraSize() {
		// With no arguments, FindObjectsOfType returns only active cameras. Each one whose name
		// starts with "SSCamera" gets the shared orthographic size.
		var cameras = GameObject.FindObjectsOfType<Camera>();
		foreach(var camera in cameras) {
			if(camera.name.StartsWith("SSCamera")) {
				camera.orthographicSize = SSCameraSizeManager.OrthographicSize;
			}
		}
	}

	[CategoryAttribute("Device")]
	[SROptions.DisplayNameAttribute("GetSSCameraSize")]
	[SROptions.Sort(10)]
	public void GetSSCameraSize() {
		// Logs the name and current orthographic size of each matching active camera, using the
		// same name filter as above.
		var cameras = GameObject.FindObjectsOfType<Camera>();
		foreach(var camera in cameras) {
			if(camera.name.StartsWith("SSCamera")) {
				Debug.Log($"{camera.name} {camera.orthographicSize}");
			}
		}
	}

	[CategoryAttribute("Device")]
	[SROptions.DisplayNameAttribute("GetScale")]
	[SROptions.Sort(10)]
	public void GetScale() {
		Debug.Log($"{SSCameraSizeManager.Scale}");
	}

	[CategoryAttribute("Device")]
	[SROptions.DisplayNameAttribute("IsAcpectDouble")]
	[SROptions.Sort(30)]
	public void IsAcpectDouble() {
		Debug.Log($"{AndroidDevice.IsAcpectDouble}");
	}

	[CategoryAttribute("Friend")]
	[DisplayName("Add all follow")]
	public void DebugAllFollowAdd() {
		// Sends the current user's id; the result is only logged.
		Framework.Core.I.App.api.DebugAllFollowAdd(Framework.Core.I.App.user.id, (result) => {
			Debug.Log($"DebugAllFollowAdd {result}");
		});
	}

	[CategoryAttribute("Friend")]
	[DisplayName("Add all follower")]
	public void DebugAllFollowerAdd() {
		Framework.Core.I.App.api.DebugAllFollowerAdd(Framework.Core.I.App.user.id, (result) => {
			Debug.Log($"DebugAllFollowerAdd {result}");
		});
	}

	[CategoryAttribute("Likes")]
	[DisplayName("Add Likes Diff Time")]
	public int likeCalcTime { get; set; }

	[CategoryAttribute("Likes")]
	[DisplayName("Add Likes Multiple Count")]
	public int likeMultipleCount { get; set; }

	[CategoryAttribute("Likes")]
	[DisplayName("Add Likes")]
	public void DebugLikeAdd() {
		Framework.Core.I.App.api.DebugLikeAdd(Framework.Core.I.App.user.id, likeCalcTime, (result) => {
			Debug.Log($"DebugLikeAdd {result}");
		});
	}

	[CategoryAttribute("Likes")]
	[DisplayName("Add Likes Multiple")]
	public void DebugLikeAddMultiple() {
		// A count of zero or less sends nothing at all.
		if(likeMultipleCount <= 0)
			return;
		UniRx.Subject<UniRx.Unit> subject = new UniRx.Subject<UniRx.Unit>();
		// Each callback feeds the subject, which sends the next request, so the requests run one
		// after another, never in parallel. Example with count 2 and time 10: requests go out with
		// 10, 9 and 8, and the next step drops count to -1 and disposes the subject. That is count
		// + 1 requests, ending with the time field at 7. If a callback never arrives, the chain
		// stops there.
		subject.Subscribe(_ => {
			likeCalcTime -= 1;
			likeMultipleCount -= 1;
			if(likeMultipleCount < 0) {
				subject.Dispose();
				return;
			}
			Framework.Core.I.App.api.DebugLikeAdd(Framework.Core.I.App.user.id, likeCalcTime, (result) => {
				subject.OnNext(UniRx.Unit.Default);
			});
		});
		// The subscription is set up before this first request, so its callback always has a
		// subscriber when it calls OnNext.
		Framework.Core.I.App.api.DebugLikeAdd(Framework.Core.I.App.user.id, likeCalcTime, (result) => {
			subject.OnNext(UniRx.Unit.Default);
		});
	}

	public event SROptionsPropertyChanged PropertyChanged;

	/// <summary>
	/// Raises PropertyChanged with this instance and the given name. The null check skips raising
	/// when nothing has subscribed.
	/// </summary>
	public void OnPropertyChanged(string propertyName) {
		if(PropertyChanged != null) {
			PropertyChanged(this, propertyName);
		}
	}
	
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class NumberRangeAttribute : Attribute {
		public readonly double Max;
		public readonly double Min;

		public NumberRangeAttribute(double min, double max) {
			Min = min;
			Max = max;
		}
	}

	[AttributeUsage(AttributeTargets.Property)]
	public sealed class IncrementAttribute : Attribute {
		public readonly double Increment;

		public IncrementAttribute(double increment) {
			Increment = increment;
		}
	}

	///<summary>Specifies the priority of display for properties and methods.</summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
	public sealed class SortAttribute : Attribute {
		public readonly int SortPriority;

		public SortAttribute(int priority) {
			SortPriority = priority;
		}
	}
	
	/// <summary>
	/// The DisplayNameAttribute entries throughout this file use this nested class, which stores
	/// the label text as given.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
	public sealed class DisplayNameAttribute : Attribute {
		public readonly string Name;

		public DisplayNameAttribute(string name) {
			Name = name;
		}
	}
}
