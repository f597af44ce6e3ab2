/*
 * Drives the Shop, Gacha and Roulette scenes from a Home session by scripted taps and waits
 * through Game.Run, then checks the shared Core.I.App user's currencies, owned items and the top
 * dialog. Shop and Gacha navigate there and assert the scene before a test taps on. Money
 * purchases are expected to fail and leave everything unpaid, coin and dia purchases to charge and
 * grant, and roulette spins to charge per winning cell.
 */
using System.Linq;
using App.UI;
using Cymemex.Framework;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The shop, gacha and roulette, reached from Home with the player's taps.</summary>
[Collection("Engine")]
public class ShopJobsTests
{
    /// <summary>
    /// Read through Core.I.App on each use, so it reflects whatever user object the app holds after
    /// scene changes.
    /// </summary>
    static App.System.User User => Core.I.App.user;

    static Session Shop()
    {
        var s = Game.Home();
        // The second footer tap picks the normal tab; the wait lets the scene load before its name
        // is asserted.
        Game.Run(s, "call UI_Footer.OnButtonClick ButtonShop", "call UI_Footer.OnButtonClick ButtonShopNormal", "wait 5");
        Assert.Equal("Shop", SceneManager.GetActiveScene().name);
        return s;
    }

    static Session Gacha()
    {
        var s = Game.Home();
        // The Gacha scene opens with a summary dialog that must be dismissed before its buttons
        // take taps.
        Game.Run(s, "call UI_Footer.OnButtonClick ButtonGacha", "wait 5", "call UI_DialogSummary.OnButtonOkClick", "wait 1");
        Assert.Equal("Gacha", SceneManager.GetActiveScene().name);
        return s;
    }

    [Fact]
    public void BuyingAToyWithCoinPaysTheServerAndOwnsTheToy()
    {
        var s = Shop();
        var coin = User.Coin;
        // The item tap selects Toy1 first; the buy tap acts on that selection.
        Game.Run(s, "call ShopController.OnButtonShopItemClick content/Toy1", "call ShopController.OnButtonShopBuyClick", "wait 3");
        Assert.Equal(coin - 100, User.Coin); // Product 1: toy 1 for 100 coin
        Assert.Equal(1, User.GetToyNum(1));
        Assert.IsType<UI_DialogShopComplete>(Core.I.App.dialogManager.GetTopDialog());
    }

    [Fact]
    public void AnInteriorBoughtForCoinInTheInteriorShopIsListedInTheStockList()
    {
        var s = Game.Home();
        Game.Run(s, "call UI_Footer.OnButtonClick ButtonShop", "call UI_Footer.OnButtonClick ButtonShopInterior", "wait 5");
        var coin = User.Coin;
        // The Normal tab lists interior 1 for 500 coin (InteriorShop 1).
        Game.Run(s, "call ShopController@ShopInterior.OnButtonInteriaShopListFilter 1", "call ShopController@ShopInterior.OnButtonShopItemClick ShopInterior/scrShopList/content/Present1",
            "call ShopController@ShopInterior.OnButtonInteriorShopBuyClick", "wait 3");
        Assert.Equal((coin - 500, 1), (User.Coin, User.GetInteriorNum(1)));
        Assert.IsType<UI_DialogShopComplete>(Core.I.App.dialogManager.GetTopDialog());
        // Opens the stock list's interior tab; a single UI_PresentItem with listIdx 0 shows the
        // bought interior as its only, first entry.
        Game.Run(s, "call ShopController.OnButtonStockListClick", "wait 3", "call StockListController.OnInteriorListButtonClick", "wait 1");
        Assert.Equal(0, Object.FindObjectsOfType<UI_PresentItem>().Single().listIdx);
    }

    /// <summary>
    /// Each row gives the product id expected to fail and the taps that reach its purchase; params
    /// collects the taps.
    /// </summary>
    [Theory]
    [InlineData("dia_10", "call ShopController.OnButtonDiaShopClick", "call Button@DiaShopItem2/buy.OnPointerClick")]
    [InlineData("vip_week", "call ShopController.OnButtonDiaShopClick", "call Button@DiaShopItem0/detailVip.OnPointerClick", "call UI_DialogVipBuyCheck.OnWeekClick")]
    [InlineData("pack_3", "call UI_Pack.OnButtonPackShopClick", "call Button@PackShopItem2/buttonBuy.OnPointerClick", "call UI_DialogPackShopConfirm.OnButtonYesClick")]
    public void BuyingWithMoneyEndsUnpaidWithTheFailureDialog(string productId, params string[] taps)
    {
        var s = Shop();
        var (dia, coin) = (User.Dia, User.Coin);
        string failedId = null;
        // Subscribed before the taps so the failure is seen; failedId stays null if no purchase
        // fails.
        Core.I.App.iAPController.FailedAsObservable().Subscribe(id => failedId = id);
        // Each tap gets two seconds so the dialog it opens is up before the next tap.
        foreach (var tap in taps) Game.Run(s, tap, "wait 2");
        Assert.Equal(productId, failedId);
        var failed = Assert.IsType<UI_DialogOk>(Core.I.App.dialogManager.GetTopDialog());
        Assert.Equal("購入に失敗しました。\n時間を置いてから再度行ってください。", failed.text);
        // A failed purchase leaves dia and coin unchanged, grants no VIP and leaves no purchase in
        // progress.
        Assert.Equal((dia, coin), (User.Dia, User.Coin));
        Assert.False(Core.I.App.iAPController.hasVip.Value);
        Assert.False(Core.I.App.iAPManager.isPurchaseInProgress);
    }

    [Fact]
    public void AGachaDrawGivesAMasterToyThatIsThenOwned()
    {
        var s = Gacha();
        var coin = User.Coin;
        // Game.Exceptions returns what was thrown while running the steps; an empty result means
        // the draw ran without errors.
        Assert.Empty(Game.Exceptions(s, "call GachaController.OnButtonGachaClick Gacha0", "wait 1", "call UI_DialogGachaConfirm.OnButtonYesClick", "wait 10"));
        Assert.Equal(coin - 300, User.Coin); // Gacha 1 costs 300 coin
        // The drawn item is read from the GachaSelect0 element and mapped through
        // master.gachaItems to its toy id.
        var drawn = Object.FindObjectsOfType<UI_GachaElectItem>().Single(i => i.name == "GachaSelect0").GachaItem;
        var toy = Core.I.App.master.gachaItems[drawn.gachaItemId].itemId;
        // Counted after the draw but before the selection, since the selection's confirm is what
        // adds the toy.
        var before = User.GetToyNum(toy);
        Game.Run(s, "call GachaController.OnButtonSelectClick GachaSelect0", "wait 1", "call UI_DialogGachaSelectConfirm.OnButtonYesClick", "wait 3");
        Assert.Equal(before + 1, User.GetToyNum(toy));
        Assert.IsType<UI_DialogGachaComplete>(Core.I.App.dialogManager.GetTopDialog());
    }

    [Fact]
    public void TheDiaGachaDrawsForDia()
    {
        var s = Gacha();
        var (coin, dia) = (User.Coin, User.Dia);
        Game.Run(s, "call GachaController.OnButtonGachaClick Gacha2", "wait 1", "call UI_DialogGachaConfirm.OnButtonYesClick", "wait 10");
        Assert.Equal((coin, dia - 25), (User.Coin, User.Dia)); // Gacha 3 costs 25 dia
        // Two GachaSelect elements mean the dia draw offers two choices.
        Assert.Equal(2, Object.FindObjectsOfType<UI_GachaElectItem>().Count(i => i.name.StartsWith("GachaSelect")));
    }

    [Fact]
    public void TheDiaPackIsBoughtForDiaUpToItsLimit()
    {
        var s = Shop();
        var dia = User.Dia;
        Game.Run(s, "call UI_Pack.OnButtonPackShopClick", "wait 2", "call Button@PackShopItem1/buttonBuy.OnPointerClick", "wait 2",
            "call UI_DialogPackShopConfirm.OnButtonYesClick", "wait 3");
        Assert.Equal(dia - 20, User.Dia); // Pack 2: 20 dia for present 11 and a key, once
        Assert.Contains(User.PresentList, p => p.presentId == 11);
        var bought = Object.FindObjectsOfType<UI_PackShopItem>().Single(i => i.name == "PackShopItem1");
        // After the one allowed purchase the buy button is hidden and the paid marker shown.
        Assert.Equal((false, true), (Shown(bought, "buttonBuy"), Shown(bought, "buttonPaid")));
    }

    /// <summary>
    /// Reads a private field of the item by reflection and reports whether its game object is
    /// active; GetField returns null for a missing name, which then throws.
    /// </summary>
    static bool Shown(UI_PackShopItem item, string field) =>
        ((Component)typeof(UI_PackShopItem).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(item)).gameObject.activeSelf;

    /// <summary>From the gacha without tickets: the ticket gacha's shortfall dialog leads to the roulette.</summary>
    static void ToRoulette(Session s)
    {
        // Gacha1 is drawn with tickets; without any, the confirm opens the ticket-lack dialog,
        // whose roulette button changes scene.
        Game.Run(s, "call GachaController.OnButtonGachaClick Gacha1", "wait 1", "call UI_DialogGachaConfirm.OnButtonYesClick", "wait 1",
            "call UI_DialogGachaTicketLack.OnButtonRouletteClick", "wait 5");
        Assert.Equal("Roulette", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void RouletteChancesCostMoreEachAndStopWhenTheSpinCouldNoLongerBePaid()
    {
        var s = Gacha();
        ToRoulette(s);
        // The cost sum below relies on this starting balance.
        Assert.Equal(5000, User.Coin);
        // The k-th extra cell costs 100k on top of the spin (500 + 100 * (1 + ... + k-1)); with 5000 coin
        // nine extra cells fit (spin 5000), the tenth does not.
        for (var i = 0; i < 10; i++) Game.Run(s, "call RouletteController.OnChanceIncreaseButton");
        // Ten winning cells and the coin-lack dialog on top show that the tenth tap was refused:
        // the spin with nine extra cells costs 500 + 100 × 45 = 5000, and a tenth would add 1000.
        Assert.Equal(10, User.rouletteStatus.winningCells.Count);
        Assert.IsType<UI_DialogRouletteCoinLack>(Core.I.App.dialogManager.GetTopDialog());
        // Cancelling the dialog keeps the cells; the spin then spends the full 5000.
        Game.Run(s, "call UI_DialogRouletteCoinLack.OnButtonCancelClick", "call RouletteController.SpinRoulette", "wait 8");
        Assert.Equal(0, User.Coin);
    }

    [Theory]
    [InlineData(-2254.5f, 1)] // brings cell 0 (180 to 189 degrees before turning) under the pointer at the top
    [InlineData(-2200f, 0)]   // brings cell 34 there
    public void ARouletteSpinWinsATicketOnlyWhenTheWinningCellStopsUnderThePointer(float rotation, int tickets)
    {
        var s = Gacha();
        // A round left unfinished, in which only cell 0 wins.
        User.rouletteStatus.status = 1;
        User.rouletteStatus.winningCells.Add(0);
        // The saved round is set before ToRoulette, so the scene loads with this rotation and
        // winning cell.
        User.rouletteStatus.rotation = rotation;
        ToRoulette(s);
        var coin = User.Coin;
        Game.Run(s, "call RouletteController.SpinRoulette", "wait 8");
        // With one winning cell the spin costs only the base 500.
        Assert.Equal(coin - 500, User.Coin);
        Assert.Equal(tickets, User.GachaTicket);
        Assert.Equal(tickets == 1, Core.I.App.dialogManager.GetTopDialog() is UI_DialogRouletteWin);
        // Status 0 marks the round as finished after the spin.
        Assert.Equal(0, User.rouletteStatus.status);
    }
}
