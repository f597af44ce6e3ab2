/*
 * Runs the cleaning tutorial. Taps on a full-screen button spawn coins at the bird, a bear walks
 * in and drops coins when tapped, then the small bear ends the game and a result panel appears.
 * Start branches on TutorialStep: below 19 it plays Tutorial17 and then Tutorial18, after which
 * OnButtonFinishCleaningClick starts Tutorial19. Otherwise it shows the result panel and goes
 * straight to Tutorial19. Tutorial19 shows the summary popup, records step 19 and loads Tutorial6.
 * GetCoin counts each collected coin and credits it through the API.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using App.UI;
using Cymemex.Framework;

/// <summary>
/// TutorialCleaning
/// </summary>
public class TutorialCleaningController : TutorialBaseController
{
    #region Public Referene

    public float MaxTimeLimit = 32.0f;

    public float GetDiamondRate = 5.0f;

    public int GetDiamondNum = 1;

    public int GetCoinNum = 100;

    #endregion

    #region Private Reference

    #region Tutorial15

    [Header("Private Reference")]
    [SerializeField]
    private UI_DialogTutorialSummary DialogTutorialSummary;

    [SerializeField]
    private UnityEngine.UI.Button buttonGetCoin;

    [SerializeField]
    private GameObject objTapLabel;

    [SerializeField]
    private CleaningCoin coinOriginal;

    [SerializeField]
    private CleaningTori tori;

    [SerializeField]
    Script_SpriteStudio_Root relaxBear;

    [SerializeField]
    Script_SpriteStudio_Root smallRelaxBear;

    [SerializeField]
    Script_SpriteStudio_Root exclamationMark;

    [SerializeField]
    Script_SpriteStudio_Root gameStartObj;

    [SerializeField]
    Script_SpriteStudio_Root gameEndObj;

    [SerializeField]
    UI_DialogCleaningHowTo DialogCleaningHowTo;

    [SerializeField]
    UI_CleaningResult uiResult;

    #endregion

    #endregion

    #region Private Reference Debug

    /// <summary>
    /// Counts coins passed to GetCoin; Tutorial18 shows it on the result panel.
    /// </summary>
    [Header("Private Reference Debug")]
    private int gainCoinNum;

    #endregion

    #region Private Variable

    /// <summary>
    /// Counts taps on buttonGetCoin; only every second tap spawns a coin.
    /// </summary>
    private int tapNum;
    private UnityEngine.UI.Button buttonRelaxBear;

    #endregion

    #region Monobehaviour

    /// <summary>
    /// Hides the actors and locks the coin button before Start runs Initialize, so nothing reacts
    /// before the first message.
    /// </summary>
    private void Awake()
    {
        gainCoinNum = 0;
        relaxBear.gameObject.SetActive(false);
        exclamationMark.gameObject.SetActive(false);

        buttonGetCoin.interactable = false;
        objTapLabel.SetActive(false);
        tori.gameObject.SetActive(false);
        coinOriginal.gameObject.SetActive(false);

    }

    // Use this for initialization
    void Start()
    {
        Initialize();

        Core.I.App.PlayBgm(AppMain.Bgm.Clean);

        gameStartObj.gameObject.SetActive(false);
        uiResult.gameObject.SetActive(false);
        if (Core.I.App.user.TutorialStep < 19)
        {
            StartCoroutine(Tutorial17());
        }
        else {
            uiResult.gameObject.SetActive(true);
            // When resuming, the result panel shows the user's coin total minus 500 as the amount
            // earned.
            uiResult.SetValue(Core.I.App.user.Coin - 500, 0);
            StartCoroutine(Tutorial19());
        }
    }

    #endregion

    #region Private Method

    /// <summary>
    /// チュートリアル17
    /// </summary>
    public IEnumerator Tutorial17()
    {
        // In each phase the bird's script, the coin button and the tap label are switched on or
        // off together. This pauses tapping while messages are shown.
        tori.enabled = false;
        tori.gameObject.SetActive(true);

        message.gameObject.SetActive(true);
        yield return StartCoroutine(message.MessageProc("そうじはタップするだけです"));
        yield return StartCoroutine(message.MessageProc("画面のどこをタップしてもOKです"));
        yield return StartCoroutine(message.MessageProc("そうじをすると コインがたくさん 見つかりますよ"));
        yield return StartCoroutine(message.MessageProc("さっそく タップしてみましょう"));
        message.gameObject.SetActive(false);

        tori.enabled = true;
        buttonGetCoin.interactable = true;
        objTapLabel.SetActive(true);

        // The first two tapping phases last 8 seconds each, followed by the exclamation mark.
        yield return new WaitForSeconds(8.0f);

        tori.enabled = false;
        buttonGetCoin.interactable = false;
        objTapLabel.SetActive(false);

        message.gameObject.SetActive(true);
        yield return StartCoroutine(message.MessageProc("もっと早くタップしてみましょう！"));
        yield return StartCoroutine(message.MessageProc("２本の指で 交互に素早くタップするのが コツです"));
        message.gameObject.SetActive(false);

        tori.enabled = true;
        buttonGetCoin.interactable = true;
        objTapLabel.SetActive(true);
        yield return new WaitForSeconds(8.0f);
        yield return StartCoroutine(ShowExclamationMark());

        // The bear's parent starts at X 282 and moves linearly to 0 over 3 seconds. The code waits
        // one frame, then until the tween stops playing.
        relaxBear.transform.parent.SetPositionX(282.0f);
        relaxBear.gameObject.SetActive(true);
        tori.enabled = false;
        buttonGetCoin.interactable = false;
        objTapLabel.SetActive(false);
        message.gameObject.SetActive(true);
        yield return StartCoroutine(message.MessageProc("あ！リラックマがでてきました"));
        yield return StartCoroutine(message.MessageProc("なにか 持っていますね"));
        message.MessageCursor.gameObject.SetActive(false);
        Tweener tweener = relaxBear.transform.parent.DOMoveX(0.0f, 3.0f).SetEase(Ease.Linear);
        yield return null;
        yield return new WaitWhile(() => tweener.IsPlaying());
        yield return StartCoroutine(message.MessageProc("タップしてみましょう"));

        message.gameObject.SetActive(false);
        cursor.gameObject.SetActive(true);
        yield return StartCoroutine(cursor.WaitClick());
        cursor.gameObject.SetActive(false);

        //わらわら出す
        for (int i = 0; i < 10; i++)
        {
            CleaningCoin coin = Instantiate<CleaningCoin>(coinOriginal);
            coin.transform.position = relaxBear.transform.position;
            coin.gameObject.SetActive(true);
        }
        message.gameObject.SetActive(true);
        yield return message.MessageProc("たくさんコインが もらえました");
        yield return message.MessageProc("そうじ中に リラックマをタップすると");
        yield return message.MessageProc("コインやダイヤを もらうことができます");
        // The bear's exit over 7 seconds is not awaited, so it walks off while the next messages
        // play.
        relaxBear.transform.parent.DOMoveX(-658.0f, 7.0f).SetEase(Ease.Linear);
        yield return message.MessageProc("よかったですね");
        yield return message.MessageProc("では…そうじを再開しましょう");
        message.gameObject.SetActive(false);

        tori.enabled = true;
        buttonGetCoin.interactable = true;
        objTapLabel.SetActive(true);

        // Tutorial18 runs as its own coroutine, and this one ends without waiting for it.
        StartCoroutine(Tutorial18());
    }

    /// <summary>
    /// チュートリアル18
    /// </summary>
    public IEnumerator Tutorial18()
    {
        // The last tapping phase lasts 5 seconds before the small bear replaces the bird at the
        // bird's height.
        yield return new WaitForSeconds(5.0f);
        message.gameObject.SetActive(false);
        yield return StartCoroutine(ShowExclamationMark());
        tori.enabled = false;
        buttonGetCoin.interactable = false;
        objTapLabel.SetActive(false);
        message.gameObject.SetActive(true);
        yield return StartCoroutine(message.MessageProc("おや…？"));

        tori.gameObject.SetActive(false);
        smallRelaxBear.gameObject.SetActive(true);
        smallRelaxBear.transform.parent.SetPositionY(tori.transform.position.y);

        message.gameObject.SetActive(true);
        yield return StartCoroutine(message.MessageProc("コリラックマです！"));

        yield return StartCoroutine(message.MessageProc("あー…あー…"));

        yield return StartCoroutine(message.MessageProc("そうじを 邪魔されて しまいました"));

        yield return StartCoroutine(message.MessageProc("これで そうじは おしまいです"));

        message.gameObject.SetActive(false);

        // Waits for the small bear's animation, then plays the end animation. The result panel
        // shows gainCoinNum, and after at least 1 second and the end of the animation, the tap
        // prompt appears.
        yield return new WaitWhile(() => smallRelaxBear.AnimationCheckPlay());

        smallRelaxBear.gameObject.SetActive(false);
        gameEndObj.gameObject.SetActive(true);
        gameEndObj.AnimationPlay(-1, -1, -1, 0, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE, string.Empty);

        yield return null;

        uiResult.gameObject.SetActive(true);
        uiResult.SetValue(gainCoinNum, 0);

        yield return new WaitForSeconds(1.0f);

        yield return new WaitWhile(() => gameEndObj.AnimationCheckPlay());

        uiResult.ShowPromptTap(true);

    }

    public void OnButtonFinishCleaningClick()
    {
        // Taps are ignored while the end animation is still playing, so the summary cannot open
        // over it.
        if (gameEndObj.AnimationCheckPlay())
            return;
        gameEndObj.gameObject.SetActive(false);
        StartCoroutine(Tutorial19());
    }


    public IEnumerator Tutorial19()
    {
        bool isOk1 = false;
        bool isOk2 = false;
        yield return new WaitForEndOfFrame();

        // Same popup pattern as Tutorial26 in Tutorial8Controller: OK is enabled 2 seconds after
        // onOpened, and the step is recorded after the popup closes.
        UI_DialogTutorialSummary dlg = Core.I.App.OpenDialog<UI_DialogTutorialSummary>(DialogTutorialSummary, true);
        dlg.TutorialNo = TutorialNo.PopUp4;
        dlg.onOpened = () =>
        {
            isOk1 = true;
        };

        dlg.onOk = () =>
        {
            dlg.Close();
            isOk2 = true;
        };

        while (!isOk1)
        {
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(2.0f);

        dlg.Button = true;

        while (!isOk2)
        {
            yield return new WaitForEndOfFrame();
        }

        Core.I.App.user.TutorialStep = 19;
        App.System.KPIManager.SendEvent(App.System.KPIManager.Tutorial.Tutorial5);

        Core.I.ChangeScene("Tutorial6");
    }

    /// <summary>
    /// Plays the exclamation animation, waits until it stops, then hides the mark; the callers
    /// block on this before changing phase.
    /// </summary>
    private IEnumerator ShowExclamationMark()
    {
        exclamationMark.gameObject.SetActive(true);
        exclamationMark.AnimationPlay(0, 1, 0, 0, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE, string.Empty);
        yield return new WaitWhile(() => exclamationMark.AnimationCheckPlay());
        exclamationMark.gameObject.SetActive(false);
    }

    #endregion

    public void OnButtonGetCoinClick()
    {
        tapNum++;
        // Tap 1 spawns nothing and tap 2 spawns a coin, so each pair of taps yields one coin at
        // the bird.
        if (tapNum % 2 == 0)
        {
            CleaningCoin coin = Instantiate<CleaningCoin>(coinOriginal);
            coin.transform.position = tori.transform.position;
            coin.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Each collected coin adds one to the local count and one to the user's coins through the API,
    /// then its object is destroyed.
    /// </summary>
    public void GetCoin(GameObject obj)
    {
        gainCoinNum++;
        Core.I.App.api.AddCoin(1);
        Destroy(obj);
    }
}
