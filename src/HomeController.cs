/*
 * Drives the home room screen: once the floor controller has a current room, it replays a pending
 * room scoring, reacts to the app state left by the present scene, wires the present-rack and
 * mission-board callbacks, and then each frame keeps the keep and trash buttons and their
 * attention tweens in step with the user's data. Room-specific objects (buttons, tweens, mission
 * board and flag) are read through floorController.Current, so they follow whichever room is
 * shown. Dialogs are opened through AppMain, and their callbacks either change scene after setting
 * appState and selectedIndex or refresh the mission and room display. Several public methods also
 * forward profile, follow and public-room requests to the API and log the outcome.
 */
using Cymemex.Framework;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using App.Entity;
using App.System;
using App.UI;
using UniRx;

public class HomeController : MonoBehaviour
{
    [Header("Private Reference")]
    [SerializeField]
    private UI_DialogDressWall DialogDressWall;
    [SerializeField]
    private UI_DialogDressFloor DialogDressFloor;
    [SerializeField]
    private UI_DialogKeepBox DialogKeepBox;
    [SerializeField]
    private UI_DialogTrashBox DialogTrashBox;
    [SerializeField]
    private UI_DialogMission DialogMission;
    [SerializeField]
    private UI_DialogMission2 DialogMission2;
    [SerializeField]
    private UI_DialogVipPop vipPopPrefab;
    [SerializeField]
    private UI_DialogUseKey DialogUseKeyCleaning;
    [SerializeField]
    private UI_DialogPresentToKeepBox DialogPresentToKeepBox;
    [SerializeField]
    private UI_DialogPresentToTrashBox DialogPresentToTrashBox;
    [SerializeField]
    private UI_DialogOk UI_DialogExtendRoom;

    /// <summary>
    /// Keep or trash box dialog that is open right now, set by ShowKeepBox and ShowTrashBox and
    /// cleared by that dialog's OnClose; UpdateKeepTrashBox only runs its present check while this
    /// is null.
    /// </summary>
    private UI_Dialog currentKeepTrashDialog;

    // Tween
    private bool isTweenCleaningPlate = false;
    /// <summary>
    /// Each flag is set when Update starts the matching tween and cleared by its OnCompleteTween
    /// method, so a tween is restarted only after its previous run has finished.
    /// </summary>
    private bool isTweenKeepBox = false;
    private bool isTweenTrashBox = false;

    [SerializeField] RoomController roomController;
    [SerializeField] PresentRackController presentRackController;
    [SerializeField] HomeDialogController homeDialogController;
    [SerializeField] FloorController floorController;

    [SerializeField] RoomScoringController scoringController;
    /// <summary>
    /// Final room score taken in Start when a scoring is pending, and handed to the result dialog
    /// when the animation sends dialog_start_to_open.
    /// </summary>
    RoomScoringController.Room RoomScore;
    [SerializeField] UI_DialogRoomScoreResult DialogRoomScoreResult;
    [SerializeField] UI_DialogRoomScoreResult DialogRoomScoreResultEvent;
    /// <summary>
    /// Starts as a prefab reference; Start replaces it with an instance during scoring, and
    /// CallBackUserData destroys that instance once the result dialog is open.
    /// </summary>
    [SerializeField] GameObject DialogRoomScoreResultButtonbBlocker;
    [SerializeField] Script_SpriteStudio_ManagerDraw ssView;
    /// <summary>
    /// Likewise replaced by its instance in Start, so ActivateScoringAnimation toggles the spawned
    /// animation rather than the prefab.
    /// </summary>
    [SerializeField] GameObject ScoringAnimation;

    [SerializeField]
    private InputField visingUserId;

    [SerializeField]
    private InputField ProfileUserId;
    [SerializeField]
    private InputField ProfileMessage;
    
    [SerializeField]
    private Text NickNameText;

    [SerializeField]
    private Toggle followToggle;

    private AppMain App {
        get { return Core.I.App; }
    }

    private User User {
        get { return Core.I.App.user; }
    }

    private UserTemporary UserTemp {
        get { return this.App.userTemporary; }
    }

    /// <summary>
    /// This and the other room-dependent accessors read floorController.Current, so they cannot be
    /// used until it is set, which is why Start waits for it and Update checks it first.
    /// </summary>
    private Transform[] toyPlaces {
        get { return this.floorController.Current.ToyPlaces; }
    }

    private Button buttonKeep {
        get { return this.floorController.Current.ButtonKeep; }
    }

    private Button buttonTrash {
        get { return this.floorController.Current.ButtonTrash; }
    }

    [SerializeField]
    private AudioClip se1;
    [SerializeField]
    private AudioClip se2;
    [SerializeField]
    private AudioClip se3;

    private UI_MissionBoard objMissionBoard
    {
        get { return this.floorController.Current.ObjMissionBoard; }
    }

    private UI_MissionFlag objMissionFlag {
        get { return this.floorController.Current.ObjMissionFlag; }
    }

    public void MoveFriendScreen() {
        Core.I.ChangeScene("Friend");
    }

    /// <summary>
    /// Asks the API for the public room of the ID typed into visingUserId; the callback reads
    /// UserTemp.visitingData afterwards, so the scene changes only when that data holds a room ID
    /// above 0, and a failed fetch just logs.
    /// </summary>
    public void VisitRoom() {
        bool waiting = true;
        App.api.GetUserPublicRoom(visingUserId.text, isCompleted => {
            if (!isCompleted) {
                Debug.Log("fetch failed");
                return;
            }
            waiting = false;
            Debug.Log("data fetched");
            // The visiting flag is set on any completed fetch, including when the user has no
            // public room.
            UserTemp.isVisiting = true;
            if (UserTemp.visitingData.roomId > 0)
            {
                Core.I.ChangeScene("VisitingFriend");
            }
            else
            {
                Debug.Log("no public room for user");
            }
            return;
        });
    }

    public void SetRoomPublic() {
        // The API receives the floor one higher than App.pref.CurrentFloor, so current floor 0 is
        // sent as 1.
        App.api.SetUserPublicRoom((App.pref.CurrentFloor + 1), isCompletedd => {
            if (!isCompletedd) {
                Debug.Log("fetch failed");
                return;
            }
            Debug.Log("data fetched");
            return;
        });

    }

    /// <summary>
    /// Loads the profile for ProfileUserId and copies the nickname and message that the API stored
    /// in UserTemp.userProfile into the UI fields.
    /// </summary>
    public void GetUserProfile()
    {
        bool waiting = true;
        App.api.GetUserProfile(ProfileUserId.text, isCompleted => {
            NickNameText.text = UserTemp.userProfile.nickname;
            ProfileMessage.text = UserTemp.userProfile.message;
            waiting = false;
            Debug.Log("data fetched");
            return;
        });
    }

    public void SetUserProfile() {
        App.api.SetUserProfile(ProfileMessage.text, isCompletedd => {
            if (!isCompletedd) {
                Debug.Log("fetch failed");
                return;
            }
            Debug.Log("data fetched");
            return;
        });

    }

    /// <summary>
    /// Bound to followToggle: turning it on sends a follow request for the user in ProfileUserId,
    /// while turning it off only logs the new value.
    /// </summary>
    public void FollowToggle(bool t)
    {
        Debug.Log("toggle: " + t);
        if (t)
        {
            Debug.Log("following; " + ProfileUserId.text);
            App.api.AddFollower(ProfileUserId.text, isCompletedd =>
            {
                if (!isCompletedd)
                {
                    Debug.Log("follow failed");
                    return;
                }
                Debug.Log("followed!");
                return;
            });
        }
    }

    /// <summary>
    /// Requests follow data for the logged-in user's id and, on success, logs the entries the API
    /// stored in UserTemp.followData.follows.
    /// </summary>
    public void GetFollowers()
    {
        Debug.Log("following; " + ProfileUserId.text);
        App.api.GetFollower(User.id, isCompletedd =>
        {
            if (!isCompletedd)
            {
                Debug.Log("follow failed");
                return;
            }
            foreach (var d in UserTemp.followData.follows)
            {
                Debug.Log("Follows: " + d.nickname + " (" + d.userId + ")");
            }

            foreach (var d in UserTemp.followData.follows)
            {
                Debug.Log("Followers: " + d.nickname + " (" + d.userId + ")");
            }



            return;
        });

    }

    /// <summary>
    /// Receives user-data keys from the scoring SpriteStudio animation; only the first line of
    /// Data.Text is compared, so a key followed by further lines still matches. The keys play, stop
    /// or resume sound, and dialog_start_to_open shows the result dialog.
    /// </summary>
    public void CallBackUserData(Script_SpriteStudio_Root InstanceRoot , string PartsName , int PartsID , int AnimationNo , int FrameNoDecode , int FrameNoKeyData , Library_SpriteStudio.Data.AttributeUserData Data , bool FlagWayBack)
    {
        string[] t = Data.Text.Split('\n');
        Debug.Log("User Data: " + t[0]);
        if(t[0] == "play_se_saiten_1.wav")
        {
            Core.I.Se.Play(se1);
        }
        if (t[0] == "stop_se_saiten_1.wav")
        {
            Core.I.Se.Stop();
        }
        if (t[0] == "play_se_saiten_2.wav")
        {
            Core.I.Se.Play(se2);
        }
        if (t[0] == "play_se_saiten_3.wav")
        {
            Core.I.Se.Play(se3);
        }
        if (t[0] == "resume_bg")
        {
            this.App.PlayBgm(AppMain.Bgm.Home, true);
        }
        if (t[0] == "dialog_start_to_open")
        {

            UI_DialogRoomScoreResult dg;
            var evnt = Core.I.App.api.GetCurrentEvent();
            // An active event with id 11 or higher picks the event variant of the result dialog;
            // no event, or an id of 10 or lower, uses the regular one.
            if(evnt !=null && evnt.id >= 11)
            {
                dg = this.App.OpenDialog<UI_DialogRoomScoreResult>(DialogRoomScoreResultEvent , false);
            } else
            {
                dg = this.App.OpenDialog<UI_DialogRoomScoreResult>(DialogRoomScoreResult, false);
            }
            // The dialog is handed this controller, the running animation's GameObject and the
            // score stored in Start; clearing scoreRoom keeps the next Start from replaying the
            // scoring.
            dg.homeController = this;
            dg.scoringAnimation = InstanceRoot.gameObject;
            dg.SetScore(RoomScore);
            this.App.userTemporary.scoreRoom = false;
            // The blocker instance made in Start is destroyed only after the dialog is open.
            Destroy(DialogRoomScoreResultButtonbBlocker);
        }
    }

    // Start
    private IEnumerator Start()
    {
        while (this.floorController.Current == null) yield return null;

        // Start is a coroutine that has already waited for floorController.Current, which every
        // button, tween and mission accessor below depends on.
        this.App.PlayBgm(AppMain.Bgm.Home, false);
        // With a scoring pending, BGM stops, header and footer hide, the final score comes from
        // the RoomScoringController on this GameObject, and the blocker and animation prefabs are
        // instantiated with the animation's user-data events routed to CallBackUserData.
        if (this.App.userTemporary.scoreRoom)
        {
            Core.I.Bgm.Stop();
            // A coroutine yielding a plain value such as 100 resumes on the next frame.
            yield return 100;
            Core.I.App.ShowHeader(false);
            Core.I.App.ShowFooter(false);
            scoringController = this.GetComponent<RoomScoringController>();
            RoomScore = scoringController.GetFinalScore();
            DialogRoomScoreResultButtonbBlocker = Instantiate(DialogRoomScoreResultButtonbBlocker);
            ScoringAnimation = Instantiate(ScoringAnimation);

            Script_SpriteStudio_Root ctrl = ScoringAnimation.GetComponent<Script_SpriteStudio_Root>();
            ctrl.InstanceManagerDraw = ssView;
            ScoringAnimation.transform.position = new Vector3(0 , 0 , -1000f);
            ScoringAnimation.transform.Find("black").transform.localScale = new Vector3(2f , 2f , 2f);
            ctrl.FunctionUserData = CallBackUserData;
        }

        // Sets the keep and trash buttons right away instead of waiting for the first Update.
        UpdateKeepTrashBox();

        // Set only by the level-up-with-present branch, whose own OnPresentEnd handler must not be
        // overwritten by the default one below.
        var isPreserve = false;

        // プレゼントから戻ってきたときのダイアログ
        if (this.App.appState == AppMain.AppState.PutKeepBoxFromPresent)
        {
            // Back from the present scene after putting a present in the keep box: a dialog offers
            // to go straight to the keep box, and appState returns to Normal.
            var dlg = this.App.OpenDialog<UI_DialogPresentToKeepBox>(DialogPresentToKeepBox);
            dlg.OnKeepBox = () =>
            {
                dlg.Close();

                // みにいく
                ShowKeepBox();
            };
            this.App.appState = AppMain.AppState.Normal;
        }
        else if (this.App.appState == AppMain.AppState.PutTrashBoxFromPresent)
        {
            // Same flow for a present put into the trash box, offering to open the trash box.
            var dlg = this.App.OpenDialog<UI_DialogPresentToTrashBox>(DialogPresentToTrashBox);
            dlg.OnTrashBox = () =>
            {
                dlg.Close();

                // みにいく
                ShowTrashBox();
            };
            this.App.appState = AppMain.AppState.Normal;

        } else
        if (this.App.appState == AppMain.AppState.RoomLevelupFromPresentFromTrashBox || 
                this.App.appState == AppMain.AppState.TrashBoxFromPresent)
        {
            // Both states reopen the trash box; in the level-up variant the extend-room notice is
            // opened through the trash box dialog rather than through App.
            var dlg = ShowTrashBox();
            if (this.App.appState == AppMain.AppState.RoomLevelupFromPresentFromTrashBox)
            {
                dlg.OpenDialog<UI_DialogOk>(UI_DialogExtendRoom);
            }
            this.App.appState = AppMain.AppState.Normal;
        }
        else if (this.App.appState == AppMain.AppState.RoomLevelupFromPresent)
        {
            // A level-up alone shows the extend-room notice and returns to Normal.
            this.App.OpenDialog<UI_DialogOk>(UI_DialogExtendRoom);

            this.App.appState = AppMain.AppState.Normal;

        } else
        if (this.App.appState == AppMain.AppState.RoomLevelupAndPutPresentFromPresent)
        {
            // ほんとは部屋拡張1なんだけどそれより前に見せてしまう。
            // 部屋拡張がメッセージからポップアップで表示するようになれば必要なくなる。
            uiRoom.SetRoomScroll(User.RoomLevel - 1);
            // The room is scrolled one level back until the present lands; this handler then
            // scrolls to the real level, shows the extend-room notice, resets appState, re-enables
            // the main button and swaps itself for the standard handler, so later presents only
            // re-enable the button.
            presentRackController.OnPresentEnd = () =>
            {
                uiRoom.SetRoomScroll(User.RoomLevel);

                // プレゼント着弾後に部屋拡張ダイアログ（置き換え）
                this.App.OpenDialog<UI_DialogOk>(UI_DialogExtendRoom);

                this.App.appState = AppMain.AppState.Normal;

                // 元に戻してMainButtonをEnableにする
                roomController.EnableMainButton(true);
                presentRackController.OnPresentEnd = () =>
                {
                    // プレゼント着弾後にMainButton
                    roomController.EnableMainButton(true);
                };
            };

            isPreserve = true;

        } else
        if (this.App.appState == AppMain.AppState.Normal)
        {
            // Only a start in Normal state initializes homeDialogController; the
            // return-from-present states above do not.
            homeDialogController.Initialize();
        }

        if (!isPreserve)
        {
            // Default handler: the main button is re-enabled once a present has landed.
            presentRackController.OnPresentEnd = () =>
            {
                // プレゼント着弾後にMainButton
                roomController.EnableMainButton(true);
            };
        }

        // Paired with OnPresentEnd: the main button stays disabled while a present is in flight.
        presentRackController.OnPresentBegin = () =>
        {
            // プレゼント着弾前にMainButton
            roomController.EnableMainButton(false);
        };

        bool isNew = false;
        // An expired mission period is reset through the API before UpdateMission reads the daily
        // mission counts.
        if (AppUtil.isExpireMission())
        {
            this.App.api.InitializeMission();
            isNew = true;
        }

        UpdateMission();

        // 掲示板ボタンイベント
        roomController.OnMission = () =>
        {
            // Refreshes the board and flag whenever the room controller reports the mission board
            // button.
            UpdateMission();
        };

        // The New state is applied after UpdateMission so it overrides the Normal or Reward state
        // chosen there.
        if(isNew)
        {
            this.objMissionFlag.State = UI_MissionFlag.MissionState.New;
        }

        // MainButton
        if (this.App.appState != AppMain.AppState.Normal)
        {
            // Any state still not Normal here, such as the pending level-up waiting for its
            // present, keeps the main button disabled.
            roomController.EnableMainButton(false);
        }
    }

    // Update
    void Update()
    {
        // Nothing room-related can be read until the floor controller has a current room.
        if (this.floorController.Current == null)
        {
            return;
        }

        // Called every frame so the keep and trash buttons follow changes to the box lists.
        UpdateKeepTrashBox();

        // Attention tweens start only in Normal state and while no present is moving; each plays
        // once and must get its OnCompleteTween callback before it can play again.
        if (App.appState == AppMain.AppState.Normal && presentRackController.IsPresentMoving() == false)
        {
            // おせんちの箱
            if (User.Key > 0)
            {
                if (this.tweenCleaningPlate != null && this.isTweenCleaningPlate == false)
                {
                    this.isTweenCleaningPlate = true;
                    this.tweenCleaningPlate.Play();
                }

                if (this.buttonKeep.gameObject.activeSelf)
                {
                    if (this.tweenKeepBox != null && this.isTweenKeepBox == false)
                    {
                        this.isTweenKeepBox = true;
                        this.tweenKeepBox.Play();
                    }
                }
            }

            // The trash box tween needs at least AppMain.TrashBoxOpenDia diamonds and a visible
            // trash button.
            if (User.Dia >= AppMain.TrashBoxOpenDia && this.buttonTrash.gameObject.activeSelf)
            {
                if (this.tweenTrashBox != null && this.isTweenTrashBox == false)
                {
                    this.isTweenTrashBox = true;
                    this.tweenTrashBox.Play();
                }
            }
        }
    }

    // おせんちの箱Tween完了
    public void OnCompleteTweenCleaningPlate()
    {
        this.isTweenCleaningPlate = false;
    }

    // Keep箱Tween完了
    public void OnCompleteTweenKeepBox()
    {
        this.isTweenKeepBox = false;
    }

    // Trash箱Tween完了
    public void OnCompleteTweenTrashBox()
    {
        this.isTweenTrashBox = false;
    }

    // おせんち箱
    public void OnCleanBoxClick()
    {
        // With at least one key, the user is logged in first and the key-use dialog (Next) opens
        // either directly or after the VIP popup.
        if (User.Key > 0)
        {
            // Next opens the key dialog with the current key count; confirming starts cleaning
            // with 1 and moves to the Cleaning scene only on success.
            Action Next = () => {
                var dlg = this.App.OpenDialog<UI_DialogUseKey>(DialogUseKeyCleaning);
                dlg.Key = User.Key;
                dlg.OnYes = () =>
                {
                    Core.I.App.api.StartCleaning(1, isSuccess =>
                    {
                        if (!isSuccess)
                        {
                            return;
                        }
                        Core.I.ChangeScene("Cleaning");
                    });
                };
            };

            Core.I.App.api.Login(loginResult =>
            {
                // Only a login result of 0 continues; any other result leaves the click without
                // effect.
                if (loginResult == 0)
                {
                    DataStore ds = FindObjectOfType<DataStore>();
                    // A missing DataStore, or one without vip, goes straight to Next.
                    if (ds != null && ds.vip)
                    {
                       Core.I.App.api.VipExpireDateCheckForMySQL((res, isExp, code) =>
                        {
                            // The server expiry check overwrites hasVip, so an expired VIP is
                            // handled as non-VIP from here on.
                            Core.I.App.iAPController.hasVip.Value = !isExp;
                            if(Core.I.App.iAPController.hasVip.Value)
                            {
                                // vip会員なら画面表示なく開く
                                Next();
                            } else
                            {
                                var d = Core.I.App.user.NextClearningVipPopTime;
                                Debug.LogFormat("{0} {1} {2}", System.DateTime.Now, d, System.DateTime.Now > d);
                                // MinValue means no popup time was ever set, so the dialog opens
                                // directly; once the stored time has passed it moves 7 days on
                                // from that stored time and the popup shows, opening the dialog
                                // only after No; otherwise it opens directly. A time 20 days old
                                // becomes 13 days old, so the popup shows again on the next click.
                                if (d == System.DateTime.MinValue)
                                {
                                    // 初回
                                    Next();
                                }
                                else if (System.DateTime.Now > d)
                                {
                                    // 1週間経過
                                    Core.I.App.user.NextClearningVipPopTime = Core.I.App.user.NextClearningVipPopTime.AddDays(7);

                                    var dlg = Core.I.App.dialogManager.OpenDialog<UI_DialogVipPop>(this.vipPopPrefab);
                                    dlg.OnNo = () =>
                                    {
                                        Next();
                                    };
                                }
                                else
                                {
                                    // 7日間有効
                                    Next();
                                }
                            }
                        });
                       
                    } else
                    {
                        // 非vip会員なら鍵属性表示してから開く。
                        Next();
                    }
                }
            });
            
        }
        else
        {
            // With no keys, the header's get-key handler runs instead of any dialog.
            this.App.uiHeader.OnButtonGetKeyClick();
        }
    }

    // Keep箱
    public void OnKeepBoxClick()
    {
        ShowKeepBox();
    }

    /// <summary>
    /// Opens the keep box and records it as the current keep/trash dialog; choosing an item stores
    /// its index in App.selectedIndex, sets OpenPresentFromHome and moves to the Present scene,
    /// while closing clears the record. The dialog is returned so Start's callbacks can use it.
    /// </summary>
    public UI_DialogKeepBox ShowKeepBox()
    {
        var dlg = this.App.OpenDialog<UI_DialogKeepBox>(DialogKeepBox);
        this.currentKeepTrashDialog = dlg;

        dlg.OnOpen = (int keepListIdx) =>
        {
            Debug.Log("開封演出へ");
            this.App.appState = AppMain.AppState.OpenPresentFromHome;
            this.App.selectedIndex = keepListIdx;

            Core.I.ChangeScene("Present");
        };

        dlg.OnClose = () =>
        {
            this.currentKeepTrashDialog = null;
        };

        return dlg;
    }

    // Trash箱
    public void OnTrashBoxClick()
    {
        ShowTrashBox();
    }

    /// <summary>
    /// Same as ShowKeepBox but sets OpenPresentFromTrashBox, so the index refers to the trash list;
    /// Start reopens it when the player returns from the present scene.
    /// </summary>
    public UI_DialogTrashBox ShowTrashBox()
    {
        var dlg = this.App.OpenDialog<UI_DialogTrashBox>(DialogTrashBox);
        this.currentKeepTrashDialog = dlg;
        dlg.OnOpen = (int trashListIdx) =>
        {
            Debug.Log("開封演出へ");
            this.App.appState = AppMain.AppState.OpenPresentFromTrashBox;
            this.App.selectedIndex = trashListIdx;

            Core.I.ChangeScene("Present");
        };

        dlg.OnClose = () =>
        {
            this.currentKeepTrashDialog = null;
        };

        return dlg;
    }

    // クエストボタン
    public void OnMissionClick()
    {
        // OK refreshes the board and flag from the user's daily mission; the shop button leaves
        // for the Shop scene.
        var dlg = this.App.OpenDialog<UI_DialogMission2>(DialogMission2);
        dlg.OnOk = () =>
        {
            this.UpdateMission();
        };

        dlg.OnShop = () =>
        {
            Core.I.ChangeScene("Shop");
        };
    }

    /// <summary>
    /// With receivable missions, board and flag both show that count, Must follows unreceived must
    /// missions, and the flag shows Reward if any are gettable: 2 receivable and 1 gettable gives
    /// counts of 2 and Reward. With none receivable, IsReceived(3) chooses between Normal with zero
    /// counts and Reward with a flag count of 1.
    /// </summary>
    public void UpdateMission()
    {
        User.DailyMission dm = this.User.dailyMission;

        if (dm.ReceivableCount != 0)
        {
            this.objMissionFlag.Must = dm.IsContainMustWithNotReceived;

            if (dm.GetableCount != 0)
            {
                this.objMissionFlag.State = UI_MissionFlag.MissionState.Reward;
            }
            else
            {
                this.objMissionFlag.State = UI_MissionFlag.MissionState.Normal;
            }

            this.objMissionBoard.Num = dm.ReceivableCount;
            this.objMissionFlag.Num = dm.ReceivableCount;
        }
        else if (dm.IsReceived(3))
        {
            // すべて配布済みで先週分はないので本日分を表示
            this.objMissionFlag.State = UI_MissionFlag.MissionState.Normal;
            this.objMissionBoard.Num = 0;
            this.objMissionFlag.Num = 0;
        }
        else
        {
            // 先週分の配布前なので先週分を促す
            this.objMissionFlag.State = UI_MissionFlag.MissionState.Reward;
            this.objMissionBoard.Num = 0;
            this.objMissionFlag.Num = 1;
        }
    }

    /// <summary>
    /// Runs once in Start and then every frame from Update; while no keep or trash dialog is open,
    /// it asks the API about presents for each non-empty list. Each button is shown only while its
    /// list has entries.
    /// </summary>
    public void UpdateKeepTrashBox()
    {
        if (this.currentKeepTrashDialog == null)
        {
            bool isPresent = false;
            if (User.KeepBoxList.Count > 0)
            {
                if (App.api.CheckKeepBoxPresent())
                {
                    isPresent = true;
                }
            }
            if (User.TrashBoxList.Count > 0)
            {
                if (App.api.CheckTrashBoxPresent())
                {
                    isPresent = true;
                }
            }

            if (isPresent)
            {
            }
        }

        this.buttonKeep.gameObject.SetActive(User.KeepBoxList.Count > 0);
        this.buttonTrash.gameObject.SetActive(User.TrashBoxList.Count > 0);
    }

    /// <summary>
    /// Uses the RoomController component on this GameObject and passes onComplete through for the
    /// screenshot result.
    /// </summary>
    public void GetRoomScreenShot(Action<string> onComplete) {
        var rc = this.GetComponent<RoomController>();
        rc.CreateRoomScreenShot(onComplete);
    }

    // もようがえボタン
    public void OnDress()
    {
        Debug.Log("もようがえ！");

        // Redecorating is a two-step flow: wall first, then floor.
        this.ShowDressWallDialog();
    }

    // もようがえの壁選択
    private void ShowDressWallDialog()
    {
        // Each selection is written to User.room and redrawn at once, so the room previews the
        // choice before OK; OK closes this dialog and opens the floor step.
        var dlg = this.App.OpenDialog<UI_DialogDressWall>(this.DialogDressWall);
        dlg.OnSelect = (UI_DialogDressBase dlgobj) =>
        {
            User.room.wallpaperId = dlgobj.Selected.dressId;
            uiRoom.UpdateDress();
        };
        dlg.OnOk = (UI_DialogDressBase dlgobj) =>
        {
            dlg.Close();
            this.ShowDressFloorDialog();
        };
    }

    // もようがえの床選択
    private void ShowDressFloorDialog()
    {
        var dlg = this.App.OpenDialog<UI_DialogDressFloor>(this.DialogDressFloor);
        // Back opens a new wall dialog; any floor choice already written to User.room stays.
        dlg.OnBack = (UI_DialogDressBase dlgobj) =>
        {
            this.ShowDressWallDialog();
        };
        dlg.OnSelect = (UI_DialogDressBase dlgobj) =>
        {
            User.room.carpetId = dlgobj.Selected.dressId;
            uiRoom.UpdateDress();
        };
        // OK only closes the dialog, because OnSelect already applied every choice.
        dlg.OnOk = (UI_DialogDressBase dlgobj) => {
            dlg.Close();
        };
    }

    /// <summary>
    /// Current room view, the same object that supplies the buttons, tweens and mission objects
    /// above.
    /// </summary>
    private UI_Room uiRoom
    {
        get { return this.floorController.Current; }
    }

    private Cymemex.Library.DoTweenController tweenCleaningPlate
    {
        get { return this.floorController.Current.TweenCleaningPlate; }
    }

    private Cymemex.Library.DoTweenController tweenKeepBox
    {
        get { return this.floorController.Current.TweenKeepBox; }
    }

    private Cymemex.Library.DoTweenController tweenTrashBox
    {
        get { return this.floorController.Current.TweenTrashBox; }
    }

    /// <summary>
    /// Shows or hides the scoring animation instance that Start created.
    /// </summary>
    public void ActivateScoringAnimation(bool v) {
        this.ScoringAnimation.SetActive(v);
    }
}
