using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Core = Cymemex.Framework.Core;

// The friend, visiting and ranking jobs as the player taps them, against the game-server stand-in: where a
// second user is needed, a first session registers the user that the second one finds, follows, likes and visits.
[Collection("Engine")]
public class FriendJobsTests
{
    static App.System.UserTemporary Temp => Core.I.App.userTemporary;

    [Fact]
    public void FollowingAndLikingARecommendedUserShowsInTheFollowList()
    {
        Game.Home();
        var other = Core.I.App.user.id;
        var session = Game.Home();
        Game.Run(session, "call HomeController.MoveFriendScreen", "wait 3");
        Assert.Equal("Friend", SceneManager.GetActiveScene().name);
        var friends = Object.FindObjectOfType<FriendController>();
        Assert.Equal(other, friends.Data.recommended[0].userId);
        Assert.Empty(friends.followProfiles);

        // The recommended user's room: follow and like there, then back to the friend list's follow tab.
        Game.Run(session, "call UI_DialogFriendListItem.OnButtonVisit", "wait 3", "call VisitFriendController.OnHomeFollowPress", "wait 1",
            "call VisitFriendController.OnHomeLikePress", "wait 1", "call VisitFriendController.OnFriendButtonPress", "wait 3",
            "call FriendController.OnTabPress 1", "wait 1", "call FriendController.OnResetRecommended", "wait 1");
        friends = Object.FindObjectOfType<FriendController>();
        Assert.Equal(new[] { other }, friends.followProfiles.Select(p => p.userId));
        Assert.Contains(friends.likeData.liked, l => l.userId == other);
        Assert.True(Object.FindObjectOfType<App.UI.UI_DialogFriendListItem>().transform.Find("Liked").gameObject.activeSelf);
        Assert.DoesNotContain(friends.Data.recommended, p => p.userId == other);

        // Unfollowing from the follow tab holds after the list is loaded again.
        Game.Run(session, "call UI_DialogFriendListItem.OnButtonFollow", "wait 1", "call App.UI.UI_DialogRemoveFriend.OnButtonRemoveClick", "wait 1",
            "call FriendController.OnButtonHome", "wait 3", "call HomeController.MoveFriendScreen", "wait 3");
        Assert.Empty(Object.FindObjectOfType<FriendController>().followProfiles);
    }

    [Fact]
    public void VisitingAFollowerFromTheHistoryShowsTheirRoomAndReturnsHome()
    {
        Game.Home();
        var (other, otherSession) = (Core.I.App.user.id, Core.I.App.user.session);
        var session = Game.Home();
        // The first user follows the second (the server call its own follow button sends).
        using (var http = new HttpClient())
            http.PostAsync(Game.Server.BaseAddress + "app/follower_add.php", new FormUrlEncodedContent(new Dictionary<string, string>
                { ["id"] = other, ["session"] = otherSession, ["followId"] = Core.I.App.user.id })).Result.EnsureSuccessStatusCode();

        Game.Run(session, "call HomeController.MoveFriendScreen", "wait 3", "call FriendController.OnTabPress 4", "wait 2",
            "call UI_DialogFriendHistoryItem.OnVisitButton", "wait 3");
        Assert.Equal("VisitingFriend", SceneManager.GetActiveScene().name);
        Assert.True(Temp.isVisiting);
        Assert.Equal((other, "くま"), (Temp.visitingData.userId, Temp.visitingData.nickname));
        Assert.NotNull(Object.FindObjectOfType<VisitFriendController>().Room);

        Game.Run(session, "call VisitFriendController.OnHomeButtonPress", "wait 3");
        Assert.Equal("Home", SceneManager.GetActiveScene().name);
        Assert.False(Temp.isVisiting);
    }

    [Fact]
    public void TheRoomRankingShowsTheScoreOfTheRatedRoom()
    {
        // Rating the room from the floor list scores it at Home and registers the score; the floor list then opens the ranking.
        var session = Game.Home();
        Game.Run(session, "call UI_Footer.OnButtonClick ButtonHome", "wait 2", "call UI_DialogRoomRankList.OnButtonRateClick 1", "wait 10");
        var rated = Shown(Object.FindObjectOfType<App.UI.UI_DialogRoomScoreResult>(), "totalScoreText");
        Game.Run(session, "call UI_DialogRoomScoreResult.OnClose", "wait 1", "call UI_Footer.OnButtonClick ButtonHome", "wait 2", "call UI_DialogRoomRankList.OnButtonViewHighscore", "wait 3");
        Assert.Equal("RoomRanking", SceneManager.GetActiveScene().name);
        var ranking = Object.FindObjectOfType<RoomRankingController>();
        // Total, weekly: the player's own score and rank, and the row at that rank. Floor 1 adds 8, 27 and 64 to an empty room.
        Assert.Equal(("24点", "24点"), (rated, Shown(ranking, "textPlayerScore")));
        var rank = int.Parse(Shown(ranking, "textPlayerRank").TrimEnd('位'));
        Assert.Equal("24点", Shown(Object.FindObjectsOfType<App.UI.UI_DialogRoomRankingItem>()[rank - 1], "Score"));
        // The appeal tab shows the appeal part of the same registration.
        Game.Run(session, "call RoomRankingController.OnButtonRatingFilter 1");
        Assert.Equal("8点", Shown(ranking, "textPlayerScore"));
    }

    static string Shown(Component c, string child) => c.transform.Find(child).GetComponent<UnityEngine.UI.Text>().text;

    /// <summary>A friend row tells how long ago the user last logged in, in whole-unit buckets.</summary>
    [Theory]
    [InlineData(2, "ログイン中")]
    [InlineData(30, "1時間以内")]
    [InlineData(2 * 60, "3時間以内")]
    [InlineData(5 * 60, "6時間以内")]
    [InlineData(7 * 60, "12時間以内")]
    [InlineData(13 * 60, "1日以内")]
    [InlineData(2 * 24 * 60, "3日以内")]
    [InlineData(5 * 24 * 60, "3日以上")]
    public void AFriendRowShowsTheLastLoginBucket(int minutesAgo, string shown)
    {
        EngineLoop.Reset();
        var row = Blank.Prefab("Item", typeof(App.UI.UI_DialogFriendListItem)).GetComponent<App.UI.UI_DialogFriendListItem>();
        var lastLogin = System.DateTime.Now.AddMinutes(-minutesAgo).ToString("yyyy/MM/dd HH:mm:ss");
        row.Initialize(new App.System.UserTemporary.Profile { userId = "1", nickname = "", message = "", lastLogin = lastLogin, likes = "0", privateProfile = "0" },
            FriendController.TabCategory.Recommended, false);
        Assert.Equal("最終ログイン：" + shown, Shown(row, "LastLogin"));
    }
}
