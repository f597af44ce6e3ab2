/*
 * Holds the user's local session state in one object: runtime-only fields marked NonSerialized,
 * auto-properties for flags, ids and positions, and nested data classes for visiting, profile,
 * follow, like, history, room-score and mission records. The nested classes marked Serializable
 * expose public or SerializeField fields, so Unity's field-based serializers, JsonUtility among
 * them, fill them by exact field name; renaming a field such as created_at or RoomLevel changes
 * which key it binds to. Subscription keeps purchase state in UniRx reactive collections, so
 * subscribers see each add or remove. Its helper drops one purchase id from three of those
 * collections in one call.
 */
namespace App.System
{
    using global::System;
    using global::System.Collections;
    using global::System.Collections.Generic;
    using UniRx;
    using UnityEngine;

    /// <summary>
    /// ユーザー情報(ローカルデータ)
    /// </summary>
    public class UserTemporary
    {
        /// <summary>
        /// Values are typed as object, so each reader must cast to whatever type was stored under
        /// that key.
        /// </summary>
        [NonSerialized()] public Dictionary<string, object> roomScores;                   // ルームスコアPrefs
        /// <summary>
        /// No initializer, so this stays null until something assigns a dictionary.
        /// </summary>
        [NonSerialized()] public Dictionary<int, int>       packBuyList;                  // パックショップブッキング数
        /// <summary>
        /// As a DateTime field it starts at DateTime.MinValue until assigned.
        /// </summary>
        [NonSerialized()] public DateTime                   nextLoginCountUpdate;         // ログインカウント更新時刻
        [NonSerialized()] public bool                       loginSet;                     // ログインセット処理に行ったかどうか
        public bool                                         titleLogin { get; set; }                 // タイトルログイン処理に行ったかどうか
        public string                                       topicInfoIds { get; set; }               // 未閲覧 おしらせID
        public int                                          loginBonusItemId { get; set; }
        public int                                          startDashBonusId { get; set; }           // スタートダッシュボーナスNo
        public int                                          comeBackBonusId { get; set; }            // カムバックボーナスNo
        public int                                          comeBackBonusDay { get; set; }           // カムバックボーナス受取可能日数
        public string                                       comebackBonusRetrievable { get; set; }   // カムバックボーナス受取可能データ
        /// <summary>
        /// Starts null; only an assigned Subscription has its four collections, which its
        /// constructor creates.
        /// </summary>
        public Subscription                                 subscription { get; set; }
        public bool                                         titleSubscriptionRebuy { get; set; }     // サブスクを再課金するかどうか
        [NonSerialized()] public bool                       tutorialSkip;                 // チュートリアルスキップ
        [NonSerialized()] public bool                       firstLoginSession;            // 初のログインセッション
        public bool                                         scoreRoom { get; set; }                  // スコア用に装飾状態の王国を切り替えたかどうか
        /// <summary>
        /// As an int this starts at 0, not -1, so until it is set it names room id 0 rather than
        /// the main room.
        /// </summary>
        public int                                          roomToScore { get; set; }                // 評価時に取得するルームをIDで指定(-1を指定した場合はメインルーム) ------> HighscoreManagerクラスで初期化してください。
        public bool                                         giftExists { get; set; }                 // 場外へ行けるかどうか
        public int                                          stockListToyPosition { get; set; }       // おもちゃショップ場外を置いた位置
        public float                                        stockListToyX { get; set; }              // おもちゃショップ場外を置いたx座標
        /// <summary>
        /// The four StockListInfo objects are created with the instance, so they are never null
        /// unless reassigned; their positions are kept separately in the int properties below.
        /// </summary>
        [NonSerialized()] public StockListInfo              stockListPresent = new StockListInfo();
        [NonSerialized()] public StockListInfo              stockListToy = new StockListInfo();
        [NonSerialized()] public StockListInfo              stockListInterior = new StockListInfo();
        [NonSerialized()] public StockListInfo              stockListPuzzlePresent = new StockListInfo();
        public int                                          stockListPresentPosition { get; set; }
        public int                                          stockListPuzzlePresentPosition { get; set; }
        public int                                          stockListInteriorPresentPosition { get; set; }
        [NonSerialized()] public bool                       isVisiting;
        /// <summary>
        /// Created eagerly, so visiting screens can read empty lists before any visit data is
        /// loaded.
        /// </summary>
        [NonSerialized()] public VisitingUserData           visitingData = new VisitingUserData();
        [NonSerialized()] public int                        vipType;
        public int                                          freeAdKey { get; set; }
        [NonSerialized()] public int                        loginCount;
        [NonSerialized()] public UserProfile                userProfile = new UserProfile();
        [NonSerialized()] public FollowData                 followData = new FollowData();
        [NonSerialized()] public RecommendedProfiles        recommendedProfiles = new RecommendedProfiles();
        [NonSerialized()] public LikeData                   likeData = new LikeData();
        [NonSerialized()] public Profiles                   userPro = new Profiles();
        /// <summary>
        /// Starts as an empty list, not null.
        /// </summary>
        [NonSerialized()] public List<int>                  movedFloorList = new List<int>();

        /// <summary>
        /// NonSerializedAttribute is the full name of the same attribute written as NonSerialized
        /// above.
        /// </summary>
        [NonSerializedAttribute()] public int puzzleLastSelect;

        [SerializeField]
        public class VisitingUserData
        {
            /// <summary>
            /// The capitalised names RoomLevel, LikedToday, PresentList, InteriorList,
            /// PuzzlePresentList and Room bind by their exact spelling. isPrivate is text, so
            /// callers compare strings rather than test a bool.
            /// </summary>
            [SerializeField] public int                 code;
            [SerializeField] public int                 roomId;
            [SerializeField] public int                 RoomLevel;
            [SerializeField] public bool                LikedToday;
            [SerializeField] public List<User.PresentItem> PresentList = new List<User.PresentItem>();
            [SerializeField] public List<User.InteriorItem> InteriorList = new List<User.InteriorItem>();
            [SerializeField] public List<User.PresentItem> PuzzlePresentList = new List<User.PresentItem>();
            [SerializeField] public User.Room           Room = new User.Room();
            [SerializeField] public string              userId;
            [SerializeField] public string              nickname;
            [SerializeField] public string              isPrivate;
        }

        [Serializable]
        public class UserProfile
        {
            [SerializeField] public int code;
            [SerializeField] public string nickname;
            [SerializeField] public string message;
            /// <summary>
            /// lastLogin stays a string; nothing here parses it into a date.
            /// </summary>
            [SerializeField] public string lastLogin;
        }

        [Serializable]
        public class Follow
        {
            [SerializeField] public string userId;
            [SerializeField] public string nickname;
        }

        [SerializeField]
        public class FollowData
        {
           /// <summary>
           /// follows and followers both start as empty lists, so an instance with nothing loaded
           /// reads as no follows in either direction.
           /// </summary>
           [SerializeField] public int code;
           [SerializeField] public List<Follow> follows = new List<Follow>();
           [SerializeField] public List<Follow> followers = new List<Follow>();
        }

        [Serializable]
        public class RecommendedProfiles
        {
           [SerializeField] public int code;
           [SerializeField] public List<UserProfile> profiles = new List<UserProfile>();
        }

        [Serializable]
        public class LikeData
        {
            [SerializeField] public int code;
            /// <summary>
            /// liked and likedBy are kept apart; each Like carries only a user id and a created_at
            /// string.
            /// </summary>
            [SerializeField] public List<Like> liked = new List<Like>();
            [SerializeField] public List<Like> likedBy = new List<Like>();
        }

        [Serializable]
        public class Like
        {
            [SerializeField] public string userId;
            [SerializeField] public string created_at;
        }

        [Serializable]
        public class HistoryData
        {
            [SerializeField] public int code;
            /// <summary>
            /// Reuses the names follows and likedBy, but with FriendHistory entries that add
            /// nickname, message, isPrivate and created_at.
            /// </summary>
            [SerializeField] public List<FriendHistory> follows = new List<FriendHistory>();
            [SerializeField] public List<FriendHistory> likedBy = new List<FriendHistory>();
        }

        [Serializable]
        public class FriendHistory
        {
            [SerializeField] public string userId;
            [SerializeField] public string nickname;
            [SerializeField] public string message;
            [SerializeField] public string isPrivate;
            [SerializeField] public string created_at;
        }

        [Serializable]
        public class Profiles
        {
            /// <summary>
            /// Unlike its sibling classes this has no code field; all four lists start empty.
            /// </summary>
            [SerializeField] public List<Follow> follows = new List<Follow>();
            [SerializeField] public List<Follow> followers = new List<Follow>();
            [SerializeField] public List<Profile> profile = new List<Profile>();
            [SerializeField] public List<Profile> recommended = new List<Profile>();
        }

        [Serializable]
        public class Profile
        {
            [SerializeField] public string userId;
            [SerializeField] public string nickname;
            [SerializeField] public string message;
            [SerializeField] public string lastLogin;
            [SerializeField] public int roomId;
            /// <summary>
            /// likes and privateProfile are strings, so any count or flag must be parsed by the
            /// caller.
            /// </summary>
            [SerializeField] public string likes;
            [SerializeField] public string privateProfile;
        }

        /// <summary>
        /// お部屋スコア
        /// </summary>
        [Serializable]
        public class UserRoomHighscore
        {
            /// <summary>
            /// The three axis scores and totalScore are separate fields; nothing in this class
            /// derives totalScore from the others.
            /// </summary>
            [SerializeField] public int appeal;                     // 華やかさ
            [SerializeField] public int liveliness;                 // 力強さ
            [SerializeField] public int orderliness;                // 落ち着き
            [SerializeField] public int totalScore;                 // トータルスコア

            /// <summary>
            /// The event id and its point total sit in the same record, so one object carries both
            /// the room score and the event score.
            /// </summary>
            [SerializeField] public int eventId;                    // イベントID
            [SerializeField] public int eventPoint;                 // イベントスコア
        }

        [Serializable]
        public class MissionProgressItem
        {
            /// <summary>
            /// Public fields with no SerializeField are still serialized by Unity because they are
            /// public.
            /// </summary>
            public int missionType;
            public int level;
        }

        [Serializable]
        public class MissionProgress
        {
            public List<MissionProgressItem> eventProgress = new List<MissionProgressItem>();
            public List<MissionProgressItem> permProgress = new List<MissionProgressItem>();
        }

        /// <summary>
        /// サブスク情報
        /// </summary>
        public class Subscription
        {
            /// <summary>
            /// next and paidDate are keyed by purchase id; rebuy and has hold purchase ids as
            /// lists.
            /// </summary>
            public ReactiveDictionary<int, int>    next;
            public ReactiveCollection<int>         rebuy;
            public ReactiveCollection<int>         has;
            public ReactiveDictionary<int, string> paidDate;

            /// <summary>
            /// All four collections are created here, so none is null on a new instance.
            /// </summary>
            public Subscription()
            {
                next = new ReactiveDictionary<int, int>();
                rebuy = new ReactiveCollection<int>();
                has = new ReactiveCollection<int>();
                paidDate = new ReactiveDictionary<int, string>();
            }

            /// <summary>
            /// Each removal checks first, so an absent id is a no-op. rebuy is not touched.
            /// Collection Remove drops only the first match, so an id added twice to has leaves one
            /// copy behind.
            /// </summary>
            public void IfContainThenRemove(int purchaseId)
            {
                if (this.next.ContainsKey(purchaseId)) this.next.Remove(purchaseId);
                if (this.has.Contains(purchaseId)) this.has.Remove(purchaseId);
                if (this.paidDate.ContainsKey(purchaseId)) this.paidDate.Remove(purchaseId);
            }
        }
    }
}
