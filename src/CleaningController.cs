/*
 * Runs one timed cleaning mini-game from a short intro animation to a result screen, then offers
 * flyer-driven ads before going back to Home. Start launches StartGame, which enables input and
 * starts MainGame; MainGame draws a timeline of flyer, relaxBear and smallRelaxBear events from
 * Master.popUpRelaxBear, then ticks once per second until the time limit or the smallRelaxBear
 * event, and then calls FinishGame. Coin taps, collected coins and diamonds, and relaxBear rewards
 * all add to gainCoinNum, gainDiaNum and gainRewardIds, which FinishGame reports and saves. The
 * isPause flag, shared by the relaxBear reward flow, stops the game clock and the bear's movement
 * while a reward dialog is open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using UniRx;
using UniRx.Diagnostics;

using Cymemex.Framework;
using App;
using App.Entity;
using App.UI;
using App.SpriteStudioUtil;

using Ad;

/// <summary>
/// ゲーム内容
/// コインボタンを押してコインを出す
/// 掃除が終わったら報酬が貰える
/// </summary>
public class CleaningController : CoreAccessBehaviour
{
    /// <summary>
    /// Seconds of held press between automatic coin taps in Update, used only by VIP players.
    /// </summary>
    [SerializeField]
    private float autoTapWaitTime = 0.0625f;
    /// <summary>
    /// Time added up since the last automatic tap; it is reset to zero when a tap fires, not
    /// reduced by autoTapWaitTime.
    /// </summary>
    private float autoTapWaitTotal = 0f;

    [Header("Private Reference")]
    [SerializeField]
    private Button buttonGetCoin;       // コインボタン
    [SerializeField]
    private GameObject objTapLabel;
    [SerializeField]
    private CleaningCoin coinOriginal;  // コインボタンを押してコイン出すときに使用　ゲーム中加算されてても使わない　以下同じ
    [SerializeField]
    private GameObject diaOriginal;     // ダイヤ
    [SerializeField]
    private CleaningTori tori;
    [SerializeField]
    private Script_SpriteStudio_Root relaxBear;      // リラックマ
    [SerializeField]
    private Script_SpriteStudio_Root smallRelaxBear; // コリラックマ
    [SerializeField]
    private Script_SpriteStudio_Root exclamationMark;// ！マーク
    [SerializeField]
    private Script_SpriteStudio_Root gameStartObj;
    [SerializeField]
    private Script_SpriteStudio_Root gameEndObj;
    [SerializeField]
    private UI_DialogCleaningHowTo DialogCleaningHowTo;
    [SerializeField]
    private UI_DialogCleaningAd DialogCleaningAd;
    [SerializeField]
    private UI_DialogCleaningAdComplete DialogCleaningAdComplete;

    [SerializeField]
    private GameObject trash;       // ゴミ
    [SerializeField]
    private GameObject uiRoot;      // UI
    [SerializeField]
    private UI_CleaningResult uiResult; // 結果
    [SerializeField]
    private UI_Chirashi chirashiPrefab; // チラシ
    [SerializeField]
    private Transform chirashiDropTarget;   // チラシ落とすターゲット

    [SerializeField]
    private UI_DialogPickupChirashi dialogPickupChirashiPrefab; // チラシ拾った聞くダイアログ
    [SerializeField]
    private UI_DialogShownChirashi dialogShownChirashiPrefab;   // 見た見たと伝えるダイアログ
    /// <summary>
    /// One image per flyer the player picked up; chirashiGetNum is the index of the next image to
    /// show.
    /// </summary>
    [SerializeField]
    private Image[] gotChirashies;  // 中に入ったチラシ

    /// <summary>
    /// Game length in whole seconds, copied from MaxTimeLimit in Awake; MainGame adds one second
    /// per unpaused tick and stops when it reaches this value.
    /// </summary>
    private float timeLimit;
    // 掃除時間
    public float MaxTimeLimit = 32;
    private float gameTimer;

    public float GetDiamondRate = 5f;   // ダイヤでる確率
    public int GetDiamondNum = 1;       // ダイヤ増える量

    public int GetCoinNum = 100;        // コイン増える量

    /// <summary>
    /// Coins collected this game; it is shown in uiResult and sent to the mission counters and
    /// FinishCleaning.
    /// </summary>
    private int gainCoinNum;
    private int gainDiaNum;
    /// <summary>
    /// Ids of the reward table rows drawn when relaxBear was tapped, sent to FinishCleaning at the
    /// end.
    /// </summary>
    private List<int> gainRewardIds;

    // タップ回数 二回に一回出すためにやる
    int tapNum = 0;

    // ポーズ ほとんど使ってないわ
    bool isPause = false;

    Button buttonRelaxBear;

    // チラシを何枚ゲットしたか覚える
    int chirashiGetNum = 0;

    /// <summary>
    /// Puts the scene into its pre-game state: counters cleared, input and the tori mover off, the
    /// coin and diamond templates hidden so only their clones appear, and every collected-flyer
    /// image hidden.
    /// </summary>
    private void Awake()
    {
        //  ゲームの初期化
        timeLimit = MaxTimeLimit;
        gainCoinNum = 0;
        gainDiaNum = 0;
        gainRewardIds = new List<int>();
        relaxBear.gameObject.SetActive(false);
        exclamationMark.gameObject.SetActive(false);
        buttonGetCoin.interactable = false;
        objTapLabel.SetActive(false);
        isPause = false;
        tori.enabled = false;
        coinOriginal.gameObject.SetActive(false);
        diaOriginal.gameObject.SetActive(false);
        chirashiGetNum = 0;
        foreach(var chirashi in gotChirashies) {
            chirashi.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Runs after every Awake, so the start animation is hidden first and StartGame then turns it
    /// back on itself.
    /// </summary>
    void Start()
    {
        Core.I.App.PlayBgm(AppMain.Bgm.Clean);
        gameStartObj.gameObject.SetActive(false); // スタートのキャラをオフ
        uiResult.gameObject.SetActive(false);

        // 最初からゲームスタート
        StartCoroutine(this.StartGame());
    }

    /// <summary>
    /// ゲームスタート
    /// </summary>
    /// <returns></returns>
    IEnumerator StartGame()
    {
        gameStartObj.gameObject.SetActive(true);
        // The added SSOneShot drives the start animation and reports the animation's user data
        // through PlayCallback.
        var ss = gameStartObj.gameObject.AddComponent<SSOneShot>();       // スタートは一回アニメーションが終わったら自分を削除する
        yield return new WaitForSeconds(1f);    // 1秒待つ

        bool isStart = false;
        // The callback is set one second after the component is added, so only user data that
        // comes after that delay can start the game.
        ss.PlayCallback = (UserData) =>
        {
            if (UserData.IsNumber)
            {
                if (UserData.Number == 0)
                {
                    isStart = true;
                }
            }
        };
        // Holds the coroutine until the start animation emits numeric user data 0; if it never
        // does, the game never starts.
        yield return new WaitWhile(() => { return isStart == false; });

        yield return new WaitForSeconds(1f);    // 1秒待つ

        // ゲームを始める
        buttonGetCoin.interactable = true;
        // Input opens only here, after the intro, since Awake left the coin button
        // non-interactable.
        objTapLabel.SetActive(true);
        tori.enabled = true;

        // ゲーム中
        StartCoroutine(MainGame());
    }

    /// <summary>
    /// ゲーム中プロセス
    /// </summary>
    /// <returns></returns>
    IEnumerator MainGame()
    {
        // Each table row is one second of play: index t holds the odds for events at second t, and
        // the arrays below use the same indexing.
        var relaxTable = Master.popUpRelaxBear;
        bool[] kumaList = new bool[relaxTable.Count];
        // Count is never reached by the one-based game clock inside the table, so leaving this
        // default means no smallRelaxBear event and the game runs to the time limit.
        int kokumaTime = relaxTable.Count;

        // Flyer draw starts at index 1 because the clock is already 1 at its first check.
        bool[] chirashiList = new bool[relaxTable.Count];
        int addChirashi = 0;

        // 最初からチラシを抽選する
        for (int i = 1; i < kumaList.Length; i++)
        {
            // A roll of 0 to 99 below the row's percent rate is a hit; for example, a rate of 30
            // hits on rolls 0 to 29.
            int rate = Random.Range(0, 100);
            int chirashiRate = relaxTable.GetByIndex(i).popChirashiRate;
            if (rate < chirashiRate)
            {
                Debug.Log("チラシ当選 : " + i);
                chirashiList[i] = true;
                // Skips four rows plus the loop increment, so after a hit at 3 the next candidate
                // is 8.
                i += 4;   // チラシが出てるときはリラックマ出ないように
                addChirashi++;
                // At most three flyers are scheduled in one game.
                if (addChirashi == 3)
                {
                    break;
                }
            }
        }

        // 最初からリラックマを抽選する
        for (int i = 0; i < kumaList.Length - 8; i++)
        {   // 最後の8要素は除く
            // relaxBear can only be drawn where at least eight rows remain; a hit at i moves the
            // next candidate to i + 8, so two walks never overlap.
            int rate = Random.Range(0, 100);
            int kokumaRate = relaxTable.GetByIndex(i).popRelaxBearRate;
            if (rate < kokumaRate)
            {
                Debug.Log("リラックマ当選 : " + i);
                kumaList[i] = true;
                i += 7; // かぶってしまうのでその分ずらす
            }
        }

        // 最初からチラシとリラックマをクジを当たっても重複はしないように
        for (int i = 0; i < kumaList.Length; i++)
        {
            if (kumaList[i] == true)
            {
                // Skips the eight seconds a relaxBear walk is scheduled for, so smallRelaxBear
                // cannot land inside that window.
                i += 7; // リラックマでてるとこはコリラックマ出ないように
            }
            else
            {
                int rate = Random.Range(0, 100);
                int kokumaRate = relaxTable.GetByIndex(i).popSmallRelaxBearRate;
                if (rate < kokumaRate)
                {
                    Debug.Log("コリラックマ当選 : " + i);
                    // Only the first hit counts; it sets the second that ends the game early.
                    kokumaTime = i;
                    break;
                }
            }
        }

        // Holds the flyer now on screen, or null once it has been tapped or none has been spawned.
        UI_Chirashi chirashi = null;

        // ゲームメイン
        int time = 0;
        // Each pass waits one real second; while paused the clock does not advance, so the game
        // lasts longer in real time.
        while (time < timeLimit)
        {
            yield return new WaitForSeconds(1);

            // ポーズ中じゃない時GameTime加算
            if (isPause == false)
            {
                time += 1;

                // ５秒おきに掃除させるぜ
                if (time % 5 == 0)
                {
                    // Every fifth second one random child of the trash object is destroyed, which
                    // shows the room being cleaned.
                    int randomChild = Random.Range(0, trash.transform.childCount);
                    Destroy(trash.transform.GetChild(randomChild).gameObject);
                }

                // チラシ
                if (chirashiList[time] == true)
                {
                    // 出し終わってても出す　落ちた時にもう一回出したい
                    Debug.Log("チラシ表示トライ " + time);
                    // 最初から足りない
                    if (chirashi == null) {
                        // A new flyer spawns only when none is on screen; a scheduled second with
                        // a flyer still visible is only logged.
                        chirashi = Instantiate(chirashiPrefab);
                        chirashi.transform.SetParent(chirashiDropTarget);
                        // Tapping shows the next collected-flyer image, counts the flyer, and
                        // clears the reference so a later scheduled second can spawn another.
                        chirashi.OnClickAsObservable().Subscribe(_ => {
                            gotChirashies[chirashiGetNum].gameObject.SetActive(true);
                            chirashiGetNum++;
                            chirashi = null;
                            Debug.Log("チラシクリック");
                        });
                    } else {
                        Debug.Log("チラシがまだある");
                    }
                }

                // リラックマ
                if (kumaList[time] == true)
                {
                    // Started without waiting, so the clock keeps ticking while relaxBear walks
                    // across.
                    StartCoroutine(kumaAnimeProc());
                }

                // コリラックマ
                if (time == kokumaTime)
                {
                    // Waits for the whole smallRelaxBear sequence and then leaves the loop, ending
                    // the game before the time limit.
                    yield return kokumaAnimeProc();

                    break;  // コリラックマがきたらゲーム終了
                }
            }
        }

        // ゲームが終わってチラシが残ってたら消す
        if (chirashi != null) {
            // A flyer still on screen at the end is made untappable, so it can no longer add to
            // chirashiGetNum.
            chirashi.DisableButton();
        }

        // Blocks taps both by click and by the auto-tap in Update, which checks interactable.
        buttonGetCoin.interactable = false;
        objTapLabel.SetActive(false);
        // ゲーム終わり
        StartCoroutine(FinishGame());
    }

    /// <summary>
    /// くまが現れたときの動き
    /// </summary>
    IEnumerator kumaAnimeProc()
    {
        // Shows the exclamation mark, then walks relaxBear's parent from x 640 leftward by 6 units
        // per frame until it passes -640, and pauses along with the game.
        exclamationMark.gameObject.SetActive(true);
        exclamationMark.AnimationPlay(0, 1, 0);

        yield return null;
        yield return new WaitWhile(() => { return exclamationMark.AnimationCheckPlay() == true; }); // ！マークのアニメが終わるまで待つ

        exclamationMark.gameObject.SetActive(false);
        Transform t = relaxBear.transform.parent;
        // Moving the parent places the bear and its button together.
        t.SetPositionX(640f);
        relaxBear.gameObject.SetActive(true);

        yield return null;
        // The loop also ends when OnButtonRelaxBearClick sets x to -640, since the test is
        // strictly greater; that hides the bear at once.
        while (t.position.x > -640f)
        {
            if(!isPause) {
                t.AddLocalPositionX(-6f);
            }
            yield return null;
        }
        relaxBear.gameObject.SetActive(false);
    }

    /// <summary>
    /// コリラックマ
    /// </summary>
    IEnumerator kokumaAnimeProc()
    {
        // After the exclamation mark, replaces the tori with smallRelaxBear at the same height and
        // plays its animation to the end.
        exclamationMark.gameObject.SetActive(true);
        exclamationMark.AnimationPlay(0, 1, 0);

        yield return null;
        yield return new WaitWhile(() => { return exclamationMark.AnimationCheckPlay() == true; }); // ！マークのアニメが終わるまで待つ

        exclamationMark.gameObject.SetActive(false);
        tori.gameObject.SetActive(false);
        // Disabling the component also stops the auto-tap in Update, which needs both enabled and
        // interactable.
        buttonGetCoin.enabled = false;
        objTapLabel.SetActive(false);
        smallRelaxBear.gameObject.SetActive(true);
        smallRelaxBear.transform.parent.SetPositionY(tori.transform.position.y);

        yield return null;
        yield return new WaitWhile(() => { return smallRelaxBear.AnimationCheckPlay() == true; }); // 小リラックマのアニメが終わるまで待つ
        
        smallRelaxBear.gameObject.SetActive(false);
    }

    /// <summary>
    /// ゲーム終了時の処理
    /// </summary>
    /// <returns></returns>
    IEnumerator FinishGame()
    {
        // 終了アニメを表示
        gameEndObj.gameObject.SetActive(true);
        // FinishGame fills in the result window, reports mission counts, starts the save request,
        // and only enables the finish button once both the end animation and the save are done.
        gameEndObj.AnimationPlay();

        // 終了時の結果を表示
        uiResult.gameObject.SetActive(true);

        // 結果表示ウィンドウが出たらゲーム終了を押せないようにした方がよさそうなのでそうしてみました
        uiResult.SetFinishButtonEnabled(false);

        // 結果ウィンドウの設定
        uiResult.SetValue(gainCoinNum, gainDiaNum);
        // Hides the in-game UI so only the result window and end animation are shown.
        uiRoot.SetActive(false);

        // Mission counts are sent before FinishCleaning and are not tied to its success.
        Api.AddMissionCount(AppMain.MissionType.CleaningDone);
        Api.AddMissionCount(AppMain.MissionType.CleaningGetCoin, gainCoinNum);
        Api.AddMissionCount(AppMain.MissionType.CleaningGetDia, gainDiaNum);

        // Set from the FinishCleaning callback; the wait below ends on either flag, so a failed
        // save still lets the player leave.
        bool isSaved = false;
        bool isFailed = false;

        // isSaved becomes true only on success. If saving fails, isFailed is set and the failure is logged.
        Api.FinishCleaning(gainCoinNum, gainDiaNum, gainRewardIds, (isSuccess) =>
        {
            if (isSuccess == false)
            {
                Debug.LogWarning("CleaningController FinishCleaning failed");
                isFailed = true;
                return;
            }

            User.Save();

            isSaved = true;
        });

        // 終了アニメが走ってる間は終了ボタンを押せないようにした
        yield return new WaitForSeconds(1f);
        // Both the end animation and the save attempt must be done before finishing is allowed.
        yield return new WaitWhile(() => gameEndObj.AnimationCheckPlay() == true || (isSaved == false && isFailed == false));

        // Reached once the animation has stopped and the save has either finished or failed.
        uiResult.SetFinishButtonEnabled(true);
        uiResult.ShowPromptTap(true);
        yield break;
    }

    /// <summary>
    /// Diamondを加算
    /// </summary>
    /// <param name="_num"></param>
    private void AddGetDiamondNum(int _num)
    {
        // Keeps the local total for the result screen and adds the same amount to the player's
        // stored diamonds.
        gainDiaNum += _num;
        Api.AddDiamond(_num);
    }

    // ポーズ大体未使用
    private void PauseGame(bool isPause)
    {
        // Stops the game clock in MainGame, relaxBear's movement, and the tori mover together; the
        // parameter shadows the field, hence this.isPause.
        this.isPause = isPause;
        tori.enabled = !isPause;
    }

    /// <summary>
    /// Set by the coin button's pointer events; Update uses it to auto-tap while the press is held.
    /// </summary>
    bool press = false;
    public void OnPointerDown() {
        press = true;
    }
    public void OnPointerUp() {
        press = false;
    }

    // Update is called once per frame
    void Update()
    {
        // 広告なしならずっと押しっぱ
        if(Core.I.App.iAPController.hasVip.Value && press && buttonGetCoin.interactable && buttonGetCoin.enabled) {
            // At 60 frames per second the total passes 0.0625 on the fourth frame, giving about 15
            // taps and about 7 coins per second.
            autoTapWaitTotal += Time.deltaTime;
            if(autoTapWaitTotal < autoTapWaitTime) {
                return;
            }
            autoTapWaitTotal = 0f;
            OnButtonGetCoinClick();
        }
    }

    /// <summary>
    /// コインボタンを押したときの動き
    /// </summary>
    public void OnButtonGetCoinClick()
    {
        // Only even tap counts spawn a coin, so the first tap gives nothing and the second gives
        // one.
        tapNum++;

        if (tapNum % 2 == 0)
        {
            // ２回に１回コインを出す
            // コインを出して自分の下に出現させる
            var coin = Instantiate(coinOriginal); // originalから新規作成
            // The coin clone appears at the tori's current position.
            coin.transform.position = tori.transform.position; // オブジェクトの出現
            coin.gameObject.SetActive(true); // 作ったやつは非表示やからactive
        }
    }

    /// <summary>
    /// Each collected coin adds 1 to both the local total and the stored coins, then removes the
    /// coin object.
    /// </summary>
    public void GetCoin(GameObject obj)
    {
        gainCoinNum += 1;
        Api.AddCoin(1);

        Destroy(obj);
    }

    public void GetDiamond(GameObject obj)
    {
        AddGetDiamondNum(1);

        Destroy(obj);
    }

    // リラックマボタン
    public void OnButtonRelaxBearClick()
    {
        // Taps are ignored unless relaxBear is on screen.
        if (!relaxBear.gameObject.activeSelf) return;
        
        // ここに座標を送ってるのはリラックマを押すとゲーム中リラックマは画面外に移動する　それを防ぐ
        PauseGame(true);
        // Moving the bear to -640 ends the walk loop in kumaAnimeProc, so the bear is hidden while
        // the reward dialog is open.
        relaxBear.transform.parent.SetPositionX(-640);

        RewardRelaxBear();
    }

    /// <summary>
    /// 「終了」ボタンを押したときの動き
    /// </summary>
    public void OnButtonFinishCleaningClick()
    {
        Debug.Log("CleaningController OnButtonFinishCleaningClick");
        // With no flyers the finish button goes straight to Home; otherwise the player is asked
        // whether to turn the flyers in by watching ads.
        if(chirashiGetNum == 0) {
            Core.I.ChangeScene("Home");
        } else {
            var pickup = Core.I.App.dialogManager.OpenDialog(dialogPickupChirashiPrefab);
            pickup.Initialize(chirashiGetNum);
            pickup.OnYes = () => {
                pickup.Close();
                StartCoroutine(ShowChirashiAd());
            };
            pickup.OnNo = () => {
                pickup.Close();
                Core.I.ChangeScene("Home");
            };
        }
    }

    /// <summary>
    /// Reports the flyers, then shows up to one interstitial per flyer, and opens a dialog telling
    /// whether an exchange happened.
    /// </summary>
    private IEnumerator ShowChirashiAd() {
        bool wait = true;
        bool exchanged = false;
        // The count is copied and the field cleared, so a second call finds zero and skips the
        // report.
        var n = chirashiGetNum;
        Debug.Log("CleaningController ShowChirashiAd");
        // intを減らしたいのでlocalで持つ
        chirashiGetNum = 0;

        // Waits for the AddChirashi callback, which also says whether an exchange happened.
        if(n != 0) {
            Api.AddChirashi(n, (_, _exchanged) => {
                wait = false;
                exchanged = _exchanged;
                Debug.Log("CleaningController AddChirashi");
            });
            yield return new WaitWhile(() => wait);
        }

        // Assigning a new subscription to a SerialDisposable disposes the previous one, so only
        // the current ad's events are watched.
        var disposable = new SerialDisposable();

        // Three ad components, looked up by tag, are tried in queue order.
        Queue<IInterstitial> ii = new Queue<IInterstitial>();
        ii.Enqueue(GameObject.FindWithTag("ApplovinInterstitial").GetComponent<ApplovinInterstitial>());
        ii.Enqueue(GameObject.FindWithTag("AdmobInterstitialNative").GetComponent<AdmobInterstitial>());
        ii.Enqueue(GameObject.FindWithTag("NendInterstitialNative").GetComponent<NendFullboard>());

        Debug.Log("CleaningController ad start");
        // An ad that is not ready is dequeued and not retried, and a shown ad is dequeued too, so
        // at most three ads play however many flyers there were.
        for(int i = 0; i < n; i++) {
            while(ii.Count != 0) {
                var ad = ii.Dequeue();
                if(ad.IsReady) {
                    wait = true;
                    // Either a failure or a close ends the wait for that ad.
                    disposable.Disposable = ad.FailedAsObservable().Merge(ad.CloseAsObservable()).Subscribe(_ => {
                        wait = false;
                    });
                    ad.Show();
                    yield return new WaitWhile(() => wait);
                    break;
                } else {
                    Debug.Log("CleaningController ad is not ready " + (2 - ii.Count));
                }
            }
        }
        Debug.Log("CleaningController ad finish");
        disposable.Dispose();

        // Opened after the ads finish; OK goes to Home.
        var shown = Core.I.App.dialogManager.OpenDialog(dialogShownChirashiPrefab);
        shown.Initialize(exchanged);
        shown.OnYes = () => {
            shown.Close();
            Core.I.ChangeScene("Home");
        };
    }

    // ご褒美をもらえる
    private void RewardRelaxBear()
    {
        // まず確率を一旦確定させる
        var rewardCategory = AppMain.RewardCategory.None;
        // These stay at their defaults if no row is picked, and the dialog then shows an empty
        // reward.
        var rewardId = 0;
        var rewardName = string.Empty;
        var rewardNum = 0;

        // 全体の確率を形成する
        int rateMax = 0;
        // Sums all row weights; for example, rates 50, 30 and 20 give 100.
        for (int i = 0; i < Master.rewardRelaxBear.Count; i++)
        {
            RewardRelaxBear reward = Master.rewardRelaxBear.GetByIndex(i);
            rateMax += reward.rate;
        }

        // まずくじを引く
        int lottery = Random.Range(0, rateMax);

        // The draw is 0 to rateMax - 1; with the example, 60 minus 50 leaves 10, then minus 30
        // leaves -20, so the second row is picked.
        Debug.Log("MaxRate: " + rateMax + " / " + lottery);
        // マスターからくじを引く
        for (int i = 0; i < Master.rewardRelaxBear.Count; i++)
        {
            RewardRelaxBear reward = Master.rewardRelaxBear.GetByIndex(i);
            lottery -= reward.rate;

            // A draw of 0 picks the first row, since 0 minus its rate is never positive.
            if (lottery <= 0)
            {
                // テスト用にMasterからIDを孕んだ値を拾ってこっちのランダムで取る　色々使いようがあると思う
                if (System.Enum.IsDefined(typeof(AppMain.RewardCategory), reward.category) == false)
                {
                    // An unknown category skips this row, and because lottery stays at or below
                    // zero the next row is taken instead.
                    continue;
                }

                rewardCategory = (AppMain.RewardCategory)reward.category;
                rewardId = reward.itemId;
                if (rewardCategory == AppMain.RewardCategory.Toy)
                {
                    rewardName = Master.toys[rewardId].name;
                }
                else if (rewardCategory == AppMain.RewardCategory.Snack)
                {
                    rewardName = Master.snacks[rewardId].name;
                }
                else if (rewardCategory == AppMain.RewardCategory.Present)
                {
                    rewardName = Master.presents[rewardId].name;
                }
                else if (rewardCategory == AppMain.RewardCategory.Coin)
                {
                    rewardName = AppMain.NAME_COIN;
                }
                else if (rewardCategory == AppMain.RewardCategory.Dia)
                {
                    rewardName = AppMain.NAME_DIA;
                }
                rewardNum = reward.num;

                gainRewardIds.Add(reward.id);
                break;
            }
        }

        // The game stays paused until the player answers this dialog.
        var dlg = Core.I.App.dialogManager.OpenDialog(DialogCleaningAd);

        dlg.SetNum(rewardName, rewardCategory, rewardNum);   // これでBuyCommonPopUpに要素を送っているそこから渡ってます

        dlg.OnYes = () =>
        {
            // Clearing the handler makes a second Yes do nothing, so the reward can't be granted
            // twice.
            dlg.OnYes = null;

            // VIP players get the reward with no video; others get it after the video, and the
            // second callback grants it as well.
            if(Core.I.App.iAPController.hasVip.Value) {
                Debug.Log("Vipシステムを持っている");
                GetReward(rewardId, rewardName, rewardCategory, rewardNum);
            }else {
                // 例のようにこのデリゲートの中でもらったご褒美を呼び出す
                // DoneとかFaildの括りで呼ぶと失敗でも進むようになると思う
                Core.I.App.videoAdManager.Show(() => {
                    GetReward(rewardId, rewardName, rewardCategory, rewardNum);
                }, () =>
                {
                    GetReward(rewardId, rewardName, rewardCategory, rewardNum);
                });
            }
        };
        // Declining resumes the game without a reward.
        dlg.OnNo = () =>
        {
            PauseGame(false);
        };
    }

    // ビデオ見終わったあとのアレ
    void GetReward(int rewardId, string rewardName, AppMain.RewardCategory rewardCategory, int rewardNum)
    {
        // ここで実績値などもらったごほうびを設定する
        switch (rewardCategory)
        {
            // Toy, Snack and Present are stored here; Coin and Dia are paid out as collectible
            // objects in OnOk below.
            case AppMain.RewardCategory.Toy:
                // おもちゃのリワードの加算
                Api.AddToy(rewardId, rewardNum);
                break;

            case AppMain.RewardCategory.Snack:
                // おやつのリワードの加算
                Api.AddSnack(rewardId, rewardNum);
                break;

            case AppMain.RewardCategory.Present:
                // プレゼントのリワードの加算
                Api.AddPresent(rewardId, rewardNum);
                break;

            case AppMain.RewardCategory.Coin:
                break;

            case AppMain.RewardCategory.Dia:
                break;
        }

        // Saved before the completion dialog so items are persisted even if the dialog is left
        // open.
        User.Save();

        // ポップアップを表示し、ご褒美を獲得したことをプレイヤーに教える
        var dlg = Core.I.App.dialogManager.OpenDialog(DialogCleaningAdComplete);

        dlg.SetNum(rewardName, rewardCategory, rewardNum);

        // Only a Toy reward sets a character attribute, which makes a character speak in the
        // dialog.
        dlg.CharaAttr = AppMain.CharaAttr.None;

        switch (rewardCategory)
        {
            // 特定のキャラだった場合、キャラが喋る
            case AppMain.RewardCategory.Toy:
                var toyData = Master.toys[rewardId];
                dlg.CharaAttr = AppUtil.GetCharaAttr(toyData);

                // Thumbnails load asynchronously and are set on the dialog when the callback runs.
                ABCtrl.LoadToyThumb(rewardId, (s) =>
                {
                    dlg.Thumb.sprite = s;
                });

                break;

            // おやつ
            case AppMain.RewardCategory.Snack:
                ABCtrl.LoadSnackThumb(rewardId, (s) =>
                {
                    dlg.Thumb.sprite = s;
                });

                break;

            // プレゼント
            case AppMain.RewardCategory.Present:
                ABCtrl.LoadPresentThumb(rewardId, (s) =>
                {
                    dlg.Thumb.sprite = s;
                });

                break;

            // コイン
            case AppMain.RewardCategory.Coin:
                ABCtrl.LoadCommonCoinThumb((s) =>
                {
                    dlg.Thumb.sprite = s;
                });
                break;

            // ダイヤ
            case AppMain.RewardCategory.Dia:
                ABCtrl.LoadCommonDiaThumb((s) =>
                {
                    dlg.Thumb.sprite = s;
                });
                break;
        }

        // The game stays paused until OK is pressed, which resumes it.
        dlg.OnOk = () =>    // リワードによってコインとかダイヤならその分演出で飛んでくる・他はそのままごほうびゲットされる
        {
            // 褒美がコインの場合、コインを生成する
            if (rewardCategory == AppMain.RewardCategory.Coin)
            {
                // Each spawned coin is a clone of the template, and collecting it goes through
                // GetCoin, which adds one coin.
                for (int i = 0; i < rewardNum; i++)
                {
                    var coin = Instantiate(coinOriginal); // originalから新規作成
                    coin.gameObject.SetActive(true);  // 見えるに
                }
            }
            // 褒美がダイヤの場合、Diaを生成する
            else if (rewardCategory == AppMain.RewardCategory.Dia)
            {
                for (int i = 0; i < rewardNum; i++)
                {
                    var dia = Instantiate(diaOriginal);  // originalから新規作成
                    dia.gameObject.SetActive(true); // 見えるに
                }
            }

            // ゲーム再開
            PauseGame(false);
        };
    }
}
