/*
 * Opens dialog prefabs as new instances, points each instance's Canvas at a UI camera, and records
 * it in a list whose last entry is the topmost dialog. Each open gives the new dialog a
 * sortingOrder one above the current top, appends it, and hands it a reference back to this
 * manager so it can later be removed through CloseDialog. When a dialog has no back button yet,
 * one is chosen in a deferred callback from the active No or Ok button of its window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Cymemex.Framework;
using App.UI;


namespace App.System {

	/// <summary>
	/// Dialog managerクラス。<br />
	/// ダイアログの開閉を一元管理する。
	/// </summary>
	public class DialogManager : MonoBehaviour {

		[Header("Private Reference")]

    [SerializeField]
    private UI_DialogOk okDialog;

    [SerializeField]
    private UI_DialogYesNo yesNoDialog;

		/// <summary>
		/// Open dialogs in opening order, so the last element is the top. Entries leave the list
		/// only through CloseDialog.
		/// </summary>
		List<UI_Dialog> dialogs = new List<UI_Dialog>();


		// Public

    /// <summary>
    /// Ok Dialogを表示し返却する
    /// </summary>
    /// <param name="text">表示するテキスト。空欄でも可。</param>
    /// <param name="onOk">Okボタンクリック時に呼ばれるコールバック。<br />
    /// <see cref="Action"/>だと表示中のdialogへの参照が取れないので。</param>
    /// <returns>生成したダイアログ</returns>
    public UI_DialogOk OpenOkDialog(Action<UI_Dialog> onOk = null) {
      // Same as the text overload, with an empty string as the text.
      return OpenOkDialog(string.Empty, onOk);
    }
    public UI_DialogOk OpenOkDialog(string text, Action<UI_Dialog> onOk = null) {
      Core.I.App.PlaySe(AppMain.Se.OpenPopup);

      var dlg = Instantiate(okDialog);
      dlg.GetComponent<Canvas>().worldCamera = getUICamera();
      // The wrapper passes the new instance to the caller's callback; when onOk is null the click
      // invokes nothing here.
      dlg.OnOk = () => {
        if(onOk != null) { onOk(dlg); }
      };
      dlg.text = text;
      dlg.AutoClose = true;
      dlg.dialogManager = this;

			// The top is read before Add, so it is the previous dialog: if it has sortingOrder 5,
			// the new one gets 6 and draws above it. With no dialog open, the prefab's own
			// sortingOrder is kept.
			if (GetTopDialog() != null) {
				dlg.GetComponent<Canvas>().sortingOrder = GetTopDialog().GetComponent<Canvas>().sortingOrder + 1;
			}

			dialogs.Add(dlg);

			// Called after Add, so the dialog is already the top when its back button is resolved.
			SetUpBackButton(dlg);

      return dlg;
    }


    /// <summary>
    /// Yes No Dialogを表示し返却する
    /// </summary>
    /// <param name="text">表示するテキスト。空欄でも可。</param>
    /// <param name="onYes">Yesボタンクリック時に呼ばれるコールバック</param>
    /// <param name="onNo">Noボタンクリック時に呼ばれるコールバック</param>
    /// <returns>生成したダイアログ</returns>
    public UI_DialogYesNo OpenYesNoDialog(Action onYes, Action onNo = null) {
      return OpenYesNoDialog(string.Empty, onYes, onNo);
    }
    public UI_DialogYesNo OpenYesNoDialog(string text, Action onYes, Action onNo = null) {
      Core.I.App.PlaySe(AppMain.Se.OpenPopup);

      var dlg = Instantiate(yesNoDialog);
      dlg.GetComponent<Canvas>().worldCamera = getUICamera();
      dlg.OnYes = onYes;
      dlg.OnNo = onNo;
      dlg.text = text;
      dlg.dialogManager = this;

      // Noのハンドラがない場合は自動でウィンドウを閉じる
      if(onNo == null) {
        // When onNo is given, AutoClose is left at the prefab's value.
        dlg.AutoClose = true;
      }

			if (GetTopDialog() != null) {
				dlg.GetComponent<Canvas>().sortingOrder = GetTopDialog().GetComponent<Canvas>().sortingOrder + 1;
			}

			dialogs.Add(dlg);

			SetUpBackButton(dlg);

      return dlg;
    }


    /// <summary>
    /// 汎用的な<see cref="App.UI.UI_Dialog"/>を呼び出す。
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="prefab">表示するダイアログ</param>
    /// <param name="playSE">Open時にSEを鳴らすか否か</param>
    /// <returns>生成したダイアログ</returns>
    public T OpenDialog<T>(T prefab, bool playSE = true) where T : UI_Dialog {

      // Passing playSE false opens the dialog without the sound; the stacking and back button
      // setup below still run.
      if(playSE) {
				Core.I.App.PlaySe(AppMain.Se.OpenPopup);
      }
      
      var dlg = Instantiate(prefab);
      dlg.GetComponent<Canvas>().worldCamera = getUICamera();
      dlg.dialogManager = this;

			if (GetTopDialog() != null) {
				dlg.GetComponent<Canvas>().sortingOrder = GetTopDialog().GetComponent<Canvas>().sortingOrder + 1;
			}

			dialogs.Add(dlg);

			SetUpBackButton(dlg);

      return dlg;
    }


		/// <summary>
		/// ダイアログを閉じる。
		/// </summary>
		/// <param name="dlg">閉じるダイアログ。</param>
		public void CloseDialog(UI_Dialog dlg) {
			Debug.Log("DialogManger:CloseDialog:" + dlg.name);
			// List.Remove drops only the first matching entry and does nothing for a dialog that
			// is not in the list, so closing twice is harmless.
			dialogs.Remove(dlg);
		}


		/// <summary>
		/// 現在最上位のダイアログを返却する。<br />
		/// ダイアログが無い場合はnullを返却する。
		/// </summary>
		/// <returns></returns>
		public UI_Dialog GetTopDialog() {
			// An empty list yields null, which the Open methods use to skip the sortingOrder bump.
			if (dialogs.Count <= 0) {
				return null;
			}
			return dialogs[dialogs.Count - 1];
		}


		/// <summary>
		/// 戻るボタンの登録は次フレームで行う
		/// backButtonがnullの時のみ
		/// </summary>
		/// <param name="dlg"></param>
		void SetUpBackButton(UI_Dialog dlg) {
			// A back button already assigned, for example on the prefab, is kept and no deferred
			// lookup is scheduled.
			if(dlg.backButton != null) {
				return;
			}

			this.Invoke(1, () => {
				// 1frame遅れて実行される可能性もあるから、dlgがちゃんと存在しているかチェックしている
				if (dlg != null && dlg.gameObject) {
					//UI_WindowがついているもはOK、Noボタンがある
					var window = dlg.GetComponentInChildren<UI_Window>();
					if (window != null) {
						Debug.Log(window.buttonOk.name + " / " + window.buttonOk.gameObject.activeSelf);
						Debug.Log(window.buttonNo.name + " / " + window.buttonNo.gameObject.activeSelf);
						// NoボタンをアクティブだったらNoボタンを戻るボタンとして登録する
						if (window.buttonNo.gameObject.activeSelf) {
							dlg.backButton = window.buttonNo;
						}
						// OkボタンをアクティブだったらOkボタンを戻るボタンとして登録する
						else if (window.buttonOk.gameObject.activeSelf) {
							dlg.backButton = window.buttonOk;
						}
					}
					// UI_WindowCustomついているもの
					else {
						// Reached only when no UI_Window is found; the same No-then-Ok order
						// applies.
						window = dlg.GetComponentInChildren<UI_WindowCustom>();
						if (window != null) {
							// NoボタンをアクティブだったらNoボタンを戻るボタンとして登録する
							if (window.buttonNo.gameObject.activeSelf) {
								dlg.backButton = window.buttonNo;
							}
							// OkボタンをアクティブだったらOkボタンを戻るボタンとして登録する
							else if (window.buttonOk.gameObject.activeSelf) {
								dlg.backButton = window.buttonOk;
							}

						}
					}
				}
          
	    });
	  }

    /// <summary>
    /// UICameraはロビー画面以外では破棄されるため、
    /// UILoadingCameraから使われることが多い
    /// </summary>
    /// <returns>カメラ</returns>
    Camera getUICamera() {
		// UILoadingCamera wins when both exist. One of the two objects must be in the scene
		// whenever a dialog opens, since the result is used without a null check.
		GameObject obj = GameObject.Find("UILoadingCamera");
        if (obj == null) {
		  obj = GameObject.Find("UICamera");
        }
        return obj.GetComponent<Camera>();
    }

	}
}
