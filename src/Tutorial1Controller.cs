/*
 * Plays the opening tutorial as a chain of coroutines, where each step starts the next with
 * StartCoroutine instead of yielding it. Start picks the entry by the saved TutorialStep: below 3
 * it asks for a nickname, from 3 to 7 it goes straight to animeKokuma's entrance, and from 8 up it
 * shows only the summary popup. animeKokuma then presents a toy, which is granted and placed in
 * play area slot 0. animeKuma walks in and plays that toy's present animation. Dialog callbacks
 * talk to the waiting coroutines through local bool flags that are polled every frame. At the end
 * the summary saves step 8 and loads "Tutorial2".
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Cymemex.Framework;
using Cymemex.CBox.Serialize;
using App;
using App.Entity;
using App.System;
using App.UI;
using App.SpriteStudioUtil;

/// <sumary>
/// オープニング
/// </sumary>
public class Tutorial1Controller : TutorialBaseController
{
  [Header("Private Reference")]
  [SerializeField]
  private Script_SpriteStudio_Root animeIntro;
  [SerializeField]
  private GameObject objIntro;

  /// <summary>
  /// くま
  /// </summary>
  [SerializeField]
  private AnimationCharacter animeKuma;

  /// <summary>
  /// こりらっくま
  /// </summary>
  [SerializeField]
  private AnimationCharacter animeKokuma;

  /// <summary>
  /// こりらっくま
  /// </summary>
  [SerializeField]
  private Transform posKokumaStart;
  [SerializeField]
  private Transform posKokumaStop;
  [SerializeField]
  private Transform posKokumaEnd;

  /// <summary>
  /// くま
  /// </summary>
  [SerializeField]
  private Transform posKumaStart;
  [SerializeField]
  private Transform posKumaEnd;

  [SerializeField]
  private Button buttonToyPresent;
  [SerializeField]
  private Image imageToy;

  [SerializeField]
  private UI_DialogTutorialNickName DialogTutorialNickName;
  [SerializeField]
  private UI_DialogTutorialToyGet DialogTutorialToyGet;
  [SerializeField]
  private UI_DialogTutorialSummary DialogTutorialSummary;

  [SerializeField]
  private Script_SpriteStudio_ControlPrefab animeSmokePrefab;

  /// <summary>
  /// The first toy place of the current floor. It is the carpet the player taps, and also where
  /// animeKuma stands for the toy animation.
  /// </summary>
  GameObject objToyPlace
  {
    get
    {
      return floorController.Current.ToyPlaces[0].gameObject;
    }
  }

  /// <summary>
  /// Start
  /// </summary>
  void Start()
  {
    Initialize();

    animeKuma.gameObject.SetActive(false);
    animeKokuma.gameObject.SetActive(false);
    objIntro.gameObject.SetActive(false);
    buttonToyPresent.gameObject.SetActive(false);
    InitializeMissionBoard(false);
    InitializePresentRack();

    // Examples: step 0 enters Tutorial2; step 5 enters Tutorial3, which forwards to Tutorial4;
    // step 8 or above runs only Tutorial8.
    if (User.TutorialStep < 3)
    {
      // まだならチュートリアル初回はここから
      StartCoroutine(Tutorial2());
    }
    else if (User.TutorialStep < 8)
    {
      StartCoroutine(Tutorial3());
    }
    else
    {
      StartCoroutine(Tutorial8());
    }

  }

  /// <summary>
  /// 操作開始
  /// </summary>
  public IEnumerator Tutorial1()
  {
    // イントロ
    Handheld.PlayFullScreenMovie("op.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);

    // CancelOnInput lets a tap end the movie. After three end-of-frame yields the nickname step
    // starts.
    yield return new WaitForEndOfFrame();
    yield return new WaitForEndOfFrame();
    yield return new WaitForEndOfFrame();

    StartCoroutine(Tutorial2());
  }

  /// <summary>
  /// おなまえ入力
  /// </summary>
  public IEnumerator Tutorial2()
  {

		// isOk becomes true only in the server callback on success. The loop below polls it once
		// per frame.
		bool isOk = false;
    
		yield return new WaitForEndOfFrame();
    
		UI_DialogTutorialNickName dlg = Core.I.App.OpenDialog(DialogTutorialNickName);
		dlg.Nickname = User.Nickname;
    // Term starts as false, so the agreement must be given every time this dialog opens.
    dlg.Term = false;

		dlg.OnOk = (UI_DialogTutorialNickName dlgobj) =>
        {
            // The local checks run in order, terms first and then an empty name. Each one sets
            // ErrorMessage and returns while the dialog stays open, and only input that passes
            // both reaches the server check.
            if (!dlgobj.Term)
            {
                dlg.ErrorMessage = "・利用規約に同意してください";
                return;
            }
            if (dlgobj.Nickname.Length < 1)
            {
                dlg.ErrorMessage = "・文字が入力されていません";
                return;
            }

            Debug.LogFormat("ニックネームは「{0}", dlgobj.Nickname);

            // ニックネームチェック
            Core.I.App.api.ValidateNickname(dlgobj.Nickname, (int errCode, string errMsg) =>
            {
                Debug.Log("結果は？" + errCode);
                if (errCode != 0)
                {
                    // エラー
                    dlg.ErrorMessage = errMsg;
                }
                else
                {
                    // Saving step 3 before closing means a restart takes the Tutorial3 branch in
                    // Start and skips name entry.
                    User.Nickname = dlgobj.Nickname;
                    User.TutorialStep = 3; // 次の演出を指定
                    User.Save();
                    dlg.Close();
                    isOk = true;
                }
            });
        };

    // KPI sending and the next step wait until the server has accepted the nickname.
    while (!isOk)
    {
      yield return new WaitForEndOfFrame();
    }

    // 計測
    KPIManager.SendEvent(KPIManager.Tutorial.Tutorial1);

    // コリラックマ登場
    StartCoroutine(Tutorial4());
  }

  /// <summary>
  /// おなまえ入力済
  /// </summary>
  public IEnumerator Tutorial3()
  {
    // Nickname entry is already done, so this step only forwards to the entrance sequence.
    StartCoroutine(Tutorial4());
    yield break;
  }

  /// <summary>
  /// コリラックマ登場
  /// </summary>
  public IEnumerator Tutorial4()
  {
    message.gameObject.SetActive(true);
    yield return message.MessageProc("ここは リラックマたちが やってきた あなたの おへや");
    yield return message.MessageProc("でも だれも いませんね");
    yield return message.MessageProc("おや…？");

    // The message cursor stays hidden while animeKokuma walks in from posKokumaStart to
    // posKokumaStop.
    message.MessageCursor.gameObject.SetActive(false);

    animeKokuma.gameObject.SetActive(true);
    animeKokuma.transform.position = posKokumaStart.position;

    // こくま登場
    yield return animeKokuma.PlayWalkAnimation(posKokumaStop.position, 10f, true);

    yield return message.MessageProc("コリラックマですね");
    yield return message.MessageProc("おや…？");

    // オブジェクト表示
    buttonToyPresent.interactable = false;
    // The button is placed relative to animeKokuma at x - 110 and y + 110 - 100, a net of +10, and
    // keeps its own z. For example, animeKokuma at (300, 200) puts it at (190, 210).
    buttonToyPresent.gameObject.transform.position =
      new Vector3(animeKokuma.transform.position.x - 110f, animeKokuma.transform.position.y + 110f - 100f, buttonToyPresent.transform.position.z);
    buttonToyPresent.gameObject.SetActive(true);

    yield return new WaitForSeconds(1f);

    yield return message.MessageProc("なにか くれるようです");

    StartCoroutine(Tutorial5());
  }

  /// <summary>
  /// アイテム選択
  /// </summary>
  public IEnumerator Tutorial5()
  {
    yield return message
          .MessageProc("コリラックマから アイテムをもらいましょう")
          ;

    // The cursor sits over the button at z 0, and its OnClick plays the button's press tween. The
    // button is interactable only while the click is awaited, and afterwards the cursor is cleared
    // and hidden.
    cursor.gameObject.SetActive(true);
    cursor.transform.position = buttonToyPresent.gameObject.transform.position;
    cursor.transform.SetPositionZ(0f);
    cursor.OnClick = () =>
    {
      // 擬似クリック
      AppUtil.EmulateButtonTweenAnime(buttonToyPresent);
    };
    buttonToyPresent.interactable = true;
    yield return StartCoroutine(cursor.WaitClick());

    buttonToyPresent.interactable = false;
    cursor.OnClick = null;
    cursor.gameObject.SetActive(false);

    yield return new WaitForSeconds(1f);

    // オブジェクト非表示
    buttonToyPresent.gameObject.SetActive(false);

    bool isOk1 = false;
    bool isOk2 = false;

    // 入手
    int tutorialToyId = 95;
    // Adds to productSelected every toy-category product whose itemId is tutorialToyId. The
    // IndexOf check keeps ids from being duplicated when this step runs again. AddToy then grants
    // one of the toy.
    for (int i = 0; i < Master.products.Count; i++)
    {
      Product p = Master.products.GetByIndex(i);
      if (p.IsCategoryToy() && p.itemId == tutorialToyId && User.productSelected.IndexOf(p.id) == -1)
      {
        User.productSelected.Add(p.id);
      }
    }
    Core.I.App.api.AddToy(tutorialToyId, 1);

    Toy toy = Master.toys[tutorialToyId];

    yield return new WaitForEndOfFrame();

    // onOpened releases the first wait, so the messages run only once the dialog has opened.
    // OnPlace releases the second wait, after the cursor has been handed to the dialog.
    UI_DialogTutorialToyGet dlg = Core.I.App.OpenDialog(DialogTutorialToyGet);
    dlg.Name = toy.name;
    dlg.CharaAttr = AppUtil.GetCharaAttr(toy);
    ABCtrl.LoadToyThumb(toy.id, (Sprite s) =>
    {
      dlg.Thumb.sprite = s;
    });

    dlg.onOpened = () =>
    {
      isOk1 = true;
    };

    dlg.OnPlace = () =>
    {
      // When FindToyListIndex returns a negative value, selectedIndex keeps its previous value,
      // which the title screen set to -1.
      int index = AppUtil.FindToyListIndex(toy.id);
      if (index >= 0)
      {
        Core.I.App.selectedIndex = index;
      }

      // カーソルはクローズに任せる。
      dlg.Close();
      isOk2 = true;
    };

    while (!isOk1)
    {
      yield return new WaitForEndOfFrame();
    }

    // SetGeneralButtonActive is set to true while messages play, and to false before the coroutine
    // waits for the player's tap.
    SetGeneralButtonActive(true);
    yield return message
            .MessageProc("アイテム「黄色いビーズクッション」が もらえました");

    // The walk coroutine is not awaited, so animeKokuma walks off while the following messages
    // play.
    Tutorial5_1();

    // Msg: アイテムを「おへやにおくと」は　クマが遊びます
    yield return message
      .MessageProc("アイテムを「おへやに置く」と リラックマがあそびますよ");

    yield return message
      .MessageProc("さっそく置いてみましょう");

    SetGeneralButtonActive(false);
    dlg.Cursor = cursor;

    while (!isOk2)
    {
      yield return new WaitForEndOfFrame();
    }



    SetGeneralButtonActive(true);
    // オブジェクト表示
    objToyPlace.gameObject.SetActive(true);

    yield return message
            .MessageProc("カーペットがでてきました ここにはアイテムを置けるようです");

    SetGeneralButtonActive(false);

    cursor.gameObject.SetActive(true);
    cursor.transform.position = objToyPlace.transform.position;
    cursor.transform.SetPositionZ(0f);

    yield return StartCoroutine(cursor.WaitClick());
    cursor.gameObject.SetActive(false);

    int idx = 0;

    // Slot 0 takes the selected toy, with putTime set to now, baseTime to MinValue, the counters
    // to zero and presentIdKuma as its present. Tutorial7 loads that presentId. These values are
    // not saved here; the next User.Save in this class is in Tutorial8.
    User.room.playArea[idx].toyListIndex = Core.I.App.selectedIndex;
    User.room.playArea[idx].putTime = DateTime.Now;
    User.room.playArea[idx].baseTime = DateTime.MinValue;
    User.room.playArea[idx].turn = 0;
    User.room.playArea[idx].heartLevel = 0;
    User.room.playArea[idx].isSnack = 0;
    User.room.playArea[idx].presentId = toy.presentIdKuma;

    // オブジェクト表示
    imageToy.gameObject.SetActive(true);
    ABCtrl.LoadToyImage(tutorialToyId, (Sprite sp) =>
      {
        imageToy.sprite = sp;
      });

    StartCoroutine(Tutorial6());
  }
  /// <summary>
  /// 1/2 歩かせる
  /// </summary>
  public void Tutorial5_1()
  {
    StartCoroutine(Tutorial5_2());
  }
  /// <summary>
  /// 2/2 歩かせる
  /// </summary>
  public IEnumerator Tutorial5_2()
  {
    // The target keeps animeKokuma's current local y and moves it to x -200, with z -356.
    yield return animeKokuma
              .PlayWalkAnimation(new Vector3(-200f, animeKokuma.transform.localPosition.y, -356f), 8f, true);
  }

  /// <summary>
  /// リラックマ登場
  /// </summary>
  public IEnumerator Tutorial6()
  {
    yield return message
          .MessageProc("置けましたね")
          ;

    yield return message
          .MessageProc("おや…？")
          ;

    message.MessageCursor.gameObject.SetActive(false);

    // animeKuma starts at posKumaStart. Yielding 0 waits one frame before the walk to posKumaEnd.
    animeKuma.gameObject.SetActive(true);
    animeKuma.transform.position = posKumaStart.position;

    // くま登場
    yield return 0;

    yield return animeKuma.PlayWalkAnimation(posKumaEnd.position, 10f, true);

    yield return message
          .MessageProc("リラックマですね")
          ;

    yield return message
          .MessageProc("いまのアイテムで遊ぶようですね")
          ;

    StartCoroutine(Tutorial7());
  }

  /// <summary>
  /// 演出再生
  /// </summary>
  public IEnumerator Tutorial7()
  {
    yield return StartCoroutine(message
          .MessageProc("おや…？"));

    bool isOk = false;
    int idx = 0;
    isOk = false;
    // The coroutine does not reach the smoke effect until the callback of this first load fires.
    ABCtrl.LoadPresentAnimation(User.room.playArea[idx].presentId, (Script_SpriteStudio_Root ssPrefab) =>
   {
     isOk = true;
   });
    yield return new WaitWhile(() => !isOk);

    // isOk is reused, and PlayEnd sets it again. Mid-effect, PlayCallback hides the toy image and
    // loads the animation again; animeKuma then plays it, moves onto the toy place, and the carpet
    // is hidden.
    isOk = false;
    // けむり
    SSOneShot ss = Core.I.App.PlayEffect(animeSmokePrefab, animeKuma.transform.position);
    ss.PlayCallback = (data) =>
    {
      imageToy.gameObject.SetActive(false);

      ABCtrl.LoadPresentAnimation(User.room.playArea[idx].presentId, (Script_SpriteStudio_Root ssPrefab) =>
    {
      // 始点位置調整のため、左寄りBottomで親の位置の左に置く。
      animeKuma.PlayToyAnimation(ssPrefab);
      animeKuma.transform.position = objToyPlace.transform.position;
      objToyPlace.gameObject.SetActive(false);
    });
    };

    ss.PlayEnd = () =>
    {
      isOk = true;
    };
    yield return new WaitWhile(() => !isOk);

    yield return message
          .MessageProc("喜んでます");

    yield return message
          .MessageProc("よかったですね");

    StartCoroutine(Tutorial8());
  }


  /// <summary>
  /// フロア演出
  /// </summary>
  public IEnumerator Tutorial8()
  {
		// isOk1 waits for the summary dialog to open and isOk2 waits for its OK. Between them, the
		// button is enabled only after 2 more seconds.
		bool isOk1 = false;
    bool isOk2 = false;

    yield return new WaitForEndOfFrame();

		UI_DialogTutorialSummary dlg = Core.I.App.OpenDialog(DialogTutorialSummary);
    dlg.TutorialNo = TutorialNo.PopUp1;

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

    yield return new WaitForSeconds(2f);
    dlg.Button = true;

    while (!isOk2)
    {
      yield return new WaitForEndOfFrame();
    }

    // チュートリアル終了
    User.TutorialStep = 8; // 次の演出を指定
    // With step 8 saved, reloading this scene enters at Tutorial8 again. Otherwise the game moves
    // on to "Tutorial2".
    KPIManager.SendEvent(KPIManager.Tutorial.Tutorial2);
    User.Save();
    Core.I.ChangeScene("Tutorial2");
  }
}
