/*
 * Runs the title screen: Start plays the start BGM, resets the app state and the selection
 * indexes, shows the version text and sets up the IAP controller. The start button first makes the
 * player accept the privacy policy, then logs in. A successful login goes either to Home or to a
 * tutorial-skip dialog, and code 100 registers a user and retries the same handler. The remaining
 * buttons are debug tools that rewrite save data or clear caches, and most of them then reload the
 * "Invoke" scene. Every property below reads through Core.I.App on each access, so nothing is
 * cached in this class.
 */
using DG.Tweening;
using Cymemex.CBox.Serialize;
using Cymemex.Framework;
using App.Entity;
using App;
using UnityEngine;
using UnityEngine.UI;
using Cymemex.CBox;
using App.UI;
using App.System;

public class TitleController : MonoBehaviour
{
  [Header("Private Reference")]
  [SerializeField]
  private GameObject debugObj;
  [SerializeField]
  private Button debugBtn;
  [SerializeField]
  private Text versionInfo;

  [SerializeField]
  private UI_DialogUserMove dlgUserMove;
  [SerializeField]
  private UI_DialogTutorialSkip dlgTutorialSkip;
  [SerializeField]
  private UI_DialogFirstRunPrivacyPolicy dlgFirstRunPrivacyPolicy;
  [SerializeField]
  private UI_DialogWebView dlgWebView;

  /// <summary>
  /// App
  /// </summary>
  private AppMain App
  {
    // Read from Core.I on every call, so this and the properties built on it always follow the
    // AppMain instance that Core holds at that moment.
    get
    {
      return Core.I.App;
    }
  }

  /// <summary>
  /// User
  /// </summary>
  private App.System.User User
  {
    get
    {
      return App.user;
    }
  }

  /// <summary>
  /// UserTemporary
  /// </summary>
  private App.System.UserTemporary UserTemporary
  {
    get
    {
      return App.userTemporary;
    }
  }

  /// <summary>
  /// DialogManager
  /// </summary>
  private App.System.DialogManager DialogManager
  {
    get
    {
      return App.dialogManager;
    }
  }

  /// <summary>
  /// Api
  /// </summary>
  private AppMain.Api Api
  {
    get
    {
      return App.api;
    }
  }

  private void Awake()
  {
    // Awake runs before Start and before any click, so the debug panel and its button begin hidden
    // whatever state the scene saved them in.
    debugObj.SetActive(false);
    debugBtn.gameObject.SetActive(false);
  }

  void Start()
  {
    App.PlayBgm(AppMain.Bgm.Start, false);
    App.appState = AppMain.AppState.Normal;
    // -1 marks "nothing selected"; the tutorial's OnPlace only overwrites selectedIndex when it
    // finds a toy index of 0 or more.
    App.selectedIndex = -1;
    App.currentIndex = -1;

    versionInfo.text = "Ver " + Cymemex.Framework.SystemInfo.VersionName;

    App.iAPController.Setup();
  }

  public void OnButtonStartClick()
  {
    // When the policy is not yet accepted, the tap only opens the dialog and returns. OnYes saves
    // the flag and closes the dialog without logging in, so the player must tap Start again.
    if (!User.FirstRunPrivacyPolicy)
    {
      // 初回起動時は表示する
      var dialog = DialogManager.OpenDialog(dlgFirstRunPrivacyPolicy);
      dialog.OnYes = () =>
      {
        User.FirstRunPrivacyPolicy = true;
        User.Save();
        dialog.Close();
      };

      dialog.OnNo = () =>
      {
        dialog.Close();
      };

      dialog.OnPrivacyPolicy = () =>
      {
        var dialog2 = DialogManager.OpenDialog(dlgWebView);

        // The web view opens on top of the policy dialog, which stays open. The URL is BaseUrl
        // plus the policy page path, with the support query appended after '?'.
        dialog2.url = Api.BaseUrl + "page/policy.html?" + UI_DialogMenu.GetSupportQuery();
      };
      return;
    }

    // Login result codes: 0 continues, 100 registers a new user and retries, and any other value
    // is only logged.
    Api.Login(
      (int code) =>
      {
        Debug.Log("ログイン開始");

        if (code == 0)
        {
          Debug.Log("ログイン成功");

          // UpdateDiaNum's isSuccess is ignored, so the game moves to Home even if the update
          // fails.
          if (User.Tutorial)
          {
            Api.UpdateDiaNum((bool isSuccess) =>
            {
              Core.I.ChangeScene("Home");
            });
          }
          else
          {
            Core.I.App.pref.CurrentFloor = 0;

            UI_DialogTutorialSkip dialog = DialogManager.OpenDialog(dlgTutorialSkip);

            // The scene name comes from InitTutorial, given the current Tutorial flag and
            // TutorialStep.
            dialog.OnYes = () =>
            {
              // はじめからスタート
              Core.I.ChangeScene(TutorialBaseController.InitTutorial(User.Tutorial, User.TutorialStep));
            };

            dialog.OnNo = () =>
            {
              dialog.Close();
            };

            // The skip overwrites the user with skip data and sets the temporary flag before
            // FinishTutorial is sent. Home is loaded whether or not that call succeeds.
            dialog.OnSkip = () =>
            {
              // チュートリアルスキップ
              User.InitByTutorialSkipData();
              UserTemporary.tutorialSkip = true;// 終了状態を登録するため

              Api.FinishTutorial((bool isSuccess) =>
              {
                Core.I.ChangeScene("Home");
              });
            };


          }
        }
        else if (code == 100)
        {
          Debug.Log("ログイン失敗");

          // After registration the handler calls itself. The policy flag is already saved, so the
          // retry goes straight to Login again, and it repeats for as long as Login returns 100.
          Api.UserRegist(() =>
          {
            OnButtonStartClick();
          });
        }
        else
        {
          Debug.Log("ログイン失敗 (" + code + ")");
        }
      });

  }

  public void OnButtonDebugClick()
  {
    debugObj.SetActive(!debugObj.activeSelf);
  }

  public void OnButtonDeleteSaveFileClick()
  {
    DialogManager.OpenYesNoDialog
    (
      "セーブデータを初期化します。\nよろしいですか？",
      () =>
      {
        App.InitUser();
        User.Save();
        // The user is reset and saved before the scene changes, so "Invoke" starts from the fresh
        // save.
        Core.I.ChangeScene("Invoke");
      }
    );
  }

  public void OnButtonInitTestDataClick()
  {
    DialogManager.OpenYesNoDialog
    (
      "テスト用セーブデータを読み込みます。\nよろしいですか？",
      () =>
      {
        User.InitByTestData();
        User.Save();

        UI_DialogOk dlg = DialogManager.OpenOkDialog
        (
          "成功しました",
          (UI_Dialog uidlg) => { Core.I.ChangeScene("Invoke"); }
        );

        // AutoClose is set after the OK dialog opens. Its callback reloads "Invoke".
        dlg.AutoClose = true;
      }
    );
  }

  public void OnButtonInitMaxDataClick()
  {
    DialogManager.OpenYesNoDialog
    (
      "最大チェック用セーブデータを読み込みます。\nよろしいですか？",
      () =>
      {
        User.InitByMaxData();
        User.Save();

        UI_DialogOk dlg = DialogManager.OpenOkDialog
        (
          "成功しました",
          (UI_Dialog uidlg) => { Core.I.ChangeScene("Invoke"); }
        );

        dlg.AutoClose = true;
      }
    );
  }

  public void OnButtonInitNearGalleryCompleteDataClick()
  {
    DialogManager.OpenYesNoDialog
    (
      "図鑑コンプリートチェック用セーブデータを読み込みます。\nよろしいですか？",
      () =>
      {
        User.InitByNearGalleryCompleteData();
        User.Save();
        // Unlike the other two data loaders, this one reloads "Invoke" directly, with no success
        // dialog.
        Core.I.ChangeScene("Invoke");
      }
    );
  }

  public void OnButtonSoundTestClick()
  {
    Core.I.ChangeScene("DebugSoundTest");
  }

  public void OnButtonImageTestClick()
  {
    Core.I.ChangeScene("DebugImageTest");
  }

  public void OnButtonDevelopClick()
  {
    Core.I.ChangeScene("Develop");
  }

  public void OnButtonClearCacheClick()
  {
    // Bundles are unloaded before Caching.CleanCache, because Unity's CleanCache cannot delete
    // cached bundles that are still in use.
    UI_DialogYesNo dlg = DialogManager.OpenYesNoDialog
    (
      "ダウンロード済みのキャッシュを削除します。\n\nキャッシュを削除後、アプリを一度終了し再起動をお願いします。",
      () =>
      {
        // AssetBundleを開放
        Core.I.assetBundleManager.UnloadAllAssetBundle(true);

        Caching.CleanCache();

        App.CleanMasterData();

        Core.I.ChangeScene("Invoke");
      }
    );

    // Moves the message up to y 65 to fit this longer text. The dialog must have a child at
    // "Contents/Message": Find returns null otherwise, and GetComponent then throws.
    RectTransform rectMessage = dlg.transform.Find("Contents/Message").GetComponent<RectTransform>();
    rectMessage.anchoredPosition = new Vector2(0f, 65f);
  }

  public void OnButtonUserMoveClick()
  {
    // The local shadows the field, and this.dlgUserMove is the prefab passed to OpenDialog. The
    // dialog closes only on code 0; on failure it stays open and the server's message is shown in
    // an OK dialog, so the player can try again.
    UI_DialogUserMove dlgUserMove = DialogManager.OpenDialog(this.dlgUserMove);

    dlgUserMove.OnYes = (UI_DialogUserMove dlgSender) =>
    {
      Api.UserMove(dlgSender.UserId, dlgSender.Password, (int code, string message) =>
      {
        if (code == 0)
        {
          DialogManager.OpenOkDialog("データを引き継ぎました");
          dlgSender.Close();
        }
        else
        {
          DialogManager.OpenOkDialog(message);
        }
      });
    };
  }
}
