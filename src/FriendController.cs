/*
 * Runs a Unity friends screen. Start loads all profiles for the current user and indexes them by
 * userId. It then fetches likes and, from those, fills the Follows and Followers lists. The
 * Recommended and Profile tabs are filled straight from the first response. OnTabPress
 * re-initializes and shows one of five tab objects. The remaining public methods pass single
 * visit, profile and follow requests to App.api and mostly just log the outcome.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FriendController : MonoBehaviour
{
    #region public declare
    public const int MAX_FOLLOWS = 20;
    /// <summary>
    /// Category passed to each friend-list dialog so it knows which list it is showing. OnTabPress
    /// uses its own 0 to 4 indices, not these values.
    /// </summary>
    public enum TabCategory
    {
        None = 0,
        Recommended,
        Follows,
        Followers,
        Profile
    }
    #endregion

    #region animation
    #region references
    [Header("Private Header References")]
    [SerializeField] GameObject RecommendedTab;
    [SerializeField] GameObject FollowsTab;
    [SerializeField] GameObject FollowersTab;
    [SerializeField] GameObject ProfileTab;
    [SerializeField] GameObject HistoryTab;
    /// <summary>
    /// Indexed by OnTabPress with the same 0 to 4 value as the tab button, so its order must match
    /// that method's branches.
    /// </summary>
    [SerializeField] GameObject [] Tabs;

    [Header("Private Footer References")]
    [SerializeField] UnityEngine.UI.Button returnButton;

    [Header("Private Player References")]
    [SerializeField] UnityEngine.UI.Text playerName;
    [SerializeField] UnityEngine.UI.Text playerLikes;
    [SerializeField] UnityEngine.UI.Text playerFollows;
    [SerializeField] UnityEngine.UI.Text playerFollowers;
    [SerializeField] UnityEngine.UI.Text playerHasLiked;
    #endregion
    /// <summary>
    /// Starts at 0, so a first press on tab 0 returns early without re-initializing or switching
    /// objects.
    /// </summary>
    int selectedTab;
    #endregion

    /// <summary>
    /// Lookup from userId to full profile. Follow and follower entries carry only a userId and are
    /// resolved through this map.
    /// </summary>
    Dictionary<string, App.System.UserTemporary.Profile> profiles = new Dictionary<string, App.System.UserTemporary.Profile>();
    public List<App.System.UserTemporary.Profile> followProfiles = new List<App.System.UserTemporary.Profile>();
    public List<App.System.UserTemporary.Profile> followerProfiles = new List<App.System.UserTemporary.Profile>();
    public List<App.System.UserTemporary.Profile> recommendedProfiles = new List<App.System.UserTemporary.Profile>();
    public App.System.UserTemporary.Profiles Data;
    public App.System.UserTemporary.LikeData likeData;

    #region prop
    /// <summary>
    /// Each of these properties resolves through Core.I.App on every access, so it always reads the
    /// current app instance.
    /// </summary>
    AppMain App { get { return Cymemex.Framework.Core.I.App; } }
    App.System.User User { get { return Cymemex.Framework.Core.I.App.user; } }
    AppMain.Api Api { get { return App.api; } }
    App.System.UserTemporary UserTemp { get { return App.userTemporary; } }
    #endregion

    void Start()
    {
        Debug.Log("getting friend stuff");
        // Everything below runs inside the profile callback, so Data and profiles stay unset until
        // the response arrives.
        Cymemex.Framework.Core.I.App.api.GetAllUserProfiles(User.id, (App.System.UserTemporary.Profiles data) =>
        {
            Data = data;
            Debug.Log("------------");
            foreach (var profile in data.profile)
            {
                // Dictionary.Add throws if two entries share a userId, which would stop the rest
                // of this callback.
                profiles.Add(profile.userId, profile);
                Debug.Log("profiles: " + profile.nickname);
            }
            Debug.Log("------------");

            // The follow lists are filled only inside this nested callback. Until it runs,
            // followProfiles and followerProfiles are empty and likeData is null.
            Cymemex.Framework.Core.I.App.api.GetLikes(User.id, (App.System.UserTemporary.LikeData likeData) =>
            {
                this.likeData = likeData;

                // follows
                foreach (var f in data.follows)
                {
                    // Entries whose userId is missing from the loaded profiles are skipped, so a
                    // follows list of 5 ids with 1 unknown yields 4 profiles.
                    if (profiles.ContainsKey(f.userId))
                    {
                        followProfiles.Add(profiles[f.userId]);
                    }
                }
                FollowsTab.GetComponent<App.UI.UI_DialogFriendList>().Initialize(followProfiles, TabCategory.Follows, likeData);

                // followers
                foreach (var f in data.followers)
                {
                    if (profiles.ContainsKey(f.userId))
                    {
                        followerProfiles.Add(profiles[f.userId]);
                    }
                }
                FollowersTab.GetComponent<App.UI.UI_DialogFriendList>().Initialize(followerProfiles, TabCategory.Followers, likeData);
            });

            // recommended
            RecommendedTab.GetComponent<App.UI.UI_DialogFriendList>().Initialize(data.recommended, TabCategory.Recommended, null);

            // profile
            if (profiles.ContainsKey(User.id))
            {
                ProfileTab.GetComponent<App.UI.UI_DialogFriendProfile>().Initialize(data.profile.Find(x => x.userId == User.id), Data);
            }
            else
            {
                // The user is saved before the default profile is built from User.id and
                // User.Nickname.
                App.SaveUser();

                var f = new App.System.UserTemporary.Profile();
                f.userId = User.id;
                f.nickname = User.Nickname;
                f.message = "こんにちは";
                f.roomId = 1;
                f.likes = "0";
                f.lastLogin = System.DateTime.Now.ToString();
                // Storing the default profile in the map lets OnTabPress find User.id later and
                // update follow counts on the Profile tab.
                profiles[User.id] = f;
                ProfileTab.GetComponent<App.UI.UI_DialogFriendProfile>().Initialize(f, Data);

                Debug.Log("user profile not found");
                // The profile is only pushed to the server when there is a user id to attach it
                // to.
                if (User.id != string.Empty)
                {
                    App.api.SetUserProfile(f.message, (bool isCompletedd) =>
                    {
                        if (!isCompletedd)
                        {
                            Debug.Log("fetch failed");
                        }
                        else
                        {
                            Debug.Log("data fetched");
                        }
                    });
                }
            }
        });
    }

    void InitFollewTab()
    {
        GetFollowers();
    }


    [SerializeField] UnityEngine.UI.InputField visingUserId;
    [SerializeField] UnityEngine.UI.InputField ProfileUserId;
    [SerializeField] UnityEngine.UI.InputField ProfileMessage;
    [SerializeField] UnityEngine.UI.Text NickNameText;

    public void VisitRoom()
    {
        bool waiting = true;
        // On success the callback reads UserTemp.visitingData, which it expects the API call to
        // have filled.
        App.api.GetUserPublicRoom(visingUserId.text, (bool isCompleted) =>
        {
            if (!isCompleted)
            {
                Debug.Log("fetch failed");
            }
            else
            {
                waiting = false;
                Debug.Log("data fetched");
                UserTemp.isVisiting = true;
                // A roomId of 0 or less means the user has no public room, so the scene is not
                // changed.
                if (UserTemp.visitingData.roomId > 0)
                {
                    Cymemex.Framework.Core.I.ChangeScene("VisitingFriend");
                }
                else
                {
                    Debug.Log("no public room for user");
                }
            }
        });
    }

    public void SetRoomPublic()
    {
        // Sends the current floor plus one, so floor 2 is sent as 3.
        App.api.SetUserPublicRoom(App.pref.CurrentFloor+1, (bool isCompletedd) =>
        {
            if (!isCompletedd)
            {
                Debug.Log("fetch failed");
            }
            else
            {
                Debug.Log("data fetched");
            }
        });
    }

    public void GetUserProfile()
    {
        bool waiting = true;
        // The callback ignores its argument and reads the fetched profile from
        // UserTemp.userProfile instead.
        App.api.GetUserProfile(ProfileUserId.text, (App.System.UserTemporary.UserProfile isCompleted) =>
        {
            NickNameText.text = UserTemp.userProfile.nickname;
            ProfileMessage.text = UserTemp.userProfile.message;

            waiting = false;
            Debug.Log("data fetched");
        });

    }

    public void SetUserProfile()
    {
        App.api.SetUserProfile(ProfileMessage.text, (bool isCompletedd) =>
        {
            if (!isCompletedd)
            {
                Debug.Log("fetch failed");
            }
            else
            {
                Debug.Log("data fetched");
            }
        });
    }

    [SerializeField] UnityEngine.UI.Toggle followToggle;
    /// <summary>
    /// Only a true value sends a request. Switching the toggle off does nothing.
    /// </summary>
    public void FollowToggle(bool t)
    {
        Debug.Log("toggle: " + t);
        if (t)
        {
            Debug.Log("following; " + ProfileUserId.text);
            App.api.AddFollower(ProfileUserId.text, (bool isCompletedd) =>
            {
                if (!isCompletedd)
                {
                    Debug.Log("follow failed");
                }
                else
                {
                    Debug.Log("followed!");
                }
            });
        }

    }

    public void GetFollowData()
    {
        App.api.GetFollower(User.id, (bool isCompletedd) =>
        {
            if (!isCompletedd)
            {
                Debug.Log("follow failed");
            }
            else
            {
            }
        });
    }

    /// <summary>
    /// Re-initializes the chosen tab from data already held here, then hides all five tab objects
    /// and shows Tabs[cate].
    /// </summary>
    public void OnTabPress(int cate)
    {
        if (selectedTab == cate) return;
        selectedTab = cate;
        var c = (TabCategory)cate;
        // Recommended reuses Data from Start, so pressing this before that response arrives finds
        // Data unset.
        if(cate == 0) RecommendedTab.GetComponent<App.UI.UI_DialogFriendList>().Initialize(Data.recommended, TabCategory.Recommended, null);
        else if(cate == 1) FollowsTab.GetComponent<App.UI.UI_DialogFriendList>().Initialize(followProfiles, TabCategory.Follows, likeData);
        else if(cate == 2) FollowersTab.GetComponent<App.UI.UI_DialogFriendList>().Initialize(followerProfiles, TabCategory.Followers, likeData);
        else if(cate == 3) {
            // The Profile tab only refreshes its follow counts, for example 3 follows and 7
            // followers, and only when the user's own profile is in the map.
            if (profiles.ContainsKey(User.id)) ProfileTab.GetComponent<App.UI.UI_DialogFriendProfile>().UpdateFollowCount(followProfiles.Count, followerProfiles.Count);
        }
        else if(cate == 4) HistoryTab.GetComponent<App.UI.UI_DialogFriendHistory>().Initialize();

        RecommendedTab.SetActive(false);
        FollowsTab.SetActive(false);
        FollowersTab.SetActive(false);
        ProfileTab.SetActive(false);
        HistoryTab.SetActive(false);
        Tabs[cate].gameObject.SetActive(true);
        Debug.Log("cate " + cate);
    }

    void Update()
    {
        // The hardware back button triggers the return button only when no dialog is open, so an
        // open dialog keeps the press.
        if(global::App.System.BackButtonController.BackButtonDown())
        {
            var dialog = Cymemex.Framework.Core.I.App.dialogManager.GetTopDialog();
            if(dialog == null)
            {
                OnTerminalBackButtonClick();
            }
        }
    }

    public void OnTerminalBackButtonClick()
    {
        // Plays the return button's press tween through AppUtil rather than calling a handler
        // directly.
        AppUtil.EmulateButtonTweenPush(returnButton);
    }

    public void OnButtonHome()
    {
        Debug.Log("pressing home button");
        Cymemex.Framework.Core.I.ChangeScene("Home");
    }

    public void OnResetRecommended()
    {
        // Replaces only the recommended list in Data and redraws that tab. The follow lists and
        // the profile stay as they are.
        App.api.GetRecommendedProfiles(User.id, (App.System.UserTemporary.Profiles data) =>
        {
            Data.recommended = data.recommended;
            RecommendedTab.GetComponent<App.UI.UI_DialogFriendList>().Initialize(Data.recommended, TabCategory.Recommended, null);
        });
    }

    public void GetFollowers()
    {
        // On success, the entries in UserTemp.followData are logged with nickname and userId.
        // Nothing on screen changes.
        App.api.GetFollower(User.id, (bool isCompletedd) =>
        {
            if (!isCompletedd)
            {
                Debug.Log("follow failed");
            }
            else
            {
                foreach (var follows in UserTemp.followData.follows)
                {
                    Debug.Log("Follows: " + follows.nickname + " (" + follows.userId + ")");
                }

                foreach (var followers in UserTemp.followData.follows)
                {
                    Debug.Log("Followers: " + followers.nickname + " (" + followers.userId + ")");
                }
            }
        });
    }
}
