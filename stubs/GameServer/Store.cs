// Stands in for the game's server: what it keeps in memory (users, sessions, currencies, gifts,
// profiles, follows, likes, room scores) and the test-only setters.
using System;
using System.Collections.Generic;
using System.Linq;

public sealed partial class GameServer
{
    const int KeyMax = 3, FreeAdKeysPerDay = 3, FollowLimit = 500, ChirashiExchange = 10, SnsPostCoin = 100, KeyDia = 5;
    // RewardCategory in the client: the server itself grants only the currencies.
    const int RewardCoin = 1, RewardDia = 2, RewardKey = 3, RewardPaidDia = 7, RewardGachaTicket = 10;

    readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
    readonly HashSet<string> movedGuids = new HashSet<string>();
    readonly List<(string from, string to, DateTime at)> follows = new List<(string, string, DateTime)>();
    readonly List<(string from, string to, DateTime at)> likes = new List<(string, string, DateTime)>();
    readonly List<Score> scores = new List<Score>();
    int nextUserId = 100001;

    sealed class Player
    {
        public string Id, Guid, Session = "", Password, UserData, Nickname = "", Message = "";
        public bool Seeded, Private;
        public int Coin, Dia, Key, GachaTicket, Chirashi, FreeAdKey, LoginCount, PublicRoom, NextGiftId = 1;
        public DateTime LastKey = DateTime.Now, FreeAdDay, LoginDay, LastLogin;
        public DateTime? PrevLogin;
        public readonly List<Gift> Gifts = new List<Gift>();
        public readonly HashSet<int> Floors = new HashSet<int>();
        public readonly Dictionary<int, int[]> Puzzles = new Dictionary<int, int[]>(); // buy, easy, normal, hard
        public readonly Dictionary<int, int> PackBought = new Dictionary<int, int>();
        public string GachaTid;
        public List<int> GachaSelection;
        public int PendingLoginBonusItem;
        public readonly Dictionary<int, int> LoginBonusNo = new Dictionary<int, int>();
        public int StartDashDay; public DateTime StartDashDate;
        public readonly Dictionary<int, (int day, DateTime date)> Comeback = new Dictionary<int, (int, DateTime)>();
        public readonly Dictionary<int, (DateTime paid, int received)> Subscriptions = new Dictionary<int, (DateTime, int)>();
        public int VipType; public DateTime VipExpire;
        public readonly HashSet<string> UsedGiftUrls = new HashSet<string>();
        public readonly Dictionary<(int eventId, int type), int> MissionLevels = new Dictionary<(int, int), int>();
        public bool VipActive => VipExpire > DateTime.Now;
    }

    sealed class Gift { public int Id, Category, ItemId, Num; public string Msg; }

    sealed class Score { public string UserId; public int Floor, Appeal, Liveliness, Orderliness, Total, EventId, EventPoint; public DateTime At; }

    // ---- test-only: purchases are never verified, so paid states come only from these ----

    readonly Dictionary<string, Dictionary<string, object>> configs = new Dictionary<string, Dictionary<string, object>>();

    /// <summary>Test-only: DataStore's config request for this version answers these keys (instead of Config()).</summary>
    public void SetConfigForTest(string version, Dictionary<string, object> answer)
    {
        lock (gate) configs[version] = answer;
    }

    /// <summary>Test-only: the user's last login was at this time (a returning user).</summary>
    public void SetLastLoginForTest(string userId, DateTime at)
    {
        lock (gate) players[userId].LastLogin = at;
    }

    /// <summary>Test-only: makes the user's VIP of the given type paid until expire.</summary>
    public void SetVipForTest(string userId, int type, DateTime expire)
    {
        lock (gate) { var p = players[userId]; p.VipType = type; p.VipExpire = expire; }
    }

    /// <summary>Test-only: makes the user's subscription purchaseId paid on paidDate.</summary>
    public void SetSubscriptionPaidForTest(string userId, int purchaseId, DateTime paidDate)
    {
        lock (gate) players[userId].Subscriptions[purchaseId] = (paidDate, 0);
    }

    // ---- helpers over a player ----

    Player NewPlayer(string guid)
    {
        var p = new Player { Id = (nextUserId++).ToString(), Guid = guid };
        p.Floors.Add(1); // the room a new user lives in
        players[p.Id] = p;
        return p;
    }

    /// <summary>Keeps the client's save; the first one the server sees seeds the currencies.</summary>
    static void KeepUserData(Player p, string json)
    {
        if (!(Parse(json) is Dictionary<string, object> data)) return;
        p.UserData = json;
        if (p.Seeded) return;
        p.Seeded = true;
        p.Coin = Int(data, "_coin"); p.Dia = Int(data, "_dia"); p.Key = Math.Min(Int(data, "_key"), KeyMax);
        p.GachaTicket = Int(data, "_gachaTicket");
    }

    static int Int(Dictionary<string, object> d, string key) => d != null && d.TryGetValue(key, out var v) && int.TryParse(Convert.ToString(v), out var i) ? i : 0;

    static Dictionary<string, object> Save(Player p) => Parse(p.UserData) as Dictionary<string, object>;

    static string NameOf(Player p) => p.Nickname != "" ? p.Nickname : Save(p)?.GetValueOrDefault("_nickname") as string ?? "";

    /// <summary>Keys come back one per hour (half an hour with VIP), up to KeyMax.</summary>
    static void RegenKeys(Player p)
    {
        var period = p.VipActive ? TimeSpan.FromMinutes(30) : TimeSpan.FromHours(1);
        var now = DateTime.Now;
        if (p.Key >= KeyMax) { p.LastKey = now; return; }
        var n = (int)((now - p.LastKey).Ticks / period.Ticks);
        if (n <= 0) return;
        p.Key = Math.Min(KeyMax, p.Key + n);
        p.LastKey = p.Key >= KeyMax ? now : p.LastKey + TimeSpan.FromTicks(period.Ticks * n);
    }

    static void ResetAdKeys(Player p)
    {
        if (p.FreeAdDay == DateTime.Today) return;
        p.FreeAdDay = DateTime.Today; p.FreeAdKey = FreeAdKeysPerDay;
    }

    /// <summary>Spends a price of a currency kind (1 coin, 2 dia, 3 either, 4 gacha ticket); false when short.</summary>
    static bool Pay(Player p, int kind, int coin, int dia)
    {
        if ((kind == 1 || kind == 3) && p.Coin >= coin) { p.Coin -= coin; return true; }
        if ((kind == 2 || kind == 3) && p.Dia >= dia) { p.Dia -= dia; return true; }
        if (kind == 4 && p.GachaTicket >= coin) { p.GachaTicket -= coin; return true; }
        return false;
    }

    /// <summary>Grants the currency categories at once; others are the client's to add.</summary>
    static void Grant(Player p, int category, int num)
    {
        if (category == RewardCoin) p.Coin += num;
        else if (category == RewardDia || category == RewardPaidDia) p.Dia += num;
        else if (category == RewardKey) p.Key = Math.Min(KeyMax, p.Key + num);
        else if (category == RewardGachaTicket) p.GachaTicket += num;
    }

    static void AddGift(Player p, int category, int itemId, int num, string msg) =>
        p.Gifts.Add(new Gift { Id = p.NextGiftId++, Category = category, ItemId = itemId, Num = num, Msg = msg ?? "" });

    static string GiftsJson(Player p) => Table(p.Gifts.Select(g => (object)new Dictionary<string, object>
        { ["id"] = g.Id, ["category"] = g.Category, ["itemId"] = g.ItemId, ["num"] = g.Num, ["msg"] = g.Msg }));

    static string PackJson(Player p) => Table(p.PackBought.Select(kv => (object)new Dictionary<string, object> { ["id"] = kv.Key, ["value"] = kv.Value }));

    string InfosJson() => Table(Rows("Info").Where(r => r.Open(5, 6, DateTime.Now)).Select(r =>
    {
        var info = new Dictionary<string, object> { ["id"] = r.Id, ["category"] = r.I(1), ["title"] = r.S(2), ["desc"] = r.S(3),
                                                     ["isTopic"] = r.I(4), ["openDate"] = r.S(5), ["endDate"] = r.S(6) };
        if (r.Count > 7) info["platform"] = r.I(7);
        return (object)info;
    }));

    Dictionary<string, object> Follow(string userId) =>
        new Dictionary<string, object> { ["userId"] = userId, ["nickname"] = players.TryGetValue(userId, out var p) ? NameOf(p) : "" };

    Dictionary<string, object> Profile(Player p) => new Dictionary<string, object>
    {
        ["userId"] = p.Id, ["nickname"] = NameOf(p), ["message"] = p.Message, ["lastLogin"] = Time(p.LastLogin),
        ["roomId"] = p.PublicRoom, ["likes"] = likes.Count(l => l.to == p.Id).ToString(), ["privateProfile"] = p.Private ? "1" : "0",
    };
}
