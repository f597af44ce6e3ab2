/*
 * Acts as the app-wide hub of a Unity game. A single AppMain component registers itself in
 * Core.I.App during Awake, loads preferences, master tables and the saved user, and selects the
 * server host; after that, each frame it regenerates keys over time and spawns tap effects. Scene
 * changes pass through OnBeforeSceneEnd, OnPreSceneStart and OnSceneStart, which save the user,
 * fetch server state ahead of time and rebind the header, footer and effect view. Every local
 * notification goes through one filter, which stores the request in Preferences so it can later be
 * cancelled or restored. The nested Api class sends each server call through Connect; Connect adds
 * credentials, shows the loading overlay and handles fatal error codes itself, and most calls then
 * copy the reply's currency values into User and refresh the header.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using Cymemex.Framework;
using Cymemex.Plugin;
using App;
using App.System;
using App.UI;
using App.Entity;
using App.Api;
using DG.Tweening;
using System.Text;
using UniRx;
using UniRx.Diagnostics;
using MiniJSON;
using MiniJson = MiniJSON.Json;
using App.SpriteStudioUtil;


public partial class AppMain : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// References assigned in the Inspector; the fields marked public are also read by other code
    /// through Core.I.App, for example dialogManager and assetBundleController.
    /// </summary>
    [Header("Private Reference")]
    [SerializeField]
    private UI_DialogOk okDialog;
    [SerializeField]
    private UI_DialogYesNo yesNoDialog;
    /// <summary>
    /// Prefab that ShowLoading spawns as the connecting overlay. Its name is also the key used to
    /// find and destroy the instance, which is why the spawned copy is renamed to match.
    /// </summary>
    [SerializeField]
    private GameObject uiConnectingPrefab;
    /// <summary>
    /// Effect prefab that Update plays at each new touch, but only while ShowTapEffect is true and
    /// a scene effect view exists.
    /// </summary>
    [SerializeField]
    private Script_SpriteStudio_ControlPrefab tapAnime;
    public DialogManager dialogManager;
    [SerializeField]
    private LoadingManager loadingManager;
    public AssetBundleController assetBundleController;
    public WebViewController webViewController;
    public Cymemex.Plugin.InAppPurchaseManager iAPManager;
    /// <summary>
    /// hasVip.Value from this controller halves the key regeneration interval in GetKeyTime and the
    /// stroke notification delay. Update rewrites it from the server's expiry check after keys are
    /// added.
    /// </summary>
    public IAPController iAPController;
    public AuMarketHelper auMarketHelper;
    public TapjoyManager tapjoyManager;
    public VideoAdManager videoAdManager;

    /// <summary>
    /// Serialized so the loaded User appears in the Inspector. LoadUser, LoadUser(json) and
    /// InitUser replace it through the private setter, and Api reads it through a property on every
    /// access, so a replacement takes effect for the next request at once.
    /// </summary>
    [SerializeField]
    private User _user;

    public User user
    {
        get { return _user; }
        private set { _user = value; }
    }

    /// <summary>
    /// Master tables built in Awake. Api.GetMasterData, GetInfoData, GetGiftData, Login and the
    /// gift helpers later replace individual tables.
    /// </summary>
    public Master master { get; private set; }

    /// <summary>
    /// Created in Awake before SetServerType runs, because SetServerType writes api.BaseUrl.
    /// </summary>
    public Api api { get; private set; }

    public Preferences pref { get; private set; }

    /// <summary>
    /// Name of the host preset chosen by the most recent SetServerType call.
    /// </summary>
    public string ServerType { get; private set; }

    /// <summary>
    /// Session state that is not written with User: login flags, bonus ids, subscription lists,
    /// pack purchase counts and social data fetched by Api.
    /// </summary>
    public UserTemporary userTemporary { get; set; }
    public AppState appState { get; set; }

    public UI_Header uiHeader { get; set; }
    public UI_Footer uiFooter { get; set; }

    public Vector2 roomPos { get; set; }

    public int selectedIndex { get; set; }
    public int currentIndex { get; set; }
    /// <summary>
    /// Transaction id shared across calls. DrawGacha, GachaRates and StartCleaning each replace it
    /// with a new GUID, while GetUnFinishedGacha, FinishGacha and FinishCleaning send whatever
    /// value it holds. A start and its finish therefore must not be separated by another call that
    /// replaces it.
    /// </summary>
    public string currentTid { get; set; }

    /// <summary>
    /// Last id passed to PlayBgm. It is set before the clip finishes loading, so a repeat call with
    /// the same id during the load is ignored.
    /// </summary>
    public int currentBgmId { get; set; }
    /// <summary>
    /// Text for the maintenance scene. Connect fills it with a default message when it gets
    /// MaintenanceError, and the server's "message" field replaces that default when present.
    /// </summary>
    public string textMaintenance { get; set; }

    /// <summary>
    /// Draw manager for SpriteStudio effects, found by OnSceneStart. It is null in scenes without
    /// the effect system, and then Update skips tap effects.
    /// </summary>
    public Script_SpriteStudio_ManagerDraw SsEffectView { get; set; }

    public bool ShowTapEffect { get; set; }
    /// <summary>
    /// Multiplier applied to touch world positions before an effect spawns. It is 1 unless Awake
    /// detects one of the flagged screen shapes.
    /// </summary>
    private float tapAnimePositionMultiple = 1;

    /// <summary>
    /// Reference count for ShowLoading. The overlay exists while this count is above zero.
    /// </summary>
    private int loadingCount { get; set; }

    /// <summary>
    /// Update regenerates keys only while user.Key is below this value, and adds at most this many
    /// keys in one pass.
    /// </summary>
    public static readonly int KeyMax = 3;
    /// <summary>
    /// 180 days, written as a TimeSpan of days, hours, minutes and seconds.
    /// </summary>
    public static readonly TimeSpan DiaExpireTime = new TimeSpan(180, 0, 0, 0);
    public static readonly int ThresoldHour = 0;
    public static readonly int ThresoldMinute = 0;

    public static readonly int SnsPostCoin = 100;

    public static readonly TimeSpan TimeUpTime = new TimeSpan(10, 0, 0);
    public static readonly int HeartLevelDefault = 0;
    /// <summary>
    /// Heart levels run from HeartLevelDefault, which is 0, to this maximum of 4, giving five
    /// steps.
    /// </summary>
    public static readonly int HeartLevelMax = 4;
    public static readonly int ToyItemMax = 3;
    public static readonly int PresentItemMax = 99;
    public static readonly int PuzzlePresentItemMax = 99;
    public static readonly int InteriorItemMax = 99;
    public static readonly int SnackItemMax = 999999;
    public static readonly int GiftItemMax = 50;
    public static readonly int KeepPresentMax = 10;
    /// <summary>
    /// CheckKeepBoxPresent moves a keep-box item to the trash box once one hour has passed since
    /// its keepDate, and stamps its trashDate as keepDate plus this hour.
    /// </summary>
    public static readonly TimeSpan TrashBoxMoveTime = new TimeSpan(1, 0, 0);
    /// <summary>
    /// CheckTrashBoxPresent removes trash-box items 24 hours after their trashDate. An item kept at
    /// 10:00 therefore moves to the trash at 11:00 and disappears after 11:00 the next day.
    /// </summary>
    public static readonly TimeSpan TrashBoxDelTime = new TimeSpan(24, 0, 0);
    public static readonly int TrashBoxOpenDia = 10;
    public static readonly int KeyGetFromDia = 5;

    public static readonly float DiaValue = 1.7f;

    /// <summary>
    /// FinishSnsPost sends the numeric value of this enum as the category field, so these numbers
    /// must match the server.
    /// </summary>
    public enum SnsCategory
    {
        None = 0,
        Line = 1,
        Twitter = 2,
        RankingTwitter = 3,
    }

    /// <summary>
    /// AddMissionCount compares these values with DailyMission.type from the master table, so each
    /// number must equal the matching type column.
    /// </summary>
    public enum MissionType
    {
        None = 0,
        ShopBuy = 1,
        PresentKuma = 2,
        CleaningGetCoin = 3,
        CleaningGetDia = 4,
        CleaningDone = 5,
        StrokeKuma = 6,
        StrokeKokuma = 7,
        StrokeTori = 8,
        PresentKokuma = 9,
        PresentTori = 10,
        PresentAny = 11,
        RoomRate = 12,
    }

    /// <summary>
    /// Keys into pref.LocalNotification, which SetLocalNotification checks before scheduling.
    /// Start-dash and comeback reminders are gated by the LastAccess toggle; the StartDashBonus key
    /// is not read by the filter.
    /// </summary>
    public class LocalNotificationType
    {
        public static readonly int Stroke = 1;
        public static readonly int HeartDecrease = 2;
        public static readonly int LastAccess = 3;
        public static readonly int StartDashBonus = 4;
    }

    /// <summary>
    /// Ids passed to the OS notification calls and used as keys in the stored notification data, so
    /// each value must stay unique. SetLocalNotification groups them in threes to choose which
    /// toggle applies.
    /// </summary>
    public class LocalNotificationId
    {
        public static readonly int KumaStroke = 1;
        public static readonly int KokumaStroke = 2;
        public static readonly int ToriStroke = 3;
        public static readonly int KumaPresent = 4;
        public static readonly int KokumaPresent = 5;
        public static readonly int ToriPresent = 6;
        public static readonly int PresentForTrash = 7;
        public static readonly int LastAccess24Hour = 8;
        public static readonly int LastAccess48Hour = 9;
        public static readonly int LastAccess72Hour = 10;
        public static readonly int KumaHeartDecrease = 11;
        public static readonly int KokumaHeartDecrease = 12;
        public static readonly int ToriHeartDecrease = 13;
        public static readonly int StartDashBonus24Hour = 14;
        public static readonly int StartDashBonus72Hour = 15;
        public static readonly int StartDashBonus168Hour = 16;
        public static readonly int ComebackBonus24Hour = 17;
        public static readonly int ComebackBonus72Hour = 18;
        public static readonly int ComebackBonus168Hour = 19;
    }

    /// <summary>
    /// Ids passed to PlayBgm and then to LoadBgm. Home and Gallery share id 3, so moving between
    /// those screens keeps the current track playing.
    /// </summary>
    public class Bgm
    {
        public static readonly int Start = 1;
        public static readonly int Gacha = 2;
        public static readonly int Home = 3;
        public static readonly int Gallery = 3;
        public static readonly int Clean = 5;
        public static readonly int Shop = 6;
    }

    /// <summary>
    /// PlaySe casts each value to int and loads the sound asset with that id.
    /// </summary>
    public enum Se
    {
        ButtonTap = 1,
        OpenPopup = 2,
        ButtonCancel = 3,
        SelectPresent = 4,
        TakePresent = 5,
        EventCleaning = 6,
        Countdown = 7,
        GetCoinInCleaning = 8,
        EncounterKuma = 9,
        FinishCleaning = 10,
        Smoke = 11,
        EatSnack = 12,
        Stroke = 13,
        HeartLevelUp = 14,
        Congratulations = 15,
        Hanko = 16,
    }

    public static readonly string NAME_COIN = "コイン";
    public static readonly string NAME_DIA = "ダイヤ";
    public static readonly string NAME_KEY = "カギ";
    public static readonly string NAME_GACHA_TICKET = "ガチャチケット";
    public static readonly string NAME_RIRAKKUMA = "リラックマ";
    public static readonly string NAME_KORIRAKKUMA = "コリラックマ";
    public static readonly string NAME_KIIROITORI = "キイロイトリ";

    /// <summary>
    /// Time needed to regenerate one key: 30 minutes while VIP is active, otherwise one hour. It is
    /// recomputed on every read, so a VIP change affects the very next Update.
    /// </summary>
    public TimeSpan GetKeyTime
    {
        get
		{
            if (iAPController.hasVip.Value)
            {
                return new TimeSpan(0, 30, 0);
            }
            return new TimeSpan(1, 0, 0);
		}
    }

    /// <summary>
    /// Bit flags that combine with |; for example, Kuma | Tori is 0x05.
    /// </summary>
    [Flags]
    public enum CharaAttr
    {
        None = 0x00000000,
        Kuma = 0x00000001,
        Kokuma = 0x00000002,
        Tori = 0x00000004,
        Special = 0x00000008,
        Unknown = 0x00000010,
        SpecialPresent = 0x00000020,
    }

    /// <summary>
    /// Chooses which of the three per-character notification ids the Set, Cancel, Reset and Restore
    /// helpers use. Any other value matches no case in those switches, so nothing happens.
    /// </summary>
    public enum CharacterIndex
    {
        Kuma = 0,
        Kokuma = 1,
        Tori = 2,
    }

    // アイテムの種類
    public enum RewardCategory
    {
        // なし
        None = 0,
        // コイン
        Coin = 1,
        // ダイヤ
        Dia = 2,
        // カギ
        Key = 3,
        // おもちゃ
        Toy = 4,
        // プレゼント
        Present = 5,
        // おやつ
        Snack = 6,
        // 有料ダイヤ
        PaidDia = 7,
        // パズルプレゼント
        PuzzlePresent = 8,
        // インテリア
        Interior = 9,
        // ガチャチケット
        GachaTicket = 10,
    }

    // プレゼント獲得状態
    [Flags]
    public enum PresentGetState
    {
        // 獲得していない
        None = 0,

        // 取得した
        NewGet = 1,

        // ギャラリーが完成した
        GalleryComplete = 2,

        // 部屋レベルアップした
        RoomLevelUp = 4,

        // コイン交換した
        CoinExchange = 8,
    }

    // カテゴリ指定
    public enum ItemSortType
    {
        None = 0,

        // 古い順
        Old = 1,

        // 新しい順
        New = 2,

        // シーズン順
        Theme = 3,
    }

    /// <summary>
    /// Held in appState and set to Normal in Awake. The other values name the path that led to the
    /// current placement, draw or level-up.
    /// </summary>
    public enum AppState
    {
        // 通常状態
        Normal = 0,

        // チュートリアルが終了したとき
        TutorialFinish = 1,

        // ストックから置いたとき
        PutToyFromStock = 2,

        // ストアから置いたとき
        PutToyFromShop = 3,

        // ストックから置いたとき
        PutPresentFromStock = 4,

        // ストアから置いたとき
        PutPresentFromShop = 5,

        // プレゼントが欲しくなったとき
        PutPresentFromPresent = 6,

        // プレゼントが欲しくなったとき(プレゼントボックス)
        PutPresentFromPresentFromTrashBox = 7,

        // ホーム画面でガチャ
        DrawPresentFromHome = 8,

        // ホーム画面で開封
        OpenPresentFromHome = 9,

        // プレゼントボックスで開封
        OpenPresentFromTrashBox = 10,

        // レベルアップとプレゼントが欲しくなったとき
        RoomLevelupAndPutPresentFromPresent = 11,

        // レベルアップとプレゼントが欲しくなったとき(プレゼントボックス)
        RoomLevelupAndPutPresentFromPresentFromTrashBox = 12,

        // プレゼントが欲しくなったとき
        RoomLevelupFromPresent = 13,

        // プレゼントが欲しくなったとき(プレゼントボックス)
        RoomLevelupFromPresentFromTrashBox = 14,

        // プレゼントからの処分
        TrashBoxFromPresent = 15,

        // プレゼントボックスへしまう
        PutKeepBoxFromPresent = 16,

        // ごみ箱へ置く
        PutTrashBoxFromPresent = 17,

        // ストアから置いたとき
        PutInteriorFromShop = 18,

        // ストックから置いたとき
        PutInteriorFromStock = 19,

        // ストックから置いたとき
        PutPuzzlePresentFromStock = 20,
        
        // 部屋ショップ
        ChangeNormalShop = 21,

        // インテリアショップ
        ChangeInteriorShop = 22,
    }

    public enum PlayAreaState
    {
        // 未表示
        None = 0,

        // 開始前状態
        BeforePlay = 1,

        // タップ待ち
        StrokeWait = 2,

        // タップ中
        Stroke = 3,

        // 時間切れ
        StrokeTimeUp = 4,

        // タップ時間切れ後のお菓子
        StrokeTimeUpSnacked = 5,

        // プレゼント
        PresentWait = 6,

        // プレゼント中
        Present = 7,

        // プレゼント時間切れ
        PresentTimeUp = 8,

        // プレゼント時間切れ後のお菓子
        PresentTimeUpSnacked = 9,
    }

    /// <summary>
    /// The order of steps matters. Core.I.App is set first so other components can reach this
    /// instance, pref exists before SetLastAccessLocalNotification reads it, and api exists before
    /// SetServerType writes its BaseUrl. The notification call runs before LoadUser; this works
    /// because the last-access branch of SetLocalNotification never reads user.
    /// </summary>
    private void Awake()
    {
        Core.I.App = this;

        pref = new Preferences();
        userTemporary = new UserTemporary();

        // Starts DOTween with tween recycling off and logging limited to errors.
        DOTween.Init(false, true, LogBehaviour.ErrorsOnly);

        // With multi-touch off, the UI and the tap effect see at most one touch at a time.
        Input.multiTouchEnabled = false;

        // Clears the app badge and schedules the 24, 48 and 72 hour return reminders, counted from
        // this launch.
        LocalNotification.ClearBadge();
        SetLastAccessLocalNotification();

        KPIManager.Initialize();
        videoAdManager.Initialize();

        api = new Api(this);

        // Each call replaces the host selection and the URLs, so the second call decides which
        // host is used.
        SetServerType(HostSettings.Names.Stg6);
        SetServerType(HostSettings.Names.Prod);

        userTemporary.titleLogin = false;
        userTemporary.topicInfoIds = string.Empty;
        // These fields start empty for the session. packBuyList and subscription need fresh
        // instances because Api callbacks add entries to them.
        userTemporary.packBuyList = new Dictionary<int, int>();
        userTemporary.subscription = new UserTemporary.Subscription();

        master = new Master();

        // Master loading: a version change clears the cache first. If the cached objects fail to
        // load, the cache is cleared again and rebuilt from JSON with true, and
        // initWithJsonFile(false) then runs in every case.
        master.CleanCacheIfVersionUp();

        // マスターの読み込み
        if (!master.initWithObject())
        {
            master.CleanCache();
            master.initWithJsonFile(true);
        }

        master.initWithJsonFile(false);

        // The user must be loaded here, because the log line that follows reads user.id.
        LoadUser();        

        Debug.Log("UserID: " + user.id);

        appState = AppState.Normal;
        ShowTapEffect = true;
        currentTid = string.Empty;

        // On devices flagged as IsX or IsAcpectDouble the effect camera uses a different size, so
        // touch positions are multiplied by the same scale before effects spawn.
        if (IOSDevice.IsX || AndroidDevice.IsAcpectDouble)
        {
            tapAnimePositionMultiple = SSCameraSizeManager.Scale;
        }
    }

    private void Start()
    {
        // Applies the saved BGM and SE on/off settings before any sound plays.
        Core.I.Bgm.Mute(!pref.Bgm);
        Core.I.Se.Mute(!pref.Se);

        // Routes messages from the web view to webViewCallback, which parses them as
        // "Prefix#Value".
        webViewController.Callback = webViewCallback;

        // Finds the header and footer if the first scene already has them; Update keeps retrying
        // while either one is missing.
        UpdateHeader();

        SetRemoteNotification();

#pragma warning disable 0612
        // Local notifications stay disabled while the app is in the foreground. OnApplicationPause
        // turns them on again when the app goes to the background.
        LocalNotification.Disable();
#pragma warning restore 0612
    }

    private void Update()
    {
        // Does nothing until a session string exists, because key regeneration and the header both
        // depend on a logged-in user.
        if (user == null || user.session.Length == 0)
        {
            return;
        }

        if (uiHeader == null || uiFooter == null)
        {
            UpdateHeader();
        }

        // Offline key regeneration. Keys are added only while the count is below KeyMax, and only
        // when more than one full GetKeyTime interval has passed since LastGetKeyTime.
        if (user.Key < KeyMax)
        {
            TimeSpan span = DateTime.Now - user.LastGetKeyTime;

            if (span > GetKeyTime)
            {
                int value = 0;

                // Counts whole intervals, capped at KeyMax. With a one-hour interval and a span of
                // 2h30m, the loop runs twice and ends with span at 30 minutes and value at 2. A
                // span of exactly one interval does not count, because the test is strictly
                // greater.
                for (; value < AppMain.KeyMax && span > GetKeyTime; span -= GetKeyTime, value++) ;

                Debug.Log("カギが" + value + "増えました");

                user.Key += value;
                UpdateHeader();

                if (value > 0)
                {
                    // Moves LastGetKeyTime back by the leftover minutes so partial progress is
                    // kept. A leftover of 30 minutes sets it to now minus 30 minutes, so the next
                    // key arrives 30 minutes later. The leftover is cut to whole minutes.
                    user.LastGetKeyTime = DateTime.Now - new TimeSpan(0, (int)(span.TotalMinutes % GetKeyTime.TotalMinutes), 0);

                    Debug.Log("AppMain Update GetKeyTime " + GetKeyTime);
                    Debug.Log("AppMain Update user.LastGetKeyTime" + user.LastGetKeyTime);

                    // After a one-second delay tied to this component's lifetime, the VIP status
                    // is refreshed from the server and the key count is requested through
                    // api.GetKey, so the server's value follows the local increment.
                    Observable.Return(1).Delay(TimeSpan.FromSeconds(1.0f))
                              .Subscribe(_ =>
                    {

                        api.VipExpireDateCheckForMySQL((_1, isExpire, _2) =>
                                                       {
                            // hasVip becomes the opposite of the server's expire flag. If the
                            // reply has no expire key, VipExpireDateCheckForMySQL never calls back
                            // and hasVip keeps its current value.
                            iAPController.hasVip.Value = !isExpire;

                            Debug.Log("AppMain update hasVip " + iAPController.hasVip.Value);
                        });
                        
                        api.GetKey((result) =>
                        {
                            Debug.Log("AppMain Update api.GetKey user.LastGetKeyTime" + user.LastGetKeyTime);
                        });
                    }).AddTo(this);
                }
            }
        }

        // Spawns the tap effect once per touch-began event. No effect appears in scenes without an
        // effect view or while ShowTapEffect is false.
        if (SsEffectView != null && ShowTapEffect)
        {
            TouchUtil.TouchInfo info = TouchUtil.GetTouch();
            if (info == TouchUtil.TouchInfo.TouchBegan)
            {
                // Animation 0 of the tap prefab plays at the touch position, mapped to world space
                // through the main camera and scaled for flagged devices.
                PlayEffect(tapAnime, TouchUtil.GetTouchWorldPosition(Camera.main) * tapAnimePositionMultiple, 0);
            }
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // pauseStatus is true when the app goes to the background and false when it returns.
        Debug.Log("OnApplicationPause: " + pauseStatus);

        if (pauseStatus)
        {
            // Going to the background turns OS notifications on, so reminders scheduled during
            // play can fire.
            LocalNotification.Enable();
        }
        else
        {
#pragma warning disable 0612
            LocalNotification.Disable();
#pragma warning restore 0612

            // Startup, title, maintenance, debug and tutorial-movie scenes skip the re-login. In
            // every other scene, returning to the app renews the session through api.Login.
            if (Core.I.CurrentSceneName != "Invoke" &&
                Core.I.CurrentSceneName != "Splash" &&
                Core.I.CurrentSceneName != "Title" &&
                Core.I.CurrentSceneName != "Maintenance" &&
                Core.I.CurrentSceneName != "Develop" &&
                Core.I.CurrentSceneName != "DebugImageTest" &&
                Core.I.CurrentSceneName != "DebugSoundTest" &&
                Core.I.CurrentSceneName != "TutorialMovie")
            {
                api.Login(code =>
                {
                    // Connect has already shown its own dialog for fatal codes, so this dialog
                    // covers nonzero codes that still reach the callback, and it then sends the
                    // player back to the Invoke scene.
                    if (code != 0)
                    {
                        Core.I.App.dialogManager.OpenOkDialog("エラーが発生しました。(" + code + ")\nタイトルに戻ります。", (resultDlg) =>
                        {
                            Core.I.ResetScene("Invoke", false);
                        });
                    }
                });
            }
        }
    }

    /// <summary>
    /// Discards cached master data and rebuilds it from JSON, the same fallback path that Awake
    /// uses when the cached objects fail to load.
    /// </summary>
    public void CleanMasterData()
    {
        master.CleanCache();
        master.initWithJsonFile(true);
    }

    public void PlayBgm(int bgmId, bool force = false)
    {
        // Restarts only when the id changes or force is true. Calling PlayBgm(Home) on the Gallery
        // screen therefore keeps the music playing, because both ids are 3.
        if (currentBgmId != bgmId || force)
        {
            Core.I.Bgm.Stop();

            // Set before the asynchronous load, so a second call with the same id while loading
            // returns early instead of starting another load.
            currentBgmId = bgmId;

            Core.I.App.assetBundleController.LoadBgm(bgmId, clip =>
            {
                Core.I.Bgm.Play(clip);
            });
        }
    }

    public void PlaySe(Se seId)
    {
        // No deduplication here: every call starts its own asset load and plays the clip once it
        // is ready.
        Core.I.App.assetBundleController.LoadSe((int)seId, clip =>
        {
            Core.I.Se.Play(clip);
        });
    }

    public void OnBeforeSceneEnd(string sceneName)
    {
        // Checks the scene being left, read from Core.I.CurrentSceneName, not the sceneName
        // argument. Leaving Home clears the title-login flag and the topic ids that Login set on
        // the title screen.
        if (Core.I.CurrentSceneName == "Home")
        {
            Core.I.App.userTemporary.titleLogin = false;
            Core.I.App.userTemporary.topicInfoIds = string.Empty;
        }

        if (Core.I.CurrentSceneName == "VisitingFriend")
        {
            // Leaving the friend-visit scene resets the flag that marks the player as visiting.
            Debug.Log("no longer visiting");
            userTemporary.isVisiting = false;
        }
    }

    public IEnumerator OnPreSceneStart(string sceneName)
    {
        Debug.Log("OnPreSceneStart");

        // Writes the user to storage on every scene change, except from the early scenes where the
        // user may not be set up yet.
        if (Core.I.CurrentSceneName != "Invoke" &&
            Core.I.CurrentSceneName != "Splash" &&
            Core.I.CurrentSceneName != "Title" &&
            Core.I.CurrentSceneName != "Maintenance" &&
            Core.I.CurrentSceneName != "Develop" &&
            Core.I.CurrentSceneName != "TutorialMovie")
        {
            user.Save();
        }

        // Releases all asset bundles before the next scene loads, passing false as the unload
        // flag.
        Core.I.assetBundleManager.UnloadAllAssetBundle(false);

        // 終了していないガチャの取得
        if (sceneName == "Gacha")
        {
            // Before the gacha scene opens, any stale result is cleared and the server is asked
            // for an unfinished draw tied to currentTid. A list is stored only when complete is
            // true, and GetUnFinishedGacha passes null when no draw is pending.
            GachaController.unFinishedGacha = null;
            bool getUnFinishedGachaFinished = false;
            Core.I.App.api.GetUnFinishedGacha((complete, list) =>
            {
                if (complete)
                {
                    // 終了していないガチャが見つかった場合
                    GachaController.unFinishedGacha = list;
                }

                getUnFinishedGachaFinished = true;
            });

            // The wait ends only after the callback sets the flag. On fatal codes Connect does not
            // call back, so the coroutine stays here while Connect's dialog resets the scene.
            yield return new WaitWhile(() => getUnFinishedGachaFinished == false);
        }

        // Moving from the title to Home first pulls coin, key and dia from the server. The logs
        // show the locally saved values before the request and the server values after it.
        if (Core.I.CurrentSceneName == "Title" && sceneName == "Home")
        {
            Debug.Log("AppMain.OnPreSceneStart coin of local save data: "
                       + Core.I.App.user.Coin
                       + " key: " + Core.I.App.user.Key
                       + " dia: " + Core.I.App.user.Dia);
            
            bool finished = false;
            Core.I.App.api.GetUserCurrencies((result) =>
            {
                Debug.Log("AppMain.OnPreSceneStart get remote coin: "
                           + Core.I.App.user.Coin
                           + " key: " + Core.I.App.user.Key
                           + " dia: " + Core.I.App.user.Dia
                           + " result: " + result);
                finished = true;
            });

            yield return new WaitWhile(() =>
            {
                return finished == false;
            });
        }

        // Scene loading itself runs only after the server state above has arrived.
        yield return loadingManager.Loading(sceneName);

        yield break;
    }

    public IEnumerator OnSceneStart(string sceneName)
    {
        Debug.Log("OnSceneStart");

        // Clearing both references forces UpdateHeader to search the new scene's UI object,
        // instead of keeping references into the scene that was just unloaded.
        uiHeader = null;
        uiFooter = null;
        UpdateHeader();

        // リラックマ特有のSSEffectシステム用処理 Gameオブジェクト名が前提
        GameObject ssEffect = GameObject.Find("SSEffectSystem/View");
        // Finds the effect draw manager by the fixed path SSEffectSystem/View. Scenes without that
        // object get null, which turns off tap effects and leaves PlayEffect instances without a
        // draw manager.
        if (ssEffect != null) SsEffectView = ssEffect.GetComponent<Script_SpriteStudio_ManagerDraw>();
        else SsEffectView = null;

        yield break;
    }

    #region EventSystems.IPointerDownHandler/IPointerUpHandler

    public void OnPointerDown(PointerEventData eventData)
    {
        // Both pointer handlers only write to the log.
        Debug.Log("AppMain::OnPointerDown");
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Debug.Log("AppMain::OnPointerUp");
    }

    #endregion

    public void SetServerType(string typeName)
    {
        // Selects a host preset by name and copies its API and asset bundle URLs. Every request
        // builds its URL from api.BaseUrl at call time, so a change affects only later calls.
        Debug.Log("AppMain.SetServerType: " + typeName);

        ServerType = typeName;
        HostSettings.Select(typeName);

        api.BaseUrl = HostSettings.Current.ApiUrl;
        AssetBundleManagerEx.AssetPath.BaseUrl = HostSettings.Current.AssetBundleUrl;

        Debug.Log("AppMain.SetServerType: BaseUrl = " + api.BaseUrl);
    }

    public UI_DialogOk OpenOkDialog(Action<UI_Dialog> onOk = null)
    {
        // These dialog helpers pass straight through to dialogManager and return the dialog it
        // opens.
        return dialogManager.OpenOkDialog(onOk);
    }

    public UI_DialogYesNo OpenYesNoDialog(Action onYes, Action onNo = null)
    {
        return dialogManager.OpenYesNoDialog(onYes, onNo);
    }

    public UI_DialogYesNo OpenYesNoDialog(string text, Action onYes, Action onNo = null)
    {
        return dialogManager.OpenYesNoDialog(text, onYes, onNo);
    }

    public T OpenDialog<T>(T prefab, bool playSE = true) where T : UI_Dialog
    {
        // Generic pass-through; playSE defaults to true, as in dialogManager.OpenDialog.
        return dialogManager.OpenDialog(prefab, playSE);
    }

    public void ShowHeader(bool isShow)
    {
        // Tries to find the header first. If the scene's UI object has no UI_Header, uiHeader is
        // still null and the SetActive line below throws.
        if (uiHeader == null)
        {
            UpdateHeader();
        }

        uiHeader.gameObject.SetActive(isShow);
    }

    public void ShowFooter(bool isShow)
    {
        // Same lookup for the footer. A scene without a UI_Footer under its UI object makes the
        // next line throw.
        if (uiFooter == null)
        {
            UpdateHeader();
        }

        uiFooter.gameObject.SetActive(isShow);
    }


    public SSOneShot PlayEffect(Script_SpriteStudio_ControlPrefab sp, Vector3 position, int animeNo = 0)
    {
        // Creates a new instance of the prefab each call, binds it to the scene's draw manager and
        // places it. The added SSOneShot plays animation animeNo, and the caller receives it to
        // control or watch the instance.
        Script_SpriteStudio_ControlPrefab ss = Instantiate(sp);
        ss.InstanceManagerDraw = SsEffectView;
        ss.transform.position = position;
        SSOneShot anime = ss.gameObject.AddComponent<SSOneShot>();
        anime.AnimeNo = animeNo;
        return anime;
    }

    private void UpdateHeader()
    {
        // The header and footer are searched for only when their references are null. OnSceneStart
        // clears both, so the search happens once per scene.
        if (uiHeader == null)
        {
            GameObject uiObj = GameObject.Find("UI");
            if (uiObj != null)
            {
                uiHeader = uiObj.GetComponentInChildren<UI_Header>();
            }
        }

        if (uiHeader != null)
        {
            // Copies the current coin, dia and key counts into the header. Every Api call that
            // changes currencies calls this to refresh the display.
            uiHeader.Coin = user.Coin;
            uiHeader.Dia = user.Dia;
            uiHeader.Key = user.Key;
        }

        if (uiFooter == null)
        {
            GameObject uiObj = GameObject.Find("UI");
            if (uiObj != null)
            {
                uiFooter = uiObj.GetComponentInChildren<UI_Footer>();
            }
        }

        if(uiFooter != null)
        {
            // The footer's shop badge follows AppUtil.isShopNewItem each time the header is
            // refreshed.
            uiFooter.ShopNew = AppUtil.isShopNewItem();
        }
    }

    public void ShowLoading(bool bShow)
    {
        // Reference-counted overlay. The first true creates it and each false decreases the count;
        // for example, true, true, false keeps it visible, and the second false removes it.
        Debug.Log("AppMain.ShowLoading:" + bShow + "(" + loadingCount + ")");

        if (bShow)
        {
            if (loadingCount == 0)
            {
                // The overlay renders on UILoadingCamera when that exists, otherwise on UICamera.
                // If neither exists, no overlay is created, but the count still increases.
                GameObject obj = GameObject.Find("UILoadingCamera");
                if (obj == null)
                {
                    obj = GameObject.Find("UICamera");
                }
                if (obj != null)
                {
                    GameObject ui = Instantiate(uiConnectingPrefab);
                    // The instance is renamed to the prefab name so that the GameObject.Find call
                    // in the hide branch can locate it.
                    ui.GetComponent<Canvas>().worldCamera = obj.GetComponent<Camera>();
                    ui.name = uiConnectingPrefab.name;
                }
            }

            loadingCount++;
        }
        else
        {
            // Never goes below zero, so an extra false does nothing harmful, and the next true
            // still creates the overlay.
            if (loadingCount > 0)
            {
                loadingCount--;
            }

            if (loadingCount == 0)
            {
                // Only a count of zero destroys the overlay. This happens when the last nested
                // request has finished.
                GameObject ui = GameObject.Find(uiConnectingPrefab.name);
                if (ui != null)
                {
                    Destroy(ui);
                }
            }
        }
    }

    private void SetLocalNotification(int id, TimeSpan time, string message)
    {
        if (pref != null)
        {
            // The request is stored before any toggle check, so a reminder the player has turned
            // off is still recorded and RestoreLocalNotification can bring it back. When pref is
            // null, nothing is stored and every id is sent.
            pref.SetLocalNotificationData(id, DateTime.Now + time, message);

            if (id == LocalNotificationId.KumaStroke ||
                id == LocalNotificationId.KokumaStroke ||
                id == LocalNotificationId.ToriStroke)
            {
                // The three stroke ids depend on the Stroke toggle.
                if (!pref.LocalNotification[LocalNotificationType.Stroke])
                {
                    return;
                }
            }
            else if (id == LocalNotificationId.KumaHeartDecrease ||
                     id == LocalNotificationId.KokumaHeartDecrease ||
                     id == LocalNotificationId.ToriHeartDecrease)
            {
                // The three heart-decrease ids depend on the HeartDecrease toggle.
                if (!pref.LocalNotification[LocalNotificationType.HeartDecrease])
                {
                    return;
                }
            }
            else if (id == LocalNotificationId.LastAccess24Hour ||
                     id == LocalNotificationId.LastAccess48Hour ||
                     id == LocalNotificationId.LastAccess72Hour)
            {
                // The three last-access ids depend on the LastAccess toggle.
                if (!pref.LocalNotification[LocalNotificationType.LastAccess])
                {
                    return;
                }
            }
            else if (id == LocalNotificationId.StartDashBonus24Hour ||
                     id == LocalNotificationId.StartDashBonus72Hour ||
                     id == LocalNotificationId.StartDashBonus168Hour)
            {
                // Start-dash reminders need the LastAccess toggle and a finished tutorial, and are
                // sent unless QualifiesForComebackBonus is exactly "true". Any other value,
                // including an empty one, lets them through.
                if (!(pref.LocalNotification[LocalNotificationType.LastAccess] &&
                      user.Tutorial == true &&
                      pref.QualifiesForComebackBonus != "true"))
                {
                    return;
                }
            }
            else if (id == LocalNotificationId.ComebackBonus24Hour ||
                     id == LocalNotificationId.ComebackBonus72Hour ||
                     id == LocalNotificationId.ComebackBonus168Hour)
            {
                // Comeback reminders need the same toggle and tutorial state, and are sent unless
                // the flag is exactly "false". A flag of "true" therefore sends comeback reminders
                // and holds back start-dash ones, while other values let both through.
                if (!(pref.LocalNotification[LocalNotificationType.LastAccess] &&
                      user.Tutorial == true &&
                      pref.QualifiesForComebackBonus != "false"))
                {
                    return;
                }
            }
        }

        // Ids outside the five groups, such as the present and trash ids, always reach this call.
        // The title shown is fixed, and message is the body text.
        LocalNotification.SendNotification(id, time, "あつめて！リラックマ", message);
    }

    private void CancelLocalNotification(int id)
    {
        // Cancel removes the stored record as well as the OS notification, so a later Restore for
        // this id finds nothing.
        if (pref != null)
        {
            pref.DeleteLocalNotificationData(id);
        }

        LocalNotification.CancelNotification(id);
    }

    private void ResetLocalNotification(int id)
    {
        // Reset cancels only the OS notification and keeps the stored record, so Restore can
        // schedule it again with the time that remains.
        LocalNotification.CancelNotification(id);
    }

    private void RestoreLocalNotification(int id)
    {
        // Unlike Set and Cancel, this method reads pref without a null check. It re-sends through
        // SetLocalNotification, so the toggles apply again and the record is stored again.
        if (pref.LocalNotificationData.ContainsKey(id))
        {
            Preferences.LocalNotificationDataItem item = pref.LocalNotificationData[id];

            // Only future times are scheduled again. A record stored for 18:00 and restored at
            // 15:00 is scheduled three hours ahead, while a time already past is skipped and left
            // stored.
            if ((item.time - DateTime.Now).TotalMilliseconds > 0)
            {
                SetLocalNotification(id, item.time - DateTime.Now, item.msg);
            }
        }
    }

    public void SetLastAccessLocalNotification()
    {
        // The three delays count from the moment of the call, so calling this at launch pushes all
        // three reminders back to 24, 48 and 72 hours from now.
        SetLocalNotification(LocalNotificationId.LastAccess24Hour, new TimeSpan(24, 0, 0), "リラックマがおへやでゴロゴロしています。一緒にごゆるりしませんか？");
        SetLocalNotification(LocalNotificationId.LastAccess48Hour, new TimeSpan(48, 0, 0), "コリラックマが寂しがっています。おへやに戻りませんか？");
        SetLocalNotification(LocalNotificationId.LastAccess72Hour, new TimeSpan(72, 0, 0), "おへやに戻ってキイロイトリと一緒にそうじをしよう！");
    }

    public void ResetLastAccessLocalNotification()
    {
        // These keep the stored times so that RestoreLastAccessLocalNotification can schedule them
        // again.
        ResetLocalNotification(LocalNotificationId.LastAccess24Hour);
        ResetLocalNotification(LocalNotificationId.LastAccess48Hour);
        ResetLocalNotification(LocalNotificationId.LastAccess72Hour);
    }

    public void RestoreLastAccessLocalNotification()
    {
        RestoreLocalNotification(LocalNotificationId.LastAccess24Hour);
        RestoreLocalNotification(LocalNotificationId.LastAccess48Hour);
        RestoreLocalNotification(LocalNotificationId.LastAccess72Hour);
    }

    public void SetStrokeLocalNotification(CharacterIndex chIdx, TimeSpan time)
    {
        // VIP halves the delay by tick count, so two hours becomes one hour. The halved time is
        // also what gets stored for a later Restore.
        if (iAPController.hasVip.Value) {
            time = new TimeSpan(time.Ticks / 2);
        }

        switch (chIdx)
        {
            case CharacterIndex.Kuma:
                SetLocalNotification(LocalNotificationId.KumaStroke, time, "いまリラックマをなでるとハートが増えるよ！");
                break;

            case CharacterIndex.Kokuma:
                SetLocalNotification(LocalNotificationId.KokumaStroke, time, "いまコリラックマをなでるとハートが増えるよ！");
                break;

            case CharacterIndex.Tori:
                SetLocalNotification(LocalNotificationId.ToriStroke, time, "いまキイロイトリをなでるとハートが増えるよ！");
                break;
        }
    }

    public void CancelStrokeLocalNotification(CharacterIndex chIdx)
    {
        // Cancel drops the stored record, so Restore cannot bring this reminder back. Reset and
        // Restore below keep the record and use it.
        switch (chIdx)
        {
            case CharacterIndex.Kuma:
                CancelLocalNotification(LocalNotificationId.KumaStroke);
                break;

            case CharacterIndex.Kokuma:
                CancelLocalNotification(LocalNotificationId.KokumaStroke);
                break;

            case CharacterIndex.Tori:
                CancelLocalNotification(LocalNotificationId.ToriStroke);
                break;
        }
    }

    public void ResetStrokeLocalNotification(CharacterIndex chIdx)
    {
        switch (chIdx)
        {
            case CharacterIndex.Kuma:
                ResetLocalNotification(LocalNotificationId.KumaStroke);
                break;

            case CharacterIndex.Kokuma:
                ResetLocalNotification(LocalNotificationId.KokumaStroke);
                break;

            case CharacterIndex.Tori:
                ResetLocalNotification(LocalNotificationId.ToriStroke);
                break;
        }
    }

    public void RestoreStrokeLocalNotification(CharacterIndex chIdx)
    {
        switch (chIdx)
        {
            case CharacterIndex.Kuma:
                RestoreLocalNotification(LocalNotificationId.KumaStroke);
                break;

            case CharacterIndex.Kokuma:
                RestoreLocalNotification(LocalNotificationId.KokumaStroke);
                break;

            case CharacterIndex.Tori:
                RestoreLocalNotification(LocalNotificationId.ToriStroke);
                break;
        }
    }

    public void SetPresentGetLocalNotification(CharacterIndex chIdx, TimeSpan time)
    {
        // These ids fall outside every toggle group in SetLocalNotification, so present reminders
        // are scheduled whenever this is called.
        switch (chIdx)
        {
            case CharacterIndex.Kuma:
                SetLocalNotification(LocalNotificationId.KumaPresent, time, "リラックマがプレゼントを持ってきたよ！おへやに戻ろう！");
                break;

            case CharacterIndex.Kokuma:
                SetLocalNotification(LocalNotificationId.KokumaPresent, time, "コリラックマがプレゼントを持ってきたよ！おへやに戻ろう！");
                break;

            case CharacterIndex.Tori:
                SetLocalNotification(LocalNotificationId.ToriPresent, time, "キイロイトリがプレゼントを持ってきたよ！おへやに戻ろう！");
                break;
        }
    }

    public void SetHeartDescreaseLocalNotification(CharacterIndex chIdx, bool isSpecial, TimeSpan time)
    {
        // isSpecial chooses one shared message, but each character keeps its own id, so up to
        // three of these reminders can be pending at once.
        string msg = "みんなのハートが減っちゃったよ。ホットケーキをあげよう！";

        switch (chIdx)
        {
            case CharacterIndex.Kuma:
                SetLocalNotification(LocalNotificationId.KumaHeartDecrease, time, isSpecial ? msg : "リラックマのハートが減っちゃったよ。だんごをあげよう！");
                break;

            case CharacterIndex.Kokuma:
                SetLocalNotification(LocalNotificationId.KokumaHeartDecrease, time, isSpecial ? msg : "コリラックマのハートが減っちゃったよ。さくらんぼをあげよう！");
                break;

            case CharacterIndex.Tori:
                SetLocalNotification(LocalNotificationId.ToriHeartDecrease, time, isSpecial ? msg : "キイロイトリのハートが減っちゃったよ。キャンディをあげよう！");
                break;
        }
    }

    public void CancelHeartDescreaseLocalNotification(CharacterIndex chIdx)
    {
        switch (chIdx)
        {
            case CharacterIndex.Kuma:
                CancelLocalNotification(LocalNotificationId.KumaHeartDecrease);
                break;

            case CharacterIndex.Kokuma:
                CancelLocalNotification(LocalNotificationId.KokumaHeartDecrease);
                break;

            case CharacterIndex.Tori:
                CancelLocalNotification(LocalNotificationId.ToriHeartDecrease);
                break;
        }
    }

    public void ResetHeartDescreaseLocalNotification(CharacterIndex chIdx)
    {
        switch (chIdx)
        {
            case CharacterIndex.Kuma:
                ResetLocalNotification(LocalNotificationId.KumaHeartDecrease);
                break;

            case CharacterIndex.Kokuma:
                ResetLocalNotification(LocalNotificationId.KokumaHeartDecrease);
                break;

            case CharacterIndex.Tori:
                ResetLocalNotification(LocalNotificationId.ToriHeartDecrease);
                break;
        }
    }

    public void RestoreHeartDescreaseLocalNotification(CharacterIndex chIdx)
    {
        switch (chIdx)
        {
            case CharacterIndex.Kuma:
                RestoreLocalNotification(LocalNotificationId.KumaHeartDecrease);
                break;

            case CharacterIndex.Kokuma:
                RestoreLocalNotification(LocalNotificationId.KokumaHeartDecrease);
                break;

            case CharacterIndex.Tori:
                RestoreLocalNotification(LocalNotificationId.ToriHeartDecrease);
                break;
        }
    }

    public void SetPresentForTrashNotification(CharacterIndex chIdx, TimeSpan time)
    {
        // chIdx is not read: every call uses the single PresentForTrash id and fixed text, and no
        // toggle applies to it.
        SetLocalNotification(LocalNotificationId.PresentForTrash, time, "コリラックマにプレゼント箱を隠されちゃいました！おへやを探してみよう！");
    }

    public void SetStartDashBonusNotification()
    {
        // The delays of 23:30, 71:30 and 167:30 fall 30 minutes before full 24, 72 and 168 hours.
        // FinishStartDashBonus calls this again after each claim, so the reminders count from the
        // latest claim.
        SetLocalNotification(LocalNotificationId.StartDashBonus24Hour, new TimeSpan(23, 30, 0), "スタートダッシュボーナス！ログインして豪華なプレゼントをもらいましょう♪");
        SetLocalNotification(LocalNotificationId.StartDashBonus72Hour, new TimeSpan(71, 30, 0), "スタートダッシュボーナス！ログインして豪華なプレゼントをもらいましょう♪");
        SetLocalNotification(LocalNotificationId.StartDashBonus168Hour, new TimeSpan(167, 30, 0), "スタートダッシュボーナス！ログインして豪華なプレゼントをもらいましょう♪");
    }

    public void ResetStartDashBonusNotification()
    {
        ResetLocalNotification(LocalNotificationId.StartDashBonus24Hour);
        ResetLocalNotification(LocalNotificationId.StartDashBonus72Hour);
        ResetLocalNotification(LocalNotificationId.StartDashBonus168Hour);
    }

    public void SetComebackBonusNotification()
    {
        // Uses the same three offsets as the start-dash reminders. The comeback branch of
        // SetLocalNotification decides whether each one is actually sent.
        SetLocalNotification(LocalNotificationId.ComebackBonus24Hour, new TimeSpan(23, 30, 0), "期間限定カムバックボーナス！ログインして豪華なプレゼントをもらいましょう♪");
        SetLocalNotification(LocalNotificationId.ComebackBonus72Hour, new TimeSpan(71, 30, 0), "期間限定カムバックボーナス！ログインして豪華なプレゼントをもらいましょう♪");
        SetLocalNotification(LocalNotificationId.ComebackBonus168Hour, new TimeSpan(167, 30, 0), "期間限定カムバックボーナス！ログインして豪華なプレゼントをもらいましょう♪");
    }

    public void ResetComebackBonusNotification()
    {
        ResetLocalNotification(LocalNotificationId.ComebackBonus24Hour);
        ResetLocalNotification(LocalNotificationId.ComebackBonus72Hour);
        ResetLocalNotification(LocalNotificationId.ComebackBonus168Hour);
    }

    public void LoadUser()
    {
        // Replaces the user with the locally saved data. The Api reads the new instance on its
        // next access.
        user = User.Load();
    }

    public void LoadUser(string json)
    {
        // Replaces the user with one parsed from a JSON string. UserMove and GetUserData use this
        // for the account data returned by the server.
        user = User.Load(json);
    }

    public void SaveUser()
    {
        user.Save();
    }

    public void InitUser()
    {
        // Creates a new User from two empty strings.
        user = new User(string.Empty, string.Empty);
    }

    public void Test()
    {
        float t = Time.realtimeSinceStartup;

        t = Time.realtimeSinceStartup - t;
    }

    public void SetRemoteNotification()
    {
        // Stores OnRegisted as the token callback before registration, so the callback is in place
        // before the call that can supply the token.
        RemoteNotification.onGetToken = OnRegisted;
        RemoteNotification.RegisterForNotifications(true, true, true);
    }

    public void OnRegisted(string device_token)
    {
        // The device token is only written to the log.
        Debug.Log("got device token: " + device_token);
    }

    void webViewCallback(string message)
    {
        // Messages have the form "Prefix#Value", for example "AppTo#Home". The AppTo, BuyTo and
        // Vip prefixes read values[1], so they need the second field.
        string[] values = message.Split('#');

        switch (values[0])
        {
            case "WebTo":
                Application.OpenURL(values[1]);
                break;

            case "AppTo":
                switch (values[1])
                {
                    case "Home":
                        // Each AppTo target changes scene and closes the web view. An unknown
                        // target matches no case, so the web view stays open.
                        Core.I.ChangeScene("Home");
                        Core.I.App.webViewController.Close();
                        break;

                    case "Gacha":
                        Core.I.ChangeScene("Gacha");
                        Core.I.App.webViewController.Close();
                        break;

                    case "Shop":
                        Core.I.ChangeScene("Shop");
                        Core.I.App.webViewController.Close();
                        break;

                    case "StockList":
                        Core.I.ChangeScene("StockList");
                        Core.I.App.webViewController.Close();
                        break;

                    case "Gallery":
                        Core.I.ChangeScene("Gallery");
                        Core.I.App.webViewController.Close();
                        break;
                }
                break;

            case "BuyTo":
                switch (values[1])
                {
                    case "Dia":
                        // Opens the dia purchase flow through the header's button handler, then
                        // closes an open info-detail dialog so the purchase screen is not left
                        // underneath it. Without a header, nothing happens.
                        UI_Header header = FindObjectOfType<UI_Header>();
                        if (header != null)
                        {
                            header.OnButtonGetDiaClick();

                            UI_DialogInfoDetail detail = FindObjectOfType<UI_DialogInfoDetail>();
                            if (detail != null)
                            {
                                detail.OnButtonOkClick();
                            }
                        }
                        break;

                    case "Pack":
                        // Same pattern for packs: the pack shop opens only if a UI_Pack is in the
                        // scene, and the info dialog closes after it.
                        UI_Pack ui_pack = FindObjectOfType<UI_Pack>();
                        if (ui_pack != null)
                        {
                            ui_pack.OnButtonPackShopClick();

                            UI_DialogInfoDetail detail = FindObjectOfType<UI_DialogInfoDetail>();
                            if (detail != null)
                            {
                                detail.OnButtonOkClick();
                            }
                        }
                        break;
                }
                break;

            case "Vip":
                // Vip messages act only when the VIP purchase dialog is open; they forward week,
                // month, description or restore to that dialog's handlers.
                var dialog = FindObjectOfType<UI_DialogVipBuyCheck>();
                if (dialog != null)
                {
                    switch (values[1])
                    {
                        case "week":
                            dialog.OnWeekClick();
                            break;
                        case "month":
                            dialog.OnMonthClick();
                            break;
                        case "description":
                            dialog.OnDescriptionLinkClick();
                            break;
                        case "restore":
                            dialog.OnRestoreClick();
                            break;
                    }
                }
                break;
        }
    }

    #region App.Api

    /// <summary>
    /// API用クラス
    /// </summary>
    public class Api
    {
        /// <summary>
        /// The owning AppMain. Master, UserTemporary and User are read through it on every access,
        /// so a user replaced by LoadUser is the one later calls see.
        /// </summary>
        private AppMain app = null;

        public Api(AppMain app)
        {
            this.app = app;
        }

        /// <summary>
        /// Set by SetServerType. Every endpoint is built as BaseUrl plus a relative "app/....php"
        /// path.
        /// </summary>
        public string BaseUrl { get; set; }

        private Master Master
        {
            get { return app.master; }
        }

        private UserTemporary UserTemporary
        {
            get { return app.userTemporary; }
        }

        private User User
        {
            get { return app.user; }
        }

        /// <summary>
        /// エラーコード用クラス
        /// </summary>
        public class ErrorCode
        {
            /// <summary>
            /// How Connect sorts codes: 0 goes to the caller; 200 to 202 show a dialog and reset to
            /// Invoke; 104, 300, 301 and 302 each have their own handling. Any code from 1001 up,
            /// including 2001, ends in an error dialog and a reset. The rest, such as 100 to 103,
            /// reach the caller as failures.
            /// </summary>
            public const int Success = 0;
            public const int UserNotFoundError = 100;
            public const int NameError = 101;
            public const int NgWordError = 102;
            public const int UserMoveError = 103;
            public const int UserMovedError = 104;
            public const int SessionError = 200;
            public const int SessionExpiredError = 201;
            public const int SessionUnmatchError = 202;
            public const int VersionError = 300;
            public const int MaintenanceError = 301;
            public const int TimeError = 302;
            public const int ArgumentException = 1001;
            public const int UnknownException = 1002;
            public const int InvalidTimeException = 1003;
            public const int InvalidReceiptException = 1004;
            public const int TransactionException = 1005;
            public const int BuyException = 1006;
            public const int BuyExpireError = 2001;
        }

        public class ApiAction
        {
            /// <summary>
            /// Sent as the act field by AddKey, UseKey and UseDia.
            /// </summary>
            public const string StrokeTimeCrunch = "stroke_time_crunch";
            public const string PresentDrawRetry = "present_draw_retry";
            public const string PresentOpenTrash = "present_open_trash";
            public const string KeyAddAd = "key_add_ad";
            public const string KeyAddTimePass = "key_add_time";
            public const string PresentOpen = "present_open";
            public const string PresentOpenKeep = "present_open_keep";
            public const string RoomRanking = "room_ranking";
        }

        /// <summary>
        /// Log channel named "Api". Connect masks session and password values before logging a
        /// reply.
        /// </summary>
        private static UniRx.Diagnostics.Logger logger = new UniRx.Diagnostics.Logger("Api");

        private void Connect(string url, WWWForm form, Action<Dictionary<string, object>> complete)
        {
            // Each request adds one to the loading count, and the response handler removes it.
            // Nested calls therefore keep the overlay until the last one returns.
            app.ShowLoading(true);

            Http client = new Http();

            // ユーザー認証用パラメーター
            form.AddField("id", User.id + string.Empty);
            // Every request carries id and session for authentication, plus the version code and
            // both local and UTC time. Appending string.Empty turns a null id or session into an
            // empty field.
            form.AddField("session", User.session + string.Empty);
            // バージョンコード
            form.AddField("version", Cymemex.Framework.SystemInfo.VersionCode + string.Empty);
            // 時間情報
            form.AddField("time", string.Empty + DateTime.Now);
            // Both times are sent in DateTime's default string form, so their layout follows the
            // device culture.
            form.AddField("utctime", string.Empty + DateTime.UtcNow);

            logger.LogFormat("id= {0}, url = {1}", User.id, url);

            client.Connect(url, form, (complete_www) =>
            {
                // Hides the overlay before any dialog or callback runs, matching the
                // ShowLoading(true) above even when the reply is an error.
                app.ShowLoading(false);

                logger.Log("Connect Result url = " + url);

                // エラーが発生していない場合
                if (complete_www.error == null)
                {
                    Dictionary<string, object> result = Json.Deserialize(complete_www.text) as Dictionary<string, object>;

                    if (result != null && result.ContainsKey("debug_info"))
                    {
                        logger.Log("[debug_info] " + result["debug_info"].ToString());
                    }

                    if (result != null)
                    {
                        foreach (var p in result)
                        {
                            // Logs every top-level key of the reply, replacing session and
                            // password values with asterisks.
                            logger.Log("=== " + p.Key + " " + (p.Key == "session" || p.Key == "password" ? "***" : p.Value));
                        }
                    }

                    // resultがNull、またはコードがない
                    if (result == null || !result.ContainsKey("code"))
                    {
                        // A reply that does not parse to an object, or has no code, counts as a
                        // broken exchange. The caller's callback is not run, and the dialog
                        // returns to Invoke.
                        logger.Log(complete_www.text);
                        app.dialogManager.OpenOkDialog("通信に失敗しました。\nタイトルに戻ります。",
                                                       resultDlg =>
                        {
                            Core.I.ResetScene("Invoke", false);
                        });
                    }
                    else
                    {
                        // The code may arrive as a number or a string; ToString followed by
                        // int.Parse accepts both when the text is numeric.
                        int result_code = int.Parse(result["code"].ToString());
                        
                        // エラーの処理
                        if (result_code == ErrorCode.Success)
                        {
                            // 成功
                            complete(result);
                        }
                        else if (result_code == ErrorCode.SessionError ||
                                 result_code == ErrorCode.SessionExpiredError ||
                                 result_code == ErrorCode.SessionUnmatchError)
                        {
                            // セッションエラー

                            app.dialogManager.OpenOkDialog("セッションが切れました。再度ログインをお願いします。", resultDlg =>
                            {
                                // Session codes end the current flow. The player must log in again
                                // from Invoke, and the caller is never called back.
                                Core.I.ResetScene("Invoke", false);
                            });
                        }
                        else if (result_code == ErrorCode.UserMovedError)
                        {
                            // ユーザー引き継ぎが行われた
                            app.dialogManager.OpenOkDialog("この端末のプレイデータは他の端末に移動しました。\n最初から始める場合は一度アプリを削除して再インストールしてください。", null);
                        }
                        else if (result_code == ErrorCode.MaintenanceError)
                        {
                            // メンテナンス
                            app.textMaintenance = "ただいまメンテナンス中です\n\n\nお時間をあけて再度アクセスを\nお願い致します";
                            // Server text replaces the default maintenance message when present,
                            // then the maintenance scene loads with a full reset.
                            if (result.ContainsKey("message"))
                            {
                                app.textMaintenance = result["message"].ToString();
                            }

                            Core.I.ResetScene("Maintenance", true);
                        }
                        else if (result_code == ErrorCode.VersionError)
                        {
                            // バージョンが異なる
                            logger.Log("バージョンが違います");

                            app.dialogManager.OpenOkDialog("新しいバージョンが出ています\nアプリの更新をお願いします", resultDlg =>
                            {
                                // The dialog sends the player to the store page for an update. The
                                // scene is not reset and the caller is not called back.
                                Application.OpenURL("https://play.google.com/store/apps/details?id=jp.example.atsumete");
                            });
                        }
                        else if (result_code == ErrorCode.TimeError)
                        {
                            // タイムエラー

                            logger.Log("時間がおかしくなっています");

                            app.dialogManager.OpenOkDialog("端末の時間がおかしくなっています\n時間を修正して下さい",
                                                           resultDlg =>
                            {
                                Core.I.ResetScene("Invoke", false);
                            });
                        }
                        else if (result_code >= ErrorCode.ArgumentException)
                        {
                            // Exception-range codes are logged with the server's "line" field when
                            // it exists, then handled as fatal.
                            if (result.ContainsKey("line"))
                            {
                                logger.Log("受取失敗 code=" + result_code + " line=" + result["line"].ToString());
                            }
                            else
                            {
                                logger.Log("受取失敗 code=" + result_code);
                            }

                            app.dialogManager.OpenOkDialog("エラーが発生しました\nタイトルに戻ります\n\n(" + result_code + ")",
                                                           resultDlg =>
                            {
                                Core.I.ResetScene("Invoke", false);
                            });
                        }
                        else
                        {
                            logger.Log("エラー発生 " + result_code);

                            // Codes below 1001 that have no case above still reach the caller. The
                            // wrapper overloads tell them apart from success by their code.
                            complete(result);
                        }
                    }
                }
                else
                {
                    logger.Warning(complete_www.error);
                    // A transport error offers a retry. Yes repeats Connect with the same url,
                    // form and callback, and No returns to Invoke. AutoClose lets the dialog
                    // dismiss itself after a while.
                    UI_DialogYesNo dialog = app.dialogManager.OpenYesNoDialog("通信に失敗しました。\nリトライしますか？",
                                              () =>
                    {
                        Connect(url, form, complete);
                    }, () =>
                    {
                        Core.I.ResetScene("Invoke", false);
                    });
                    // 一定時間で抜けるようにする
                    dialog.AutoClose = true;
                }
            });
        }

        #region Connect' の変更点

        private void Connect(string url, WWWForm form, Action<Dictionary<string, object>, int> Callback)
        {
            // Overload for callers that branch on the code themselves. It runs for success and for
            // every non-fatal code.
            this.Connect(url, form, (result) =>
            {
                Callback(result, result.ToCode());
            });
        }

        private void Connect(string url, WWWForm form, Action<Dictionary<string, object>> Success, Action<int> Fail)
        {
            // Splits the base callback: Success runs only on code 0, and Fail receives any other
            // non-fatal code.
            this.Connect(url, form, (result) =>
            {
                int code = result.ToCode();

                if (code == ErrorCode.Success)
                {
                    Success(result);
                }
                else
                {
                    Fail(code);
                }
            });
        }

        private void Connect(string url, WWWForm form, Action<Dictionary<string, object>, int> Success, Action<int> Fail)
        {
            // Same split, but Success also receives the code, which is always 0 at that point.
            this.Connect(url, form, (result) =>
            {
                int code = result.ToCode();

                if (code == ErrorCode.Success)
                {
                    Success(result, code);
                }
                else
                {
                    Fail(code);
                }
            });
        }

        #endregion

        /// <summary>
        /// ログイン
        /// </summary>
        /// <param name="complete">成功時処理</param>
        public void Login(Action<int> complete)
        {
            // Logs in with the device guid and uploads the whole user as JSON. After the request,
            // subscriptions, the start-dash bonus and the comeback bonuses are fetched in that
            // order, and only then does complete receive the code.
            WWWForm form = new WWWForm();
            form.AddField("guid", User.guid);
            form.AddField("userdata", JsonUtility.ToJson(app.user));

            DateTime now = DateTime.Now;
            // The server's login counter update is requested at most once every five minutes.
            // Calls within that window omit setlogin.
            if (now >= UserTemporary.nextLoginCountUpdate)
            {
                form.AddField("setlogin", "true");
                UserTemporary.nextLoginCountUpdate = now.AddMinutes(5);
            }

            // Captured before the request, but replaced below on success, so this stored value is
            // used only when the login fails.
            DateTime lastLogin = app.pref.LastLogin;
            Debug.Log("lastlogin; " + lastLogin);

            Connect(BaseUrl + "app/login.php", form, (result, code) =>
            {
                if (code == 0)
                {
                    logger.Log("セッションを保存しました");
                    // The new session is stored on the shared User, and all later requests send it
                    // through Connect.
                    User.session = result["session"].ToString();
                    UserTemporary.firstLoginSession = true;

                    Debug.Log("lastlogin: " + app.pref.LastLogin);
                    app.pref.LastLogin = DateTime.Now;
                    Debug.Log("lastlogin2: " + app.pref.LastLogin);

                    KPIManager.SetUserId(User.id);

                    result.HasKeyToInt("loginCount", loginCount =>
                    {
                        UserTemporary.loginCount = loginCount;
                    });

                    result.HasKeyToBool("giftExists", giftExists =>
                    {
                        UserTemporary.giftExists = giftExists;
                    });

                    lastLogin = app.pref.LastLogin;

                    result.HasKeyToString("lastLogin", value =>
                    {
                        // A server-supplied lastLogin replaces that default and is passed to
                        // GetComebackBonuses.
                        lastLogin = DateTime.Parse(value);
                        Debug.Log("s lastlogin: " + value);
                    });

                    result.SetUserTemporaryAdFreeKey();

                    // Only a login from the title scene refreshes notices and topic ids and sets
                    // the flags that OnBeforeSceneEnd later clears when leaving Home.
                    if (Core.I.CurrentSceneName == "Title")
                    {
                        result.HasKeyToString("infos", value =>
                        {
                            Master.infos = Table<Info>.InitWithJsonObject<Info>(value);
                        });

                        result.HasKeyToString("topicInfoIds", value =>
                        {
                            UserTemporary.topicInfoIds = value;
                        });

                        UserTemporary.titleLogin = true;
                        UserTemporary.titleSubscriptionRebuy = true;

                        DateTime now_date = DateTime.Now;
                        DateTime pref_date = now_date.Date;

                        // On the first title login of a calendar day, the list of notices already
                        // opened is reset to empty. Later logins that day keep it.
                        if (pref_date.CompareTo(app.pref.LoginInfoTime.Date) != 0)
                        {
                            AppUtil.PutNoInfoDetailList(new List<int>());
                        }

                        app.pref.LoginInfoTime = DateTime.Now;
                    }

                    // Defaults to 0 when the reply has no loginBonusItemId, which FinishLoginBonus
                    // also uses to mark the bonus as claimed.
                    UserTemporary.loginBonusItemId = result.HasKeyToInt("loginBonusItemId", 0); ;
                    logger.Log("UserTemporary.loginBonusItemId=" + UserTemporary.loginBonusItemId);
                }

                // The bonus chain runs even when the login code is nonzero, and each step
                // continues after its own failure. complete therefore always gets the login code
                // unless Connect stops on a fatal code.
                GetSubscriptions(() =>
                {
                    GetStartDashBonus(() =>
                    {
                        GetComebackBonuses(lastLogin, () => {
                            complete(code);
                        });
                    });
                });
            });
        }

        /// <summary>
        /// スタートダッシュボーナス受け取り
        /// </summary>
        /// <param name="complete">成功時処理</param>
        public void GetStartDashBonus(Action complete)
        {
            // Only an exact "true" in preferences queries the server. Otherwise the chain moves on
            // at once.
            if (Core.I.App.pref.QualifiesForStartDashBonus == "true")
            {
                WWWForm form = new WWWForm();

                // ユーザーID。
                form.AddField("userId", "" + User.id);

                // デバッグ購読受け取り可能状態
                if (app.pref.DebugSubscriptionCanReceive)
                {
                    // The debug flag lets the server treat the bonus as claimable and is sent only
                    // when the debug preference is set.
                    form.AddField("debug_can_receive", "true");
                }

                Connect(BaseUrl + "app/startdash_bonus_get.php", form ,
                    (result) =>
                {
                    // Captured before the reply updates it, so the log line below shows the
                    // previous id.
                    int currentStartDashBonusId = UserTemporary.startDashBonusId;

                    result.HasKeyToInt("day", (day) => {
                        UserTemporary.startDashBonusId = day;

                    });

                    logger.Log("GetStartDashBonus " + currentStartDashBonusId);
                    complete();
                },
                (code) =>
                {
                        logger.Log("GetStartDashBonus失敗 code=" + code);
                        // Failure still calls complete, so Login's chain continues to the comeback
                        // step.
                        complete();
                });
            }
            else
            {
                complete();
            }
        }

        /// <summary>
        /// カムバックボーナスをすべて受け取る
        /// </summary>
        public void GetComebackBonuses(DateTime lastLogin,
                                       Action Finished)
        {
            // Starts the sequential walk at index 0 of the comeback bonus table.
            Debug.Log("cb lastlogin: " + lastLogin);
            GetComebackBonuses(lastLogin, 0, Finished);
        }

        /// <summary>
        /// カムバックボーナスを受け取る
        /// </summary>
        public void GetComebackBonuses(DateTime lastLogin,
                                       int index,
                                       Action Finished)
        {
            Debug.Log("Getting comeback bonuses");

            // One request per master row, each sent only after the previous one succeeds. With
            // three rows and a failure on the second, the third is never requested.
            if (index < Master.comebackBonus.Count)
            {
                GetComebackBonus(lastLogin, Master.comebackBonus.GetByIndex(index).id, (result) =>
                {
                    if (result)
                    {
                        GetComebackBonuses(lastLogin, index + 1, Finished);
                    }
                    else
                    {
                        Finished();
                    }
                });
            }
            else
            {
                Finished();
            }
        }

        /// <summary>
        /// カムバックボーナス受け取り
        /// </summary>
        /// <param name="complete">成功時処理</param>
        public void GetComebackBonus(DateTime lastLogin,
                                     int bonusId,
                                     Action<bool> complete)
        {
            Debug.Log("getting comeback bonus: " + bonusId);

            // An empty user id reports false without a request, which also stops the walk in
            // GetComebackBonuses.
            if (User.id != string.Empty)
            {
                WWWForm form = new WWWForm();

                // ユーザーID。
                form.AddField("userId", "" + User.id);

                // カムバックボーナスID。
                form.AddField("bonusId", string.Empty + bonusId);

                // 最終ログイン日時。
                form.AddField("lastLogin", string.Empty + lastLogin);
 
                // デバッグ購読受け取り可能状態
                if (app.pref.DebugSubscriptionCanReceive)
                {
                    form.AddField("debug_can_receive", "true");
                }

                Connect(BaseUrl + "app/comeback_bonus_get.php", form ,
                    (result) =>
                    {
                        logger.Log("comeback_bonus_get " + bonusId);

                        result.HasKeyToInt("day",
                                           value => {
                                               UserTemporary.comeBackBonusDay = value;
                                           },
                                           () => {

                                           });

                        result.HasKeyToInt("comebackBonusId",
                                           value => {
                                               // Either a comeback id or a retrievable date in the
                                               // reply sets the qualification flag to "true". That
                                               // value then lets comeback reminders through and
                                               // blocks start-dash ones.
                                               Core.I.App.pref.QualifiesForComebackBonus = "true";
                                               UserTemporary.comeBackBonusId = value;
                                           });

                        result.HasKeyToString("retrievableDate",
                                              value => {
                                                  Core.I.App.pref.QualifiesForComebackBonus = "true";
                                                  UserTemporary.comebackBonusRetrievable = value;
                                              });
                        
                        logger.Log("comeback_bonus_get " + result);
                        // Success is reported even when the reply carries neither field, so the
                        // walk continues to the next row.
                        complete(true);
                    },
                    (code) =>
                    {
                        logger.Log("comeback_bonus_get code=" + code);
                        complete(false);
                    });
            }
            else
            {
                complete(false);
            }
        }

        /// <summary>
        /// 定期購読のデータをすべて取得する
        /// </summary>
        public void GetSubscriptions(Action Finished)
        {
            // Starts the sequential walk at index 0 of the subscription table.
            GetSubscriptions(0, Finished);
        }

        private void GetSubscriptions(int index, Action Finished)
        {
            // Fetches each subscription in table order and stops at the first failure. Later rows
            // are then skipped, and Finished still runs.
            if (index < Master.subscriptions.Count)
            {
                GetSubscription(Master.subscriptions.GetByIndex(index).id, (result) =>
                {
                    if (result)
                    {
                        GetSubscriptions(index + 1, Finished);
                    }
                    else
                    {
                        Finished();
                    }
                });
            }
            else
            {
                Finished();
            }
        }

        /// <summary>
        /// 定期購読のデータを取得する
        /// </summary>
        public void GetSubscription(int purchaseId, System.Action<bool> complete)
        {
            // Rebuilds this purchaseId's entries in UserTemporary.subscription from the server
            // reply: paid date, next item to claim, owned state and re-buy prompts.
            logger.Log("定期購読取得開始");

            WWWForm form = new WWWForm();
            form.AddField("purchaseId", "" + purchaseId);
            
            // デバッグ購読受け取り可能状態
            if (app.pref.DebugSubscriptionCanReceive)
            {
                form.AddField("debug_can_receive", "true");
            }

            Connect(BaseUrl + "app/subscription_get.php", form,
                (result) =>
                { 
                    logger.Log("定期購読取得成功 " + purchaseId);

                    // The shared subscription object is changed in place. Entries from an earlier
                    // fetch for this purchaseId are cleared first, so the Add calls below start
                    // fresh.
                    UserTemporary.Subscription subscription = UserTemporary.subscription;

                    // 以前に受け取り済みの場合
                    subscription.IfContainThenRemove(purchaseId);

                    result.HasKeyToString("paidDate",
                                          (value) =>
                    {
                        subscription.paidDate.Add(purchaseId, value);
                    });

                    int subscriptionItemId = 0;

                    // A pending subscriptionItemId marks the subscription as owned with an item to
                    // claim. Without one, a bought and expired subscription is queued for a re-buy
                    // prompt unless the player opted out, and a bought and active one is marked as
                    // owned.
                    result.HasKeyToInt("subscriptionItemId",
                                   (value) =>
                    {
                        subscriptionItemId = value;
                        subscription.next.Add(purchaseId, subscriptionItemId);
                        subscription.has.Add(purchaseId);
                    }, () => {

                        if (result.ToBool("isBought"))
                        {
                            if (result.ToBool("isExpire"))
                            {
                                if (!app.pref.NoSubscriptionReBoughtRequest &&
                                    !subscription.rebuy.Contains(purchaseId))
                                {
                                    // The Contains check keeps each purchaseId in the re-buy list
                                    // only once.
                                    subscription.rebuy.Add(purchaseId);
                                }
                            }
                            else {
                                subscription.has.Add(purchaseId);
                            }
                        }
                    });

                    logger.Log("GetSubscription " + purchaseId + " " + subscriptionItemId);
                    complete(true);
                },
                (code) =>
                {
                    logger.Log("定期購読取得失敗 code=" + code);
                    complete(false);
                });
        }

        /// <summary>
        /// デバッグ用: 定期購読の支払期日を変える
        /// </summary>
        public void SetSubscriptionPaidDateForDebug(int purchaseId, DateTime dateTime, System.Action<bool> complete)
        {
            logger.Log("定期購読取得開始");
            
            WWWForm form = new WWWForm();
            form.AddField("purchaseId", "" + purchaseId);
            // The date is sent in a fixed year/month/day 24-hour layout, which does not depend on
            // the device culture.
            form.AddField("date", dateTime.ToString("yyyy/MM/dd HH:mm:ss"));

            Connect(BaseUrl + "app/debug_set_subscription_paid_date.php", form,
                    (result) =>
                    {
                        logger.Log("定期購読の支払期日設定成功 " + purchaseId);

                        complete(true);
                    },
                    (code) =>
                    {
                        logger.Log("定期購読の支払期日設定失敗 code=" + code);
                        complete(false);
                    });
        }

        /// <summary>
        /// 開いているおへや一覧取得
        /// </summary>
        /// <param name="complete">成功時処理</param>
        public void GetFloor(System.Action<bool> complete)
        {
            // Adds each room id from the reply to User.FloorList. Existing ids are kept and
            // duplicates are skipped, so ids removed on the server stay in the local list.
            logger.Log("おへや取得開始");

            WWWForm form = new WWWForm();

            Connect(BaseUrl + "app/floor_get.php", form,
                (result) =>
                 {
                     logger.Log("おへや取得成功 ");

                     // items must be a JSON array; each element is converted through its string
                     // form.
                     var items = result["items"] as List<object>;
                     
                     foreach (var item in items)
                     {
                         int id = int.Parse(item.ToString());
                         if (!User.FloorList.Contains(id))
                         {
                             User.FloorList.Add(id);
                         }
                     }

                     complete(true);
                 },
                 (code) =>
                 {
                     logger.Log("おへや取得失敗 code=" + code);
                     complete(false);
                 });
        }

        /// <summary>
        /// チラシ取得
        /// </summary>
        /// <param name="complete">成功時処理</param>
        public void GetChirashi(System.Action<bool> complete)
        {
            logger.Log("チラシ取得開始");

            WWWForm form = new WWWForm();

            Connect(BaseUrl + "app/chirashi_get.php", form,
                (result) =>
                {
                    logger.Log("チラシ取得成功");

                    // The local chirashi count is overwritten with the server's amount rather than
                    // increased.
                    User.Chirashi = result.ToInt("amount");

                    complete(true);
                },
                (code) =>
                {
                    logger.Log("チラシ取得失敗 code=" + code);
                    complete(false);
                });
        }

        /// <summary>
        /// パズル取得
        /// </summary>
        /// <param name="complete">成功時処理</param>
        public void GetPuzzle(System.Action<bool> complete)
        {
            // Merges the server's puzzle records into User.PuzzleList, matched by productId.
            logger.Log("パズル取得開始");
            WWWForm form = new WWWForm();

            Connect(BaseUrl + "app/puzzle_get.php", form,
                    (result) =>
                    {
                        logger.Log("パズル取得成功");

                        var items = result["items"] as List<object>;

                        // An empty list clears all local records. A non-empty list only updates or
                        // adds records, so local entries missing from the reply remain.
                        if (items.Count == 0)
                        {
                            User.PuzzleList.Clear();
                        }

                        foreach (var item in items)
                        {
                            var itemDict = item as IDictionary;
                            // Each field arrives as a string such as "1" and is parsed before
                            // comparison, so 1 means true and any other number means false.
                            int newProductId = int.Parse(itemDict["productId"] as string);
                            var index = User.PuzzleList.FindIndex(listOne => listOne.productId == newProductId);
                            User.PuzzleItem newItem = null;

                            if (index == -1)
                            {
                                newItem = new User.PuzzleItem();
                                User.PuzzleList.Add(newItem);
                            }
                            else {
                                newItem = User.PuzzleList[index];
                            }

                            newItem.productId = newProductId;
                            // Existing records are updated in place. A new record is added to the
                            // list before its fields are filled.
                            newItem.buy = int.Parse(itemDict["buy"] as string) == 1;
                            newItem.easy = int.Parse(itemDict["easy"] as string) == 1;
                            newItem.normal = int.Parse(itemDict["normal"] as string) == 1;
                            newItem.hard = int.Parse(itemDict["hard"] as string) == 1;
                        }

                        complete(true);
                    },
                    (code) =>
                    {
                        logger.Log("パズル取得失敗 code=" + code);
                        complete(false);
                    });
        }

        /// <summary>
        /// パズルクリア
        /// </summary>
        /// <param name="productId">パズルID</param>
        /// <param name="easy">かんたんをクリアしたか</param>
        /// <param name="normal">ふつうをクリアしたか</param>
        /// <param name="hard">むずかしいをクリアしたか</param>
        /// <param name="complete">成功時処理</param>
        public void PuzzleClear(int productId, bool easy, bool normal, bool hard, Action<bool> complete)
        {
            // Sends the puzzle id, a new transaction id and only the difficulty flags that are
            // true. Afterwards the gift list is refreshed from the reply and the user is saved.
            logger.Log("パズルクリア開始 " + productId);

            WWWForm form = new WWWForm();
            form.AddField("productId", "" + productId);
            form.AddField("tid", Utility.CreateGUID());
            if (easy) form.AddField("easy", 1);
            if (normal) form.AddField("normal", 1);
            if (hard) form.AddField("hard", 1);

            Connect(BaseUrl + "app/puzzle_clear.php", form,
                (result) =>
                 {
                     result.SetMasterGiftsAndUserTemporaryGiftExjsts();

                     User.Save();

                     complete(true);
                 },
                 (code) =>
                 {
                     logger.Log("パズルクリア失敗 code=" + code);
                     complete(false);
                 });
        }

        /// <summary>
        /// チラシ加算
        /// </summary>
        /// <param name="amount">加算数</param>
        /// <param name="complete">成功時処理</param>
        public void AddChirashi(int amount, System.Action<bool,bool> complete)
        {
            // Sends the amount to add under a new transaction id. The server's total replaces the
            // local count, and the second callback flag reports the reply's exchanged value.
            logger.Log("チラシ加算開始");

            WWWForm form = new WWWForm();
            form.AddField("tid", Utility.CreateGUID());
            form.AddField("amount", amount + string.Empty);

            Connect(BaseUrl + "app/chirashi_add.php", form,
                    (result) =>
                    {
                        logger.Log("チラシ加算成功");

                        User.Chirashi = result.ToInt("amount");

                        complete(true, result.ToBool("exchanged"));
                    },
                    (code) =>
                    {
                        logger.Log("チラシ加算失敗 code=" + code);
                        complete(false, false);
                    });
        }

        /// <summary>
        /// ユーザー登録
        /// </summary>
        /// <param name="complete">成功時処理</param>
        public void UserRegist(Action complete)
        {
            // Registers the device guid and stores the returned user id, also handing it to
            // KPIManager. This uses the base Connect, so complete also runs for non-fatal nonzero
            // codes.
            WWWForm form = new WWWForm();
            form.AddField("guid", User.guid);

            Connect(BaseUrl + "app/user_regist.php", form,
                (result) =>
                {
                    User.id = result["user_id"] as string;

                    KPIManager.SetUserId(User.id);

                    complete();
                });
        }

        /// <summary>
        /// ユーザー引き継ぎコード発行
        /// </summary>
        /// <param name="complete">成功時処理</param>
        public void UserBackup(Action<string> complete)
        {
            // Requests a transfer password for this device's account and passes the reply's
            // password string to complete. It uses the base Connect.
            WWWForm form = new WWWForm();
            form.AddField("guid", User.guid);

            Connect(BaseUrl + "app/user_backup.php", form,
                (result) =>
                {
                    complete(result["password"] as string);
                });
        }

        /// <summary>
        /// ユーザー引き継ぎ
        /// </summary>
        /// <param name="userId">ユーザーID</param>
        /// <param name="password">パスワード</param>
        /// <param name="complete">成功時処理</param>
        public void UserMove(string userId, string password, Action<int, string> complete)
        {
            // Transfers another account onto this device. On code 0 the user is replaced with the
            // server's JSON, the returned guid is adopted, and the result is saved.
            WWWForm form = new WWWForm();
            form.AddField("guid", User.guid);
            form.AddField("user_id", userId);
            form.AddField("password", password);

            Connect(BaseUrl + "app/user_move.php", form,
                (result, code) =>
                {
                    // Read before the code check, so the message reaches complete on failure too,
                    // and is empty when the reply has none.
                    string message = result.HasKeyToString("message", string.Empty);

                    if (code == ErrorCode.Success)
                    {
                        app.LoadUser(result["user"] as string);
                        User.guid = result["guid"] as string;
                        app.SaveUser();
                    }

                    complete(code, message);
                });
        }

        /// <summary>
        /// ユーザーデータ取得
        /// </summary>
        /// <param name="complete">成功時処理</param>
        public void GetUserData(Action<bool> complete)
        {
            // Replaces the local user with the server copy. This uses the base Connect, so a
            // non-fatal nonzero code also reaches the load.
            WWWForm form = new WWWForm();

            Connect(BaseUrl + "app/user_get.php", form,
                    (result) =>
                    {
                        app.LoadUser(result["user"] as string);
                        complete(true);
                    });
        }

        /// <summary>
        /// ユーザーデータ送信
        /// </summary>
        /// <param name="complete">成功時処理</param>
        public void SendUserData(System.Action<bool> complete)
        {
            // Uploads the whole user as JSON. The reply is not read, and complete always receives
            // true.
            WWWForm form = new WWWForm();
            form.AddField("data", JsonUtility.ToJson(app.user));

            Connect(BaseUrl + "app/user.php", form,
                (result) =>
                {
                    complete(true);
                });
        }

        /// <summary>
        /// マスターデータ取得
        /// </summary>
        /// <param name="dbname">DB名</param>
        /// <param name="complete">成功時処理</param>
        public void GetMasterData(string dbname, System.Action<bool, string> complete)
        {
            // Downloads one master table by name and installs it into Master. complete receives
            // true with a pretty-printed JSON copy of the new table, which is empty for an unknown
            // name.
            WWWForm form = new WWWForm();
            form.AddField("name", dbname);

            Connect(BaseUrl + "app/master.php", form,
                    (result) =>
                    {
                        string json = string.Empty;

                        // The data field is Base64 text. It is decoded to bytes, decrypted by
                        // Crypt and read as UTF-8 JSON before parsing.
                        Crypt crypt = new Crypt();
                        // 暗号化文字列を解除する
                        string data = Encoding.UTF8.GetString(crypt.Decrypt(Convert.FromBase64String(result["data"] as string)));

                        logger.Log("Api.GetMasterData: " + dbname + "を取得しました。");

                        // Each case replaces one table and serializes it back for complete. A new
                        // table needs its own case here, or it ends in the default branch.
                        switch (dbname)
                        {
                            case "MasterTable":
                                Master.masterTables = Table<MasterTable>.InitWithJsonText<MasterTable>(data);
                                json = JsonUtility.ToJson(Master.masterTables, true);
                                break;

                            case "Toy":
                                Master.toys = Table<Toy>.InitWithJsonText<Toy>(data);
                                json = JsonUtility.ToJson(Master.toys, true);
                                break;

                            case "Present":
                                Master.presents = Table<Present>.InitWithJsonText<Present>(data);
                                json = JsonUtility.ToJson(Master.presents, true);
                                break;

                            case "LevelupPresent":
                                Master.levelupPresents = Table<LevelupPresent>.InitWithJsonText<LevelupPresent>(data);
                                json = JsonUtility.ToJson(Master.levelupPresents, true);
                                break;

                            case "MustMissionPresent":
                                Master.mustMissionPresents = Table<MustMissionPresent>.InitWithJsonText<MustMissionPresent>(data);
                                json = JsonUtility.ToJson(Master.mustMissionPresents, true);
                                break;

                            case "Special":
                                Master.specials = Table<Special>.InitWithJsonText<Special>(data);
                                json = JsonUtility.ToJson(Master.specials, true);
                                break;

                            case "Snack":
                                Master.snacks = Table<Snack>.InitWithJsonText<Snack>(data);
                                json = JsonUtility.ToJson(Master.snacks, true);
                                break;

                            case "Gallery":
                                Master.gallerys = Table<Gallery>.InitWithJsonText<Gallery>(data);
                                json = JsonUtility.ToJson(Master.gallerys, true);
                                break;

                            case "Product":
                                Master.products = Table<Product>.InitWithJsonText<Product>(data);
                                json = JsonUtility.ToJson(Master.products, true);
                                break;

                            case "SnackProduct":
                                Master.snackProducts = Table<SnackProduct>.InitWithJsonText<SnackProduct>(data);
                                json = JsonUtility.ToJson(Master.snackProducts, true);
                                break;

                            case "SnackProductSchedule":
                                Master.snackProductSchedules = Table<SnackProductSchedule>.InitWithJsonText<SnackProductSchedule>(data);
                                json = JsonUtility.ToJson(Master.snackProductSchedules, true);
                                break;

                            case "Purchase":
                                Master.purchases = Table<Purchase>.InitWithJsonText<Purchase>(data);
                                json = JsonUtility.ToJson(Master.purchases, true);
                                break;

                            case "Gacha":
                                Master.gachas = Table<Gacha>.InitWithJsonText<Gacha>(data);
                                json = JsonUtility.ToJson(Master.gachas, true);
                                break;

                            case "GachaItem":
                                Master.gachaItems = Table<GachaItem>.InitWithJsonText<GachaItem>(data);
                                json = JsonUtility.ToJson(Master.gachaItems, true);
                                break;

                            case "DailyMission":
                                Master.dailyMissions = Table<DailyMission>.InitWithJsonText<DailyMission>(data);
                                json = JsonUtility.ToJson(Master.dailyMissions, true);
                                break;

                            case "PopUpRelaxBear":
                                Master.popUpRelaxBear = Table<PopUpRelaxBear>.InitWithJsonText<PopUpRelaxBear>(data);
                                json = JsonUtility.ToJson(Master.popUpRelaxBear, true);
                                break;

                            case "RewardRelaxBear":
                                Master.rewardRelaxBear = Table<RewardRelaxBear>.InitWithJsonText<RewardRelaxBear>(data);
                                json = JsonUtility.ToJson(Master.rewardRelaxBear, true);
                                break;

                            case "Tips":
                                Master.tips = Table<Tips>.InitWithJsonText<Tips>(data);
                                json = JsonUtility.ToJson(Master.tips, true);
                                break;

                            case "Sns":
                                Master.snss = Table<Sns>.InitWithJsonText<Sns>(data);
                                json = JsonUtility.ToJson(Master.snss, true);
                                break;

                            case "Info":
                                Master.infos = Table<Info>.InitWithJsonText<Info>(data);
                                json = JsonUtility.ToJson(Master.infos, true);
                                break;

                            case "Gift":
                                Master.gifts = Table<Gift>.InitWithJsonText<Gift>(data);
                                json = JsonUtility.ToJson(Master.gifts, true);
                                break;

                            case "LoginBonus":
                                Master.loginBonuses = Table<LoginBonus>.InitWithJsonText<LoginBonus>(data);
                                json = JsonUtility.ToJson(Master.loginBonuses, true);
                                break;

                            case "LoginBonusItem":
                                Master.loginBonusItems = Table<LoginBonusItem>.InitWithJsonText<LoginBonusItem>(data);
                                json = JsonUtility.ToJson(Master.loginBonusItems, true);
                                break;

                            case "PackProductSchedule":
                                Master.packProductSchedules = Table<PackProductSchedule>.InitWithJsonText<PackProductSchedule>(data);
                                json = JsonUtility.ToJson(Master.packProductSchedules, true);
                                break;

                            case "PackProduct":
                                Master.packProducts = Table<PackProduct>.InitWithJsonText<PackProduct>(data);
                                json = JsonUtility.ToJson(Master.packProducts, true);
                                break;

                            case "PackProductItem":
                                Master.packProductItems = Table<PackProductItem>.InitWithJsonText<PackProductItem>(data);
                                json = JsonUtility.ToJson(Master.packProductItems, true);
                                break;

                            case "Subscription":
                                Master.subscriptions = Table<Subscription>.InitWithJsonText<Subscription>(data);
                                json = JsonUtility.ToJson(Master.subscriptions, true);
                                break;

                            case "SubscriptionItem":
                                Master.subscriptionItems = Table<SubscriptionItem>.InitWithJsonText<SubscriptionItem>(data);
                                json = JsonUtility.ToJson(Master.subscriptionItems, true);
                                break;

                            case "Floor":
                                app.master.floors = Table<Floor>.InitWithJsonText<Floor>(data);
                                json = JsonUtility.ToJson(app.master.floors, true);
                                break;

                            case "Shelf":
                                app.master.shelfs = Table<Shelf>.InitWithJsonText<Shelf>(data);
                                json = JsonUtility.ToJson(app.master.shelfs, true);
                                break;

                            case "ThemeGroup":
                                app.master.themeGroups = Table<ThemeGroup>.InitWithJsonText<ThemeGroup>(data);
                                json = JsonUtility.ToJson(app.master.themeGroups, true);
                                break;

                            case "ComebackBonus":
                                app.master.comebackBonus = Table<ComebackBonus>.InitWithJsonText<ComebackBonus>(data);
                                json = JsonUtility.ToJson(app.master.comebackBonus, true);
                                break;

                            case "ComebackBonusItem":
                                app.master.comebackBonusItem = Table<ComebackBonusItem>.InitWithJsonText<ComebackBonusItem>(data);
                                json = JsonUtility.ToJson(app.master.comebackBonusItem, true);
                                break;

                            case "StartDashBonusItem":
                                app.master.startDashBonusItems = Table<StartDashBonusItem>.InitWithJsonText<StartDashBonusItem>(data);
                                json = JsonUtility.ToJson(app.master.startDashBonusItems, true);
                            break;

                            case "GiftUrl":
                                app.master.giftUrl = Table<GiftUrl>.InitWithJsonText<GiftUrl>(data);
                                json = JsonUtility.ToJson(app.master.giftUrl, true);
                                break;

                            case "EventMission":
                                app.master.eventMission = Table<EventMission>.InitWithJsonText<EventMission>(data);
                                json = JsonUtility.ToJson(app.master.eventMission, true);
                                break;

                            case "PermanentMission":
                                app.master.permanentMission = Table<PermanentMission>.InitWithJsonText<PermanentMission>(data);
                                json = JsonUtility.ToJson(app.master.permanentMission, true);
                                break;

                            case "EventInfo":
                                app.master.eventInfo = Table<EventInfo>.InitWithJsonText<EventInfo>(data);
                                json = JsonUtility.ToJson(app.master.eventInfo, true);
                                break;

                            case "Vip":
                                app.master.vip = Table<Vip>.InitWithJsonText<Vip>(data);
                                json = JsonUtility.ToJson(app.master.vip, true);
                                break;

                            case "Puzzle":
                                app.master.puzzle = Table<Puzzle>.InitWithJsonText<Puzzle>(data);
                                json = JsonUtility.ToJson(app.master.puzzle, true);
                                break;

                            case "PuzzleItem":
                                app.master.puzzleItems = Table<PuzzleItem>.InitWithJsonText<PuzzleItem>(data);
                                json = JsonUtility.ToJson(app.master.puzzleItems, true);
                                break;

                            case "PuzzlePresent":
                                app.master.puzzlePresents = Table<PuzzlePresent>.InitWithJsonText<PuzzlePresent>(data);
                                json = JsonUtility.ToJson(app.master.puzzlePresents, true);
                                break;

                            case "Minigame":
                                app.master.minigame = Table<Minigame>.InitWithJsonText<Minigame>(data);
                                json = JsonUtility.ToJson(app.master.minigame, true);
                                break;

                            case "VipDiscount":
                                app.master.vipDiscount= Table<VipDiscount>.InitWithJsonText<VipDiscount>(data);
                                json = JsonUtility.ToJson(app.master.vipDiscount, true);
                                break;

                            case "VipDescription":
                                app.master.vipDescription = Table<VipDescription>.InitWithJsonText<VipDescription>(data);
                                json = JsonUtility.ToJson(app.master.vipDescription, true);
                                break;

                            case "InteriorShop":
                                app.master.productInterior = Table<InteriorShop>.InitWithJsonText<InteriorShop>(data);
                                json = JsonUtility.ToJson(app.master.productInterior, true);
                                break;

                            case "InteriorItem":
                                app.master.interiorItem = Table<InteriorItem>.InitWithJsonText<InteriorItem>(data);
                                json = JsonUtility.ToJson(app.master.interiorItem, true);
                                break;

                            default:
                                // An unknown name only logs an error. complete still receives true
                                // with an empty string.
                                Debug.LogError("対応する型がありません！");
                                break;
                        }

                        complete(true, json);
                    });
        }

        /// <summary>
        /// お知らせデータ取得
        /// </summary>
        /// <param name="complete">成功時処理</param>
        public void GetInfoData(Action<int> complete)
        {
            // Replaces the notice table from the reply's infos string on success. complete
            // receives the code in every non-fatal case.
            WWWForm form = new WWWForm();

            Connect(BaseUrl + "app/info.php", form, (result, code) =>
            {
                if (code == ErrorCode.Success)
                {
                    Master.infos = Table<Info>.InitWithJsonObject<Info>(result["infos"] as string);
                }

                complete(code);
            });
        }

        #region プレゼントボックス

        /// <summary>
        /// お届け物データ取得
        /// </summary>
        /// <param name="complete">成功時処理</param>
        public void GetGiftData(Action<int> complete)
        {
            // Replaces the gift table from the reply's gifts string on success. complete receives
            // the code either way.
            WWWForm form = new WWWForm();

            Connect(BaseUrl + "app/gift_index.php", form, (result, code) =>
            {
                if (code == ErrorCode.Success)
                {
                    Master.gifts = Table<Gift>.InitWithJsonObject<Gift>(result["gifts"] as string);
                }

                complete(code);
            });
        }

        /// <summary>
        /// お届け物受け取り
        /// プレゼントボックスの上限を超えるものを受け取ろうとするとエラーが出る
        /// </summary>
        /// <param name="giftIds">受け取るお届け物のIDリスト</param>
        /// <param name="complete">成功時処理</param>
        public void ReceiveGift(List<int> giftIds, Action<bool> complete)
        {
            // Claims the given gifts under a new transaction id. The ids are joined by
            // ToIdsString, and the reply refreshes gifts, coin, dia, key and the last-value fields
            // before the header is updated.
            string giftIdsTxt = giftIds.ToIdsString();

            WWWForm form = new WWWForm();
            form.AddField("giftIds", string.Empty + giftIdsTxt);
            form.AddField("tid", Utility.CreateGUID());

            Connect(BaseUrl + "app/gift_get.php", form, (result) =>
            {
                result.SetMasterGiftsAndUserTemporaryGiftExjsts();
                result.SetUserCoin();
                result.SetUserDia();
                result.SetUserKey();
                result.SetUserLast();

                app.UpdateHeader();

                complete(true);
            }, (code) =>
            {
                logger.Log("受取失敗 code=" + code);

                complete(false);
            });
        }

        /// <summary>
        /// プレゼント箱
        /// お届け物を置いたときにコインに交換して受け取る
        /// </summary>
        /// <param name="coin">交換できるコイン数</param>
        /// <param name="complete">成功時処理</param>
        public void ExchangeGiftToCoin(int coin, Action<bool> complete)
        {
            // Sends the coin amount to grant under a new transaction id, copies the server's coin
            // total, refreshes the header and saves the user.
            WWWForm form = new WWWForm();
            form.AddField("coin", "" + coin);
            form.AddField("tid", Utility.CreateGUID());

            Connect(BaseUrl + "app/gift_exchange.php", form, (result) =>
            {
                result.SetUserCoin();

                app.UpdateHeader();
                User.Save();

                complete(true);
            }, (code) =>
            {
                logger.Log("受け取り失敗 code=" + code);

                complete(false);
            });
        }

        /// <summary>
        /// ダイヤ付与
        /// レビュー時のダイヤ付与
        /// </summary>
        public void AddDiaGiftByReview(Action<bool> complete)
        {
            // Asks the server to grant this endpoint's dia gift under a new transaction id. No
            // local value is changed here; the gift appears after the next gift refresh.
            logger.Log("レビューによるダイヤ付与開始");

            WWWForm form = new WWWForm();
            form.AddField("tid", Utility.CreateGUID());

            Connect(BaseUrl + "app/gift_add_by_review.php", form,
                    (result) =>
            {
                logger.Log("レビューによるダイヤ付与成功");

                complete(true);
            }, (code) =>
            {
                logger.Error("レビューによるダイヤ付与失敗 code=" + code);

                complete(false);
            });
        }

        #endregion

        #region 購入

        /// <summary>
        /// おもちゃ購入
        /// </summary>
        /// <param name="productId">おもちゃID</param>
        /// <param name="complete">成功時処理</param>
        public void BuyToy(int productId, Action<bool> complete)
        {
            // Purchase flow: a local CanBuy check, the server purchase, currencies copied from the
            // reply, the toy granted locally, the ShopBuy mission counted, a save, and then a
            // Login to resync before complete(true).
            logger.Log("おもちゃ購入処理開始");

            // お金が足りるかどうかチェック
            if (!Master.products[productId].CanBuy())
            {
                logger.Error("購入失敗。お金が足りません。");
                complete(false);
                return;
            }

            // Each purchase gets a new GUID as tid, so every request carries a distinct
            // transaction id.
            WWWForm form = new WWWForm();
            form.AddField("productId", "" + productId);
            form.AddField("tid", Utility.CreateGUID());

            Connect(BaseUrl + "app/buy_toy.php", form,
                (result) =>
                {
                    result.SetUserCoin();
                    result.SetUserDia();
                    result.SetUserGachaTicket();

                    int id = Master.products[productId].itemId;
                    // The product row maps to the toy's itemId. AddToy also unlocks galleries for
                    // the presents linked to that toy.
                    AddToy(id, 1);

                    logger.Log("購入成功。" + id + "(" + User.GetToyNum(id) + ")");

                    AddMissionCount(MissionType.ShopBuy, 1);

                    app.UpdateHeader();
                    User.Save();
                    // complete(true) runs inside the Login callback for any login code. If Login's
                    // own Connect stops on a fatal code, complete is never called.
                    Login((loginCode) =>
                    {
                        logger.Log("購入でオモチャ獲得のログイン");
                        complete(true);
                        if (loginCode == 0)
                        {
                        }
                    });
                }, (code) =>
                {
                    logger.Error("購入失敗 code=" + code);

                    complete(false);
                });
        }

        /// <summary>
        /// プレゼント購入
        /// </summary>
        /// <param name="productId">プレゼントID</param>
        /// <param name="complete">成功時処理</param>
        public void BuyPresent(int productId, Action<bool> complete)
        {
            // Follows the same flow as BuyToy but grants a present, with no ShopBuy mission count
            // and no gacha ticket update.
            logger.Log("プレゼント購入処理開始");

            // お金が足りるかどうかチェック
            if (!Master.products[productId].CanBuy())
            {
                logger.Error("購入失敗。お金が足りません。");

                complete(false);
                return;
            }

            WWWForm form = new WWWForm();
            form.AddField("productId", "" + productId);
            form.AddField("tid", Utility.CreateGUID());

            Connect(BaseUrl + "app/buy_present.php", form,
                (result) =>
                {
                    logger.Error("購入成功");

                    result.SetUserCoin();
                    result.SetUserDia();

                    int id = Master.products[productId].itemId;
                    // AddPresent can raise the room level and reserve a must-mission, both as side
                    // effects of a newly obtained present.
                    AddPresent(id, 1);

                    logger.Log("購入成功。" + id + "(" + User.GetPresentNum(id) + ")");

                    // Apiに付随するユーザデータ更新処理
                    app.UpdateHeader();
                    User.Save();
                    Login((loginCode) =>
                {
                    logger.Log("購入でプレゼント獲得のログイン");
                    complete(true);
                    if (loginCode == 0)
                    {
                    }
                });
                }, (code) =>
                {
                    logger.Error("購入失敗 code=" + code);

                    complete(false);
                });
        }

        /// <summary>
        /// おやつ購入
        /// </summary>
        /// <param name="productId">おやつID</param>
        /// <param name="complete">成功時処理</param>
        public void BuySnack(int productId, Action<bool> complete)
        {
            // Same purchase flow for snacks, checked against the snack product table; the ShopBuy
            // mission is counted.
            logger.Log("おやつ購入処理開始");

            // お金が足りるかどうかチェック
            if (!Master.snackProducts[productId].CanBuy())
            {
                logger.Error("購入失敗。お金が足りません。");

                complete(false);
                return;
            }

            WWWForm form = new WWWForm();
            form.AddField("productId", "" + productId);
            form.AddField("tid", Utility.CreateGUID());

            Connect(BaseUrl + "app/buy_snack.php", form,
                (result) =>
                {
                    logger.Error("購入成功");

                    result.SetUserCoin();
                    result.SetUserDia();

                    int id = Master.snackProducts[productId].itemId;

                    // One unit is added per purchase.
                    AddSnack(id, 1);

                    logger.Log("購入成功。" + id + "(" + User.GetSnackNum(id) + ")");

                    AddMissionCount(MissionType.ShopBuy, 1);

                    // Apiに付随するユーザデータ更新処理
                    User.Save();
                    Login((loginCode) =>
                    {
                        logger.Log("購入でおやつ獲得のログイン");
                        complete(true);
                        if (loginCode == 0)
                        {
                        }
                    });
                }, (code) =>
                {
                    logger.Error("購入失敗 code=" + code);

                    complete(false);
                });
        }

        /// <summary>
        /// インテリア購入
        /// </summary>
        /// <param name="productId">商品ID</param>
        /// <param name="complete">成功時処理</param>
        /// <param name="isPresent">プレゼントとして追加するか</param>
        public void BuyInterior(int productId, Action<bool> complete, bool isPresent)
        {
            // Interior products can be granted as a present or as an interior item. isPresent
            // decides which, and the same itemId is used for both.
            logger.Log("インテリア購入処理開始");

            // お金が足りるかどうかチェック
            if (!Master.productInterior[productId].CanBuy())
            {
                logger.Error("購入失敗。お金が足りません。");

                complete(false);
                return;
            }

            WWWForm form = new WWWForm();
            form.AddField("productId", "" + productId);
            form.AddField("tid", Utility.CreateGUID());

            Connect(BaseUrl + "app/buy_interior.php", form,
                    (result) =>
                    {
                        logger.Error("購入成功");

                        result.SetUserCoin();
                        result.SetUserDia();

                        if (isPresent)
                        {
                            int presentId = Master.productInterior[productId].itemId;
                            AddPresent(presentId, 1);

                            logger.Log("購入成功。" + presentId + "(" + User.GetPresentNum(presentId) + ")");
                        }
                        else
                        {
                            int interiorId = Master.productInterior[productId].itemId;
                            AddInterior(interiorId, 1);

                            logger.Log("購入成功。" + interiorId + "(" + User.GetInteriorNum(interiorId) + ")");
                        }

                        // Apiに付随するユーザデータ更新処理
                        app.UpdateHeader();
                        User.Save();
                        Login((loginCode) =>
                        {
                            logger.Log("購入でプレゼント獲得のログイン");
                            complete(true);
                            if (loginCode == 0)
                            {
                            }
                        });
                    }, (code) =>
                    {
                        logger.Error("購入失敗 code=" + code);

                        complete(false);
                    });
        }

        /// <summary>
        /// まとめて販売購入
        /// </summary>
        /// <param name="complete">成功時処理</param>
        public void BuyPack(int packProductId, string productId, string receipt, Action<bool, int> complete)
        {
            // Only a pack of kind 2, priced in dia, is checked locally against User.Dia. Other
            // kinds go to the server, with productId and receipt when they are given.
            logger.Log("まとめて販売購入処理開始 packProductId=" + packProductId);

            // お金が足りるかどうかチェック
            if (Master.packProducts[packProductId].kind == 2 &&
                User.Dia < Master.packProducts[packProductId].price)
            {
                logger.Error("購入失敗。お金が足りません。");
                complete(false, ErrorCode.BuyException);
                return;
            }

            WWWForm form = new WWWForm();
            form.AddField("packProductId", "" + packProductId);

            if (!string.IsNullOrEmpty(productId)) form.AddField("productId", productId);
            if (!string.IsNullOrEmpty(receipt)) form.AddField("receipt", receipt);
            form.AddField("osType", "1");

            form.AddField("tid", Utility.CreateGUID());

            Connect(BaseUrl + "app/buy_pack.php", form,
                (result, code) =>
                {
                    logger.Error("購入成功");

                    result.SetUserCoin();
                    result.SetUserDia();
                    result.SetUserKey();
                    result.SetUserLast();

                    // Maps each pack id to its item rows. A pack missing from this map grants
                    // nothing locally; the currency fields in the reply are still applied.
                    Dictionary<int, List<int>> c_items = AppUtil.GetPackProductItemSubMasterData();
                    int presentIdCoinNum = 0;

                    if (c_items.ContainsKey(packProductId))
                    {
                        for (int i = 0; i < c_items[packProductId].Count; i++)
                        {
                            PackProductItem item = Master.packProductItems[c_items[packProductId][i]];

                            RewardCategory category = (RewardCategory)item.category;

                            if (category == RewardCategory.Toy)
                            {
                                // Toys are granted one at a time so the cap is checked after each
                                // addition. With a cap of 3, two owned and two in the pack, the
                                // first copy is added and the second turns into sellPrice coins.
                                for (int j = 0; j < item.num; j++)
                                {
                                    Toy toy = Master.toys[item.itemId];

                                    int index = AppUtil.FindToyListIndex(toy.id);
                                    if (index >= 0 && User.ToyList[index].num >= AppUtil.GetToyItemMax(toy))
                                    {
                                        presentIdCoinNum += toy.sellPrice;
                                    }
                                    else
                                    {
                                        AddToy(item.itemId, 1);
                                    }
                                }
                            }
                            else if (category == RewardCategory.Snack)
                            {
                                AddSnack(item.itemId, item.num);
                            }
                            else if (category == RewardCategory.Present)
                            {
                                AddPresent(item.itemId, item.num);
                            }
                        }
                    }

                    // Updates the purchase counts per pack from the reply. The log line below then
                    // reads the count for this pack.
                    result.SetUserTemporaryPackBuyList();

                    logger.Log("購入成功。" + packProductId + " 回数加算 " + UserTemporary.packBuyList[packProductId]);

                    app.UpdateHeader();
                    User.Save();
                    Login((loginCode) =>
                    {
                        logger.Log("まとめて販売でアイテム獲得のログイン");
                        complete(true, code);
                        if (loginCode == 0)
                        {
                        }
                    });

                    // 交換所がなくなっている場合などはコイン変換する
                    if (presentIdCoinNum != 0)
                    {
                        // Started right after the Login request rather than in its callback, so
                        // the coin grant and the login run in parallel, and its result is not
                        // checked.
                        CoinAddByPack(presentIdCoinNum, (reuslt) =>
                        {

                        });
                    }

                }, (code) =>
                {
                    logger.Error("購入失敗 code=" + code);

                    complete(false, code);
                });
        }

        /// <summary>
        /// Checks the price locally against the currency for the pack kind (1 for coin, 2 for dia),
        /// then grants the items the same way as BuyPack, through the dia-or-coin endpoint.
        /// </summary>
        public void BuyPackForDiaOrCoin(PackProduct master, Action<bool, int> complete)
        {
            logger.LogFormat("まとめて販売購入処理開始 name={0} masterId={1} kind={2} coin={3} dia={4} price={5}",
                             master.name, master.id, master.kind, User.Coin, User.Dia, master.price);

            if (master.kind == 1 &&
                User.Coin < master.price)
            {
                logger.Error("購入失敗。コインが足りません。");
                complete(false, ErrorCode.BuyException);
                return;
            }

            if (master.kind == 2 &&
                User.Dia < master.price)
            {
                logger.Error("購入失敗。ダイヤが足りません。");
                complete(false, ErrorCode.BuyException);
                return;
            }

            WWWForm form = new WWWForm();
            form.AddField("packProductId", "" + master.id);

            if (!string.IsNullOrEmpty(master.productId)) form.AddField("productId", master.productId);

            form.AddField("tid", Utility.CreateGUID());

            Connect(BaseUrl + "app/buy_pack_for_dia_or_coin.php", form,
                    (result, code) =>
                    {
                        logger.Error("購入成功");

                        result.SetUserCoin();
                        result.SetUserDia();
                        result.SetUserKey();
                        result.SetUserLast();

                        Dictionary<int, List<int>> c_items = AppUtil.GetPackProductItemSubMasterData();
                        int presentIdCoinNum = 0;

                        if (c_items.ContainsKey(master.id))
                        {
                            for (int i = 0; i < c_items[master.id].Count; i++)
                            {
                                PackProductItem item = Master.packProductItems[c_items[master.id][i]];

                                RewardCategory category = (RewardCategory)item.category;

                                if (category == RewardCategory.Toy)
                                {
                                    for (int j = 0; j < item.num; j++)
                                    {
                                        Toy toy = Master.toys[item.itemId];

                                        int index = AppUtil.FindToyListIndex(toy.id);
                                        if (index >= 0 && User.ToyList[index].num >= AppUtil.GetToyItemMax(toy))
                                        {
                                            presentIdCoinNum += toy.sellPrice;
                                        }
                                        else 
                                        {
                                            AddToy(item.itemId, 1);
                                        }
                                    }
                                }
                                else if (category == RewardCategory.Snack)
                                {
                                    AddSnack(item.itemId, item.num);
                                }
                                else if (category == RewardCategory.Present)
                                {
                                    AddPresent(item.itemId, item.num);
                                }
                            }
                        }

                        result.SetUserTemporaryPackBuyList();

                        logger.Log("購入成功。" + master.id + " 回数加算 " + UserTemporary.packBuyList[master.id]);

                        app.UpdateHeader();
                        User.Save();
                        Login((loginCode) =>
                        {
                            logger.Log("まとめて販売でアイテム獲得のログイン");
                            complete(true, code);
                            if (loginCode == 0)
                            {
                            }
                        });

                        // 交換所がなくなっている場合などはコイン変換する
                        if (presentIdCoinNum != 0)
                        {
                            CoinAddByPack(presentIdCoinNum, (reuslt) =>
                            {

                            });
                        }

                    }, (code) =>
                    {
                        logger.Error("購入失敗 code=" + code);

                        complete(false, code);
                    });
        }

        /// <summary>
        /// まとめて販売のアイテムで交換所がないものはコイン変換する
        /// </summary>
        private void CoinAddByPack(int num, Action<bool> complete)
        {
            // Grants as coins the value of pack toys that could not be added. The server's coin
            // total replaces the local one, and the user is saved.
            logger.Log("まとめ販売時のアイテムコイン変換 num=" + num);

            WWWForm form = new WWWForm();
            form.AddField("num", "" + num);
            form.AddField("tid", Utility.CreateGUID());

            Connect(BaseUrl + "app/coin_add_by_pack.php", form, (result) =>
            {
                result.SetUserCoin();

                app.UpdateHeader();
                User.Save();

                logger.Log("まとめ販売のおもちゃをコインに変換成功");

                complete(true);
            }, (code) =>
            {
                logger.Error("まとめ販売のおもちゃをコインに変換失敗 code=" + code);

                complete(false);
            });

        }

        /// <summary>
        /// 定期購読購入
        /// </summary>
        /// <param name="complete">成功時処理</param>
        public void BuySubscription(int purchaseId, string productId, string receipt,
                                    Action<bool, int> complete)
        {
            // Sends a store subscription purchase with its receipt. On success, the opt-out for
            // re-buy prompts is cleared, so expired subscriptions can prompt again on a later
            // fetch.
            logger.Log("定期購読購入処理開始");

            WWWForm form = new WWWForm();
            form.AddField("purchaseId", "" + purchaseId);
            form.AddField("productId", productId);
            form.AddField("receipt", receipt);
            form.AddField("osType", "1");

            form.AddField("tid", Utility.CreateGUID());

            Connect(BaseUrl + "app/buy_subscription.php", form,
                (result, code) =>
                {
                    logger.Log("定期購読購入成功 " + productId);

                    app.pref.NoSubscriptionReBoughtRequest = false;

                    complete(true, code);
                }, (code) =>
                {
                    logger.Error("定期購読購入失敗 code=" + code);

                    complete(false, code);
                });
        }


        /// <summary>
        /// まとめて販売のパック回数を取得する
        /// </summary>
        /// <param name="complete">成功時処理</param>
        public void GetPack(Action<bool> complete)
        {
            // Refreshes only the per-pack purchase counts in UserTemporary.
            logger.Log("まとめて販売購入回数リスト取得");

            WWWForm form = new WWWForm();

            Connect(BaseUrl + "app/pack_get_remain.php", form,
                (result) =>
                {
                    logger.Error("取得成功");

                    result.SetUserTemporaryPackBuyList();

                    complete(true);
                }, (code) =>
                {
                    logger.Error("取得失敗 code=" + code);

                    complete(false);
                });
        }

        /// <summary>
        /// おへや購入
        /// </summary>
        /// <param name="productId">おへやID</param>
        /// <param name="complete">成功時処理</param>
        public void BuyFloor(int productId, Action<bool> complete)
        {
            // Buys a room after a local CanBuy check and copies the reply's coin and dia. The room
            // id list itself is not touched and the user is not saved here; GetFloor brings the
            // room list up to date.
            logger.Log("おへや購入処理開始");

            // お金が足りるかどうかチェック
            if (!Master.floors[productId].CanBuy())
            {
                logger.Error("購入失敗。お金が足りません。");
                complete(false);
                return;
            }

            WWWForm form = new WWWForm();
            form.AddField("productId", "" + productId);
            form.AddField("tid", Utility.CreateGUID());

            Connect(BaseUrl + "app/buy_floor.php", form, (result) =>
            {
                logger.Error("購入成功");

                result.SetUserCoin();
                result.SetUserDia();

                app.UpdateHeader();

                complete(true);

            }, (code) =>
            {
                logger.Error("購入失敗 code=" + code);

                complete(false);
            });
        }

        /// <summary>
        /// パズル購入
        /// </summary>
        /// <param name="productId">パズルID</param>
        /// <param name="complete">成功時処理</param>
        public void BuyPuzzle(int productId, Action<bool> complete)
        {
            // Buys a puzzle after a local CanBuy check and copies the reply's coin and dia. The
            // puzzle records are updated through GetPuzzle.
            logger.Log("パズル購入処理開始 " + productId);

            // お金が足りるかどうかチェック
            if (!Master.puzzleItems[productId].CanBuy())
            {
                logger.Error("購入失敗。お金が足りません。");
                complete(false);
                return;
            }

            WWWForm form = new WWWForm();
            form.AddField("productId", "" + productId);
            form.AddField("tid", Utility.CreateGUID());

            Connect(BaseUrl + "app/buy_puzzle.php", form, (result) =>
            {
                logger.Log("購入成功");

                result.SetUserCoin();
                result.SetUserDia();

                app.UpdateHeader();

                complete(true);

            }, (code) =>
            {
                logger.Error("購入失敗 code=" + code);

                complete(false);
            });
        }

        /// <summary>
        /// パズルヒント購入
        /// </summary>
        /// <param name="complete">成功時処理</param>
        public void BuyPuzzleHint(Action<bool> complete)
        {
            // The hint price comes from the first row of the puzzle table, so that table must hold
            // at least one row.
            logger.Log("パズル購入処理開始");

            // お金が足りるかどうかチェック
            if (!Master.puzzle.GetByIndex(0).CanBuyHint())
            {
                logger.Error("購入失敗。お金が足りません。");
                complete(false);
                return;
            }

            WWWForm form = new WWWForm();
            form.AddField("tid", Utility.CreateGUID());

            Connect(BaseUrl + "app/buy_puzzle_hint.php", form, (result) =>
            {
                logger.Error("購入成功");

                result.SetUserCoin();
                result.SetUserDia();

                app.UpdateHeader();

                complete(true);

            }, (code) =>
            {
                logger.Error("購入失敗 code=" + code);

                complete(false);
            });
        }

        #endregion

        #region ダイヤ

        /// <summary>
        /// ダイヤ所持数確認
        /// </summary>
        /// <param name="complete">成功時処理</param>
        public void UpdateDiaNum(Action<bool> complete)
        {
            // Reads paid and free dia counts, each 0 when missing, and stores their sum only when
            // the paid count is nonzero. For example, 30 paid and 5 free give 35, while 0 paid and
            // 5 free leave User.Dia as it was.
            WWWForm form = new WWWForm();

            Connect(BaseUrl + "app/dia.php", form, (result) =>
            {
                int diaNum = result.HasKeyToInt("diaNum", 0);
                int diaFreeNum = result.HasKeyToInt("diaFreeNum", 0);
                logger.Log("Api.UpdateDiaNum: " + diaNum + " / " + diaFreeNum);
                if (diaNum != 0)
                {
                    User.Dia = diaNum + diaFreeNum;
                }

                complete(true);
            });
        }

        /// <summary>
        /// ダイヤ購入
        /// </summary>
        /// <param name="purchaseId">商品ID</param>
        /// <param name="complete">成功時処理</param>
        public void BuyDia(int purchaseId, string productId, string receipt,
                           Action<bool, int> complete)
        {
            // Sends a store dia purchase with its receipt under a new transaction id, then copies
            // coin, dia and key from the reply.
            WWWForm form = new WWWForm();
            form.AddField("purchaseId", "" + purchaseId);

            if (!string.IsNullOrEmpty(productId)) form.AddField("productId", productId);
            if (!string.IsNullOrEmpty(receipt)) form.AddField("receipt", receipt);
            form.AddField("osType", "1");

            form.AddField("tid", Utility.CreateGUID());

            Connect(BaseUrl + "app/buy_dia.php", form, (result, code) =>
            {
                logger.Error("ダイヤ購入成功");
                
                result.SetUserCoin();
                result.SetUserDia();
                result.SetUserKey();

                app.UpdateHeader();

                complete(true, code);
            }, (code) =>
            {
                logger.Error("ダイヤ購入失敗 code=" + code);

                complete(false, code);
            });
        }

        /// <summary>
        /// Vip購入
        /// </summary>
        /// <param name="purchaseId">商品ID</param>
        /// <param name="complete">成功時処理</param>
        public void BuyVip(int purchaseId, string productId, string receipt,
                           Action<bool, int> complete)
        {
            // Registers a VIP purchase on the server. Local currencies and hasVip are not changed
            // here.
            WWWForm form = new WWWForm();
            form.AddField("purchaseId", "" + purchaseId);

            if (!string.IsNullOrEmpty(productId)) form.AddField("productId", productId);
            if (!string.IsNullOrEmpty(receipt)) form.AddField("receipt", receipt);
            form.AddField("osType", "1");

            form.AddField("tid", Utility.CreateGUID());

            Connect(BaseUrl + "app/buy_vip.php", form, (result, code) =>
            {
                logger.Log("Vip購入成功");

                complete(true, code);
            }, (code) =>
            {
                logger.Error("Vip購入失敗 code=" + code);

                complete(false, code);
            });
        }

        /// <summary>
        /// ダイヤ購入でレシートを発行しているのでレシートを発行しているか確認する
        /// </summary>
        /// <param name="purchaseId">商品ID</param>
        /// <param name="complete">成功時処理</param>
        public void PurchaseVerify(int purchaseId, string productId, string receipt,
                                   Action<bool, int> complete)
        {
            // Sends the same purchase fields to the verification endpoint and passes the outcome
            // and code to complete without changing local state.
            WWWForm form = new WWWForm();
            form.AddField("purchaseId", "" + purchaseId);

            if (!string.IsNullOrEmpty(productId)) form.AddField("productId", productId);
            if (!string.IsNullOrEmpty(receipt)) form.AddField("receipt", receipt);
            form.AddField("osType", "1");

            form.AddField("tid", Utility.CreateGUID());

            Connect(BaseUrl + "app/purchase_verify.php", form, (result,code) =>
            {
                logger.Error("レシート確認成功");

                complete(true, code);
            }, (code) =>
            {
                logger.Error("レシート確認失敗 code=" + code);

                complete(false, code);
            });
        }

        #endregion

        /// <summary>
        /// ガチャ抽選
        /// </summary>
        /// <param name="gachaId">ガチャID</param>
        /// <param name="cnt">回数</param>
        /// <param name="complete">成功時処理</param>
        public void DrawGacha(int gachaId, int cnt,
            Action<bool, List<int>> complete)
        {
            // Starts a draw under a new currentTid. GetUnFinishedGacha and FinishGacha later send
            // that same tid, so it must not be replaced before the draw is finished.
            List<int> ret = new List<int>();

            app.currentTid = Utility.CreateGUID();

            WWWForm form = new WWWForm();
            form.AddField("gachaId", "" + gachaId);
            form.AddField("cnt", "" + cnt);
            form.AddField("tid", app.currentTid);

            logger.Log("ガチャの開始処理開始 tid=" + app.currentTid);

            Connect(BaseUrl + "app/gacha_draw.php", form,
                    (result) =>
                    {
                        // ユーザデータの更新
                        result.SetUserCoin();
                        result.SetUserDia();
                        result.SetUserGachaTicket();

                        var items = result["gacha"] as List<object>;
                        // The gacha list holds item ids, in the order the server sends them.
                        for (int i = 0; i < items.Count; i++)
                        {
                            ret.Add(int.Parse(items[i].ToString()));
                        }

                        User.Save();
                        app.UpdateHeader();

                        complete(true, ret);
                    }, (code) =>
                    {
                        logger.Error("ガチャを引く失敗 code=" + code);

                        complete(false, ret);
                    });
        }

        /// <summary>
        /// ガチャ終了チェック
        /// </summary>
        /// <param name="complete">成功時処理</param>
        public void GetUnFinishedGacha(Action<bool, List<int>> complete)
        {
            WWWForm form = new WWWForm();
            // Sends the tid of the most recent draw. If another call has replaced currentTid since
            // then, the server is asked about that call's transaction instead.
            form.AddField("tid", app.currentTid);

            logger.Log("終了していないガチャの確認 tid=" + app.currentTid);

            Connect(BaseUrl + "app/gacha_status.php", form,
                    (result) =>
                    {
                        List<int> itemList = new List<int>();

                        // 存在しなくてもOK
                        if (result.ContainsKey("selection"))
                        {
                            logger.Log("取得した終了していないガチャのアイテムID: " + result["selection"].ToString());

                            string itemId = result["selection"].ToString();
                            string[] items = itemId.Split(',');

                            // Parsing stops at the first entry that is not a number. For example,
                            // "12,34," gives [12, 34] and "12,,34" gives only [12].
                            foreach (string item in items)
                            {
                                int id;
                                if (int.TryParse(item, out id))
                                {
                                    itemList.Add(id);
                                }
                                else
                                {
                                    // 何も存在しないのにカンマとかがあるとき。
                                    break;
                                }
                            }
                        }

                        // When items are found, the server's tid becomes currentTid so the pending
                        // draw can be finished. When none are found, complete receives true and
                        // null.
                        if (itemList.Count > 0)
                        {
                            app.currentTid = result["tid"].ToString();
                            complete(true, itemList);
                        }
                        else
                        {
                            complete(true, null);
                        }
                    },
                    (code) =>
                    {
                        complete(false, null);
                    });
        }

        /// <summary>
        /// ガチャ終了処理
        /// </summary>
        /// <param name="itemId">ガチャアイテムID</param>
        /// <param name="numCoin">コイン数</param>
        /// <param name="complete">成功時処理</param>
        public void FinishGacha(int itemId, int numCoin, Action<bool> complete)
        {
            // Finishes the draw under currentTid. The coin total is refreshed, and the gacha
            // item's toy is added only when numCoin is 0 or less; a positive numCoin means the
            // result was taken as coins.
            logger.Log("ガチャの終了処理開始");

            WWWForm form = new WWWForm();
            form.AddField("itemId", "" + itemId);
            form.AddField("numCoin", "" + numCoin);
            form.AddField("tid", app.currentTid);

            logger.Log("ガチャの終了処理開始 tid=" + app.currentTid);

            Connect(BaseUrl + "app/gacha_finish.php", form, (result) =>
            {
                logger.Log("ガチャ終了成功");

                result.SetUserCoin();

                if (numCoin <= 0)
                {
                    // 獲得したアイテムの付与
                    int id = Master.gachaItems[itemId].itemId;
                    AddToy(id, 1);
                }

                app.UpdateHeader();
                User.Save();
                Login((loginCode) =>
                {
                    logger.Log("ガチャでオモチャ獲得のログイン");
                    complete(true);
                    if (loginCode == 0)
                    {
                    }
                });
            }, (code) =>
            {
                logger.Error("ガチャ終了失敗 code=" + code);

                complete(false);
            });
        }

        /// <summary>
        /// ニックネーム登録可否チェック
        /// </summary>
        /// <param name="nickname">ニックネーム</param>
        /// <param name="complete">成功時処理</param>
        public void ValidateNickname(string nickname, Action<int, string> complete)
        {
            // Turns the code into an error line for the name form. NameError gets its own text,
            // and any other non-fatal code gets an empty-input or generic message based on the
            // nickname length.
            WWWForm form = new WWWForm();
            form.AddField("nickname", string.Empty + nickname);

            Connect(BaseUrl + "app/user_nickname.php", form,
                    (result, code) =>
                    {
                        logger.Log("コード" + code);

                        string msg = string.Empty;

                        switch (code)
                        {
                            case ErrorCode.NameError:
                                msg = "・使用禁止文字が含まれています";
                                break;

                            case ErrorCode.Success:
                                break;

                            default:
                                // 入力されていない場合
                                if (nickname.Length < 1)
                                {
                                    msg = "・文字が入力されていません";
                                }
                                else  // 何かしらの理由で登録できなかった場合
                                {
                                    msg = "・変更できませんでした";
                                }
                                break;
                        }

                        complete(code, msg);
                    });
        }

        /// <summary>
        /// SNS投稿可否チェック
        /// </summary>
        /// <param name="text">投稿するテキスト</param>
        /// <param name="complete">成功時処理</param>
        public void ValidateSnsPost(string text, Action<int, string> complete)
        {
            // Same mapping for post text, where NgWordError has its own text. A null text would
            // fail at the Length check in the default branch.
            WWWForm form = new WWWForm();
            form.AddField("text", string.Empty + text);

            Connect(BaseUrl + "app/sns_post.php", form,
                    (result, code) =>
                    {
                        logger.Log("コード" + code);

                        string msg = string.Empty;

                        switch (code)
                        {
                            case ErrorCode.NgWordError:
                                msg = "・使用禁止文字が含まれています";
                                break;

                            case ErrorCode.Success:
                                break;

                            default:
                                // 入力されていない場合
                                if (text.Length < 1)
                                {
                                    msg = "・文字が入力されていません";
                                }
                                else  // 何かしらの理由で投稿できなかった場合
                                {
                                    msg = "・投稿できませんでした";
                                }
                                break;
                        }

                        complete(code, msg);
                    });
        }

        /// <summary>
        /// LINE投稿
        /// </summary>
        /// <param name="message">投稿テキスト</param>
        /// <param name="filePath">画像ファイルパス</param>
        /// <param name="complete">成功時処理</param>
        public void PostSnsLine(string message, string filePath, Action<int, string> complete)
        {
            // Posts through the SocialWorker plugin without a server call. Success maps to
            // ErrorCode.Success, and Error or NotAvailable map to UnknownException.
            logger.Log("LINEへ投稿" + message);

            SWorker.SocialWorker.PostLine(message, filePath,
                                          (result) =>
                                          {
                                              switch (result)
                                              {
                                                  case SWorker.SocialWorkerResult.Success:
                                                      complete(ErrorCode.Success, string.Empty);
                                                      break;

                                                  case SWorker.SocialWorkerResult.Error:
                                                  case SWorker.SocialWorkerResult.NotAvailable:
                                                      complete(ErrorCode.UnknownException, string.Empty);
                                                      break;
                                              }
                                          });
        }

        /// <summary>
        /// Twitter投稿
        /// </summary>
        /// <param name="message">投稿テキスト</param>
        /// <param name="filePath">画像ファイルパス</param>
        /// <param name="complete">成功時処理</param>
        public void PostSnsTwitter(string message, string filePath, Action<int, string> complete)
        {
            // Same mapping as PostSnsLine for the Twitter post.
            logger.Log("Twitterへ投稿" + message);

            SWorker.SocialWorker.PostTwitter(message, filePath,
                                             (result) =>
                                             {
                                                 switch (result)
                                                 {
                                                     case SWorker.SocialWorkerResult.Success:
                                                         complete(ErrorCode.Success, string.Empty);
                                                         break;

                                                     case SWorker.SocialWorkerResult.Error:
                                                     case SWorker.SocialWorkerResult.NotAvailable:
                                                         complete(ErrorCode.UnknownException, string.Empty);
                                                         break;
                                                 }
                                             });
        }


        /// <summary>
        /// sns投稿終了
        /// </summary>
        /// <param name="category">sns投稿タイプ列挙</param>
        /// <param name="complete">成功時処理</param>
        public void FinishSnsPost(SnsCategory category, Action<bool> complete)
        {
            // Reports a finished post for the category under a new transaction id. On success the
            // post is counted on the user, the gift list is refreshed and the user is saved.
            logger.Log("SNS投稿の終了処理開始");

            WWWForm form = new WWWForm();
            form.AddField("category", (int)category);

            string tid = Utility.CreateGUID();
            form.AddField("tid", tid);

            logger.Log("SNS投稿の終了処理開始 tid=" + tid);

            Connect(BaseUrl + "app/sns_finish.php", form, (result) =>
            {
                logger.Error("SNS投稿終了成功");

                AddSns(category);

                result.SetMasterGiftsAndUserTemporaryGiftExjsts();

                User.Save();

                complete(true);
            }, (code) =>
            {
                logger.Error("SNS投稿終了失敗 code=" + code);

                complete(false);
            });
        }

        /// <summary>
        /// ログインボーナス受取
        /// </summary>
        /// <param name="loginBonusItemId">ログインボーナスID</param>
        /// <param name="complete">成功時処理</param>
        public void FinishLoginBonus(int loginBonusItemId, Action<bool> complete)
        {
            // Claims a login bonus item. The pending id from Login is cleared only when it matches
            // the claimed one, so claiming another id leaves the pending one in place.
            WWWForm form = new WWWForm();
            form.AddField("loginBonusItemId", "" + loginBonusItemId);
            form.AddField("tid", Utility.CreateGUID());

            Connect(BaseUrl + "app/loginbonus_finish.php", form,
                    (result) =>
                    {
                        logger.Log("ログインボーナス受取成功");

                        result.SetMasterGiftsAndUserTemporaryGiftExjsts();

                        if (loginBonusItemId == UserTemporary.loginBonusItemId)
                        {
                            UserTemporary.loginBonusItemId = 0;
                        }

                        User.Save();

                        complete(true);
                    },
                    (code) =>
                    {
                        logger.Log("ログインボーナス受取失敗 code=" + code);

                        complete(false);
                    });
        }

        /// <summary>
        /// 定期購読受取
        /// </summary>
        /// <param name="subscriptionItemId">定期購読のID</param>
        /// <param name="complete">成功時処理</param>
        public void FinishSubscription(int subscriptionItemId, Action<bool> complete)
        {
            // Claims a subscription item. The matching pending entry is removed from
            // subscription.next, and the break stops the loop right after Remove, so the loop does
            // not continue over the changed collection.
            WWWForm form = new WWWForm();
            form.AddField("subscriptionItemId", "" + subscriptionItemId);
            form.AddField("tid", Utility.CreateGUID());

            // デバッグ購読受け取り可能状態
            if (app.pref.DebugSubscriptionCanReceive)
            {
                form.AddField("debug_can_receive", "true");
            }

            Connect(BaseUrl + "app/subscription_finish.php", form,
                    (result) =>
                    {
                        logger.Log("定期購読受取成功");

                        result.SetMasterGiftsAndUserTemporaryGiftExjsts();

                        foreach (KeyValuePair<int, int> kvp in UserTemporary.subscription.next)
                        {
                            if (kvp.Value == subscriptionItemId)
                            {
                                UserTemporary.subscription.next.Remove(kvp.Key);
                                break;
                            }
                        }

                        User.Save();

                        complete(true);
                    },
                    (code) =>
                    {
                        logger.Log("定期購読受取失敗 code=" + code);

                        complete(false);
                    });
        }

        /// <summary>
        /// スタートダッシュボーナス受取
        /// </summary>
        /// <param name="bonusDay">ボーナス日</param>
        /// <param name="complete">成功時処理</param>
        public void FinishStartDashBonus(int bonusDay, Action<bool> complete)
        {
            // Claims the start-dash reward for bonusDay and clears the pending day id.
            WWWForm form = new WWWForm();

            // ユーザーID。
            form.AddField("userId", "" + User.id);

            // スタートダッシュボーナス日。
            form.AddField("day", "" + bonusDay);

            // ランダム文字列（3～32文字の英数字）。
            form.AddField("tid", Utility.CreateGUID());

            // デバッグ購読受け取り可能状態
            if (app.pref.DebugSubscriptionCanReceive)
            {
                form.AddField("debug_can_receive", "true");
            }

            Connect(BaseUrl + "app/startdash_bonus_update.php", form,
                    (result) =>
                {
                    result.SetMasterGiftsAndUserTemporaryGiftExjsts();

                    UserTemporary.startDashBonusId = 0;

                    int dayMax = 7;
                    // With a 7-day run, claiming day 7 or later ends qualification and cancels the
                    // three reminders. Any earlier day reschedules them from now.
                    if (bonusDay >= dayMax)
                    {
                        // 本日分を取得したら、
                        Core.I.App.pref.QualifiesForStartDashBonus = "false";

                        // 今後のスタートダッシュボーナスの意味はないため、
                        // スタートダッシュボーナスのノーティフィケーションを
                        // 止めておく。
                        Core.I.App.ResetStartDashBonusNotification();
                    }
                    else
                    {
                        // まだスタートダッシュ・ボーナスを期限内で
                        // もらえる間は、ノーティフィケーションをセットし直しておく
                        Core.I.App.SetStartDashBonusNotification();
                    }

                    User.Save();
                    complete(true);
                },
                (code) =>
                {
                    complete(false);
                });
        }

        /// <summary>
        /// カムバックボーナス受取
        /// </summary>
        /// <param name="bonusDay">ボーナス日</param>
        /// <param name="complete">成功時処理</param>
        public void FinishComebackBonus(int bonusDay, Action<bool> complete)
        {
            // Claims the pending comeback bonus by its id, then clears both the id and the day.
            WWWForm form = new WWWForm();

            // ユーザーID。
            form.AddField("userId", "" + User.id);

            // カムバックボーナスID。
            form.AddField("comebackBonusId", "" + UserTemporary.comeBackBonusId);

            // ランダム文字列（3～32文字の英数字）。
            form.AddField("tid", Utility.CreateGUID());

            // デバッグ購読受け取り可能状態
            if (app.pref.DebugSubscriptionCanReceive)
            {
                form.AddField("debug_can_receive", "true");
            }

            Connect(BaseUrl + "app/comeback_bonus_update.php", form,
                    (result) =>
            {
                result.SetMasterGiftsAndUserTemporaryGiftExjsts();

                UserTemporary.comeBackBonusId = 0;
                UserTemporary.comeBackBonusDay = 0;

                int dayMax = 7;

                // On a day of 7 or later, the start-dash qualification preference is set to
                // "false" and the comeback reminders are cancelled. Earlier days reschedule the
                // comeback reminders from now.
                if (bonusDay >= dayMax)
                {
                    // 本日分を取得したら、
                    Core.I.App.pref.QualifiesForStartDashBonus = "false";

                    // 今後のカムバックボーナスの意味はないため、
                    // カムバックボーナスのノーティフィケーションを
                    // 止めておく。
                    Core.I.App.ResetComebackBonusNotification();
                }
                else
                {
                    // まだカムバック・ボーナスを期限内で
                    // もらえる間は、ノーティフィケーションをセットし直しておく
                    Core.I.App.SetComebackBonusNotification();
                }

                User.Save();
                complete(true);
            },
            (code) =>
            {
                complete(false);
            });
        }

        /// <summary>
        /// Runs DummyConnecting on AppMain, because Api is not a MonoBehaviour and cannot start
        /// coroutines itself.
        /// </summary>
        private void DummyConnect(Action<bool> complete)
        {
            app.StartCoroutine(DummyConnecting(complete));
        }

        private IEnumerator DummyConnecting(Action<bool> complete)
        {
            // Shows the overlay for 1.5 seconds, then reports success. No request is sent.
            app.ShowLoading(true);

            yield return new WaitForSeconds(1.5f);

            app.ShowLoading(false);

            if (complete != null)
            {
                complete(true);
            }

            yield return null;
        }

        /// <summary>
        /// おもちゃ追加
        /// </summary>
        /// <param name="toyId">おもちゃID</param>
        /// <param name="num">追加数</param>
        public void AddToy(int toyId, int num)
        {
            // Adds the toys to the user, then unlocks the gallery of each present linked to the
            // toy. Links of 0 or below are skipped.
            User.AddToy(toyId, num);

            Toy toy = Master.toys[toyId];

            // プレゼント当てはめギャラリーチェック
            if (toy.presentIdKuma > 0)
                CheckGallery(toy.presentIdKuma);
            if (toy.presentIdKokuma > 0)
                CheckGallery(toy.presentIdKokuma);
            if (toy.presentIdTori > 0)
                CheckGallery(toy.presentIdTori);
        }

        /// <summary>
        /// おやつ追加
        /// </summary>
        /// <param name="snackId">おやつID</param>
        /// <param name="num">追加数</param>
        public void AddSnack(int snackId, int num)
        {
            User.AddSnack(snackId, num);
        }

        /// <summary>
        /// プレゼント追加
        /// </summary>
        /// <param name="presentId">プレゼントID</param>
        /// <param name="num">追加数</param>
        /// <returns>新規ゲット</returns>
        public bool AddPresent(int presentId, int num)
        {
            // Returns the new-get flag from User.AddPresent. Each call unlocks the present's
            // gallery and checks the must-mission link; a new present can also raise the room
            // level, which is sent as a KPI event.
            bool ret = User.AddPresent(presentId, num);

            CheckGallery(presentId);

            CheckMustMissionPresent(presentId);

            if (ret)
            {
                Review.Set();

                int level = AppUtil.CheckLevelupPresent(presentId);
                if (level > 0)
                {
                    User.RoomLevel = level;

                    KPIManager.SendEvent(KPIManager.Event.RoomLevel, User.RoomLevel);
                }
            }

            return ret;
        }

        /// <summary>
        /// インテリア追加
        /// </summary>
        /// <param name="interiorId">インテリアID</param>
        /// <param name="num">追加数</param>
        /// <returns>新規ゲット</returns>
        public bool AddInterior(int interiorId, int num)
        {
            // Passes through to the user store and returns whether the interior is new. No gallery
            // or mission checks apply here.
            bool ret = User.AddInterior(interiorId, num);

            return ret;
        }

        /// <summary>
        /// パズルプレゼント追加
        /// </summary>
        /// <param name="puzzlePresentId">パズルプレゼントID</param>
        /// <param name="num">追加数</param>
        /// <returns>新規ゲット</returns>
        public bool AddPuzzlePresent(int puzzlePresentId, int num)
        {
            // Passes through to the user store and returns whether the puzzle present is new.
            bool ret = User.AddPuzzlePresent(puzzlePresentId, num);

            return ret;
        }

        /// <summary>
        /// プレゼントを追加し獲得状態を返す
        /// </summary>
        public PresentGetState AddPresentAndCheckState(int presentId, int num)
        {
            // Adds a present and reports the results as flags. The gallery size counts only master
            // rows that are not hidden, and ownership is counted before and after the add to
            // detect the item that completes the gallery.
            PresentGetState ret = PresentGetState.None;

            int maxCount = 0;
            int currentCount = 0;
            int addedCount = 0;

            int galleryId = Master.presents[presentId].galleryId;
            foreach (Present master in Master.presents)
            {
                if (master.galleryId == galleryId &&
                    master.hiddenInGallery != 1)
                {
                    maxCount++;
                }
            }

            foreach (User.PresentItem item in User.PresentList)
            {
                if (item.presentId <= 0) continue;

                // Counts owned present entries whose gallery matches and that are not hidden.
                // Entries with an id of 0 or below are skipped.
                if (Master.presents[item.presentId].galleryId == galleryId &&
                    Master.presents[item.presentId].hiddenInGallery != 1)
                {
                    currentCount++;
                }
            }

            bool isNewGet = AddPresent(presentId, num);

            if (isNewGet)
            {
                ret |= PresentGetState.NewGet;

                // The level check runs again after AddPresent has already applied it, and only
                // sets the RoomLevelUp flag here.
                int level = AppUtil.CheckLevelupPresent(presentId);
                if (level > 0)
                    ret |= PresentGetState.RoomLevelUp;
            }

            // A gallery that was already complete before the add is not reported again. For
            // example, with 5 visible items, owning 4 and adding the fifth gives an addedCount of
            // 5 and sets GalleryComplete.
            if (maxCount != currentCount)
            {
                foreach (User.PresentItem item in User.PresentList)
                {
                    if (item.presentId <= 0) continue;

                    if (Master.presents[item.presentId].galleryId == galleryId &&
                        Master.presents[item.presentId].hiddenInGallery != 1)
                    {
                        addedCount++;
                    }
                }

                if (maxCount == addedCount)
                {
                    ret |= PresentGetState.GalleryComplete;
                }
            }

            return ret;
        }

        /// <summary>
        /// ギャラリー追加
        /// </summary>
        /// <param name="galleryId">ギャラリーID</param>
        public void AddGallery(int galleryId)
        {
            // Ids missing from the gallery table are ignored, so CheckGallery for a present with
            // no gallery changes nothing.
            if (!Master.gallerys.Exists(galleryId))
            {
                return;
            }

            User.AddGallery(galleryId);
        }

        /// <summary>
        /// レベル追加
        /// </summary>
        /// <param name="num">追加数</param>
        public void AddLevel(int num)
        {
            // Raises the shop level locally and refreshes the header. No server call is made.
            User.Level += num;
            app.UpdateHeader();
        }

        /// <summary>
        /// 通貨情報を取得する
        /// </summary>
        public void GetUserCurrencies(Action<bool> complete)
        {
            // Copies coin, key and dia from the server and refreshes the header. OnPreSceneStart
            // waits for this before entering Home from the title.
            WWWForm form = new WWWForm();

            Connect(BaseUrl + "app/get_user_currencies.php", form,
                    (result) =>
                    {
                        result.SetUserCoin();
                        result.SetUserKey();
                        result.SetUserDia();

                        app.UpdateHeader();

                        complete(true);
                    },
                    (code) =>
                    {
                        logger.Error("取得失敗 code=" + code);

                        complete(false);
                    });
        }

        /// <summary>
        /// コイン金額を取得する
        /// </summary>
        /// <param name="complete">成功時処理</param>
        public void GetCoin(Action<bool> complete)
        {
            // Copies only the server's coin total.
            WWWForm form = new WWWForm();

            Connect(BaseUrl + "app/coin_get.php", form,
                (result) =>
                {
                    result.SetUserCoin();

                    app.UpdateHeader();

                    complete(true);
                },
                (code) =>
                {
                    logger.Error("取得失敗 code=" + code);

                    complete(false);
                });
        }

        /// <summary>
        /// コイン付与
        /// </summary>
        /// <param name="num">付与するコイン数</param>
        public void AddCoin(int num)
        {
            // Changes only the local count; the server is not told. Server-backed changes go
            // through the endpoint calls above.
            User.Coin += num;
            app.UpdateHeader();
        }

        /// <summary>
        /// ダイヤ付与
        /// </summary>
        /// <param name="num">付与するダイヤ数</param>
        public void AddDiamond(int num)
        {
            // Changes only the local dia count and refreshes the header.
            User.Dia += num;
            app.UpdateHeader();
        }

        /// <summary>
        /// カギ情報取得
        /// </summary>
        /// <param name="complete">成功時処理</param>
        public void GetKey(Action<bool> complete)
        {
            // Copies the server's key count, saves and refreshes the header. Update calls this
            // after adding keys locally.
            WWWForm form = new WWWForm();

            Connect(BaseUrl + "app/key_get.php", form, (result) =>
           {
               result.SetUserKey();
               
               User.Save();
               app.UpdateHeader();

               complete(true);
           }, (code) =>
           {
               complete(false);
           });
        }

        /// <summary>
        /// カギ獲得
        /// </summary>
        /// <param name="act">行動ID</param>
        /// <param name="num">獲得数</param>
        /// <param name="complete">成功時処理</param>
        public void AddKey(string act, int num, Action<bool> complete)
        {
            // Adds keys on the server for the given ApiAction reason. The reply also updates the
            // last-value fields and the ad-free key state.
            WWWForm form = new WWWForm();
            form.AddField("num", string.Empty + num);
            form.AddField("tid", Utility.CreateGUID());
            form.AddField("act", act);

            Connect(BaseUrl + "app/key_add.php", form,
                    (result) =>
                    {
                        result.SetUserKey();
                        result.SetUserLast();
                        result.SetUserTemporaryAdFreeKey();

                        User.Save();
                        app.UpdateHeader();

                        complete(true);
                    }, (code) =>
                    {
                        complete(false);
                    });
        }

        /// <summary>
        /// カギ消費
        /// </summary>
        /// <param name="act">行動ID</param>
        /// <param name="num">消費数</param>
        /// <param name="opt">オプション</param>
        /// <param name="complete">成功時処理</param>
        public void UseKey(string act, int num, int opt, Action<bool> complete)
        {
            // Spends keys for the given act. An opt of -1 means no option, and the field is left
            // out of the request.
            WWWForm form = new WWWForm();
            form.AddField("num", string.Empty + num);
            form.AddField("tid", Utility.CreateGUID());
            form.AddField("act", act);

            if (opt != -1)
            {
                form.AddField("opt", "" + opt);
            }

            Connect(BaseUrl + "app/key_use.php", form,
                    (result) =>
                    {
                        result.SetUserKey();
                        result.SetUserLast();

                        User.Save();
                        app.UpdateHeader();

                        complete(true);
                    }, (code) =>
                    {
                        complete(false);
                    });
        }

        /// <summary>
        /// カギ購入
        /// </summary>
        /// <param name="num">購入数</param>
        /// <param name="complete">成功時処理</param>
        public void BuyKey(int num, System.Action<bool> complete)
        {
            // Buys keys with dia, so the reply updates both counts.
            WWWForm form = new WWWForm();
            form.AddField("num", "" + num);
            form.AddField("tid", Utility.CreateGUID());

            Connect(BaseUrl + "app/buy_key.php", form,
                    (result) =>
                    {
                        result.SetUserDia();
                        result.SetUserKey();
                        result.SetUserLast();

                        User.Save();
                        app.UpdateHeader();

                        complete(true);
                    },
                    (code) =>
                    {
                        logger.Error("購入失敗 code=" + code);

                        complete(false);
                    });
        }

        /// <summary>
        /// ダイヤ情報取得
        /// </summary>
        /// <param name="complete">成功時処理</param>
        public void GetDia(System.Action<bool> complete)
        {
            // Copies only the server's dia total.
            WWWForm form = new WWWForm();

            Connect(BaseUrl + "app/dia_get.php", form, (result) =>
                    {
                        result.SetUserDia();

                        app.UpdateHeader();

                        complete(true);
                    }, (code) =>
                    {
                        logger.Error("取得失敗 code=" + code);

                        complete(false);
                    });
        }

        /// <summary>
        /// ダイヤ獲得
        /// </summary>
        /// <param name="num">獲得数</param>
        /// <param name="complete">成功時処理</param>
        public void AddDia(int num, Action<bool> complete)
        {
            // Adds dia on the server, copies the new total from the reply and refreshes the
            // header.
            WWWForm form = new WWWForm();
            form.AddField("num", "" + num);
            form.AddField("tid", Utility.CreateGUID());

            Connect(BaseUrl + "app/dia_add.php", form,
                    (result) =>
                    {
                        result.SetUserDia();

                        app.UpdateHeader();

                        complete(true);
                    },
                    (code) =>
                    {
                        logger.Error("購入失敗 code=" + code);

                        complete(false);
                    });
        }

        /// <summary>
        /// ダイヤ消費
        /// </summary>
        /// <param name="act">行動ID</param>
        /// <param name="num">消費数</param>
        /// <param name="opt">オプション</param>
        /// <param name="complete">成功時処理</param>
        public void UseDia(string act, int num, int opt, Action<bool> complete)
        {
            // Spends dia for the given act. As in UseKey, an opt of -1 leaves the option field
            // out.
            WWWForm form = new WWWForm();
            form.AddField("num", "" + num);
            form.AddField("tid", Utility.CreateGUID());
            form.AddField("act", act);

            if (opt != -1)
            {
                form.AddField("opt", "" + opt);
            }

            Connect(BaseUrl + "app/dia_use.php", form,
                    (result) =>
                    {
                        result.SetUserDia();

                        app.UpdateHeader();

                        complete(true);
                    },
                    (code) =>
                    {
                        logger.Error("購入失敗 code=" + code);

                        complete(false);
                    });
        }

        /// <summary>
        /// チュートリアル終了処理
        /// </summary>
        public void FinishTutorial(Action<bool> complete)
        {
            // Uploads the user, marks the tutorial finished with step -1, and refreshes currencies
            // and gifts from the reply.
            logger.Log("チュートリアルの終了処理開始");

            WWWForm form = new WWWForm();
            form.AddField("data", JsonUtility.ToJson(app.user));
            string tid = Utility.CreateGUID();
            form.AddField("tid", tid);

            logger.Log("チュートリアルの終了処理開始 tid=" + tid);

            Connect(BaseUrl + "app/tutorial_finish.php", form, (result) =>
            {
                logger.Error("チュートリアル終了成功");

                result.SetUserCoin();
                result.SetUserDia();
                result.SetUserKey();
                result.SetUserLast();
                User.Tutorial = true;
                User.TutorialStep = -1;

                // 直前に取得したお届け物を取得する
                result.SetMasterGiftsAndUserTemporaryGiftExjsts();

                // 2016年9月一日以前はキイロイトリを配る
                if (DateTime.Parse("2016/09/01").CompareTo(DateTime.Now) > 0)
                {
                    AddPresent(586, 1);
                    AddPresent(587, 1);
                    AddPresent(588, 1);
                    AddPresent(589, 1);
                    AddPresent(590, 1);
                }

                User.Save();

                app.UpdateHeader();

                complete(true);
            }, (code) =>
            {
                logger.Error("チュートリアル終了失敗 code=" + code);

                complete(false);
            });
        }

        /// <summary>
        /// 掃除開始処理
        /// </summary>
        /// <param name="num">開始コスト</param>
        /// <param name="complete">成功時処理</param>
        public void StartCleaning(int num, Action<bool> complete)
        {
            logger.Log("掃除の開始処理開始");

            // Starts a cleaning run under a new currentTid, which FinishCleaning sends back. Any
            // other call that replaces currentTid in between breaks that pairing.
            app.currentTid = Utility.CreateGUID();

            WWWForm form = new WWWForm();
            form.AddField("num", "" + num);
            form.AddField("tid", app.currentTid);

            logger.Log("掃除の開始処理開始 tid=" + app.currentTid);

            Connect(BaseUrl + "app/cleaning_start.php", form, (result) =>
            {
                logger.Warning("掃除開始成功");

                // The key count after paying the start cost comes from the reply's key field, when
                // the reply includes it.
                result.HasKeyToInt("key",
                                   (value) =>
                {
                    logger.Log("掃除する" + value);

                    User.Key = value;
                });

                result.SetUserLast();

                User.Save();

                app.UpdateHeader();

                complete(true);
            }, (code) =>
            {
                logger.Error("掃除開始失敗 code=" + code);

                complete(false);
            });
        }

        /// <summary>
        /// 掃除終了処理
        /// </summary>
        /// <param name="numCoin">使用したコイン数</param>
        /// <param name="numDia">使用したダイヤ数</param>
        /// <param name="rewardIds">プレゼントID</param>
        /// <param name="complete">成功時処理</param>
        public void FinishCleaning(int numCoin, int numDia, List<int> rewardIds, Action<bool> complete)
        {
            logger.Log("掃除の終了処理開始");

            // Reward ids are joined by ToIdsString and sent with the coin and dia totals under the
            // tid set by StartCleaning.
            string rewardIdsTxt = rewardIds.ToIdsString();

            WWWForm form = new WWWForm();
            form.AddField("numCoin", "" + numCoin);
            form.AddField("numDia", "" + numDia);
            form.AddField("rewardIds", string.Empty + rewardIdsTxt);

            form.AddField("tid", app.currentTid);

            logger.Log("掃除の終了処理開始 tid=" + app.currentTid + " rewardIds=" + rewardIdsTxt);

            Connect(BaseUrl + "app/cleaning_finish.php", form, (result) =>
            {
                logger.Warning("掃除終了成功");

                // ユーザデータの更新
                result.SetUserCoin();
                result.SetUserDia();

                User.Save();
                app.UpdateHeader();

                // ログインした、内部でユーザーデータのセーブをする
                Login((loginCode) =>
                {
                    logger.Log("掃除終了でアイテム獲得のログイン");

                    complete(true);

                    if (loginCode == 0)
                    {
                    }
                });
            }, (code) =>
            {
                logger.Error("掃除終了失敗 code=" + code);

                complete(false);
            });
        }

        /// <summary>
        /// SNS投稿追加
        /// </summary>
        /// <param name="category">種類</param>
        public void AddSns(SnsCategory category)
        {
            // Passes through to the user's SNS post record.
            User.AddSns(category);
        }

        /// <summary>
        /// 指定のミッション実行時に呼ぶ
        /// </summary>
        /// <param name="missionType">ミッション種類</param>
        /// <param name="addNum">指定の数</param>
        public void AddMissionCount(MissionType missionType, int addNum = 1)
        {
            // ミッション内容が有効期限切れだったら初期化を行う
            if (AppUtil.isExpireMission())
            {
                // An expired mission set is rebuilt first, so counts go to the current day's
                // missions.
                InitializeMission();
            }

            // Adds to every mission whose master type matches, so two missions of the same type
            // both advance.
            foreach(User.MissionItem item in User.dailyMission.mission){
                if(Master.dailyMissions[item.missionId].type == (int)missionType)
                {
                    item.num += addNum;
                }

            }
        }

        // ミッションクリアボタンを押したとき、サーバーでミッションを終了
        public void ClearMission(Action<bool> complete)
        {
            // An index at or past the end means every mission is done, and the method returns
            // without calling complete.
            if (User.dailyMission.index >= User.dailyMission.mission.Length)
            {
                return;
            }

            User.MissionItem currentMissionItem = User.dailyMission.mission[User.dailyMission.index];
            DailyMission currentMission = Master.dailyMissions[currentMissionItem.missionId];

            ClearMission(currentMission, complete);
        }

        // ミッションクリアボタンを押したとき、サーバーでミッションを終了
        public void ClearMission(DailyMission mission, Action<bool> complete)
        {
 
            // Clears a daily mission on the server, then grants its reward locally, records the
            // clear, advances the mission index and logs in again.
            int missionId = mission.id;

            WWWForm form = new WWWForm();
            form.AddField("missionId", "" + missionId);
            form.AddField("tid", Utility.CreateGUID());

            Connect(BaseUrl + "app/mission_clear.php", form, (result) =>
            {
                logger.Log("購入成功");

                // ユーザデータの更新
                result.SetUserCoin();
                result.SetUserDia();
                result.SetUserKey();
                result.SetUserLast();
                app.UpdateHeader();

                // サーバーから貰った報酬をユーザーデータに追加
                app.api.ReceiveMissionReward(missionId);

                // ミッション進行ステップを更新
                AddMissionCleared(missionId);

                // ミッション進行順を更新
                NextMission();

                // 報酬受取後はログイン処理をする
                Login((loginCode) =>
                {
                    logger.Log("ミッションクリアでアイテム獲得のログイン");

                    complete(true);

                    if (loginCode == 0)
                    {
                    }
                });

            }, (code) =>
            {
                logger.Error("ミッションクリア報酬受取失敗 code=" + code);

                complete(false);
            });
        }

        // ミッションクリアボタンを押したとき、サーバーでミッションを終了
        public void ClearMission(int mId, int type, int level, int eventId, Action<bool> complete)
        {

            // Clears an event or permanent mission. The type, level and event id are sent along
            // with the mission id.
            int missionId = mId;

            WWWForm form = new WWWForm();
            form.AddField("missionId", "" + missionId);
            form.AddField("missionType", "" + type);
            form.AddField("missionLevel", "" + level);
            form.AddField("eventId", "" + eventId);
            form.AddField("tid", Utility.CreateGUID());

            Connect(BaseUrl + "app/mission_clear.php", form, (result) =>
            {
                logger.Log("購入成功");

                // ユーザデータの更新
                result.SetUserCoin();
                result.SetUserDia();
                result.SetUserKey();
                result.SetUserLast();
                app.UpdateHeader();
                // A positive eventId reads the reward from the event mission table (type 1).
                // Otherwise the permanent mission table is used (type 2).
                if (eventId > 0)
                {
                    app.api.ReceiveMissionReward(missionId, 1);
                }
                else {
                    app.api.ReceiveMissionReward(missionId, 2);
                }

                User.Save();

                // 報酬受取後はログイン処理をする
                Login((loginCode) =>
                {
                    logger.Log("ミッションクリアでアイテム獲得のログイン");

                    complete(true);

                    if (loginCode == 0)
                    {
                    }
                });

            }, (code) =>
            {
                logger.Error("ミッションクリア報酬受取失敗 code=" + code);

                complete(false);
            });
        }

        /// <summary>
        /// ミッション報酬受け取る
        /// </summary>
        /// <param name="missionId">ミッションID</param>
        public void ReceiveMissionReward(int missionId)
        {
            // Grants a daily mission's reward by category. Toy, snack and present are handled,
            // while other categories give nothing locally. A positive rewardOpenLevel also raises
            // the shop level and sends a KPI event.
            DailyMission currentMission = Master.dailyMissions[missionId];

            RewardCategory category = (RewardCategory)currentMission.rewardCategory;

            if (category == RewardCategory.Toy)
            {
                // おもちゃ追加
                AddToy(currentMission.rewardId, currentMission.rewardNum);
            }
            else if (category == RewardCategory.Snack)
            {
                // おやつ追加
                AddSnack(currentMission.rewardId, currentMission.rewardNum);
            }
            else if (category == RewardCategory.Present)
            {
                // プレゼント追加
                AddPresent(currentMission.rewardId, currentMission.rewardNum);
            }

            // 報酬公開レベルアップ
            if (currentMission.rewardOpenLevel > 0)
            {
                logger.Log("ミッション報酬公開レベルアップ");
                AddLevel(currentMission.rewardOpenLevel);
                KPIManager.SendEvent(KPIManager.Event.ShopLevel, User.Level);
            }
        }

        public void ReceiveMissionReward(int missionId, int type)
        {
            // Type 1 uses the event mission table and type 2 the permanent one. Any other type
            // grants nothing. Only permanent missions can raise the shop level.
            if (type == 1)
            {
                // イベント報酬
                EventMission eventMission = Master.eventMission[missionId];
                RewardCategory category = (RewardCategory)eventMission.rewardCategory;

                if (category == RewardCategory.Toy)
                {
                    // おもちゃ追加
                    AddToy(eventMission.rewardId, eventMission.rewardNum);
                }
                else if (category == RewardCategory.Snack)
                {
                    // おやつ追加
                    AddSnack(eventMission.rewardId, eventMission.rewardNum);
                }
                else if (category == RewardCategory.Present)
                {
                    // プレゼント追加
                    AddPresent(eventMission.rewardId, eventMission.rewardNum);
                }
            }
            else if (type == 2)
            {
                // 通常報酬
                PermanentMission permanentMission = Master.permanentMission[missionId];
                RewardCategory category = (RewardCategory)permanentMission.rewardCategory;

                if (category == RewardCategory.Toy)
                {
                    // おもちゃ追加
                    AddToy(permanentMission.rewardId, permanentMission.rewardNum);
                }
                else if (category == RewardCategory.Snack)
                {
                    // おやつ追加
                    AddSnack(permanentMission.rewardId, permanentMission.rewardNum);
                }
                else if (category == RewardCategory.Present)
                {
                    // プレゼント追加
                    AddPresent(permanentMission.rewardId, permanentMission.rewardNum);
                }

                // 報酬公開レベルアップ
                if (permanentMission.rewardOpenLevel > 0)
                {
                    logger.Log("ミッション報酬公開レベルアップ");
                    AddLevel(permanentMission.rewardOpenLevel);
                    KPIManager.SendEvent(KPIManager.Event.ShopLevel, User.Level);
                }
            }
        }

        /// <summary>
        /// マストミッションの報酬かどうかの確認
        /// プレゼントを獲得したときに呼ばれます
        /// </summary>
        /// <param name="presentId">プレゼントID</param>
        public void CheckMustMissionPresent(int presentId)
        {
            int missionId = -1;

            // The loop does not stop at a match, so when several rows list the same present, the
            // last row's mission id wins.
            foreach (MustMissionPresent master in Master.mustMissionPresents)
            {
                if (presentId == master.presentId)
                {
                    missionId = master.missionId;
                }
            }

            if (missionId != -1)
            {
                int index = 0;
                for (; index < User.dailyMissionMustReserve.Count; index++)
                {
                    if (missionId == User.dailyMissionMustReserve[index].missionId)
                    {
                        break;
                    }
                }

                // A mission is reserved only once. The loop reaches Count only when no existing
                // reservation matched.
                if (index == User.dailyMissionMustReserve.Count)
                {
                    User.dailyMissionMustReserve.Add(new User.MissionMustReserve() { missionId = missionId, isFinish = 0 });
                    KPIManager.SendEvent(KPIManager.Event.MustMissionPresent, missionId);
                }
            }
        }

        /// <summary>
        /// ミッション達成済ライブラリに追加
        /// </summary>
        public void AddMissionCleared(int missionId)
        {
            // Records the clear and marks the matching must-mission reservation as finished, so
            // InitializeMission no longer picks it.
            User.AddMissionCleared(missionId);
            // マストミッションのフィニッシュ
            User.SetDailyMissionMustReserveFinish(missionId);
        }

        /// <summary>
        /// ミッションを次に進める。
        /// </summary>
        public void NextMission()
        {
            // Moves to the next mission. ClearMission() treats an index past the end as all
            // missions done.
            ++User.dailyMission.index;
        }

        /// <summary>
        /// チュートリアル用のマストミッションの登録。
        /// </summary>
        public void InitializeTutorialMission()
        {
            // Reserves the must-mission linked to the first present row, then builds the mission
            // set, so the tutorial's first mission is that one.
            CheckMustMissionPresent(Master.mustMissionPresents.GetByIndex(0).presentId);
            InitializeMission();
        }

        /// <summary>
        /// ミッション内容を変化させ初期化を行う
        /// </summary>
        public void InitializeMission()
        {
            // Rebuilds the daily mission slots. Slots still empty hold type 0 in types, so a
            // mission whose type is 0 is never picked while any slot is unfilled.
            DateTime currentDate = DateTime.Now;

            int myGroup = 1;
            int missionIndex = 0;
            int[] types = new int[User.dailyMission.mission.Length];
            for (int i = 0; i < User.dailyMission.mission.Length; i++)
            {
                types[i] = 0;
            }

            // 最初だけ指定したミッションを登録する
            if (User.Level < 1)
            {
                // Below shop level 1, unfinished must-missions fill the first slots, skipping
                // those above the room level or expired. Each filled slot also moves myGroup on by
                // one.
                for (int i = 0; i < User.dailyMissionMustReserve.Count; i++)
                {
                    if (missionIndex >= User.dailyMission.mission.Length) break;
                    if (User.dailyMissionMustReserve[i].isFinish == 1) continue;

                    DailyMission mission = Master.dailyMissions[User.dailyMissionMustReserve[i].missionId];

                    if (mission.roomLevel > User.RoomLevel) continue;
                    if (mission.IsExpired(currentDate)) continue;

                    User.dailyMission.mission[missionIndex] = new User.MissionItem() { missionId = User.dailyMissionMustReserve[i].missionId, num = 0 };

                    types[missionIndex] = Master.dailyMissions[User.dailyMission.mission[missionIndex].missionId].type;
                    myGroup++;
                    missionIndex++;
                }
            }

            // Each remaining slot takes one mission from the next group, starting at myGroup.
            // Groups whose pick fails leave the slot for the next group, and the loop ends when
            // the group number reaches the table's row count.
            for (; missionIndex < User.dailyMission.mission.Length && myGroup < Master.dailyMissions.Count; myGroup++)
            {
                int missionId = MakeDailyMission(myGroup, types, currentDate);
                if (missionId > 0)
                {
                    DailyMission mission = Master.dailyMissions[missionId];
                    User.dailyMission.mission[missionIndex] = new User.MissionItem() { missionId = mission.id, num = 0 };
                    types[missionIndex] = Master.dailyMissions[User.dailyMission.mission[missionIndex].missionId].type;

                    missionIndex++;
                }
            }

            // 足りない場合は後ろに詰める
            if (missionIndex != User.dailyMission.mission.Length)
            {
                // When fewer missions are found than there are slots, the found ones are shifted
                // to the end. With 3 slots and 2 found, slot 2 gets slot 1's mission, slot 1 gets
                // slot 0's, and the index starts at 1.
                int index2 = 1;
                for (int i = missionIndex; i > 0; i--)
                {
                    User.dailyMission.mission[User.dailyMission.mission.Length - index2] = User.dailyMission.mission[missionIndex - index2];
                    index2++;
                }
            }

            // The index points at the first filled slot, and orderTime is stamped with today's
            // date.
            User.dailyMission.index = User.dailyMission.mission.Length - missionIndex;
            User.dailyMission.orderTime = DateTime.Now.Date;
        }

        /// <summary>
        /// Weighted random pick within one group. Rows are skipped when above the room level,
        /// expired, of a type already used, or already cleared up to their clearLimit. It returns
        /// -1 when nothing qualifies.
        /// </summary>
        private int MakeDailyMission(int groupId, int[] types, DateTime currentDate)
        {
            List<DailyMission> lstMission = new List<DailyMission>();

            int allRate = 0;

            foreach (DailyMission master in Master.dailyMissions)
            {
                if (master.groupId != groupId) continue;
                if (master.roomLevel > User.RoomLevel) continue;
                if (master.IsExpired(currentDate)) continue;

                bool isOverlap = false;
                foreach (int type in types)
                {
                    if (master.type == type)
                    {
                        isOverlap = true;
                    }
                }

                if (isOverlap) continue;

                // ミッションクリア制限回数による制御
                if (master.clearLimit > 0)
                {
                    foreach (User.MissionCleared finishedMission in User.dailyMissionCleared)
                    {
                        if (master.id == finishedMission.missionId && master.clearLimit <= finishedMission.num)
                        {
                            isOverlap = true;
                        }
                    }

                    if (isOverlap) continue;
                }

                allRate += master.rate;

                lstMission.Add(master);
            }

            // Random.Range on ints excludes the upper bound, so the result runs from 0 to allRate
            // - 1. With allRate 0, the list is empty and the method returns -1.
            int randomNum = UnityEngine.Random.Range(0, allRate);

            foreach (DailyMission currentMission in lstMission)
            {
                // With rates [2, 3], randoms 0, 1 and 2 pick the first row (0 - 2 and 2 - 2 are at
                // most 0), while 3 and 4 pick the second.
                randomNum -= currentMission.rate;

                if (randomNum <= 0)
                {
                    return currentMission.id;
                }
            }

            return -1;
        }

        /// <summary>
        /// 指定プレゼントを加算したらギャラリーを開放する
        /// </summary>
        /// <param name="presentId">プレゼントID</param>
        public void CheckGallery(int presentId)
        {
            // Unlocks the gallery that the present belongs to. AddGallery ignores gallery ids that
            // are not in the table.
            AddGallery(Master.presents[presentId].galleryId);
        }

        public void CheckEventGallery()
        {
            // Unlocks every gallery that has not expired as of now.
            DateTime currentDate = DateTime.Now;

            foreach (Gallery gallery in Master.gallerys)
            {
                if (gallery.IsExpired(currentDate)) continue;

                AddGallery(gallery.id);
            }
        }

        /// <summary>
        /// 保管期間が過ぎたお届け物をプレゼントボックスに移動
        /// </summary>
        public bool CheckKeepBoxPresent()
        {
            // Moves keep-box items older than TrashBoxMoveTime to the trash box and reports
            // whether any moved.
            DateTime currentDate = DateTime.Now;

            List<int> removeIndex = new List<int>();

            for (int i = 0; i < User.KeepBoxList.Count; i++)
            {
                User.KeepBoxItem item = User.KeepBoxList[i];

                if (currentDate >= item.keepDate + TrashBoxMoveTime)
                {
                    removeIndex.Add(i);
                }
            }

            if (removeIndex.Count > 0)
            {
                // Indexes are removed from the highest down, so the earlier indexes in removeIndex
                // still point at the right items.
                for (int i = removeIndex.Count - 1; i >= 0; i--)
                {
                    User.KeepBoxItem item = User.KeepBoxList[removeIndex[i]];

                    User.TrashBoxList.Add(new User.TrashBoxItem() { presentId = item.presentId, trashDate = item.keepDate + TrashBoxMoveTime });
                    User.KeepBoxList.RemoveAt(removeIndex[i]);
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 期限切れごみ箱を消す
        /// </summary>
        public bool CheckTrashBoxPresent()
        {
            // Drops trash items whose trashDate plus TrashBoxDelTime is already past, and reports
            // whether the count changed.
            int beforeCount = User.TrashBoxList.Count;
            User.TrashBoxList.RemoveAll(x => x.trashDate + TrashBoxDelTime < DateTime.Now);

            return (beforeCount != User.TrashBoxList.Count);
        }

        public void SaveRoomScore(RoomScoringController.Room room, System.Action<bool> complete)
        {
            Debug.Log("Saving room score");

            //Add one since the floor id is set to the index of the current floor
            room.floorId++;

            WWWForm form = new WWWForm();
            // Sends the room's three sub-scores, the total and the event points along with the
            // user and event ids.
            form.AddField("userid", "" + User.id);
            form.AddField("floorid", "" + room.floorId);
            form.AddField("appeal", "" + room.totalAppeal);
            form.AddField("liveliness", "" + room.totalLiveliness);
            form.AddField("orderliness", "" + room.totalOrderliness);
            form.AddField("totalScore", "" + room.totalScore);
            form.AddField("eventid", "" + room.eventId);
            form.AddField("eventpoint", "" + room.totalEventPoints);

            Connect(BaseUrl + "app/room_resist_score.php", form,
                (result) =>
                 {
                     Debug.Log("a Saving done");
                     complete(true);
                 },
                 (code) =>
                 {
                     logger.Error("a Save 取得失敗 code=" + code);

                     complete(false);
                 });
        }

        public Dictionary<string, object> GetRoomScores(string userId, System.Action<bool> complete)
        {
            Debug.Log("Getting room scores");
            // Returns a dictionary right away. On the server path, if the request finishes after
            // this method returns, the returned value is the empty one, and the result should be
            // read from User.RoomScores.data inside complete.
            Dictionary<string, object> ret = new Dictionary<string, object>();

            DateTime now = DateTime.Now;
            // Rankings are cached. A fetch happens only when now is later than the stored
            // updatedAt plus one day.
            DateTime updatedAt = User.RoomScores.updatedAt.AddDays(1); //Add 24 hours to the previous update

            Debug.Log("now " + now);
            Debug.Log("updatedAt " + User.RoomScores.updatedAt);

            if (now > updatedAt)
            {
                Debug.Log("Getting data from server: ");

                WWWForm form = new WWWForm();
                form.AddField("userid", "" + userId);

                Connect(BaseUrl + "app/room_get_ranking.php", form,
                    (result) =>
                     {
                         ret = result;

                         UserTemporary.roomScores = result;
                         // Stamping today at 06:00 moves the next fetch to after 06:00 tomorrow.
                         // Fetching at 23:00 or at 02:00 leads to a refresh after 06:00 on the
                         // following day.
                         User.RoomScores.updatedAt = DateTime.Today.AddHours(6); // The day starts at 06:00
                         User.RoomScores.data = result;
                         User.Save();

                         complete(true);
                     },
                     (code) =>
                     {
                         logger.Error("取得失敗 code=" + code);

                         complete(false);
                     });
            }
            else
            {
                Debug.Log("Getting data locally: ");

                ret = User.RoomScores.data;
                complete(true);
            }

            return ret;
        }

        public void GetRoomHighscore(string userId, System.Action<UserTemporary.UserRoomHighscore> likeData)
        {
            WWWForm form = new WWWForm();
            form.AddField("userid", userId);

            // Re-serializes the MiniJSON dictionary to text so JsonUtility can fill the typed
            // highscore class. The same round trip is used by the profile, history, follow, like
            // and mission progress calls.
            Connect(BaseUrl + "app/room_get_highscore.php", form, (result) =>
            {
                logger.Log("GetRoomHighscore success");

                string json = MiniJson.Serialize(result);

                UserTemporary.UserRoomHighscore roomScore = JsonUtility.FromJson<UserTemporary.UserRoomHighscore>(json);

                likeData(roomScore);
            });
        }

        public void GetUserPublicRoom(string visitingId, System.Action<bool> complete)
        {
            WWWForm form = new WWWForm();
            form.AddField("visitingId", "" + visitingId);
            form.AddField("userId", "" + User.id);

            // Loads the visited user's public room into UserTemporary.visitingData.
            Connect(BaseUrl + "app/public_room_get.php", form,
                (result) =>
                 {
                     Debug.Log("got room data");

                     //Populate roomhistory
                     string json = MiniJson.Serialize(result);
                     Debug.Log("json: " + json);
                     UserTemporary.visitingData = JsonUtility.FromJson<UserTemporary.VisitingUserData>(json);

                     //If roomid is 0 
                     if(UserTemporary.visitingData.roomId == 0){
                         // A room id of 0 is treated as room 1.
                         UserTemporary.visitingData.roomId = 1;
                     }

                     complete(true);
                 });
        }

        public void SetUserPublicRoom(int roomId, System.Action<bool> complete)
        {
            WWWForm form = new WWWForm();

            form.AddField("userId", "" + User.id);
            form.AddField("roomId", "" + roomId);

            // Stores the chosen public room on the server; no local state changes.
            Connect(BaseUrl + "app/public_room_set.php", form, (result) =>
            {
                Debug.Log("set room data");

                complete(true);
            });
        }

        public void GetFriendHistory(string userId, System.Action<UserTemporary.HistoryData> historyData)
        {
            WWWForm form = new WWWForm();
            form.AddField("userId", "" + userId);

            // Passes the parsed friend history to the callback without storing it.
            Connect(BaseUrl + "app/friend_history_get.php", form, (result) =>
            {
                string json = MiniJson.Serialize(result);

                UserTemporary.HistoryData history = JsonUtility.FromJson<UserTemporary.HistoryData>(json);

                Debug.Log("history: " + UserTemporary.followData.follows.Count);

                historyData(history);
            });
        }

        public void GetUserProfile(string userId, System.Action<UserTemporary.UserProfile> profile)
        {
            WWWForm form = new WWWForm();
            form.AddField("userId", "" + userId);

            UserTemporary.UserProfile profileData = new UserTemporary.UserProfile();

            Connect(BaseUrl + "app/profile_get.php", form,
                (result) =>
                 {
                     Debug.Log("got profile data for: " + userId);

                     //Populate roomhistory
                     string json = MiniJson.Serialize(result);
                     Debug.Log("json: " + json);

                      
                     // Stores the profile in UserTemporary only when it is the player's own, and
                     // passes a parsed copy to the callback in every case.
                     if (User.id == userId) {
                        UserTemporary.userProfile = JsonUtility.FromJson<UserTemporary.UserProfile>(json);
                     }
                     profileData = JsonUtility.FromJson<UserTemporary.UserProfile>(json);
                     profile(profileData);
                 });
        }

        public void GetAllUserProfiles(string userId, System.Action<UserTemporary.Profiles> profile)
        {
            WWWForm form = new WWWForm();
            form.AddField("userId", "" + userId);

            UserTemporary.Profiles profileData = new UserTemporary.Profiles();

            Connect(BaseUrl + "app/profile_get_all.php", form,
                (result) =>
                 {
                     Debug.Log("got profile data for: " + userId);

                     //Populate roomhistory
                     string json = MiniJson.Serialize(result);
                     Debug.Log("json: " + json);


                     // Same rule: only the player's own profile list is kept in
                     // UserTemporary.userPro.
                     if (User.id == userId)
                     {
                         UserTemporary.userPro = JsonUtility.FromJson<UserTemporary.Profiles>(json);
                     }
                     profileData = JsonUtility.FromJson<UserTemporary.Profiles>(json);
                     profile(profileData);
                 });
        }

        public void GetRecommendedProfiles(string userId, System.Action<UserTemporary.Profiles> profile)
        {
            WWWForm form = new WWWForm();
            form.AddField("userId", "" + userId);

            Connect(BaseUrl + "app/recommended_profile_get.php", form,
                (result) =>
                 {
                     Debug.Log("got profile data for: " + userId);

                     //Populate roomhistory
                     string json = MiniJson.Serialize(result);
                     Debug.Log("json: " + json);


                     // The recommended list is passed to the callback without being stored.
                     UserTemporary.Profiles profileData = JsonUtility.FromJson<UserTemporary.Profiles>(json);
                     Debug.Log("recommended: " + profileData.follows.Count);

                     profile(profileData);
                 });
        }

        public void SetUserProfile(string message, System.Action<bool> complete)
        {
            WWWForm form = new WWWForm();
            form.AddField("userId", "" + User.id);
            form.AddField("message", "" + message);

            // Saves the profile message for the current user.
            Connect(BaseUrl + "app/profile_set.php", form, (result) =>
            {
                Debug.Log("set user data");

                complete(true);
            });
        }

        public void SetUserProfileLastLogin(System.Action<bool> complete)
        {
            WWWForm form = new WWWForm();
            form.AddField("userId", "" + User.id);

            // Updates the profile's last-login time on the server; no local state changes.
            Connect(BaseUrl + "app/profile_login_set.php", form, (result) =>
            {
                Debug.Log("set user data");

                complete(true);
            });
        }

        public void AddFollower(string userId, System.Action<bool> complete)
        {
            WWWForm form = new WWWForm();
            form.AddField("userId", "" + User.id);
            form.AddField("followId", "" + userId);

            // The current user follows userId.
            Connect(BaseUrl + "app/follower_add.php", form, (result) =>
            {
                Debug.Log("set user follower");

                complete(true);
            });
        }

        public void GetFollower(string userId, System.Action<bool> complete)
        {
            WWWForm form = new WWWForm();
            form.AddField("userId", "" + userId);
 
            // Replaces UserTemporary.followData with the follow lists for userId.
            Connect(BaseUrl + "app/follower_get.php", form,
                (result) =>
                 {
                     Debug.Log("got profile data");

                     //Populate roomhistory
                     string json = MiniJson.Serialize(result);
                     Debug.Log("json: " + json);
                     UserTemporary.followData = JsonUtility.FromJson<UserTemporary.FollowData>(json);

                     Debug.Log("profile: " + UserTemporary.followData.follows.Count);

                     complete(true);
                 });
        }

        public void DebugAllFollowAdd(string userId, System.Action<bool> complete)
        {
            WWWForm form = new WWWForm();
            form.AddField("userId", "" + userId);

            // Debug endpoint; complete only reports whether the call succeeded.
            Connect(BaseUrl + "app/debug_all_follow_add.php", form,
                    (result) =>
            {
                complete(true);
            },
                    (code) =>
                    {
                complete(false);
            });
        }

        public void DebugAllFollowerAdd(string userId, System.Action<bool> complete)
        {
            WWWForm form = new WWWForm();
            form.AddField("userId", "" + userId);

            // Debug endpoint, the counterpart of DebugAllFollowAdd for followers.
            Connect(BaseUrl + "app/debug_all_follower_add.php", form,
                    (result) =>
            {
                complete(true);
            },
                    (code) =>
                    {
                complete(false);
            });
        }

        public void GachaRates(int gachaId, System.Action<bool,Dictionary<int,float>> complete)
        {
            Dictionary<int,float> ret = new Dictionary<int, float>();

            // Replaces currentTid, so calling this between DrawGacha and FinishGacha makes the
            // finish send the wrong transaction.
            app.currentTid = Utility.CreateGUID();

            WWWForm form = new WWWForm();
            form.AddField("gachaId", "" + gachaId);
            form.AddField("tid", app.currentTid);

            logger.Log("ガチャの排出率取得開始 gachaId=" + gachaId);

            Connect(BaseUrl + "app/gacha_rates.php", form,
                    (result) =>
                    {
                        var items = result["gacha_rates"] as Dictionary<string,object>;
                        foreach (var item in items)
                        {
                            // Keys are numeric strings parsed to int. Each value is unboxed as a
                            // double and narrowed to float, so every rate must be a JSON number
                            // that MiniJSON reads as a double.
                            ret.Add(int.Parse(item.Key), (float)(double)item.Value);
                        }
                        complete(true, ret);
                    }, (code) =>
                    {
                        logger.Error("ガチャの排出率取得失敗 code=" + code);

                        complete(false,ret);
                    });
        }

        public void SetProfilePublic(int v, System.Action<bool> complete)
        {
            WWWForm form = new WWWForm();
            form.AddField("userId", "" + User.id);
            // The value is sent under the field name private.
            form.AddField("private", "" + v);

            Connect(BaseUrl + "app/profile_private_set.php", form,
                (result) =>
                 {
                     Debug.Log("Set user privacy");

                     complete(true);
                 });
        }

        public void AddLike(string userId, System.Action<bool> complete)
        {
            WWWForm form = new WWWForm();
            form.AddField("userId", "" + User.id);
            form.AddField("likedId", "" + userId);

            // The current user likes userId.
            Connect(BaseUrl + "app/like_add.php", form, (result) =>
            {
                Debug.Log("set user like");

                complete(true);
            });
        }

        public void GetLikes(string userId, System.Action<UserTemporary.LikeData> likeData)
        {
            WWWForm form = new WWWForm();
            form.AddField("userId", "" + userId);

            Connect(BaseUrl + "app/like_get.php", form, (result) =>
            {
                Debug.Log("got like data");

                //Populate roomhistory
                string json = MiniJson.Serialize(result);
                Debug.Log("json: " + json);

                // The parsed like lists for userId go to the callback without being stored.
                UserTemporary.LikeData submin = JsonUtility.FromJson<UserTemporary.LikeData>(json);

                Debug.Log("liked count: " + submin.liked.Count);
                Debug.Log("liked by count: " + submin.likedBy.Count);
                Debug.Log("profile: " + UserTemporary.followData.follows.Count);

                likeData(submin);
            });
        }

        public void AddGiftFromUrl(string key, System.Action<bool> complete)
        {
            WWWForm form = new WWWForm();
            form.AddField("tid", Utility.CreateGUID());
            form.AddField("key", key);

            // Redeems a gift key under a new transaction id. Gifts appear after the next gift
            // refresh.
            Connect(BaseUrl + "app/add_gift_from_url.php", form,
                    (result) =>
            {
                logger.Log("Urlによるお届け物付与に成功");

                complete(true);
            },
                    (code) =>
                    {
                logger.Log("Urlによるお届け物付与に失敗 code=" + code);

                complete(false);
            });
        }

        public void GetMissionProgress(string userId, int eventId,System.Action<UserTemporary.MissionProgress> progressData)
        {
            WWWForm form = new WWWForm();
            form.AddField("userId", userId);
            form.AddField("eventId", eventId);

            // On failure only a log line is written, so progressData is never called.
            Connect(BaseUrl + "app/mission_progress_get.php", form, (result) =>
            {
                logger.Log("Got mission progression");

                //Populate roomhistory
                string json = MiniJson.Serialize(result);
                Debug.Log("json: " + json);

                UserTemporary.MissionProgress mission = JsonUtility.FromJson<UserTemporary.MissionProgress>(json);

                progressData(mission);
            },
        (code) =>
        {
            logger.Log("Failed to get mission progression code=" + code);
        });
        }

        public EventInfo GetCurrentEvent()
        {
            EventInfo currentEvent = null;
            DateTime currentDate = DateTime.Now;

            // Returns the first event whose open and end dates include now, with both ends
            // inclusive, or null when no event is running. The date strings are parsed with
            // Convert.ToDateTime on every call.
            foreach (EventInfo eventInfo in Master.eventInfo)
            {
                if (currentDate >= Convert.ToDateTime(eventInfo.openDate) && currentDate <= Convert.ToDateTime(eventInfo.endDate))
                {
                    currentEvent = eventInfo;
                    break;
                }
            }

            return currentEvent;
        }

        public EventInfo GetCurrentEventForRanking()
        {
            EventInfo currentEvent = null;
            DateTime currentDate = DateTime.Now;

            foreach (EventInfo eventInfo in Master.eventInfo)
            {
                // Same search, using the ranking period dates instead of the event dates.
                if (currentDate >= Convert.ToDateTime(eventInfo.rankingOpenDate) && currentDate <= Convert.ToDateTime(eventInfo.rankingEndDate))
                {
                    currentEvent = eventInfo;
                    break;
                }
            }

            return currentEvent;
        }

        public void VipExpireDateCheckForPlatform(string productId,
                                                  string purchaseToken,
                                                  Action<bool, System.DateTime, int> complete)
        {
            logger.LogFormat("プラットフォーム定期購読期限チェック bundle={0} id={1}",
                             UnityEngine.Application.identifier,
                             productId);

            WWWForm form = new WWWForm();
            form.AddField("bundle_identifier", UnityEngine.Application.identifier);
            form.AddField("product_id", productId);
            form.AddField("purchase_token", purchaseToken);

            // Asks the server for the platform subscription's start and expiry times, in
            // milliseconds since the Unix epoch.
            Connect(BaseUrl + "app/get_subscription_expire.php", form,
                    (result, code) =>
                    {
                        try
                        {
                            string startTime = (string)result["startTimeMillis"];
                            string expireTime = (string)result["expiryTimeMillis"];

                            long start = long.Parse(startTime);
                            long end = long.Parse(expireTime);

                            System.DateTime date = System.DateTime.SpecifyKind(new System.DateTime(1970, 1, 1), DateTimeKind.Utc);
                            // The epoch is moved nine hours forward before the milliseconds are
                            // added, so a start of "0" becomes 09:00 on the epoch day, and the
                            // kind is still marked UTC.
                            date = date.AddHours(9);

                            DateTime purchaseTime = date.AddMilliseconds(start);
                            DateTime expireTimeDateTime = date.AddMilliseconds(end);

                            logger.LogFormat("プラットフォーム定期購読期限チェック　購入日={0} int={1}", purchaseTime.ToString(), startTime);
                            logger.LogFormat("プラットフォーム定期購読期限チェック　期限日={0} int={1}", expireTimeDateTime.ToString(), expireTime);

                            complete(true, expireTimeDateTime, code);
                        }
                        catch
                        {
                            foreach (var p in result)
                            {
                                logger.ErrorFormat("プラットフォーム定期購読期限チェック パースに失敗　key={0} value={1}", p.Key, p.Value);
                            }

                            complete(false, System.DateTime.MinValue, code);
                        }

                    },
                    (code) =>
                    {
                        logger.LogFormat("プラットフォーム定期購読期限チェック Apiの失敗 code={0}", code);

                        complete(false, System.DateTime.MinValue, code);
                    });
        }

        /// <summary>
        /// 定期購読が期限切れかどうか
        /// </summary>
        /// <param name="complete">成功時処理</param>
        public void VipExpireDateCheckForMySQL(Action<bool, bool, int> complete)
        {
            logger.Log("定期購読のデータベースチェックを開始");

            WWWForm form = new WWWForm();

            Connect(BaseUrl + "app/vip_is_expire.php", form,
                    (result, code) =>
                    {
                        // The expire value must be a JSON boolean. A reply without expire never
                        // calls complete, so a caller waiting on it gets no answer.
                        if (result.ContainsKey("expire"))
                        {
                            bool expire = (bool)result["expire"];
                            logger.Log("定期購読のデータベースチェックに成功 期限切れか？=" + expire);

                            complete(true, expire, code);
                        }
                    },
                    (code) =>
                    {
                        logger.Log("定期購読のデータベースチェックに失敗 code=" + code);

                        complete(false, false, code);
                    });
        }

        /// <summary>
        /// 期限を更新する
        /// </summary>
        /// <param name="date">期限の日付</param>
        /// <param name="complete">成功時処理</param>
        public void VipExpireDateUpdate(int type, System.DateTime date, string transactionId, Action<bool, int> complete)
        {
            logger.Log("定期購読のデータベースアップデートを開始");

            WWWForm form = new WWWForm();
            form.AddField("type", type);
            // The date is sent in the culture's general "G" form, so its layout depends on the
            // device settings.
            form.AddField("expire_date", date.ToString("G"));
            form.AddField("transactionId", transactionId);

            Connect(BaseUrl + "app/vip_update.php", form, (result, code) =>
            {
                logger.Log("定期購読のデータベースアップデートに成功");

                complete(true, code);
            },
                    (code) =>
                    {
                        logger.Log("定期購読のデータベースアップデートに失敗 code=" + code);

                        complete(false, code);
                    });
        }

        /// <summary>
        /// vipのステータス取得
        /// </summary>
        /// <param name="complete">成功時処理</param>
        public void VipGetStatus(Action<bool, int, string, int> complete)
        {
            logger.Log("定期購読のステータス取得を開始");

            WWWForm form = new WWWForm();

            Connect(BaseUrl + "app/vip_get_status.php", form,
                    (result, code) =>
                    {
                        // Returns the VIP type and expiry string from the server. On failure it
                        // reports 0 and an empty string.
                        int type = result.ToInt("type");
                        string expireDate = result.ToString("expire_date");

                        logger.LogFormat("定期購読のステータス取得に成功 タイプ={0} 有効期限={1}",
                                         type, expireDate);

                        complete(true, type, expireDate, code);
                    },
                    (code) =>
                    {
                        logger.Log("定期購読のステータス取得に失敗 code=" + code);

                        complete(false, 0, string.Empty, code);
                    });

        }

        public void RouletteStart(int coinCost, Action<bool> complete)
        {
            Debug.Log("Start Roulette");

            WWWForm form = new WWWForm();
            form.AddField("tid", Utility.CreateGUID());
            form.AddField("coinCost", coinCost);

            // Charges the roulette coin cost under a new transaction id, copies the new coin total
            // and saves.
            Connect(BaseUrl + "app/roulette_start.php", form, (result, code) =>
            {
                logger.Log("Start Roulette finished");

                // ユーザデータの更新
                result.SetUserCoin();
                User.Save();

                complete(true);
            }, (code) =>
            {
                logger.Log("Start Roulette failed code=" + code);

                complete(false);
            });
        }

        public void RouletteFinish(int tickets, Action<bool> complete)
        {
            Debug.Log("Start Finish");

            WWWForm form = new WWWForm();
            form.AddField("tid", Utility.CreateGUID());
            form.AddField("tickets", tickets);

            // Grants the roulette's ticket result under a new transaction id and copies the new
            // gacha ticket count.
            Connect(BaseUrl + "app/roulette_finish.php", form, (result, code) =>
            {
                logger.Log("Finish Roulette finished");

                result.SetUserGachaTicket();
                User.Save();

                complete(true);
            }, (code) =>
            {
                logger.Log("Finish Roulette failed code=" + code);

                complete(false);
            });
        }

        public void AddGachaTicket(int tickets, Action<bool> complete)
        {
            Debug.Log("Start AddGachaTicket");

            WWWForm form = new WWWForm();
            form.AddField("tid", Utility.CreateGUID());
            form.AddField("tickets", tickets);

            // Adds tickets, saves, then logs in again before complete(true), for any login code.
            Connect(BaseUrl + "app/gacha_ticket_add.php", form, (result, code) =>
            {
                logger.Log("Finish AddGachaTicket");

                result.SetUserGachaTicket();
                User.Save();

                Login((loginCode) =>
                {
                    logger.Log("ガチャチケット追加でのログイン code: " + loginCode);

                    complete(true);
                });
            }, (code) =>
            {
                logger.Log("Finish AddGachaTicket failed code=" + code);

                complete(false);
            });
        }

        public void DebugLikeAdd(string userId, int likeCalcTime, Action<bool> complete)
        {
            WWWForm form = new WWWForm();
            form.AddField("userId", "" + userId);
            form.AddField("likeCalcTime", likeCalcTime);

            // Debug endpoint that adds likes to userId using the given calculation time.
            Connect(BaseUrl + "app/debug_like_add.php", form,
                    (result) =>
            {
                complete(true);
            },
                    (code) =>
                    {
                complete(false);
            });
        }
    }
    #endregion
}
