/*
 * Loads the player's room scores, flattens the nested ranking data into string-keyed tables, and
 * shows up to 100 ranked rows for the chosen category and time filter. Start requests scores and
 * passes either the loaded data or an empty dictionary to SetRoomScores. SetRoomScores fills
 * sortedData and userScores, binds the list items, decides whether the event tab is visible, then
 * forces a first Total/Weekly draw. Tab buttons then go through FilterRankList, which redraws the
 * header, the player's own row and the list. FilterRankList relies on displayItems already being
 * filled by SetRoomScores.
 */
using App.Entity;
using App.UI;
using DG.Tweening;
using Cymemex.Framework;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RoomRankingController : MonoBehaviour
{
    [SerializeField]
    private GameObject eventTab;
    private int eventId;

    [Header("Private Header References")]
    [SerializeField] Text textTimePeriod;
    [SerializeField] Image imgTitle;
    [SerializeField] Sprite sprTitleTotal;
    [SerializeField] Sprite sprTitleCuteness;
    [SerializeField] Sprite sprTitleLiveliness;
    [SerializeField] Sprite sprTitleBeauty;
    [SerializeField] Sprite sprTitleEvent;
    [SerializeField] Text eventName;
    [SerializeField] GameObject timeTabs;

    [Header("Private Footer References")]
    [SerializeField] Button returnButton;

    [Header("Private Player References")]
    [SerializeField] Text textPlayerRank;
    [SerializeField] Text textPlayerName;
    [SerializeField] Text textPlayerScore;

    [SerializeField] Image imgRank;

    [SerializeField] GameObject itemHolder;
    [SerializeField] GameObject listItemPrefab;
    [SerializeField] GameObject eventPanel;
    [SerializeField] GameObject eventMaintancePanel;

    [SerializeField] RectTransform rankingContainer;
    [SerializeField] RectTransform rankingScrollView;
    [SerializeField] RectTransform rankingScrollBar;

    [SerializeField]
    UI_DialogWebView rankingEventTutorial;

    RatingCategory selectedTab;
    TimeFilter selectedTimeFilter;
    Dictionary<int, Score> appealList = new Dictionary<int, Score>();
    Dictionary<int, Score> livelinessList = new Dictionary<int, Score>();
    Dictionary<int, Score> orderlinessList = new Dictionary<int, Score>();
    Dictionary<int, Score> eventList = new Dictionary<int, Score>();
    Dictionary<int, Score> totalScoreList = new Dictionary<int, Score>();

    /// <summary>
    /// Maps list position 0 to 99 onto the first 100 UI_DialogRoomRankingItem children under
    /// itemHolder. Rank j is drawn at position j - 1.
    /// </summary>
    Dictionary<int, UI_DialogRoomRankingItem> displayItems = new Dictionary<int, UI_DialogRoomRankingItem>();

    Dictionary<string, Score> sortedData = new Dictionary<string, Score>();
    /// <summary>
    /// Holds the player's own rows, keyed by category digit plus time digit, such as "42" for
    /// Total, Weekly.
    /// </summary>
    Dictionary<string, Score> userScores = new Dictionary<string, Score>();

    private AppMain App { get { return Core.I.App; } }
    private App.System.User User { get { return Core.I.App.user; } }
    private AppMain.Api Api { get { return this.App.api; } }
    private App.System.UserTemporary UserTemporary { get { return this.App.userTemporary; } }

    /// <summary>
    /// Assigned only in Start when a current event exists, so it stays null otherwise. UpdateHeader
    /// checks it for null. ToggleEventTab reads it directly.
    /// </summary>
    EventInfo eventInfo;

    void Start()
    {
        // This local hides the field. The field is copied only when an event is returned.
        EventInfo eventInfo = Api.GetCurrentEventForRanking();
        if (eventInfo != null) {
            this.eventInfo = eventInfo;
            // Shows the tutorial only for event ids of 11 or more, and only while the user flag is
            // set. The flag is cleared and saved, so the popup is shown once.
            if(eventInfo.id >= 11 && User.TutorialRankingEvent)
            {
                Debug.Log("Showing tutorial popup");
                var dialog = this.App.OpenDialog<UI_DialogWebView>(rankingEventTutorial, true);
                dialog.url = Core.I.App.api.BaseUrl + "page/ranking_event_tutorial.html";
                User.TutorialRankingEvent = false;
                User.Save();
            }
        }

        textPlayerName.text = User.Nickname + "さん";
        Debug.Log("r trying to load data..");

        bool finished = false;

        // Starts empty so the failure path can hand SetRoomScores an empty dictionary.
        // SetRoomScores then hides the event tab and leaves every row as a placeholder.
        Dictionary<string, System.Object> data = new Dictionary<string, System.Object>();
        Api.GetRoomScores(User.id, (bool isSuccess) =>
        {
            if (!isSuccess)
            {
                Debug.Log("r data failed to load");
                SetRoomScores(data);
                return;
            }
            // On success, reads the scores from User.RoomScores rather than from the callback
            // arguments.
            data = User.RoomScores.data;
            Debug.Log("data: " + data);

            finished = true;
            Debug.Log("r data loaded");
            SetRoomScores(data);
            return;
        });
    }

    /// <summary>
    /// Walks data["ranking"] as three nested levels, category, then time filter, then rank, down to
    /// one row dictionary each. It runs once per controller, because adding to displayItems a
    /// second time would throw on duplicate keys.
    /// </summary>
    void SetRoomScores(Dictionary<string, System.Object> data)
    {
        string id = User.id;
        bool tabSet = false;
        if (data.Count > 0)
        {
            var ranking = data["ranking"] as Dictionary<string, System.Object>;

            foreach (var col in ranking)
            {
                var loves = col.Value as Dictionary<string, System.Object>;
                foreach (var love in loves)
                {
                    var timePeriods = love.Value as Dictionary<string, System.Object>;
                    foreach (var timePeriod in timePeriods)
                    {
                        var playerData = timePeriod.Value as Dictionary<string, System.Object>;

                        // Only "rank" is checked. "name", "point" and "userId" are read without a
                        // check.
                        if (!playerData.ContainsKey("rank"))
                        {
                            Debug.Log("Error: score data corrupted");
                            continue;
                        }

                        // The honorific suffix is appended here. Rank and point stay strings and
                        // are parsed later in UpdatePlayerScore.
                        Score score = new Score(playerData["rank"].ToString(), playerData["name"].ToString() + "さん", playerData["point"].ToString(), playerData["userId"].ToString());
                        // A row that carries "user_id", a different key from "userId", is treated
                        // as the player's own entry.
                        if (playerData.ContainsKey("user_id"))
                        {
                            // Player rows go into userScores under the mapped category digit plus
                            // the next key down. UpdatePlayerScore looks them up with category digit
                            // plus time digit, so it only finds one when the server keys match those digits.
                            // A repeated key keeps the later row.
                            userScores[(int.Parse(col.Key) > 10 ? 5 : int.Parse(col.Key)) + love.Key] = score;
                        }

                        int cat = int.Parse(col.Key);
                        if (cat > 10)
                        {
                            cat = 5;
                        }

                        // Rows are keyed by category, time filter and rank concatenated, e.g. "4"
                        // + "2" + "17" gives "4217" for Total, Weekly, 17th place. FilterRankList
                        // builds the same prefix from the enum values. The category digit comes
                        // from the column key, so the server's column order does not decide which
                        // tab shows which data.
                        // Categories above 10 are written under 5 (Event). Keys can collide, e.g.
                        // category 1 with time 11 and rank 1 against category 11 with time 1 and
                        // rank 1 both give "1111". The later write wins.
                        sortedData[cat + love.Key + timePeriod.Key] = score;

                        // The Score is a class, so this sets the same object already stored in
                        // sortedData and userScores. A missing flag defaults to "1".
                        if(playerData.ContainsKey("isPrivate"))
                        {
                            score.isPrivate = playerData["isPrivate"].ToString();
                        }
                        else
                        {
                            score.isPrivate = "1";
                        }
                    }
                }
            }
            // The event tab shows only while local time is within rankingOpenDate to
            // rankingEndDate, both ends included. DateTime.Parse throws if either string is
            // malformed.
            EventInfo eventInfo = Api.GetCurrentEventForRanking();
            if (eventInfo != null)
            {
                DateTime now = System.DateTime.Now;
                DateTime rankingStartDate = DateTime.Parse(eventInfo.rankingOpenDate);
                DateTime rankingEndDate = DateTime.Parse(eventInfo.rankingEndDate);
                if (now >= rankingStartDate && now <= rankingEndDate)
                {
                    tabSet = true;
                    eventId = eventInfo.id;
                }
            }
            eventTab.SetActive(tabSet);  
        }
        else
        {
            eventTab.SetActive(tabSet);
            Debug.Log("Error: couldnt get score from server");
        }

        // Indexing items[j] up to 99 requires at least 100 item components under itemHolder.
        UI_DialogRoomRankingItem[] items = itemHolder.GetComponentsInChildren<UI_DialogRoomRankingItem>();
        for (int j = 0; j < 100; j++)
        {
            displayItems.Add(j, items[j]);
        }
        Debug.Log("count: " + displayItems.Count);

        selectedTab = RatingCategory.Total;
        selectedTimeFilter = TimeFilter.Weekly;

        // Forced because selectedTab and selectedTimeFilter were just set to these same values.
        // Without it, FilterRankList would return without drawing.
        FilterRankList(selectedTab, selectedTimeFilter, true);
    }

    /// <summary>
    /// Sets the title sprite for the tab. It then writes the period text, which runs from 6:00 one,
    /// seven or thirty days before today to 5:59 today. For Weekly that is 6:00 seven days ago to
    /// 5:59 today.
    /// </summary>
    void UpdateHeader()
    {
        Sprite titleSprite;
        switch(selectedTab)
        {
            case RatingCategory.Total:
                titleSprite = sprTitleTotal;
                break;
            case RatingCategory.Appeal:
                titleSprite = sprTitleCuteness;
                break;
            case RatingCategory.Liveliness:
                titleSprite = sprTitleLiveliness;
                break;
            case RatingCategory.Orderliness:
                titleSprite = sprTitleBeauty;
                break;
            case RatingCategory.Event:
                titleSprite = sprTitleEvent;
                break;
            default:
                titleSprite = null;
                break;
        }
        imgTitle.sprite = titleSprite;
        // The title sprites can differ in size, so the image is resized to the new sprite.
        imgTitle.SetNativeSize();

        DateTime now = System.DateTime.Now;
        // The anchor is 6:00 today whatever the current hour, so the shown end does not move back
        // before 6 a.m.
        var today = new DateTime(now.Year, now.Month, now.Day, 6, 0, 0);
        DateTime sinceDate;
        switch (selectedTimeFilter)
        {
            case TimeFilter.Daily:
                sinceDate = today.AddDays(-1);
                break;
            case TimeFilter.Weekly:
                sinceDate = today.AddDays(-7);
                break;
            case TimeFilter.Monthly:
                sinceDate = today.AddDays(-30);
                break;
            default:
                sinceDate = today;
                break;
        }
        // Ends one minute before the 6:00 anchor, so the period reads 6:00 to 5:59.
        today = today.AddMinutes(-1);

        // The Event tab shows the event's own open and end dates instead. With no event, the text
        // is left as it was.
        if(selectedTab == RatingCategory.Event)
        {
            if(eventInfo != null) {
                textTimePeriod.text = String.Format("{0:yyyy/M/d H:mm}", eventInfo.openDate) + " 〜 " + String.Format("{0:yyyy/M/d H:mm}", eventInfo.endDate);
            }
        }
        else
        {
            textTimePeriod.text = String.Format("{0:yyyy/M/d H:mm}", sinceDate) + " 〜 " + String.Format("{0:yyyy/M/d H:mm}", today);
        }
    }

    /// <summary>
    /// Looks up the two-digit key built in FilterRankList. int.Parse throws if the stored rank or
    /// point is not numeric. A missing key shows dash placeholders.
    /// </summary>
    void UpdatePlayerScore(string filter)
    {
        Debug.Log("Updating player score");
        if(userScores.ContainsKey(filter))
        {
            Score score = userScores[filter];
            int pScore = int.Parse(score.score);
            int rank = int.Parse(score.rank);
            textPlayerRank.text = rank.ToString() + "位";
            textPlayerScore.text = pScore.ToString() + "点";
        }
        else
        {
            Debug.Log("no score found");
            textPlayerRank.text = "-位";
            textPlayerScore.text = "-点";
        }
    }

    /// <summary>
    /// Takes the enum value from a UI button. Values outside RatingCategory are ignored, but 0
    /// (None) is defined and passes. Event (5) hides the time tabs and always uses Monthly, so its
    /// rows are read under prefix "53".
    /// </summary>
    public void OnButtonRatingFilter(int cate)
    {
        if (!Enum.IsDefined(typeof(RatingCategory), cate))
            return;
        if (cate == 5)
        {
            ToggleEventTab(true);
            timeTabs.SetActive(false);
            FilterRankList((RatingCategory)cate, TimeFilter.Monthly, false);
        }
        else
        {
            ToggleEventTab(false);
            timeTabs.SetActive(true);
            FilterRankList((RatingCategory)cate, selectedTimeFilter, false);
        }
    }

    /// <summary>
    /// Keeps the current tab and accepts only 1 to 3.
    /// </summary>
    public void OnButtonTimeFilter(int cate)
    {
        if (!Enum.IsDefined(typeof(TimeFilter), cate))
            return;

        FilterRankList(selectedTab, (TimeFilter)cate, false);
    }

    /// <summary>
    /// Does nothing on an unchanged selection unless forced. It fills rows from rank 1 upward and
    /// stops at the first missing rank. For example, with ranks 1 to 3 and 5 present, i ends at 3
    /// and positions 3 to 99 get the placeholder.
    /// </summary>
    void FilterRankList(RatingCategory category, TimeFilter timeFilter, bool forced = false)
    {
        if(!forced)
        {
            if(selectedTab == category && selectedTimeFilter == timeFilter)
                return;
        }
        selectedTab = category;
        // Event does not overwrite selectedTimeFilter, so returning to another tab restores the
        // earlier time choice.
        if(category != RatingCategory.Event)
        {
            selectedTimeFilter = timeFilter;
        }

        int cat = (int)category;  
        // The enum values are concatenated without padding. This matches the server keys only
        // while each value is one digit.
        string filter = "" + cat;
        string filter2 = "" + (int)timeFilter;

        string filterString = filter + filter2;
        Debug.Log("filter: " + filterString);

        UpdateHeader();
        UpdatePlayerScore(filterString);

        int i = 0;
        for (int j = 1; j <= 100; j++)
        {
            if (sortedData.ContainsKey(filterString + j))
            {
                displayItems[j - 1].Initialize(sortedData[filterString + j]);
                i++;
            }
            else
            {
                break;
            }
        }

        Debug.Log("count: " + i);
        Score empty = new Score("-", "------", "--", "");
        for (int j = i; j < 100; j++)
        {
            displayItems[j].Initialize(empty);
        }
    }

    /// <summary>
    /// For the event view, the list is hidden and the maintenance panel shown only inside the
    /// rankingcalc window, both ends included. Outside that window, this call leaves both as they
    /// were. The non-event view always shows the list and hides the maintenance panel.
    /// </summary>
    public void ToggleEventTab(bool isEvent)
    {
        if(isEvent)
        {
            DateTime now = System.DateTime.Now;
            DateTime maintenceStartDate = DateTime.Parse(eventInfo.rankingcalcStartDate);
            DateTime maintenceEndDate = DateTime.Parse(eventInfo.rankingcalcEndDate);
            if (now >= maintenceStartDate && now <= maintenceEndDate)
            {
                rankingContainer.SafeSetActive(false);
                eventMaintancePanel.SetActive(true);
            }
        }
        else
        {
            rankingContainer.SafeSetActive(true);
            eventMaintancePanel.SetActive(false);
        }
        eventPanel.SetActive(isEvent);
    }

    public void OnDetailButton()
    {
        // Reuses the tutorial web view prefab and points it at the event detail page.
        var tutdialog = this.App.OpenDialog<UI_DialogWebView>(rankingEventTutorial, true);
         tutdialog.url = Core.I.App.api.BaseUrl + "page/ranking_event_detail.html";
    }

    public void OnPrizeButton()
    {
        // Same web view prefab, pointed at the prize page.
        var tutdialog = this.App.OpenDialog<UI_DialogWebView>(rankingEventTutorial, true);
        tutdialog.url = Core.I.App.api.BaseUrl + "page/ranking_event_prize.html";
    }


    public void OnButtonHome()
    {
        Debug.Log("pressing home button");
        Core.I.ChangeScene("Home");
    }

    /// <summary>
    /// The device back key acts only when no dialog is on top.
    /// </summary>
    void Update()
    {
        if (global::App.System.BackButtonController.BackButtonDown())
        {
            var topDialog = Core.I.App.dialogManager.GetTopDialog();
            if (topDialog == null) OnTerminalBackButtonClick();
        }
    }

    public void OnTerminalBackButtonClick()
    {
        // Emulates a tweened press of returnButton, so the back key goes through that button.
        AppUtil.EmulateButtonTweenPush(returnButton);
    }

    /// <summary>
    /// Each value becomes the first digit of the sortedData and userScores keys. SetRoomScores maps
    /// server categories above 10 onto Event's 5.
    /// </summary>
    public enum RatingCategory
    {
        None = 0,
        Appeal = 1,
        Liveliness = 2,
        Orderliness = 3,
        Total = 4,
        Event = 5
    }

    /// <summary>
    /// Each value becomes the second key digit. There is no 0 member, so OnButtonTimeFilter rejects
    /// 0.
    /// </summary>
    public enum TimeFilter
    {
        Daily = 1,
        Weekly = 2,
        Monthly = 3
    }

    /// <summary>
    /// One ranking row with every field kept as a string. isPrivate is filled after construction,
    /// in SetRoomScores.
    /// </summary>
    public class Score
    {
        public string rank;
        public string userName;
        public string score;
        public string userId;
        public string isPrivate;

        public Score() { }

        public Score(string r, string n, string s, string i)
        {
            rank = r;
            userName = n;
            score = s;
            userId = i;
        }
    }
}
