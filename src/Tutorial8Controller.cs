/*
 * Runs the final tutorial scene as a chain of coroutines. Start prepares the shared UI from the
 * base class, then branches on User.TutorialStep. Below 26 it runs Tutorial24 (placing an item on
 * the carpet), which starts Tutorial25 (wallpaper, then floor), which starts Tutorial26. From step
 * 26 on it only shows an owned toy and jumps to Tutorial26. Dialog callbacks set local flags that
 * the coroutines poll once per frame, and Tutorial26 leaves for the Home scene only after the
 * FinishTutorial callback fires.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Cymemex.Framework;

/// <summary>
/// Tutorial8
/// </summary>
public class Tutorial8Controller : TutorialBaseController
{
    #region Private Reference

    /// <summary>
    /// Shows the sprite of the toy on the carpet; the sprite is filled in later by the ABCtrl load
    /// callback.
    /// </summary>
    [Header("Private Reference")]
    [SerializeField]
    private Image imageToy;

    #region Tutorial24

    /// <summary>
    /// Sample of a room full of presents; hidden in Start and shown only while Tutorial24's white
    /// transition is closed.
    /// </summary>
    [SerializeField]
    private GameObject objPresentMax;

    #endregion

    #region Tutorial26

    /// <summary>
    /// Dialog prefabs handed to OpenDialog by Tutorial25_1, Tutorial25_2 and Tutorial26.
    /// </summary>
    [SerializeField]
    private App.UI.UI_DialogTutorialDressWall DialogTutorialDressWall;

    [SerializeField]
    private App.UI.UI_DialogTutorialDressFloor DialogTutorialDressFloor;

    [SerializeField]
    private App.UI.UI_DialogTutorialSummary DialogTutorialSummary;

    #endregion

    #endregion

    #region Private Method
    /// <summary>
    /// Step state shared by Tutorial25 and its sub-steps: 1 wall pending, 2 wall running, 3 floor
    /// pending, 4 floor running, 5 done. Tutorial25_1 ends by writing 3, and Tutorial25_2 writes 5
    /// on OK or 1 on Back.
    /// </summary>
    private int nextNo;

    /// <summary>
    /// These properties read floorController.Current on every access, so they always follow the
    /// room that is current at that moment.
    /// </summary>
    private App.UI.UI_Room uiRoom
    {
        get
        {
            return floorController.Current;
        }
    }

    private GameObject objToyPlace
    {
        get
        {
            // Uses the first toy place, so the current room needs at least one entry in ToyPlaces.
            return floorController.Current.ToyPlaces[0].gameObject;
        }
    }

    private Button buttonMission
    {
        get
        {
            return floorController.Current.ButtonMission;
        }
    }

    #endregion

    #region Monobehaviour

    void Start()
    {
        Initialize();
        objPresentMax.gameObject.SetActive(false);
        InitializeMissionBoard(false);
        InitializePresentRack();

        if (User.TutorialStep < 26)
        {

            StartCoroutine(Tutorial24());
        }
        else
        {
            // Chooses the toy to show when resuming: the second ToyList entry if there is more
            // than one, else the first entry if its num is above 1, else -1 and nothing is shown.
            // For example, one entry with num 2 shows that toy, and one entry with num 1 shows
            // none. This branch reads ToyList[0], so it expects the list to be non-empty.
            int toyId = -1;
            if (User.ToyList.Count > 1)
            {
                toyId = User.ToyList[1].toyId;
            }
            else if (User.ToyList[0].num > 1)
            {
                toyId = User.ToyList[0].toyId;
            }
            if (toyId != -1)
            {
                App.Entity.Toy toy = Master.toys[toyId];
                objToyPlace.gameObject.SetActive(true);
                imageToy.gameObject.SetActive(true);
                // The sprite is set whenever the load callback runs, which may be after Tutorial26
                // has already started.
                ABCtrl.LoadToyImage(toy.id, sp =>
                {
                    imageToy.sprite = sp;

                });
            }

            StartCoroutine(Tutorial26());
        }
    }

    #endregion

    #region Private Method

    //カーペットに家具をおく！

    /// <summary>
    /// チュートリアル24
    /// </summary>
    public IEnumerator Tutorial24()
    {
        message.gameObject.SetActive(true);
        yield return StartCoroutine(message.MessageProc("カーペットにアイテムを置きましょう"));

        objToyPlace.gameObject.SetActive(true);
        cursor.gameObject.SetActive(true);
        cursor.transform.position = objToyPlace.transform.position;
        cursor.transform.SetPositionZ(0.0f);
        // The tutorial blocks here until the cursor reports a click over the toy place.
        yield return StartCoroutine(cursor.WaitClick());
        cursor.gameObject.SetActive(false);

        int idx = 0;
        // Puts the toy at Core.I.App.selectedIndex into place index 0. The same selectedIndex is
        // then used to look up the toy whose image is shown.
        AppUtil.PutToy(idx, Core.I.App.selectedIndex);

        App.System.User.ToyItem toyListItem = User.ToyList[Core.I.App.selectedIndex];
        App.Entity.Toy toy = Master.toys[toyListItem.toyId];
        imageToy.gameObject.SetActive(true);
        ABCtrl.LoadToyImage(toy.id, sp =>
        {
            imageToy.sprite = sp;

        });

        yield return message.MessageProc("置けましたね");

        yield return new WaitForSeconds( 2.0f);

        yield return message.MessageProc("これで 遊びかたの説明は 終わりです");


        yield return new WaitForSeconds(2.0f);


        yield return message.MessageProc("プレゼントをたくさん置いていくと");

        // The swap between the placed toy and the full-room sample happens while the white
        // transition covers the screen. The second close/open pair below reverses it.
        yield return Core.I.Transition.transitionClose(1.0f, Color.white);
        imageToy.gameObject.SetActive(false);
        objPresentMax.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        yield return Core.I.Transition.transitionOpen(1.0f, Color.white);
        yield return StartCoroutine(message.MessageProc("こんなに可愛いおへやにできますよ"));
        yield return StartCoroutine(message.MessageProc("プレゼントを もっともらって あなただけのおへやを 作りましょう"));


        message.gameObject.SetActive(false);
        yield return Core.I.Transition.transitionClose(1.0f, Color.white);
        imageToy.gameObject.SetActive(true);
        objPresentMax.SetActive(false);
        yield return new WaitForSeconds(0.5f);
        yield return Core.I.Transition.transitionOpen(1.0f, Color.white);
        // Tutorial25 runs as its own coroutine, so this one ends here without waiting for it.
        StartCoroutine(Tutorial25());
    }

    public IEnumerator Tutorial25()
    {
        message.gameObject.SetActive(true);
        yield return message.MessageProc("最後におへやの模様替えしてみましょう\nあとでいつでも変更できます");
        nextNo = 1;

        // Polls every frame. An odd nextNo starts a sub-step, and it is bumped to even first to
        // mark that step as running. Trace: 1→2, wall, 3→4, floor, then 5 breaks the loop, or Back
        // gives 1 and the wall step repeats.
        while (true)
        {
            if (nextNo > 0)
            {
                if (nextNo == 1)
                {
                    nextNo = 2;
                    yield return StartCoroutine(Tutorial25_1());
                }

                else if (nextNo == 3)
                {
                    nextNo = 4;
                    yield return StartCoroutine(Tutorial25_2());
                }
                else if (nextNo == 5)
                    break;
            }

            yield return new WaitForEndOfFrame();
        }

        yield return StartCoroutine(message.MessageProc("かわいいおへやになりました！"));

        yield return StartCoroutine(message.MessageProc("よかったですね"));
        StartCoroutine(Tutorial26());
    }

    /// <summary>
    /// Lets the player choose a wallpaper. OnSelect writes wallpaperId and redraws at once, so each
    /// pick is previewed live. OK is ignored until onOpened has fired.
    /// </summary>
    public IEnumerator Tutorial25_1()
    {
        bool isOk1 = false;
        bool isOk2 = false;



        yield return message.MessageProc("壁紙を 変えてみましょう\nすきな色を １つ選んでください");
        yield return new WaitForEndOfFrame();

        App.UI.UI_DialogTutorialDressWall dlg = Core.I.App.OpenDialog<App.UI.UI_DialogTutorialDressWall>(DialogTutorialDressWall, true);

        dlg.onOpened = () =>
        {
            isOk1 = true;
        };


        dlg.OnSelect = dlgobj =>
        {
            User.room.wallpaperId = dlgobj.Selected.dressId;
            uiRoom.UpdateDress();
            Debug.Log("壁のリアルタイム " + dlgobj.Selected.dressId);
        };

        dlg.OnOk = dlgobj =>
        {
            if (!isOk1)
                return;

            dlg.Close();
            isOk2 = true;
            Debug.Log("壁の変更を反映 " + dlgobj.Selected.dressId);

        };

        // Both waits are needed: first for the dialog to finish opening, then for an accepted OK.
        while (!isOk1)
        {
            yield return new WaitForEndOfFrame();
        }
        while (!isOk2)
        {
            yield return new WaitForEndOfFrame();
        }

        nextNo = 3;
    }

    /// <summary>
    /// Same flow as Tutorial25_1 for the carpet, plus a Back button. Back sets isOk4 as well so the
    /// wait loop ends, and isBack then routes nextNo back to the wall step.
    /// </summary>
    public IEnumerator Tutorial25_2()
    {
        bool isOk3 = false;
        bool isOk4 = false;
        bool isBack = false;



        yield return message.MessageProc("次は 床の模様替えです\nすきな色を １つ選んでください");
        yield return new WaitForEndOfFrame();

        App.UI.UI_DialogTutorialDressFloor dlg = Core.I.App.OpenDialog<App.UI.UI_DialogTutorialDressFloor>(DialogTutorialDressFloor, true);
        dlg.onOpened = () =>
        {
            isOk3 = true;
        };

        dlg.OnBack = dlgobj =>
        {
            if (!isOk3)
                return;

            // Nothing resets carpetId here, so picks made before Back stay in User.room.carpetId.
            dlg.Close();
            isBack = true;
            isOk4 = true;
        };

        dlg.OnSelect = dlgobj =>
        {
            User.room.carpetId = dlgobj.Selected.dressId;
            uiRoom.UpdateDress();
            Debug.Log("床のリアルタイム " + dlgobj.Selected.dressId);
        };

        dlg.OnOk = dlgobj =>
        {
            if (!isOk3)
                return;

            dlg.Close();
            isOk4 = true;
            Debug.Log("床の変更を反映" + dlgobj.Selected.dressId);
        };

        while (!isOk3)
        {
            yield return new WaitForEndOfFrame();
        }
        while (!isOk4)
        {
            yield return new WaitForEndOfFrame();
        }

        if (isBack)
        {
            nextNo = 1;
        }
        else
        {
            nextNo = 5;
        }
    }



    /// <summary>
    /// チュートリアル26
    /// </summary>
    public IEnumerator Tutorial26()
    {
        // The summary popup's button is enabled only 2 seconds after onOpened. User.TutorialStep
        // and the save are written after the popup closes and before the advice messages.
        yield return new WaitForSeconds(1.0f);
        bool isOk1 = false;
        bool isOk2 = false;
        bool isOk3 = false;
        yield return new WaitForEndOfFrame();

        App.UI.UI_DialogTutorialSummary dlg = Core.I.App.OpenDialog<App.UI.UI_DialogTutorialSummary>(DialogTutorialSummary, true);
        dlg.TutorialNo = TutorialNo.PopUp6;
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

        // The OK button is enabled only after the 2-second wait that follows onOpened.
        dlg.Button = true;

        while (!isOk2)
        {
            yield return new WaitForEndOfFrame();
        }

        User.TutorialStep = 26;
        App.System.KPIManager.SendEvent(App.System.KPIManager.Tutorial.Tutorial7);
        User.Save();

        message.gameObject.SetActive(true);

        yield return StartCoroutine(message.MessageProc("最後に リラックマたちと ごゆるり生活するための アドバイス"));

        cursor.gameObject.SetActive(true);
        // Points the cursor at the current room's mission button while the mission advice is
        // shown.
        cursor.transform.position = buttonMission.transform.position;
        cursor.transform.SetPositionZ(0.0f);


        yield return StartCoroutine(message.MessageProc("毎日 やること をクリアすると"));
        yield return StartCoroutine(message.MessageProc("コリラックマやキイロイトリに アイテムを渡すことができるようになりますよ"));

        cursor.gameObject.SetActive(false);

        // Scene changes wait for this callback, and the code moves on whatever isSuccess is.
        Api.FinishTutorial(isSuccess =>
        {
            isOk3 = true;
        });

        while (!isOk3)
        {
            yield return new WaitForEndOfFrame();
        }

        Core.I.App.appState = AppMain.AppState.TutorialFinish;

        Core.I.ChangeScene("Home");
    }
    #endregion
}
