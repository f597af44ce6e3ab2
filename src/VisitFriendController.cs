/*
 * Builds the room of a visited user from UserTemp.visitingData. Start waits for floorController to
 * expose the current UI_Room and starts home BGM. It then sets the banner and the follow and like
 * button states, and clones the room's present template for each displayed present, interior and
 * puzzle present on this floor. The floor is chosen by roomId, which is read once in Awake. Update
 * sends the hardware back button to the home button only while no dialog is open. The button
 * handlers either change scene or call the follow and like APIs and lock the matching button on
 * success.
 */
using System.Collections.Generic;
using System.Collections;
using Cymemex.Framework;
using App.UI;
using App.System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

using Debug = UnityEngine.Debug;

public class VisitFriendController : MonoBehaviour
{

    // ------------------------------------------------- //
    //  取得する際にしか使わない短縮用プロパティ
    // ------------------------------------------------- //	
    private AppMain App { get { return Cymemex.Framework.Core.I.App; } }
    private User User { get { return Cymemex.Framework.Core.I.App.user; } }
    private UserTemporary UserTemp { get { return this.App.userTemporary; } }

    // ------------------------------------------------- //
    //  ビュー群
    // ------------------------------------------------- //	
    public UI_Room Room { get; private set; }

    // ------------------------------------------------- //
    //  プライベート参照群
    // ------------------------------------------------- //	
    [Header("Private Reference")]

    [SerializeField] private FloorController floorController;
    [SerializeField] private Script_SpriteStudio_ManagerDraw ssView;
    [SerializeField] private Transform postTarget;
    [SerializeField] private Text bannerText;
    [SerializeField] private Text followingText;
    [SerializeField] private Button likeButton;
    [SerializeField] private Button followButton;
    [SerializeField] private Sprite likedButtonSprite;
    [SerializeField] private Sprite followingButtonSprite;
    [SerializeField] private Sprite followLimitButtonSprite;
    [SerializeField] private GameObject buttonHome;
    [SerializeField] private GameObject buttonFriend;
    [SerializeField] private GameObject buttonRanking;

    // ------------------------------------------------- //
    //  プライベート変数群
    // ------------------------------------------------- //	
    private int roomId;
    // ------------------------------------------------- //	
    //  MonoBehaviourメソッド群
    // ------------------------------------------------- //	
    void Awake()
    {
        // Read in Awake, so visitingData must already be filled before this scene loads; roomId is
        // 1-based against the 0-based floor field.
        roomId = UserTemp.visitingData.roomId;
    }

    // Use this for initialization
    IEnumerator Start()
    {
        // Polls once per frame until the floor controller has created its current room.
        while (floorController.Current == null)
        {
            yield return null;
        }

        Room = floorController.Current;

        App.PlayBgm(AppMain.Bgm.Home, false);

        while (Room == null)
        {
            yield return null;
        }

        // The suffix makes the banner read as the visited user's room.
        bannerText.text = UserTemp.visitingData.nickname + "さんのおへや";

        // The callback does not read data; it decides the button state by searching
        // userTemporary.followData.follows for the visited user's id.
        Cymemex.Framework.Core.I.App.api.GetFollower(Cymemex.Framework.Core.I.App.user.id, (data) =>
        {
            if(Cymemex.Framework.Core.I.App.userTemporary.followData.follows.Exists(x => x.userId == this.UserTemp.visitingData.userId))
            {
                this.followingText.text = "フォローしています";
                this.followButton.image.sprite = this.followingButtonSprite;
                this.followButton.interactable = false;
            }else
            {
                // In this branch only the text changes, and the follow button stays enabled so the
                // user can follow.
                this.followingText.text = "フォローされていません";
            }
        });
        // A like already given today locks the button in the same way as a successful
        // OnHomeLikePress.
        if (this.UserTemp.visitingData.LikedToday)
        {
            this.likeButton.image.sprite = this.likedButtonSprite;
            this.likeButton.interactable = false;
        }

        Room.UpdateDress();

        var presentOriginal = Room.PresentOriginal;
        var presentArea = Room.PresentArea;

        var roomData = this.UserTemp.visitingData;

        var presentList = roomData.PresentList;
        var displayPresents = roomData.Room.displayPresents;
        var interiorList = roomData.InteriorList;
        var displayInterior = roomData.Room.displayInterior;
        var displayPuzzlePresents = roomData.Room.displayPuzzlePresents;
        var puzzlePresentList = roomData.PuzzlePresentList;
        // The template is switched on so that the clones start active; it is switched off again
        // after all three loops.
        Room.PresentOriginal.gameObject.SetActive(true);

        for (var i = 0; i < displayPresents.Count; i++)
        {
            var displayPresent = displayPresents[i];
            // Skips items on other floors; for example, with roomId 2 only entries whose floor is
            // 1 are shown.
            if (displayPresent.floor != this.roomId - 1)
            {
                continue;
            }
            var uiPresent = Instantiate(presentOriginal.gameObject).GetComponent<UI_Present>();
            // place names a child of presentArea, and Find returns null if no such child exists.
            var parent = presentArea.transform.Find(displayPresent.place);
            // This is the index in displayPresents, while presentListIndex maps the entry to the
            // owned presentList.
            uiPresent.displayPresentIndex = i;
            uiPresent.isPuzzlePresent = false;
            uiPresent.presentId = presentList[displayPresent.presentListIndex].presentId;
            uiPresent.transform.SetParent(parent, false);
            this.App.assetBundleController.LoadPresentImage(presentList[displayPresent.presentListIndex].presentId, (Sprite s) =>
            {
                uiPresent.image.sprite = s;
            });
            uiPresent.image.SetNativeSize();
            uiPresent.transform.localPosition = displayPresent.position;
            uiPresent.objRef = displayPresent;
        }

        // Interiors reuse the present template; isPuzzlePresent is not set here, so each clone
        // keeps the template's value.
        for (var i = 0; i < displayInterior.Count; i++)
        {
            var displayPresent = displayInterior[i];
            if (displayPresent.floor != this.roomId - 1)
            {
                continue;
            }
            var uiPresent = Instantiate(presentOriginal.gameObject).GetComponent<UI_Present>();
            var parent = presentArea.transform.Find(displayPresent.place);
            uiPresent.displayPresentIndex = i;
            // An interior id goes into the presentId field of the clone.
            uiPresent.presentId = interiorList[displayPresent.presentListIndex].interiorId;
            uiPresent.transform.SetParent(parent, false);
            this.App.assetBundleController.LoadInteriorImage(interiorList[displayPresent.presentListIndex].interiorId, (Sprite s) =>
            {
                uiPresent.image.sprite = s;
            });
            uiPresent.image.SetNativeSize();
            uiPresent.transform.localPosition = displayPresent.position;
            uiPresent.objRef = displayPresent;
        }

        // Puzzle presents are marked with isPuzzlePresent true and take their ids from
        // puzzlePresentList.
        for (var i = 0; i < displayPuzzlePresents.Count; i++)
        {
            var displayPresent = displayPuzzlePresents[i];
            if (displayPresent.floor != this.roomId - 1)
            {
                continue;
            }
            var uiPresent = Instantiate(presentOriginal.gameObject).GetComponent<UI_Present>();
            var parent = presentArea.transform.Find(displayPresent.place);
            uiPresent.displayPresentIndex = i;
            uiPresent.isPuzzlePresent = true;
            uiPresent.presentId = puzzlePresentList[displayPresent.presentListIndex].presentId;
            uiPresent.transform.SetParent(parent, false);
            this.App.assetBundleController.LoadPuzzlePresentImage(puzzlePresentList[displayPresent.presentListIndex].presentId, (Sprite s) =>
            {
                uiPresent.image.sprite = s;
            });
            uiPresent.image.SetNativeSize();
            uiPresent.transform.localPosition = displayPresent.position;
            uiPresent.objRef = displayPresent;
        }

        // Hiding the template leaves only the clones visible.
        presentOriginal.gameObject.SetActive(false);
        yield return null;
    }

    private void Update()
    {
        if (BackButtonController.BackButtonDown())
        {
            var dlg = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.dialogManager.GetTopDialog();
            // If a dialog is on top, this controller ignores the back button.
            if (dlg == null)
            {
                this.OnTerminalBackButtonClick();
            }
        }
    }

    // ------------------------------------------------- //
    //  UIコールバック群
    // ------------------------------------------------- //	
    public void OnTerminalBackButtonClick()
    {
        // Back is turned into a simulated press on the home button rather than a direct scene
        // change.
        AppUtil.EmulateButtonTweenPush(this.buttonHome.GetComponent<Button>());
    }
    public void OnHomeButtonPress()
    {
        Debug.Log("pressing home button");
        Cymemex.Framework.Core.I.ChangeScene("Home");
    }
    public void OnFriendButtonPress()
    {
        Debug.Log("pressing friend button");
        Cymemex.Framework.Core.I.ChangeScene("Friend");
    }
    public void OnFriendButtonRanking()
    {
        Debug.Log("pressing ranking button");
        Cymemex.Framework.Core.I.ChangeScene("RoomRanking");
    }
    public void OnHomeFollowPress()
    {
        Debug.Log("following; " + UserTemp.visitingData.userId);
        Cymemex.Framework.Core.I.App.api.AddFollower(UserTemp.visitingData.userId, (isCompleted) =>
        {
            // On failure only a log is written, and the button stays enabled so the user can try
            // again.
            if (isCompleted == false)
            {
                Debug.Log("follow failed");
                return;
            }

            // Puts the button and text into the same state that Start uses when the user is
            // already followed.
            this.followButton.image.sprite = this.followingButtonSprite;
            this.followButton.interactable = false;
            this.followingText.text = "フォローしています";
            Debug.Log("followed!");
        });
    }

    public void OnHomeLikePress()
    {
        Debug.Log("following; " + UserTemp.visitingData.userId);
        Cymemex.Framework.Core.I.App.api.AddLike(UserTemp.visitingData.userId, (isCompleted) =>
        {
            // On failure the like button stays enabled, so the user can press it again.
            if (isCompleted == false)
            {
                Debug.Log("like failed");
                return;
            }

            // Puts the button into the same state that Start uses when LikedToday is true.
            this.likeButton.image.sprite = this.likedButtonSprite;
            this.likeButton.interactable = false;
            Debug.Log("liked!");
        });
    }
}
