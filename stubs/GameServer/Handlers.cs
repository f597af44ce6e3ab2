// Stands in for the game's server: one small handler per app/*.php call that AppMain.Api makes,
// answering the keys that the client's callbacks read.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

public sealed partial class GameServer
{
    sealed class Req
    {
        readonly Form form;
        public Player P;
        public Req(Form form) { this.form = form; }
        public string S(string key) => form.Get(key);
        public int I(string key) => int.TryParse(form.Get(key), out var v) ? v : 0;
        public bool Has(string key) => form.ContainsKey(key) && form[key] != "";
        public List<int> Ids(string key) => form.Get(key).Trim('[', ']').Split(',', StringSplitOptions.RemoveEmptyEntries)
                                                .Select(s => int.TryParse(s.Trim(), out var v) ? v : 0).ToList();
    }

    delegate Dictionary<string, object> Handler(GameServer s, Req r, Player p);

    /// <summary>Calls that come before a session exists (or carry no user data).</summary>
    static readonly HashSet<string> Public = new HashSet<string> { "login", "user_regist", "user_move", "master" };

    Dictionary<string, object> Dispatch(string endpoint, Handler handler, Req r)
    {
        if (!Public.Contains(endpoint))
        {
            // No such user (a fresh install before user_regist: Login's follow-up calls still run
            // after its code 100) answers UserNotFound; a known user with a wrong session, SessionError.
            if (!players.TryGetValue(r.S("id"), out var p)) return Code(ErrUserNotFound);
            if (p.Session == "" || p.Session != r.S("session")) return Code(ErrSession);
            r.P = p;
            RegenKeys(p);
            ResetAdKeys(p);
        }
        return handler(this, r, r.P);
    }

    static string Token(int bytes) => Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();

    static Dictionary<string, object> Coins(Player p) => Ok(("coin", p.Coin), ("dia", p.Dia), ("key", p.Key), ("gachaTicket", p.GachaTicket), ("last", Time(p.LastKey)));

    static Dictionary<string, object> WithGifts(Player p) => Ok(("gifts", GiftsJson(p)));

    /// <summary>Buys a shop row (Product, SnackProduct or InteriorShop) by its kind and prices.</summary>
    static Dictionary<string, object> Buy(GameServer s, Player p, Row row, int kindCol, int coinCol, int diaCol)
    {
        if (row == null) return Code(ErrArgument);
        return Pay(p, row.I(kindCol), row.I(coinCol), row.I(diaCol)) ? Coins(p) : Code(ErrBuy);
    }

    /// <summary>Pack bought with coin or dia: kind 1 coin, 2 dia; its currency items are granted here.</summary>
    static Dictionary<string, object> BuyPack(GameServer s, Req r, Player p)
    {
        var pack = s.Find("PackProduct", r.I("packProductId"));
        if (pack == null) return Code(ErrArgument);
        if (pack.I(2) != 1 && pack.I(2) != 2 || r.Has("receipt")) return Code(ErrInvalidReceipt);
        p.PackBought.TryGetValue(pack.Id, out var bought);
        if (pack.I(4) > 0 && bought >= pack.I(4) || !Pay(p, pack.I(2), pack.I(3), pack.I(3))) return Code(ErrBuy);
        p.PackBought[pack.Id] = bought + 1;
        foreach (var item in s.Rows("PackProductItem").Where(i => i.I(1) == pack.Id)) Grant(p, item.I(2), item.I(4));
        var d = Coins(p);
        d["packBuyList"] = PackJson(p);
        return d;
    }

    static Dictionary<string, object> Refuse(GameServer s, Req r, Player p) => Code(ErrInvalidReceipt);

    /// <summary>Rooms ranked per category (1 appeal, 2 liveliness, 3 orderliness, 4 total, 5 event) and
    /// period (1 day, 2 week, 3 month, from 06:00); each user's best score; the asking user's rows carry user_id.</summary>
    Dictionary<string, object> Ranking(string userId)
    {
        var now = DateTime.Now;
        var cut = now.Date.AddHours(6) > now ? now.Date.AddHours(6).AddDays(-1) : now.Date.AddHours(6);
        var ranking = new Dictionary<string, object>();
        var points = new Func<Score, int>[] { x => x.Appeal, x => x.Liveliness, x => x.Orderliness, x => x.Total, x => x.EventPoint };
        for (int cat = 1; cat <= 5; cat++)
        {
            var periods = new Dictionary<string, object>();
            foreach (var (period, days) in new[] { (1, 1), (2, 7), (3, 30) })
            {
                var rows = new Dictionary<string, object>();
                var best = scores.Where(x => x.At >= cut.AddDays(-days) && (cat != 5 || x.EventId > 0))
                    .GroupBy(x => x.UserId).Select(g => (id: g.Key, point: g.Max(points[cat - 1])))
                    .OrderByDescending(x => x.point).ToList();
                for (int i = 0; i < best.Count; i++)
                {
                    if (i >= 100 && best[i].id != userId) continue;
                    var who = players[best[i].id];
                    var row = new Dictionary<string, object>
                    { ["rank"] = i + 1, ["name"] = NameOf(who), ["point"] = best[i].point, ["userId"] = who.Id, ["isPrivate"] = who.Private ? "1" : "0" };
                    if (who.Id == userId) row["user_id"] = who.Id;
                    rows[(i + 1).ToString()] = row;
                }
                periods[period.ToString()] = rows;
            }
            ranking[cat.ToString()] = periods;
        }
        return Ok(("ranking", ranking));
    }

    /// <summary>A mission row's reward (currency categories granted here) and, per type, the level shown next (the one after the cleared one).</summary>
    static Dictionary<string, object> ClearMission(GameServer s, Req r, Player p)
    {
        Row m;
        if (!r.Has("missionType")) m = s.Find("DailyMission", r.I("missionId"));
        else
        {
            var eventId = r.I("eventId");
            m = s.Find(eventId > 0 ? "EventMission" : "PermanentMission", r.I("missionId"));
            if (m != null) p.MissionLevels[(Math.Max(eventId, 0), r.I("missionType"))] = r.I("missionLevel") + 1;
        }
        if (m == null) return Code(ErrArgument);
        var c = r.Has("missionType") && r.I("eventId") <= 0 ? 5 : 6; // rewardCategory column; PermanentMission has no groupId/eventId
        Grant(p, m.I(c), m.I(c + 2));
        return Coins(p);
    }

    static readonly Dictionary<string, Handler> Handlers = new Dictionary<string, Handler>
    {
        // ---- users and sessions ----
        ["user_regist"] = (s, r, _) =>
        {
            if (r.S("guid") == "") return Code(ErrArgument);
            var p = s.players.Values.FirstOrDefault(x => x.Guid == r.S("guid")) ?? s.NewPlayer(r.S("guid"));
            return Ok(("user_id", p.Id));
        },
        ["login"] = (s, r, _) =>
        {
            var p = s.players.Values.FirstOrDefault(x => x.Guid == r.S("guid") && r.S("guid") != "");
            if (p == null) return Code(s.movedGuids.Contains(r.S("guid")) ? ErrUserMoved : ErrUserNotFound);
            KeepUserData(p, r.S("userdata"));
            RegenKeys(p);
            ResetAdKeys(p);
            p.Session = Token(16);
            var now = DateTime.Now;
            p.PrevLogin = p.LastLogin == default ? now : p.LastLogin;
            p.LastLogin = now;
            // An account's first login counts too: the client spent its 5-minute setlogin on the login refused before user_regist.
            if ((r.S("setlogin") == "true" || p.LoginCount == 0) && p.LoginDay != now.Date)
            {
                p.LoginDay = now.Date;
                p.LoginCount++;
                var bonus = s.Rows("LoginBonus").FirstOrDefault(b => b.Open(2, 3, now));
                if (bonus != null && p.PendingLoginBonusItem == 0)
                {
                    p.LoginBonusNo.TryGetValue(bonus.Id, out var no);
                    var item = s.Rows("LoginBonusItem").FirstOrDefault(i => i.I(1) == bonus.Id && i.I(2) == no + 1);
                    p.PendingLoginBonusItem = item?.Id ?? 0;
                }
            }
            var topics = s.Rows("Info").Where(i => i.I(4) == 1 && i.Open(5, 6, now)).Select(i => i.Id.ToString());
            return Ok(("session", p.Session), ("loginCount", p.LoginCount), ("giftExists", p.Gifts.Count > 0),
                      ("lastLogin", Time(p.PrevLogin.Value)), ("freeAdKey", p.FreeAdKey), ("infos", s.InfosJson()),
                      ("topicInfoIds", string.Join(",", topics)), ("loginBonusItemId", p.PendingLoginBonusItem));
        },
        ["user_backup"] = (s, r, p) => Ok(("password", p.Password = Token(4))),
        ["user_move"] = (s, r, _) =>
        {
            if (!s.players.TryGetValue(r.S("user_id"), out var p) || p.Password == null || p.Password != r.S("password") || r.S("guid") == "")
                return new Dictionary<string, object> { ["code"] = ErrUserMove, ["message"] = "引き継ぎに失敗しました。\nIDとパスワードをご確認ください。" };
            s.movedGuids.Add(p.Guid);
            foreach (var other in s.players.Values.Where(x => x.Guid == r.S("guid")).ToList()) other.Guid = null;
            p.Guid = r.S("guid"); p.Password = null; p.Session = "";
            return Ok(("user", p.UserData ?? "{}"), ("guid", p.Guid));
        },
        ["user_get"] = (s, r, p) => Ok(("user", p.UserData ?? "{}")),
        ["user"] = (s, r, p) => { KeepUserData(p, r.S("data")); return Ok(); },
        ["tutorial_finish"] = (s, r, p) => { KeepUserData(p, r.S("data")); var d = Coins(p); d["gifts"] = GiftsJson(p); return d; },
        ["user_nickname"] = (s, r, p) =>
        {
            var name = r.S("nickname");
            if (name.Trim() == "" || name.Any(char.IsControl)) return Code(ErrName);
            p.Nickname = name;
            return Ok();
        },
        ["sns_post"] = (s, r, p) => r.S("text").Trim() == "" ? Code(ErrNgWord) : Ok(),

        // ---- master data and notices ----
        ["master"] = (s, r, _) => s.EncryptedTable(r.S("name")) is string data ? Ok(("data", data)) : Code(ErrArgument),
        ["info"] = (s, r, p) => Ok(("infos", s.InfosJson())),

        // ---- currencies ----
        ["get_user_currencies"] = (s, r, p) => Coins(p),
        ["coin_get"] = (s, r, p) => Coins(p),
        ["dia_get"] = (s, r, p) => Coins(p),
        ["key_get"] = (s, r, p) => Coins(p),
        ["dia"] = (s, r, p) => Ok(("diaNum", 0), ("diaFreeNum", p.Dia)), // nothing is ever paid
        ["dia_add"] = (s, r, p) => { p.Dia += Math.Max(0, r.I("num")); return Coins(p); },
        ["dia_use"] = (s, r, p) => Pay(p, 2, 0, r.I("num")) ? Coins(p) : Code(ErrBuy),
        ["coin_add_by_pack"] = (s, r, p) => { p.Coin += Math.Max(0, r.I("num")); return Coins(p); },
        ["key_add"] = (s, r, p) =>
        {
            if (r.S("act") == "key_add_ad") { if (p.FreeAdKey <= 0) return Code(ErrBuy); p.FreeAdKey--; }
            p.Key = Math.Min(KeyMax, p.Key + Math.Max(0, r.I("num")));
            var d = Coins(p); d["freeAdKey"] = p.FreeAdKey; return d;
        },
        ["key_use"] = (s, r, p) =>
        {
            if (p.Key < r.I("num")) return Code(ErrBuy);
            if (p.Key >= KeyMax) p.LastKey = DateTime.Now;
            p.Key -= r.I("num");
            return Coins(p);
        },
        ["cleaning_start"] = (s, r, p) => Handlers["key_use"](s, r, p),
        ["buy_key"] = (s, r, p) =>
        {
            // num is the dia price (the key dialog sends KeyGetFromDia); it buys num / KeyDia keys.
            if (!Pay(p, 2, 0, r.I("num"))) return Code(ErrBuy);
            p.Key = Math.Min(KeyMax, p.Key + r.I("num") / KeyDia);
            return Coins(p);
        },
        ["cleaning_finish"] = (s, r, p) => { p.Coin += Math.Max(0, r.I("numCoin")); p.Dia += Math.Max(0, r.I("numDia")); return Coins(p); },
        ["roulette_start"] = (s, r, p) => Pay(p, 1, r.I("coinCost"), 0) ? Coins(p) : Code(ErrBuy),
        ["roulette_finish"] = (s, r, p) => { p.GachaTicket += Math.Max(0, r.I("tickets")); return Coins(p); },
        ["gacha_ticket_add"] = (s, r, p) => { p.GachaTicket += Math.Max(0, r.I("tickets")); return Coins(p); },
        ["chirashi_get"] = (s, r, p) => Ok(("amount", p.Chirashi)),
        ["chirashi_add"] = (s, r, p) =>
        {
            p.Chirashi += Math.Max(0, r.I("amount"));
            var exchanged = p.Chirashi >= ChirashiExchange;
            if (exchanged) p.Chirashi -= ChirashiExchange;
            return Ok(("amount", p.Chirashi), ("exchanged", exchanged));
        },

        // ---- shops (prices from the master rows) ----
        ["buy_toy"] = (s, r, p) => Buy(s, p, s.Find("Product", r.I("productId")), 4, 5, 6),
        ["buy_present"] = (s, r, p) => Buy(s, p, s.Find("Product", r.I("productId")), 4, 5, 6),
        ["buy_snack"] = (s, r, p) => Buy(s, p, s.Find("SnackProduct", r.I("productId")), 2, 3, 4),
        ["buy_interior"] = (s, r, p) => Buy(s, p, s.Find("InteriorShop", r.I("productId")), 4, 5, 6),
        ["buy_floor"] = (s, r, p) =>
        {
            var floor = s.Find("Floor", r.I("productId"));
            if (floor == null) return Code(ErrArgument);
            if (!Pay(p, floor.I(2), floor.I(3), floor.I(3))) return Code(ErrBuy);
            p.Floors.Add(floor.Id);
            return Coins(p);
        },
        ["floor_get"] = (s, r, p) => Ok(("items", p.Floors.Cast<object>().ToList())),
        ["buy_pack"] = BuyPack,
        ["buy_pack_for_dia_or_coin"] = BuyPack,
        ["pack_get_remain"] = (s, r, p) => Ok(("packBuyList", PackJson(p))),

        // ---- puzzles: prices by rarity from the first Puzzle row (kind 1 coin, 2 dia) ----
        ["puzzle_get"] = (s, r, p) => Ok(("items", p.Puzzles.Select(kv => (object)new Dictionary<string, object>
            { ["productId"] = kv.Key.ToString(), ["buy"] = kv.Value[0].ToString(), ["easy"] = kv.Value[1].ToString(),
              ["normal"] = kv.Value[2].ToString(), ["hard"] = kv.Value[3].ToString() }).ToList())),
        ["buy_puzzle"] = (s, r, p) =>
        {
            var item = s.Find("PuzzleItem", r.I("productId"));
            var puzzle = s.Rows("Puzzle").FirstOrDefault();
            if (item == null || puzzle == null) return Code(ErrArgument);
            var rarity = Math.Clamp(item.I(2), 1, 3);
            if (!Pay(p, puzzle.I(3 + rarity), puzzle.I(rarity), puzzle.I(rarity))) return Code(ErrBuy);
            if (!p.Puzzles.ContainsKey(item.Id)) p.Puzzles[item.Id] = new int[4];
            p.Puzzles[item.Id][0] = 1;
            return Coins(p);
        },
        ["buy_puzzle_hint"] = (s, r, p) =>
        {
            var puzzle = s.Rows("Puzzle").FirstOrDefault();
            if (puzzle == null) return Code(ErrArgument);
            return Pay(p, puzzle.I(8), puzzle.I(7), puzzle.I(7)) ? Coins(p) : Code(ErrBuy);
        },
        ["puzzle_clear"] = (s, r, p) =>
        {
            var item = s.Find("PuzzleItem", r.I("productId"));
            if (item == null) return Code(ErrArgument);
            if (!p.Puzzles.ContainsKey(item.Id)) p.Puzzles[item.Id] = new int[4];
            var state = p.Puzzles[item.Id];
            var names = new[] { "easy", "normal", "hard" };
            for (int i = 0; i < 3; i++)
                if (r.I(names[i]) == 1 && state[i + 1] == 0)
                {   // first clear of a level: its reward (kind 1 coin, 2 dia) goes to the gift box
                    state[i + 1] = 1;
                    AddGift(p, item.I(6 + i) == 2 ? RewardDia : RewardCoin, 0, item.I(3 + i), item.S(1));
                }
            return WithGifts(p);
        },

        // ---- gacha: candidates drawn by the GachaItem rates, one kept at finish ----
        ["gacha_draw"] = (s, r, p) =>
        {
            var gacha = s.Find("Gacha", r.I("gachaId"));
            var now = DateTime.Now;
            var items = s.Rows("GachaItem").Where(i => gacha != null && i.I(1) == gacha.Id && i.Open(4, 5, now) && i.I(3) > 0).ToList();
            if (items.Count == 0 || r.I("cnt") <= 0) return Code(ErrArgument);
            if (!Pay(p, gacha.I(3), gacha.I(4), gacha.I(4))) return Code(ErrBuy);
            var picked = new List<int>();
            var pool = items.ToList();
            for (int n = 0; n < r.I("cnt"); n++)
            {
                if (pool.Count == 0) pool = items.ToList();
                var roll = Random.Shared.Next(pool.Sum(i => i.I(3)));
                var hit = pool.First(i => (roll -= i.I(3)) < 0);
                pool.Remove(hit);
                picked.Add(hit.Id);
            }
            p.GachaTid = r.S("tid"); p.GachaSelection = picked;
            var d = Coins(p); d["gacha"] = picked.Cast<object>().ToList(); return d;
        },
        ["gacha_status"] = (s, r, p) => p.GachaSelection == null ? Ok()
            : Ok(("selection", string.Join(",", p.GachaSelection)), ("tid", p.GachaTid)),
        ["gacha_finish"] = (s, r, p) =>
        {
            if (p.GachaSelection == null || !p.GachaSelection.Contains(r.I("itemId"))) return Code(ErrArgument);
            var toy = s.Find("Toy", s.Find("GachaItem", r.I("itemId"))?.I(2) ?? 0);
            if (r.I("numCoin") > 0 && toy != null) p.Coin += toy.I(20); // a toy already at its limit turns into its sell price
            p.GachaSelection = null; p.GachaTid = null;
            return Coins(p);
        },
        ["gacha_rates"] = (s, r, p) =>
        {   // share of the draw weight per rarity (1-5) of each toy's present, Kuma, Kokuma then Tori
            var items = s.Rows("GachaItem").Where(i => i.I(1) == r.I("gachaId") && i.Open(4, 5, DateTime.Now)).ToList();
            double total = Math.Max(1, items.Sum(i => i.I(3)));
            var rates = Enumerable.Range(1, 5).ToDictionary(k => k.ToString(), k => (object)0.0);
            foreach (var i in items)
            {
                var toy = s.Find("Toy", i.I(2));
                var presentId = toy == null ? 0 : new[] { toy.I(21), toy.I(22), toy.I(23) }.FirstOrDefault(x => x != 0);
                var rare = s.Find("Present", presentId)?.I(3) ?? 0;
                if (rates.ContainsKey(rare.ToString())) rates[rare.ToString()] = (double)rates[rare.ToString()] + i.I(3) / total;
            }
            return Ok(("gacha_rates", rates));
        },

        // ---- gift box ----
        ["gift_index"] = (s, r, p) => WithGifts(p),
        ["gift_get"] = (s, r, p) =>
        {
            var ids = r.Ids("giftIds");
            foreach (var g in p.Gifts.Where(g => ids.Contains(g.Id)).ToList()) { Grant(p, g.Category, g.Num); p.Gifts.Remove(g); }
            var d = Coins(p); d["gifts"] = GiftsJson(p); return d;
        },
        ["gift_exchange"] = (s, r, p) => { p.Coin += Math.Max(0, r.I("coin")); return Coins(p); },
        ["gift_add_by_review"] = (s, r, p) => Ok(), // the client names no amount: nothing is granted
        ["add_gift_from_url"] = (s, r, p) =>
        {
            var row = s.Rows("GiftUrl").FirstOrDefault(g => g.S(1) == r.S("key") && g.Open(5, 6, DateTime.Now));
            if (row == null || !p.UsedGiftUrls.Add(row.S(1))) return Code(ErrArgument);
            AddGift(p, row.I(2), row.I(3), row.I(4), row.S(7));
            return WithGifts(p);
        },
        ["sns_finish"] = (s, r, p) => { AddGift(p, RewardCoin, 0, SnsPostCoin, ""); return WithGifts(p); },

        // ---- bonuses ----
        ["loginbonus_finish"] = (s, r, p) =>
        {
            var item = s.Find("LoginBonusItem", r.I("loginBonusItemId"));
            if (item != null && item.Id == p.PendingLoginBonusItem)
            {
                AddGift(p, item.I(3), item.I(4), item.I(5), s.Find("LoginBonus", item.I(1))?.S(1));
                p.LoginBonusNo[item.I(1)] = item.I(2);
                p.PendingLoginBonusItem = 0;
            }
            return WithGifts(p);
        },
        ["startdash_bonus_get"] = (s, r, p) =>
            p.StartDashDate != DateTime.Today && s.Rows("StartDashBonusItem").Any(i => i.I(1) == p.StartDashDay + 1)
                ? Ok(("day", p.StartDashDay + 1)) : Ok(),
        ["startdash_bonus_update"] = (s, r, p) =>
        {
            if (r.I("day") != p.StartDashDay + 1 || p.StartDashDate == DateTime.Today) return Code(ErrArgument);
            foreach (var i in s.Rows("StartDashBonusItem").Where(i => i.I(1) == r.I("day"))) AddGift(p, i.I(2), i.I(3), i.I(4), "");
            p.StartDashDay = r.I("day"); p.StartDashDate = DateTime.Today;
            return WithGifts(p);
        },
        ["comeback_bonus_get"] = (s, r, p) =>
        {   // a bonus starts after receivableDate days away; then one day's items per day
            var bonus = s.Find("ComebackBonus", r.I("bonusId"));
            if (bonus == null || !bonus.Open(2, 3, DateTime.Now)) return Ok();
            if (!p.Comeback.ContainsKey(bonus.Id))
            {
                var last = DateTime.TryParse(r.S("lastLogin"), out var t) ? t : p.PrevLogin ?? DateTime.Now;
                if ((DateTime.Now - last).TotalDays < bonus.I(4)) return Ok();
                p.Comeback[bonus.Id] = (0, default);
            }
            var (day, date) = p.Comeback[bonus.Id];
            return date != DateTime.Today && s.Rows("ComebackBonusItem").Any(i => i.I(1) == bonus.Id && i.I(2) == day + 1)
                ? Ok(("comebackBonusId", bonus.Id), ("day", day + 1), ("retrievableDate", bonus.S(3))) : Ok();
        },
        ["comeback_bonus_update"] = (s, r, p) =>
        {
            if (!p.Comeback.TryGetValue(r.I("comebackBonusId"), out var c) || c.date == DateTime.Today) return Code(ErrArgument);
            var items = s.Rows("ComebackBonusItem").Where(i => i.I(1) == r.I("comebackBonusId") && i.I(2) == c.day + 1).ToList();
            foreach (var i in items) AddGift(p, i.I(3), i.I(4), i.I(5), "");
            if (s.Rows("ComebackBonusItem").Any(i => i.I(1) == r.I("comebackBonusId") && i.I(2) == c.day + 2)) p.Comeback[r.I("comebackBonusId")] = (c.day + 1, DateTime.Today);
            else p.Comeback.Remove(r.I("comebackBonusId"));
            return WithGifts(p);
        },

        // ---- purchases: every receipt is refused; VIP and subscriptions come only from the test setters ----
        ["buy_dia"] = Refuse,
        ["buy_vip"] = Refuse,
        ["buy_subscription"] = Refuse,
        ["purchase_verify"] = Refuse,
        ["get_subscription_expire"] = Refuse,
        ["vip_update"] = Refuse,
        ["vip_is_expire"] = (s, r, p) => Ok(("expire", !p.VipActive)),
        ["vip_get_status"] = (s, r, p) => Ok(("type", p.VipActive ? p.VipType : 0), ("expire_date", p.VipActive ? Time(p.VipExpire) : "")),
        ["subscription_get"] = (s, r, p) =>
        {   // paid for a month from the paid date; item "no" n is due on day n
            if (!p.Subscriptions.TryGetValue(r.I("purchaseId"), out var sub)) return Ok(("isBought", false), ("isExpire", false));
            if (DateTime.Now > sub.paid.AddMonths(1)) return Ok(("isBought", true), ("isExpire", true));
            var next = s.Rows("SubscriptionItem").FirstOrDefault(i => i.I(1) == r.I("purchaseId") && i.I(2) == sub.received + 1);
            var due = next != null && (DateTime.Now.Date - sub.paid.Date).TotalDays >= sub.received;
            var d = Ok(("isBought", true), ("isExpire", false), ("paidDate", Time(sub.paid)));
            if (due) d["subscriptionItemId"] = next.Id;
            return d;
        },
        ["subscription_finish"] = (s, r, p) =>
        {
            var item = s.Find("SubscriptionItem", r.I("subscriptionItemId"));
            if (item == null || !p.Subscriptions.TryGetValue(item.I(1), out var sub) || item.I(2) != sub.received + 1) return Code(ErrArgument);
            AddGift(p, item.I(3), item.I(4), item.I(5), s.Find("Subscription", item.I(1))?.S(1));
            p.Subscriptions[item.I(1)] = (sub.paid, sub.received + 1);
            return WithGifts(p);
        },
        ["debug_set_subscription_paid_date"] = (s, r, p) =>
        {   // moves the date of a subscription that is already paid; never makes one paid
            if (!p.Subscriptions.TryGetValue(r.I("purchaseId"), out var sub) || !DateTime.TryParse(r.S("date"), out var date)) return Code(ErrArgument);
            p.Subscriptions[r.I("purchaseId")] = (date, sub.received);
            return Ok();
        },

        // ---- missions ----
        ["mission_clear"] = ClearMission,
        ["mission_progress_get"] = (s, r, p) =>
        {
            var who = s.players.TryGetValue(r.S("userId"), out var u) ? u : p;
            List<object> Levels(int eventId) => who.MissionLevels.Where(kv => kv.Key.eventId == eventId)
                .Select(kv => (object)new Dictionary<string, object> { ["missionType"] = kv.Key.type, ["level"] = kv.Value }).ToList();
            return Ok(("eventProgress", Levels(r.I("eventId"))), ("permProgress", Levels(0)));
        },

        // ---- rooms: scores, rankings, public rooms ----
        ["room_resist_score"] = (s, r, p) =>
        {
            s.scores.Add(new Score { UserId = p.Id, Floor = r.I("floorid"), Appeal = r.I("appeal"), Liveliness = r.I("liveliness"),
                Orderliness = r.I("orderliness"), Total = r.I("totalScore"), EventId = r.I("eventid"), EventPoint = r.I("eventpoint"), At = DateTime.Now });
            return Ok();
        },
        ["room_get_ranking"] = (s, r, p) => s.Ranking(r.Has("userid") ? r.S("userid") : p.Id),
        ["room_get_highscore"] = (s, r, p) =>
        {
            var best = s.scores.Where(x => x.UserId == r.S("userid")).OrderByDescending(x => x.Total).FirstOrDefault() ?? new Score();
            return Ok(("appeal", best.Appeal), ("liveliness", best.Liveliness), ("orderliness", best.Orderliness),
                      ("totalScore", best.Total), ("eventId", best.EventId), ("eventPoint", best.EventPoint));
        },
        ["public_room_set"] = (s, r, p) => { p.PublicRoom = r.I("roomId"); return Ok(); },
        ["public_room_get"] = (s, r, p) =>
        {   // the visited user's room, from the save it last sent
            if (!s.players.TryGetValue(r.S("visitingId"), out var v)) return Code(ErrUserNotFound);
            var save = Save(v) ?? new Dictionary<string, object>();
            return Ok(("roomId", v.PublicRoom), ("RoomLevel", Int(save, "_roomLevel")),
                ("LikedToday", s.likes.Any(l => l.from == p.Id && l.to == v.Id && l.at.Date == DateTime.Today)),
                ("PresentList", save.GetValueOrDefault("_presentList") ?? new List<object>()),
                ("InteriorList", save.GetValueOrDefault("_interiorList") ?? new List<object>()),
                ("PuzzlePresentList", save.GetValueOrDefault("_puzzlePresentList") ?? new List<object>()),
                ("Room", save.GetValueOrDefault("room") ?? new Dictionary<string, object>()),
                ("userId", v.Id), ("nickname", NameOf(v)), ("isPrivate", v.Private ? "1" : "0"));
        },

        // ---- profiles, follows, likes ----
        ["profile_get"] = (s, r, p) => s.players.TryGetValue(r.S("userId"), out var u)
            ? Ok(("nickname", NameOf(u)), ("message", u.Message), ("lastLogin", Time(u.LastLogin))) : Code(ErrUserNotFound),
        ["profile_set"] = (s, r, p) => { p.Message = r.S("message"); return Ok(); },
        ["profile_login_set"] = (s, r, p) => { p.LastLogin = DateTime.Now; return Ok(); },
        ["profile_private_set"] = (s, r, p) => { p.Private = r.I("private") != 0; return Ok(); },
        ["profile_get_all"] = (s, r, p) =>
        {
            var id = r.Has("userId") ? r.S("userId") : p.Id;
            var fs = s.follows.Where(f => f.from == id).Select(f => f.to).ToList();
            var fr = s.follows.Where(f => f.to == id).Select(f => f.from).ToList();
            var known = new[] { id }.Concat(fs).Concat(fr).Distinct().Where(s.players.ContainsKey);
            return Ok(("follows", fs.Select(s.Follow).ToList()), ("followers", fr.Select(s.Follow).ToList()),
                      ("profile", known.Select(k => s.Profile(s.players[k])).ToList()), ("recommended", s.Recommended(id)));
        },
        ["recommended_profile_get"] = (s, r, p) => Ok(("recommended", s.Recommended(r.Has("userId") ? r.S("userId") : p.Id))),
        ["follower_add"] = (s, r, p) =>
        {
            // The client unfollows with the same call (the follow tab's remove dialog), so a second one toggles.
            var to = r.S("followId");
            if (s.follows.RemoveAll(f => f.from == p.Id && f.to == to) > 0 || !s.players.ContainsKey(to) || to == p.Id) return Ok();
            if (s.follows.Count(f => f.from == p.Id) >= FollowLimit || s.follows.Count(f => f.to == to) >= FollowLimit) return Code(ErrArgument);
            s.follows.Add((p.Id, to, DateTime.Now));
            return Ok();
        },
        ["follower_get"] = (s, r, p) => Ok(("follows", s.follows.Where(f => f.from == r.S("userId")).Select(f => s.Follow(f.to)).ToList()),
                                           ("followers", s.follows.Where(f => f.to == r.S("userId")).Select(f => s.Follow(f.from)).ToList())),
        ["friend_history_get"] = (s, r, p) =>
        {
            object Entry(string who, DateTime at) { var u = s.players[who]; return new Dictionary<string, object>
                { ["userId"] = u.Id, ["nickname"] = NameOf(u), ["message"] = u.Message, ["isPrivate"] = u.Private ? "1" : "0", ["created_at"] = Time(at) }; }
            return Ok(("follows", s.follows.Where(f => f.to == r.S("userId")).OrderByDescending(f => f.at).Select(f => Entry(f.from, f.at)).ToList()),
                      ("likedBy", s.likes.Where(l => l.to == r.S("userId")).OrderByDescending(l => l.at).Select(l => Entry(l.from, l.at)).ToList()));
        },
        ["like_add"] = (s, r, p) =>
        {   // one like a day per visited user
            var to = r.S("likedId");
            if (s.players.ContainsKey(to) && !s.likes.Any(l => l.from == p.Id && l.to == to && l.at.Date == DateTime.Today))
                s.likes.Add((p.Id, to, DateTime.Now));
            return Ok();
        },
        ["like_get"] = (s, r, p) =>
        {
            object Like(string who, DateTime at) => new Dictionary<string, object> { ["userId"] = who, ["created_at"] = Time(at) };
            return Ok(("liked", s.likes.Where(l => l.from == r.S("userId")).Select(l => Like(l.to, l.at)).ToList()),
                      ("likedBy", s.likes.Where(l => l.to == r.S("userId")).Select(l => Like(l.from, l.at)).ToList()));
        },
        ["debug_all_follow_add"] = (s, r, p) =>
        {
            foreach (var u in s.players.Keys.Where(u => u != r.S("userId") && !s.follows.Any(f => f.from == r.S("userId") && f.to == u)).ToList())
                s.follows.Add((r.S("userId"), u, DateTime.Now));
            return Ok();
        },
        ["debug_all_follower_add"] = (s, r, p) =>
        {
            foreach (var u in s.players.Keys.Where(u => u != r.S("userId") && !s.follows.Any(f => f.to == r.S("userId") && f.from == u)).ToList())
                s.follows.Add((u, r.S("userId"), DateTime.Now));
            return Ok();
        },
        ["debug_like_add"] = (s, r, p) =>
        {   // a like from every other user, dated likeCalcTime minutes ago
            var at = DateTime.Now.AddMinutes(-Math.Max(0, r.I("likeCalcTime")));
            foreach (var u in s.players.Keys.Where(u => u != r.S("userId")).ToList()) s.likes.Add((u, r.S("userId"), at));
            return Ok();
        },
    };

    /// <summary>Public users the given user does not follow yet, most recently seen first.</summary>
    List<object> Recommended(string userId) => players.Values
        .Where(u => u.Id != userId && !u.Private && !follows.Any(f => f.from == userId && f.to == u.Id))
        .OrderByDescending(u => u.LastLogin).Take(20).Select(u => (object)Profile(u)).ToList();
}
