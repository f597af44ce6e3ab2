/*
 * Builds a page of minigame entries from master data, cloning a template item for each entry that
 * has not expired and keeping a parallel list so a scroll page index maps to a minigame. Ending a
 * drag on the scroll view updates the selected index and the title and description text. Tapping
 * an entry opens its scene, or on the first tap stores the tutorial flag and shows the tutorial
 * web view instead. The device back button triggers the home button when no dialog is open.
 */
using App;
using App.Entity;
using App.System;
using App.UI;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using Cymemex.Framework;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class MinigameController : MonoBehaviour {
    [SerializeField] private UI_MinigameItem minigameItem;
    [SerializeField] private UI_ScrollPageSnap scrollPageSnap;
    [SerializeField] private Text gameTitle;
    [SerializeField] private Text gameDesc;
    [SerializeField] private UI_DialogMinigameTutorial tutorialDialog;
    [SerializeField] private UI_DialogWebView webViewDialog;
    [SerializeField] UnityEngine.UI.Button buttonHome;

    /// <summary>
    /// Index into minigames, which follows the same order as the cloned items; it starts at 0 and
    /// changes only when a drag ends.
    /// </summary>
    int currentGameIndex = 0;
    List<Minigame> minigames = new List<Minigame>();

    AppMain App {
        get { return Core.I.App; }
    }
    User User {
        get { return Core.I.App.user; }
    }
    AppMain.Api Api {
        get { return App.api; }
    }
    UserTemporary UserTemporary {
        get { return App.userTemporary; }
    }

    void Start() {
        var currentTime = DateTime.Now;

        // The template is shown while cloning so each clone starts active, and it is hidden again
        // after the loop.
        minigameItem.SafeSetActive(true);

        foreach (var minigame in Core.I.App.master.minigame) {
            // All entries are checked against the one timestamp taken at start.
            if (!minigame.IsExpired(currentTime)) {
                var item = minigameItem.gameObject.Instantiate().GetComponent<UI_MinigameItem>();
                item.transform.SetParent(minigameItem.transform.parent, false);
                item.Initialize(minigame);
                minigames.Add(minigame);
                item.ClickAsObservable()
                    .Subscribe(itemJson => {
                        if (Core.I.App.pref.IsShowMiniGameTutorial(itemJson.id))
                            Core.I.ChangeScene(itemJson.sceneName);
                        else {
                            Core.I.App.pref.ShowMiniGameTutorial(itemJson.id);
                            OnHelpButton();
                        }
                    })
                    .AddTo(this);
            }
        }
        minigameItem.SafeSetActive(false);

        scrollPageSnap.OnEndDragAsObsv()
            .Subscribe(_s => {
                currentGameIndex = _s.GetIndex();
                SetPanelText(currentGameIndex);
            }).AddTo(this);

        // SetPanelText indexes the list directly, so with no unexpired minigames it would throw.
        if(minigames.Count > 0) SetPanelText(scrollPageSnap.GetIndex());
    }

    void SetPanelText(int index) {
        var view = minigames[index];
        gameTitle.text = view.title;
        gameDesc.text = view.description;
    }

    public void OnHelpButton() {
        // With an empty list, index 0 fails this check and no dialog opens.
        if(currentGameIndex < minigames.Count) {
            var webview = Core.I.App.OpenDialog<UI_DialogWebView>(webViewDialog, true);
            webview.url = Core.I.App.api.BaseUrl + minigames[currentGameIndex].tutorialImages;
        }
    }

    public void OnButtonHome() {
        Debug.Log("pressing home button");
        Core.I.ChangeScene("Home");
    }

    void Update() {
        if (global::App.System.BackButtonController.BackButtonDown()) {
            var topDialog = Core.I.App.dialogManager.GetTopDialog();
            // Nothing happens while any dialog is open.
            if (topDialog == null) {
                OnTerminalBackButtonClick();
            }
        }
    }

    public void OnTerminalBackButtonClick() {
        AppUtil.EmulateButtonTweenPush(buttonHome);
    }
}
