/*
 * Base component for every modal dialog. It opens child dialogs through the app-wide dialog
 * manager and raises each child one canvas sorting order above itself. It closes either through a
 * window controller or by destroying its object, then tells the dialog manager assigned to it, if
 * any.
 */
using System;
using App.System;
using Cymemex.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace App.UI
{
    [RequireComponent(typeof(Canvas))]
    public class UI_Dialog : MonoBehaviour
    {
        public Button backButton;

        public DialogManager dialogManager { get; set; }

        public UI_DialogOk OpenOkDialog(Action<UI_Dialog> onOk = null)
        {
            UI_DialogOk dialog = SingletonMonoBehaviour<Core>.I.App.dialogManager.OpenOkDialog(onOk);
            // The child's sort order is one above this canvas so it draws on top: a parent at
            // order 10 gives a child at 11. The other two openers below do the same.
            dialog.GetComponent<Canvas>().sortingOrder = GetComponent<Canvas>().sortingOrder + 1;
            return dialog;
        }

        public UI_DialogYesNo OpenYesNoDialog(Action onYes, Action onNo = null)
        {
            UI_DialogYesNo dialog = SingletonMonoBehaviour<Core>.I.App.dialogManager.OpenYesNoDialog(onYes, onNo);
            dialog.GetComponent<Canvas>().sortingOrder = GetComponent<Canvas>().sortingOrder + 1;
            return dialog;
        }

        public T OpenDialog<T>(T prefab) where T : UI_Dialog
        {
            T dialog = SingletonMonoBehaviour<Core>.I.App.dialogManager.OpenDialog(prefab, true);
            dialog.GetComponent<Canvas>().sortingOrder = GetComponent<Canvas>().sortingOrder + 1;
            return dialog;
        }

        public void Close()
        {
            // Closing goes through the UI_WindowController when one is attached; otherwise the
            // object is destroyed at once. In both cases dialogManager is told afterwards, but
            // only if it was set.
            UI_WindowController window = GetComponent<UI_WindowController>();
            if (window != null) {
                window.Close();
            } else {
                Destroy(gameObject);
            }

            if (dialogManager != null) {
                dialogManager.CloseDialog(this);
            }
        }
    }
}
