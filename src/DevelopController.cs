/*
 * The developer menu scene. It switches the server the app talks to, resets or replaces save data
 * and then restarts at the "Invoke" scene, and opens the sound and image test scenes. It also
 * triggers one-off tests for movie playback, ads, local notifications and purchases, and runs
 * account backup and transfer through the app's API. Confirming actions go through the dialog
 * manager, and the work happens in the confirmation callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using Cymemex.Framework;
using App.UI;
using SimpleJSON;
using App.Entity;


public class DevelopController : MonoBehaviour {
    /// <summary>
    /// The spinner value indexes this array, so the order of entries is the order shown in the host
    /// spinner.
    /// </summary>
    public string[] hosts = new string[] { "Dev", "Stg1", "Stg2", "Stg3", "Stg4", "Stg5", "Stg6", "ProdTest", "Prod" };
    [Header("Private Reference")]
    [SerializeField] private UI_DialogWebView dlgWebView;
    [SerializeField] private UI_DialogUserMove dlgUserMove;
    [SerializeField] private UI_Spinner hostSpinner;

    /// <summary>Monobehaviorのコンストラクタ</summary>
    void Awake() {
    }

    /// <summary>初期化</summary>
    void Start() {
        hostSpinner.Min = 0;
        // Bounds the spinner to valid indices of hosts, so OnHostChanged can index the array
        // directly.
        hostSpinner.Max = hosts.Length - 1;
        for (var n = 0; n < hosts.Length; n++) {
            // Selects the spinner entry matching the current server; if none matches, the spinner
            // value is left unchanged.
            if (hosts[n] == Core.I.App.ServerType) {
                hostSpinner.Value = n;
                break;
            }
        }
    }

    public void OnHostChanged(UI_Spinner spinner) {
        spinner.SetText(hosts[spinner.Value]);
        // The new server type is applied immediately on every spinner change.
        Core.I.App.SetServerType(hosts[spinner.Value]);
    }

    // セーブデータの削除
    public void OnButtonDeleteSaveFileClick() {
        // The null argument gives the No button no action.
        Core.I.App.dialogManager.OpenYesNoDialog("セーブデータを初期化します。\nよろしいですか？", () => {
            Core.I.App.InitUser();
            Core.I.App.user.Save();
            // The save is reinitialised and saved before restarting from the "Invoke" scene, so
            // the app starts again from the new data.
            Core.I.ChangeScene("Invoke");
        }, null);
    }

    // テスト用セーブデータを読み込む
    public void OnButtonInitTestDataClick() {
        Core.I.App.dialogManager.OpenYesNoDialog("テスト用セーブデータを読み込みます。\nよろしいですか？", () => {
            Core.I.App.user.InitByTestData();
            Core.I.App.user.Save();
            var dlg = Core.I.App.dialogManager.OpenOkDialog("成功しました",
                (uidlg) => Core.I.ChangeScene("Invoke"));
            // The restart is tied to closing the OK dialog, so the scene changes once that dialog
            // closes.
            dlg.AutoClose = true;
        }, null);
    }

    // 最大化チェック用セーブデータを読み込む
    public void OnButtonInitMaxDataClick() {
        Core.I.App.dialogManager.OpenYesNoDialog("最大チェック用セーブデータを読み込みます。\nよろしいですか？", () => {
            Core.I.App.user.InitByMaxData();
            Core.I.App.user.Save();
            var dlg = Core.I.App.dialogManager.OpenOkDialog("成功しました",
                (uidlg) => Core.I.ChangeScene("Invoke"));
            dlg.AutoClose = true;
        }, null);
    }

    // 図鑑コンプリートチェック用セーブデータを読み込む
    public void OnButtonInitNearGalleryCompleteDataClick() {
        Core.I.App.dialogManager.OpenYesNoDialog("図鑑コンプリートチェック用セーブデータを読み込みます。\nよろしいですか？", () => {
            Core.I.App.user.InitByNearGalleryCompleteData();
            Core.I.App.user.Save();
            Core.I.ChangeScene("Invoke");
        }, null);
    }

    public void OnButtonSoundTestClick() {
        Core.I.ChangeScene("DebugSoundTest");
    }

    public void OnButtonImageTestClick() {
        Core.I.ChangeScene("DebugImageTest");
    }

    public void OnButtonMovieTestClick() {
        Handheld.PlayFullScreenMovie("op.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);
    }

    public void OnButtonAdColonyTestClick() {
            // Only sets the reward-result callback to an empty handler; no ad is shown here.
            App.System.AdColonyManager.CallbackV4VCResult = (success,name,amount) =>
            {
            };
    }

    public void OnButtonLocalNotifyTestClick() {
        // Schedules a stroke notification for the Kuma character 20 seconds from now.
        Core.I.App.SetStrokeLocalNotification(AppMain.CharacterIndex.Kuma, new System.TimeSpan(0,0,20));
    }

    public void OnButtonUnityAdsTestClick() {
        if (App.System.UnityAdsManager.CanPlay()) {
                App.System.UnityAdsManager.Play(null,null,null);
        }
    }

    public void OnButtonClearPurchaseClick() {
        // Does nothing until purchasing has been initialised.
        if(Core.I.App.iAPController.isIAPInitialized)
        {
            // A false return leads to re-running Setup and showing the cache-deleted message; a
            // true return shows that there was nothing to delete.
            if(!Core.I.App.iAPManager.ClearPurchase())
            {   // キャッシュを削除したためControllerを再初期化
                Core.I.App.iAPController.Setup();
                Core.I.App.dialogManager.OpenOkDialog("キャッシュを削除しました。\nアプリを一度終了し、もう一度このボタンを押して下さい");
            }
            else
            {
                Core.I.App.dialogManager.OpenOkDialog("削除するキャッシュはありません。");
            }
        }
    }

    public void OnButtonUserBackupClick() {
        Core.I.App.api.Login((code) => {
            // A code of 0 means the login succeeded; any other code is shown in the failure
            // message.
            if (code == 0) {
                Core.I.App.api.UserBackup((password) => {
                    // Shows the user id together with the code from the backup call; both are
                    // needed for a later transfer.
                    Core.I.App.dialogManager.OpenOkDialog("引き継ぎコードです。\n\nユーザーID " + Core.I.App.user.id + "\n引き継ぎコード " + password);
                });
            }
            else {
                Core.I.App.dialogManager.OpenOkDialog("引き継ぎコードの発行に失敗しました。\n(" + code + ")");
            }
        });
    }

    public void OnButtonUserMoveClick() {
        var dlg = Core.I.App.dialogManager.OpenDialog<UI_DialogUserMove>(dlgUserMove);
        dlg.OnYes = (dlgSender) => {
            // Sends the id and password entered in the dialog; on failure, the server's message is
            // shown unchanged.
            Core.I.App.api.UserMove(dlgSender.UserId, dlgSender.Password, (code, message) => {
                if (code == 0) {
                    Core.I.App.dialogManager.OpenOkDialog("データを引き継ぎました");
                }
                else {
                    Core.I.App.dialogManager.OpenOkDialog(message);
                }
            });
        };
    }

    public void OnButtonWebViewClick() {
        var dlg = Core.I.App.dialogManager.OpenDialog<UI_DialogWebView>(dlgWebView);
        // The path is appended directly, so BaseUrl is expected to end with a slash.
        dlg.url = Core.I.App.api.BaseUrl + "page/sample.html";
    }

    public void OnButtonBack() {
        Core.I.ChangeScene("Title");
    }
}
