/*
 * Keeps the game's master data as one Table per record type and fills those tables from two
 * sources, text saved on the device and JSON assets bundled under Resources/Json. initWithObject
 * parses the saved text for every table inside one try block. initWithJsonFile then loads from the
 * bundled assets only the tables that are still null, or all of them when forced, so calling it
 * after initWithObject fills whatever the saved data left unset. CleanCache blanks the saved text
 * for each key. CleanCacheIfVersionUp calls CleanCache when the version in the bundled review
 * asset differs from the one recorded in preferences.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Cymemex.Framework;
using Cymemex.Utility;
using System.Linq.Expressions;
using App.Entity;
using EventInfo = App.Entity.EventInfo;

namespace App.System
{
    /// <summary>
    /// Holds every master table as a public property with a public setter, so any code holding this
    /// instance can read a table or swap it out. Each table is tied to one string name, used as the
    /// saved-text key in initWithObject and CleanCache and as the asset name under Json/ in
    /// initWithJsonFile; a new table needs all three updated together.
    /// </summary>
    public class Master
    {
        #region "プロパティ"
        /// <summary>
        /// Each property stays null until an init method assigns it, and initWithJsonFile reads
        /// null as "not loaded yet", so null is the signal for falling back to bundled data.
        /// </summary>
        public Table<MasterTable> masterTables { get; set; }
        public Table<Toy> toys { get; set; }
        public Table<Present> presents { get; set; }
        public Table<LevelupPresent> levelupPresents { get; set; }
        public Table<MustMissionPresent> mustMissionPresents { get; set; }
        public Table<Special> specials { get; set; }
        public Table<Snack> snacks { get; set; }
        public Table<Gallery> gallerys { get; set; }
        public Table<Product> products { get; set; }
        public Table<SnackProduct> snackProducts { get; set; }
        public Table<SnackProductSchedule> snackProductSchedules { get; set; }
        public Table<Purchase> purchases { get; set; }
        public Table<Gacha> gachas { get; set; }
        public Table<GachaItem> gachaItems { get; set; }
        public Table<DailyMission> dailyMissions { get; set; }
        public Table<PopUpRelaxBear> popUpRelaxBear { get; set; }
        public Table<RewardRelaxBear> rewardRelaxBear { get; set; }
        public Table<Tips> tips { get; set; }
        public Table<Sns> snss { get; set; }
        public Table<Info> infos { get; set; }
        public Table<Gift> gifts { get; set; }
        public Table<LoginBonus> loginBonuses { get; set; }
        public Table<LoginBonusItem> loginBonusItems { get; set; }
        public Table<PackProductSchedule> packProductSchedules { get; set; }
        public Table<PackProduct> packProducts { get; set; }
        public Table<PackProductItem> packProductItems { get; set; }
        public Table<Subscription> subscriptions { get; set; }
        public Table<SubscriptionItem> subscriptionItems { get; set; }
        public Table<Floor> floors { get; set; }
        public Table<Shelf> shelfs { get; set; }
        public Table<ThemeGroup> themeGroups { get; set; }
        public Table<StartDashBonusItem> startDashBonusItems { get; set; }
        public Table<ComebackBonus> comebackBonus { get; set; }
        public Table<ComebackBonusItem> comebackBonusItem { get; set; }
        public Table<GiftUrl> giftUrl { get; set; }
        public Table<EventMission> eventMission { get; set; }
        public Table<PermanentMission> permanentMission { get; set; }
        /// <summary>
        /// EventInfo here means App.Entity.EventInfo through the alias at the top of the file;
        /// without it the name would be ambiguous with System.Reflection.EventInfo, which is also
        /// imported.
        /// </summary>
        public Table<EventInfo> eventInfo { get; set; }
        public Table<Vip> vip { get; set; }
        public Table<VipDescription> vipDescription { get; set; }
        public Table<Puzzle> puzzle { get; set; }
        public Table<PuzzleItem> puzzleItems { get; set; }
        public Table<PuzzlePresent> puzzlePresents { get; set; }
        public Table<Minigame> minigame { get; set; }
        public Table<VipDiscount> vipDiscount { get; set; } 
        /// <summary>
        /// The property name differs from its type: productInterior holds InteriorShop records and
        /// is stored under the name "InteriorShop" in all three methods.
        /// </summary>
        public Table<InteriorShop> productInterior { get; set; }
        public Table<InteriorItem> interiorItem { get; set; }
        #endregion

        #region ==== サーバーから取得したテーブル情報を入力する ====
        /// <summary>
        /// 保存済みのjsonテキストをdeserializeして
        /// モデルクラスに入れる
        /// </summary>
        public bool initWithObject()
        {
            // One try covers every load, so the first exception stops the rest; tables assigned
            // before it keep their new data, and later ones keep whatever they held before, which
            // may be null.
            try
            {
                // The single json variable is reused for each table in turn; every assignment
                // overwrites it before the next parse.
                string json = string.Empty;

                // Core.I.file.LoadText reads the text saved under this key, which is the same key
                // that CleanCache overwrites.
                json = Cymemex.Framework.Core.I.file.LoadText("MasterTable");
                // InitWithJsonObject builds the table from a JSON string, unlike initWithJsonFile,
                // which passes a TextAsset to InitWithJsonList.
                this.masterTables = Table<MasterTable>.InitWithJsonObject<MasterTable>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("Toy");
                // The same two steps repeat for each table below: read the saved text by name,
                // then parse it into the matching property.
                this.toys = Table<Toy>.InitWithJsonObject<Toy>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("Present");
                this.presents = Table<Present>.InitWithJsonObject<Present>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("LevelupPresent");
                this.levelupPresents = Table<LevelupPresent>.InitWithJsonObject<LevelupPresent>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("MustMissionPresent");
                this.mustMissionPresents = Table<MustMissionPresent>.InitWithJsonObject<MustMissionPresent>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("Snack");
                this.snacks = Table<Snack>.InitWithJsonObject<Snack>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("Special");
                this.specials = Table<Special>.InitWithJsonObject<Special>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("Gallery");
                this.gallerys = Table<Gallery>.InitWithJsonObject<Gallery>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("Product");
                this.products = Table<Product>.InitWithJsonObject<Product>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("SnackProduct");
                this.snackProducts = Table<SnackProduct>.InitWithJsonObject<SnackProduct>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("SnackProductSchedule");
                this.snackProductSchedules = Table<SnackProductSchedule>.InitWithJsonObject<SnackProductSchedule>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("Purchase");
                this.purchases = Table<Purchase>.InitWithJsonObject<Purchase>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("Gacha");
                this.gachas = Table<Gacha>.InitWithJsonObject<Gacha>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("GachaItem");
                this.gachaItems = Table<GachaItem>.InitWithJsonObject<GachaItem>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("DailyMission");
                this.dailyMissions = Table<DailyMission>.InitWithJsonObject<DailyMission>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("PopUpRelaxBear");
                this.popUpRelaxBear = Table<PopUpRelaxBear>.InitWithJsonObject<PopUpRelaxBear>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("RewardRelaxBear");
                this.rewardRelaxBear = Table<RewardRelaxBear>.InitWithJsonObject<RewardRelaxBear>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("Tips");
                this.tips = Table<Tips>.InitWithJsonObject<Tips>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("Sns");
                this.snss = Table<Sns>.InitWithJsonObject<Sns>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("Info");
                this.infos = Table<Info>.InitWithJsonObject<Info>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("Gift");
                this.gifts = Table<Gift>.InitWithJsonObject<Gift>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("LoginBonus");
                this.loginBonuses = Table<LoginBonus>.InitWithJsonObject<LoginBonus>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("LoginBonusItem");
                this.loginBonusItems = Table<LoginBonusItem>.InitWithJsonObject<LoginBonusItem>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("PackProductSchedule");
                this.packProductSchedules = Table<PackProductSchedule>.InitWithJsonObject<PackProductSchedule>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("PackProduct");
                this.packProducts = Table<PackProduct>.InitWithJsonObject<PackProduct>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("PackProductItem");
                this.packProductItems = Table<PackProductItem>.InitWithJsonObject<PackProductItem>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("Subscription");
                this.subscriptions = Table<Subscription>.InitWithJsonObject<Subscription>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("SubscriptionItem");
                this.subscriptionItems = Table<SubscriptionItem>.InitWithJsonObject<SubscriptionItem>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("Floor");
                this.floors = Table<Floor>.InitWithJsonObject<Floor>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("Shelf");
                this.shelfs = Table<Shelf>.InitWithJsonObject<Shelf>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("ThemeGroup");
                // The blank line here has no effect; StartDashBonusItem is simply the next table
                // in the sequence.
                this.themeGroups = Table<ThemeGroup>.InitWithJsonObject<ThemeGroup>(json);


                json = Cymemex.Framework.Core.I.file.LoadText("StartDashBonusItem");
                this.startDashBonusItems = Table<StartDashBonusItem>.InitWithJsonObject<StartDashBonusItem>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("ComebackBonus");
                this.comebackBonus = Table<ComebackBonus>.InitWithJsonObject<ComebackBonus>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("ComebackBonusItem");
                this.comebackBonusItem = Table<ComebackBonusItem>.InitWithJsonObject<ComebackBonusItem>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("GiftUrl");
                this.giftUrl = Table<GiftUrl>.InitWithJsonObject<GiftUrl>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("EventMission");
                this.eventMission = Table<EventMission>.InitWithJsonObject<EventMission>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("PermanentMission");
                this.permanentMission = Table<PermanentMission>.InitWithJsonObject<PermanentMission>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("EventInfo");
                this.eventInfo = Table<EventInfo>.InitWithJsonObject<EventInfo>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("Vip");
                this.vip = Table<Vip>.InitWithJsonObject<Vip>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("VipDescription");
                this.vipDescription = Table<VipDescription>.InitWithJsonObject<VipDescription>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("Puzzle");
                this.puzzle = Table<Puzzle>.InitWithJsonObject<Puzzle>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("PuzzleItem");
                this.puzzleItems = Table<PuzzleItem>.InitWithJsonObject<PuzzleItem>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("PuzzlePresent");
                this.puzzlePresents = Table<PuzzlePresent>.InitWithJsonObject<PuzzlePresent>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("Minigame");
                this.minigame = Table<Minigame>.InitWithJsonObject<Minigame>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("VipDiscount");
                this.vipDiscount = Table<VipDiscount>.InitWithJsonObject<VipDiscount>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("InteriorShop");
                this.productInterior = Table<InteriorShop>.InitWithJsonObject<InteriorShop>(json);

                json = Cymemex.Framework.Core.I.file.LoadText("InteriorItem");
                // This is the last load, so reaching the return below means every table was parsed
                // without an exception.
                this.interiorItem = Table<InteriorItem>.InitWithJsonObject<InteriorItem>(json);

                // True only says that no exception was thrown. The shown code does not check
                // whether any parse returned null or empty data.
                return true;
            }
            catch (Exception) {
                Debug.LogError("Master::initWithObject Masterの読み込みに失敗しました");
                // On false, callers can run initWithJsonFile to fill the tables still null from
                // bundled assets; it skips tables that this method did assign.
                return false;
            }
        }

        /// <summary>
        /// Assets/Resources/Json/ フォルダに入っているjsonファイルをdeserializeして
        /// モデルクラスに入れる
        /// </summary>
        public void initWithJsonFile(bool forcing = false)
        {
            // The null check makes this a fallback. Tables already filled from saved text are
            // kept, unless forcing is true, which reloads every table from the bundled assets. For
            // example, after a complete initWithObject, initWithJsonFile() changes nothing, while
            // initWithJsonFile(true) replaces all tables.
            if (this.masterTables == null || forcing)
            {
                Debug.Log("MasterTable ローカルから読み込みました");
                // Resources.Load takes a path relative to a Resources folder, without a file
                // extension. The as-cast gives null if the asset is missing or is not a TextAsset.
                TextAsset txt = Resources.Load("Json/MasterTable") as TextAsset;
                // Nothing here catches exceptions, so a failure propagates to the caller and
                // leaves the tables after this point unchanged.
                this.masterTables = Table<MasterTable>.InitWithJsonList<MasterTable>(txt);
            }

            // Each following block repeats the same pattern for one table: a null-or-forcing test,
            // a log line, then a load from Json/ and a parse with InitWithJsonList.
            if (this.toys == null || forcing)
            {
                Debug.Log("Toy ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/Toy") as TextAsset;
                this.toys = Table<Toy>.InitWithJsonList<Toy>(txt);
            }

            if (this.presents == null || forcing)
            {
                Debug.Log("Present ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/Present") as TextAsset;
                this.presents = Table<Present>.InitWithJsonList<Present>(txt);
            }

            if (this.levelupPresents == null || forcing)
            {
                Debug.Log("LevelupPresent ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/LevelupPresent") as TextAsset;
                this.levelupPresents = Table<LevelupPresent>.InitWithJsonList<LevelupPresent>(txt);
            }

            // The asset path and the property here are for MustMissionPresent, as in
            // initWithObject and CleanCache.
            if (this.mustMissionPresents == null || forcing)
            {
                Debug.Log("LevelupPresent ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/MustMissionPresent") as TextAsset;
                this.mustMissionPresents = Table<MustMissionPresent>.InitWithJsonList<MustMissionPresent>(txt);
            }

            if (this.snacks == null || forcing)
            {
                Debug.Log("Snack ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/Snack") as TextAsset;
                this.snacks = Table<Snack>.InitWithJsonList<Snack>(txt);
            }

            if (this.specials == null || forcing)
            {
                Debug.Log("Special ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/Special") as TextAsset;
                this.specials = Table<Special>.InitWithJsonList<Special>(txt);
            }

            if (this.gallerys == null || forcing)
            {
                Debug.Log("Gallery ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/Gallery") as TextAsset;
                this.gallerys = Table<Gallery>.InitWithJsonList<Gallery>(txt);
            }

            if (this.products == null || forcing)
            {
                Debug.Log("Product ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/Product") as TextAsset;
                this.products = Table<Product>.InitWithJsonList<Product>(txt);
            }

            if (this.snackProducts == null || forcing)
            {
                Debug.Log("SnackProduct ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/SnackProduct") as TextAsset;
                this.snackProducts = Table<SnackProduct>.InitWithJsonList<SnackProduct>(txt);
            }

            if (this.snackProductSchedules == null || forcing)
            {
                Debug.Log("SnackProductSchedule ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/SnackProductSchedule") as TextAsset;
                this.snackProductSchedules = Table<SnackProductSchedule>.InitWithJsonList<SnackProductSchedule>(txt);
            }

            if (this.purchases == null || forcing)
            {
                Debug.Log("Purchase ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/Purchase") as TextAsset;
                this.purchases = Table<Purchase>.InitWithJsonList<Purchase>(txt);
            }

            if (this.gachas == null || forcing)
            {
                Debug.Log("Gacha ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/Gacha") as TextAsset;
                this.gachas = Table<Gacha>.InitWithJsonList<Gacha>(txt);
            }

            if (this.gachaItems == null || forcing)
            {
                Debug.Log("GachaItem ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/GachaItem") as TextAsset;
                this.gachaItems = Table<GachaItem>.InitWithJsonList<GachaItem>(txt);
            }

            if (this.dailyMissions == null || forcing)
            {
                Debug.Log("DailyMission ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/DailyMission") as TextAsset;
                this.dailyMissions = Table<DailyMission>.InitWithJsonList<DailyMission>(txt);
            }

            if (this.popUpRelaxBear == null || forcing)
            {
                Debug.Log("PopUpRelaxBear ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/PopUpRelaxBear") as TextAsset;
                this.popUpRelaxBear = Table<PopUpRelaxBear>.InitWithJsonList<PopUpRelaxBear>(txt);
            }

            if (this.rewardRelaxBear == null || forcing)
            {
                Debug.Log("RewardRelaxBear ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/RewardRelaxBear") as TextAsset;
                this.rewardRelaxBear = Table<RewardRelaxBear>.InitWithJsonList<RewardRelaxBear>(txt);
            }

            if (this.tips == null || forcing)
            {
                Debug.Log("Tips ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/Tips") as TextAsset;
                this.tips = Table<Tips>.InitWithJsonList<Tips>(txt);
            }

            if (this.snss == null || forcing)
            {
                Debug.Log("Sns ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/Sns") as TextAsset;
                this.snss = Table<Sns>.InitWithJsonList<Sns>(txt);
            }

            if (this.infos == null || forcing)
            {
                Debug.Log("Info ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/Info") as TextAsset;
                this.infos = Table<Info>.InitWithJsonList<Info>(txt);
            }

            // Same pattern as above; only the missing space after if differs, which does not
            // change behaviour.
            if(this.gifts == null || forcing)
            {
                Debug.Log("Gift ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/Gift") as TextAsset;
                this.gifts = Table<Gift>.InitWithJsonList<Gift>(txt);
            }

             // Loads the login bonus headers. Their items come from a separate asset in the next
             // block and land in their own table.
             if(this.loginBonuses == null || forcing)
            {
                Debug.Log("LoginBonus ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/LoginBonus") as TextAsset;
                this.loginBonuses = Table<LoginBonus>.InitWithJsonList<LoginBonus>(txt);
            }

            if(this.loginBonusItems == null || forcing)
            {
                Debug.Log("LoginBonusItem ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/LoginBonusItem") as TextAsset;
                this.loginBonusItems = Table<LoginBonusItem>.InitWithJsonList<LoginBonusItem>(txt);
            }

            // Schedules, products and items for packs are three separate assets and tables; each
            // is loaded only if its own property is null.
            if(this.packProductSchedules == null || forcing)
            {
                Debug.Log("PackProductSchedule ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/PackProductSchedule") as TextAsset;
                this.packProductSchedules = Table<PackProductSchedule>.InitWithJsonList<PackProductSchedule>(txt);
            }

            if(this.packProducts == null || forcing)
            {
                Debug.Log("PackProduct ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/PackProduct") as TextAsset;
                this.packProducts = Table<PackProduct>.InitWithJsonList<PackProduct>(txt);
            }

            if(this.packProductItems == null || forcing)
            {
                Debug.Log("PackProductItem ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/PackProductItem") as TextAsset;
                this.packProductItems = Table<PackProductItem>.InitWithJsonList<PackProductItem>(txt);
            }

            if(this.subscriptions == null || forcing)
            {
                Debug.Log("Subscription ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/Subscription") as TextAsset;
                this.subscriptions = Table<Subscription>.InitWithJsonList<Subscription>(txt); 
            }

            if(this.subscriptionItems == null || forcing)
            {
                Debug.Log("SubscriptionItem ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/SubscriptionItem") as TextAsset;
                this.subscriptionItems = Table<SubscriptionItem>.InitWithJsonList<SubscriptionItem>(txt);
            }

            if(this.floors == null || forcing)
            {
                Debug.Log("Floor ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/Floor") as TextAsset;
                this.floors = Table<Floor>.InitWithJsonList<Floor>(txt);
            }

            if(this.shelfs == null || forcing)
            {
                Debug.Log("Shelf ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/Shelf") as TextAsset;
                this.shelfs = Table<Shelf>.InitWithJsonList<Shelf>(txt);
            }

            if(this.themeGroups == null || forcing)
            {
                Debug.Log("ThemeGroup ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/ThemeGroup") as TextAsset;
                this.themeGroups = Table<ThemeGroup>.InitWithJsonList<ThemeGroup>(txt);
            }

            // The same pattern continues for the start-dash and comeback bonus tables.
            if (this.startDashBonusItems == null || forcing)
            {
                Debug.Log("StartDashBonusItem ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/StartDashBonusItem") as TextAsset;
                this.startDashBonusItems = Table<StartDashBonusItem>.InitWithJsonList<StartDashBonusItem>(txt);
            }

            if (this.comebackBonus == null || forcing)
            {
                Debug.Log("ComebackBonus ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/ComebackBonus") as TextAsset;
                this.comebackBonus = Table<ComebackBonus>.InitWithJsonList<ComebackBonus>(txt);
            }

            if (this.comebackBonusItem == null || forcing)
            {
                Debug.Log("ComebackBonusItem ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/ComebackBonusItem") as TextAsset;
                this.comebackBonusItem = Table<ComebackBonusItem>.InitWithJsonList<ComebackBonusItem>(txt);
            }

            if (this.giftUrl == null || forcing)
            {
                Debug.Log("GiftUrl ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/GiftUrl") as TextAsset;
                this.giftUrl = Table<GiftUrl>.InitWithJsonList<GiftUrl>(txt);
            }

            if (this.eventMission == null || forcing)
            {
                Debug.Log("EventMission ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/EventMission") as TextAsset;
                this.eventMission = Table<EventMission>.InitWithJsonList<EventMission>(txt);
            }

            if (this.permanentMission == null || forcing)
            {
                Debug.Log("PermanentMission ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/PermanentMission") as TextAsset;
                this.permanentMission = Table<PermanentMission>.InitWithJsonList<PermanentMission>(txt);
            }

            if (this.eventInfo == null || forcing)
            {
                Debug.Log("EventInfo ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/EventInfo") as TextAsset;
                this.eventInfo = Table<EventInfo>.InitWithJsonList<EventInfo>(txt);
            }

            // This method loads the tables in a different order from initWithObject (Minigame
            // before Vip here). Each block reads only its own property and asset, so the order
            // does not change the result.
            if (this.minigame == null || forcing)
            {
                Debug.Log("Minigame ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/Minigame") as TextAsset;
                this.minigame = Table<Minigame>.InitWithJsonList<Minigame>(txt);
            }

            if (this.vip == null || forcing)
            {
                Debug.Log("Vip ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/Vip") as TextAsset;
                this.vip = Table<Vip>.InitWithJsonList<Vip>(txt);
            }

            if (this.puzzle == null || forcing)
            {
                Debug.Log("Puzzle ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/Puzzle") as TextAsset;
                this.puzzle = Table<Puzzle>.InitWithJsonList<Puzzle>(txt);
            }

            if (this.puzzleItems == null || forcing)
            {
                Debug.Log("PuzzleItem ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/PuzzleItem") as TextAsset;
                this.puzzleItems = Table<PuzzleItem>.InitWithJsonList<PuzzleItem>(txt);
            }

            if (this.puzzlePresents == null || forcing)
            {
                Debug.Log("PuzzlePresent ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/PuzzlePresent") as TextAsset;
                this.puzzlePresents = Table<PuzzlePresent>.InitWithJsonList<PuzzlePresent>(txt);
            }

            // VipDescription is loaded after the puzzle tables here, but because each block is
            // independent, moving it would not change the outcome.
            if (this.vipDescription == null || forcing)
            {
                Debug.Log("VipDescription ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/VipDescription") as TextAsset;
                this.vipDescription = Table<VipDescription>.InitWithJsonList<VipDescription>(txt);
            }
            if (this.vipDiscount == null || forcing)
            {
                Debug.Log("VipDiscount ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/VipDiscount") as TextAsset;
                this.vipDiscount = Table<VipDiscount>.InitWithJsonList<VipDiscount>(txt);
            }
            // Uses the InteriorShop asset for the productInterior property, matching the key used
            // for it elsewhere.
            if (this.productInterior == null || forcing)
            {
                Debug.Log("InteriorShop ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/InteriorShop") as TextAsset;
                this.productInterior = Table<InteriorShop>.InitWithJsonList<InteriorShop>(txt);
            }
            // This is the last table. The method returns nothing, so callers cannot tell from a
            // return value which tables were loaded.
            if (this.interiorItem == null || forcing)
            {
                Debug.Log("InteriorItem ローカルから読み込みました");
                TextAsset txt = Resources.Load("Json/InteriorItem") as TextAsset;
                this.interiorItem = Table<InteriorItem>.InitWithJsonList<InteriorItem>(txt);
            }
        }
        #endregion

        #region キャッシュクリア処理
        /// <summary>
        /// 保存済みのマスタを空にする。
        /// </summary>
        public void CleanCache()
        {
            // Writes empty text under each saved key, using the same keys initWithObject reads.
            // The tables in memory are not touched, so current data stays in use until an init
            // method reassigns it.
            Cymemex.Framework.Core.I.file.SaveText("MasterTable", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("Toy", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("Present", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("LevelupPresent", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("MustMissionPresent", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("Snack", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("Special", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("Gallery", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("Product", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("SnackProduct", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("SnackProductSchedule", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("Purchase", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("Gacha", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("GachaItem", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("DailyMission", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("PopUpRelaxBear", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("RewardRelaxBear", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("Tips", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("Sns", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("Info", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("Gift", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("LoginBonus", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("LoginBonusItem", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("PackProductSchedule", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("PackProduct", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("PackProductItem", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("Subscription", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("SubscriptionItem", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("Floor", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("Shelf", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("ThemeGroup", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("StartDashBonusItem", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("ComebackBonus", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("ComebackBonusItem", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("GiftUrl", string.Empty);
            // The keys do not follow the load order (PermanentMission comes before EventMission
            // here). Order does not matter, since each key is overwritten on its own.
            Cymemex.Framework.Core.I.file.SaveText("PermanentMission", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("EventMission", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("EventInfo", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("Vip", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("VipDescription", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("Puzzle", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("PuzzleItem", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("PuzzlePresent", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("Minigame", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("VipDiscount", string.Empty);
            Cymemex.Framework.Core.I.file.SaveText("InteriorShop", string.Empty);
            // InteriorItem is the last key. If any SaveText call throws, the keys after it keep
            // their old text.
            Cymemex.Framework.Core.I.file.SaveText("InteriorItem", string.Empty);
        }
        #endregion

        #region バージョンが前回アクセス時と一致していなかったらマスターを全消し。
        /// <summary>
        /// Clears the saved master text once per change of the bundled version. It compares the
        /// version recorded in preferences with the "version" field of Json/review and, when they
        /// differ, blanks the saved data and records the new version.
        /// </summary>
        public void CleanCacheIfVersionUp()
        {
            // Every failure in this method is caught below, so it never throws to its caller; a
            // failure just leaves the saved data and the stored version as they were.
            try {
                // This is the version recorded the last time the cache was cleared, not
                // necessarily the one from the last launch.
                string lastAccessVersion = Core.I.App.pref.ClearMasterVersion;

                // If the review asset is missing, txt is null and the txt.text access below
                // throws, which goes to the catch and skips clearing.
                TextAsset txt = Resources.Load<TextAsset>("Json/review");
                // MiniJSON returns a Dictionary<string, object> for a JSON object. If the top
                // level is not an object, this cast throws and ends up in the catch.
                var json = (Dictionary<string, object>)MiniJSON.Json.Deserialize(txt.text);

                // This log already indexes "version", so a missing key throws a
                // KeyNotFoundException here, before any comparison. A non-string version value
                // makes the string cast throw.
                Debug.Log("Master.CleanCacheIfVersionUp: " + lastAccessVersion + " " + (string)json["version"]);

                // A plain ordinal string comparison, so any textual difference counts as a change.
                // For example, stored "A" and bundled "B" clear the cache and store "B"; on the
                // next call both are "B" and the else branch runs.
                if (lastAccessVersion != (string)json["version"])
                {
                    Debug.Log("Master.CleanCacheIfVersionUp Success");
                    // The cache is cleared before the new version is saved. If CleanCache throws,
                    // the version is not recorded, and the next call tries the clear again.
                    this.CleanCache();
                    // Recording the bundled version makes later calls with the same asset take the
                    // else branch, so the cache is cleared only once per version.
                    Core.I.App.pref.ClearMasterVersion = (string)json["version"];
                }
                else {
                    Debug.Log("MasterCleanCacheIfVersionUp Same");
                }
            } catch (Exception e) {
                Debug.Log("Master.CleanCacheIfVersionUp Faild: " + e.Message);
            }
        }
        #endregion
    }
}
