/*
 * Base class for the tutorial scene controllers. It holds the shared inspector references (message
 * window, cursor, general tap button, floor controller) and static shortcuts to app-wide data
 * through Core.I.App. Subclasses call Initialize first in Start, then InitializeMissionBoard and
 * InitializePresentRack as they need, before starting their own coroutines. The room-related
 * properties resolve through floorController.Current on every read. InitTutorial, which is static,
 * maps a saved tutorial step to the scene that resumes it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using App.System;
using App.UI;
using Cymemex.Framework;

/// <summary>
/// Tutorial/BaseController
/// </summary>
public class TutorialBaseController : MonoBehaviour
{
    /// <summary>
    /// Each value is the tutorial step at which that summary popup is shown; it matches the
    /// thresholds in InitTutorial. Tutorial8Controller passes PopUp6 and the cleaning scene passes
    /// PopUp4.
    /// </summary>
    public enum TutorialNo
    {
        PopUp1 = 8,
        PopUp2 = 11,
        PopUp3 = 15,
        PopUp4 = 19,
        PopUp5 = 22,
        PopUp6 = 26,
    }

    #region Protexted Reference

    [Header("Private Reference")]
    [SerializeField]
    protected UI_MessageWindow message; //再生するメッセージウィンドウ

    [SerializeField]
    protected UI_TutorialCursor cursor; //表示するカーソル

    [SerializeField]
    protected Button buttonGeneral; //バトンタップ

    /// <summary>
    /// Set by OnButtonGeneralTap and cleared by SetGeneralButtonActive, so a subclass can poll it
    /// after showing the button.
    /// </summary>
    protected bool isGeneralTap;//バトンタップ

    [SerializeField]
    protected GameObject presentControlPanel; //プレゼントコントロールビュー

    [SerializeField]
    protected Button presentSubmitButton;//プレゼント渡し完了ボトン

    [SerializeField]
    protected FloorController floorController;

    /// <summary>
    /// These can be null for rooms without a board or flag, which InitializeMissionBoard checks
    /// before use.
    /// </summary>
    protected UI_MissionBoard objMissionBoard
    {
        get
        {
            return floorController.Current.ObjMissionBoard;
        }
    }


    protected UI_MissionFlag objMissionFlag
    {
        get
        {
            return floorController.Current.ObjMissionFlag;
        }
    }




    protected UI_Present presentOriginal    //プレゼント原本
    {
        get
        {
            return floorController.Current.PresentOriginal;
        }
    }

    protected GameObject presentArea   //プレゼント原本を設置する場所
    {
        get
        {
            return floorController.Current.PresentArea;
        }
    }

    #endregion

    #region Protected Accessor

    //マスターデータ
    protected static Master Master
    {
        // These accessors are static so static InitTutorial can use them; each read goes through
        // Core.I.App again.
        get
        {
            return Core.I.App.master;
        }
    }

    //ユーザーデータ
    protected static User User
    {
        get
        {
            return Core.I.App.user;
        }
    }

    //Apiを使いたい時に呼んでね
    protected static AppMain.Api Api
    {
        get
        {
            return Core.I.App.api;
        }
    }

    protected static AssetBundleController ABCtrl
    {
        get
        {
            return Core.I.App.assetBundleController;
        }
    }

    #endregion

    #region Public Method

    /// <summary>
    /// チュートリアルの情報を初期化します
    /// </summary>
    /// <param name="tutorial">初回チュートリアルならtrue</param>
    /// <returns>次のシーンの名前が返って来ます</returns>
    public static string InitTutorial(bool tutorial, int tutorialNo)
    {
        string retSceneName;
        // If tutorial is true the result is "Title" and user data is untouched. Otherwise steps 3
        // to 26 restore that step's user data. The scene is chosen by the highest threshold
        // reached: for example, 20 gives TutorialCleaning, 27 gives Tutorial8 without a data
        // restore, and 2 gives Tutorial1 without a restore. Step 1 or below resets to default
        // data, saves, and starts TutorialMovie.
        if (tutorial)
        {
            retSceneName = "Title";
        }
        else
        {
            if (tutorialNo >= 3 && tutorialNo <= 26 )
                User.InitByTutorialData(tutorialNo);

            if (tutorialNo >= 26)
            {
                retSceneName = "Tutorial8";
            }
            else if (tutorialNo >= 22)
            {
                retSceneName = "Tutorial6";
            }
            else if (tutorialNo >= 19)
            {
                retSceneName = "TutorialCleaning";
            }
            else if (tutorialNo >= 15)
            {
                retSceneName = "Tutorial4";
            }
            else if (tutorialNo >= 11)
            {
                retSceneName = "Tutorial2";
            }
            else if (tutorialNo >= 8)
            {
                retSceneName = "Tutorial1";
            }
            else if (tutorialNo >= 3)
            {
                retSceneName = "Tutorial1";
            }
            else if (tutorialNo >= 2)
            {
                retSceneName = "Tutorial1";
            }
            else
            {
                User.InitByDefaultData();
                User.Save();
                retSceneName = "TutorialMovie";
            }
        }

        return retSceneName;
    }

    /// <summary>
    /// シーンの最初の初期化する
    /// </summary>
    public void Initialize()
    {
        // Resets the message window with an empty string before hiding it. The cursor, its
        // StrokeController and the general button also start off, and subclasses turn them on when
        // needed.
        StartCoroutine(message.MessageProc(string.Empty));
        message.gameObject.SetActive(false);

        cursor.gameObject.SetActive(false);
        cursor.StrokeController.enabled = false;

        SetGeneralButtonActive(false);



    }

    /// <summary>
    /// ボタンを押して画面を操作します
    /// </summary>
    /// <param name="value"></param>
    public void SetGeneralButtonActive(bool value)
    {
        // Clearing the flag here means a tap from before this activation is never read as a new
        // one.
        isGeneralTap = false;
        buttonGeneral.gameObject.SetActive(value);
        buttonGeneral.interactable = value;
    }

    #endregion

    #region Button Callback

    public void OnButtonGeneralTap()
    {
        isGeneralTap = true;
        // The button stays non-interactable after one tap until SetGeneralButtonActive(true) is
        // called again.
        buttonGeneral.interactable = false;
    }

    #endregion

    #region Private Method

    protected void InitializeMissionBoard(bool isBalloon)
    {
        if (objMissionBoard == null || objMissionFlag == null)
            return;

        // index below the mission count means missions remain, and Num shows how many: for
        // example, 3 missions with index 1 gives 2. With isBalloon, the flag shows Reward once the
        // progress num reaches the master num, and is marked Must when clearLimit is above 0.
        // Without it, the flag count is 0.
        if (User.dailyMission.index < User.dailyMission.mission.Length)
        {
            App.System.User.MissionItem missionItem = User.dailyMission.mission[User.dailyMission.index];
            App.Entity.DailyMission dailyMission = Master.dailyMissions[missionItem.missionId];
            objMissionBoard.Num = (User.dailyMission.mission.Length - User.dailyMission.index);

            if (isBalloon)
            {
                objMissionFlag.Must = dailyMission.clearLimit > 0;
                if (missionItem.num >= dailyMission.num)
                {
                    objMissionFlag.State = UI_MissionFlag.MissionState.Reward;
                }
                else {
                    objMissionFlag.State = UI_MissionFlag.MissionState.Normal;
                }
                objMissionFlag.Num = (User.dailyMission.mission.Length - User.dailyMission.index);
            }
            else
            {
                objMissionFlag.Num = 0;
            }
        }
        else
        {
            objMissionBoard.Num = 0;
            objMissionFlag.Num = 0;
        }
    }

    protected void InitializePresentRack()
    {
        if (presentOriginal == null)
            return;
        // Null entries are removed before indexing, so each clone's displayPresentIndex matches
        // the cleaned list.
        User.room.displayPresents.RemoveAll(s => s == null);
        // The template is made active for the cloning loop and inactive again afterwards.
        presentOriginal.gameObject.SetActive(true);

        List<App.System.User.PresentItem> presents = User.PresentList;
        for (int i = 0; i < User.room.displayPresents.Count; i++)
        {
            App.System.User.DisplayPresent displayPresent = User.room.displayPresents[i];
            UI_Present obj = presentOriginal.gameObject.Instantiate().GetComponent<UI_Present>();
            // The parent is the child of presentArea named by displayPresent.place. The stored
            // position is applied as a local position after parenting.
            Transform place = presentArea.transform.Find(displayPresent.place);
            obj.displayPresentIndex = i;
            obj.transform.SetParent(place, false);

            // Looks up the present by presentListIndex in User.PresentList, and sets the sprite
            // when the load callback runs.
            ABCtrl.LoadPresentImage(presents[displayPresent.presentListIndex].presentId, s =>
            {
                obj.image.sprite = s;
            });
            obj.image.SetNativeSize();
            obj.transform.localPosition = displayPresent.position;
        }

        presentOriginal.gameObject.SetActive(false);
    }

    #endregion
}
