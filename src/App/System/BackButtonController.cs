/*
 * Turns each Escape press, the key Unity reports for the Android back button, into navigation.
 * With no dialog open, Title and Home ask whether to quit, Shop returns to Home and any other
 * scene ignores the press. When a dialog is open, the top dialog's back button is clicked instead.
 */
using Cymemex.Framework;
using UnityEngine;

namespace App.System
{
    public class BackButtonController : MonoBehaviour
    {
        public static bool BackButtonDown()
        {
            // GetKeyDown is true only in the frame the key goes down, so holding the key triggers
            // one action, not one per frame.
            return Input.GetKeyDown(KeyCode.Escape);
        }

        void Update()
        {
            if (BackButtonDown())
            {
                var dlg = Core.I.App.dialogManager.GetTopDialog();
                if (dlg == null)
                {
                    var scene = Core.I.CurrentSceneName;
                    switch (scene)
                    {
                        case "Title":
                        case "Home":
                            Core.I.App.dialogManager.OpenYesNoDialog("アプリを終了しますか？",
                                () =>
                                {
                                    Application.Quit();
                                }
                                , null).AutoClose = true;
                            break;
                        case "Shop":
                            Core.I.ChangeScene("Home");
                            break;
                    }

                }
                else
                {
                    // A top dialog without a backButton consumes the press; no scene action runs.
                    if (dlg.backButton != null)
                    {
                        var b = dlg.backButton.GetComponent<UI.UI_ButtonTween>();
                        if (b)
                        {
                            // With a UI_ButtonTween the click is deferred into the Push callback;
                            // without one it fires at once.
                            b.Push(() =>
                            {
                                dlg.backButton.onClick.Invoke();
                            });
                        }
                        else
                        {
                            dlg.backButton.onClick.Invoke();
                        }
                    }
                }
            }
        }
    }
}
