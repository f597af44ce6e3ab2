using System.Linq;
using App.UI;
using Cymemex.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[Collection("Engine")]
public class GalleryJobsTests
{
    [Fact]
    public void GalleryShowsOwnedPresentsAndFilters()
    {
        var s = Game.Home();
        Game.Run(s, "call UI_Footer.OnButtonClick ButtonGallery", "wait 3");
        Assert.Equal("Gallery", SceneManager.GetActiveScene().name);
        var master = Core.I.App.master;
        var toy = master.toys[95];
        // The gallery of the toy that the skipped tutorial gives lists its present as owned: 1 of the gallery's 13.
        var row = Object.FindObjectsOfType<UI_GalleryItem>().Single();
        Assert.Equal(toy.themeId, row.galleryId);
        Assert.Equal("1/13", row.transform.Find("textCompNum").GetComponent<Text>().text);
        Game.Run(s, "call GalleryController.OnButtonGalleryItemClick " + row.name, "call GalleryController.OnButtonGalleryPresentItemClick Present0", "wait 1");
        // The detail pages show the first present, not owned.
        var detail = Object.FindObjectsOfType<UI_GalleryDetailItem>().Select(d => d.GalleryPresentDetail)
            .First(d => d.transform.Find("textName").GetComponent<Text>().text == master.presents[11].name);
        Assert.False(detail.Exist);
        Game.Run(s, "call GalleryController.OnButtonBackClick", "call GalleryController.OnButtonBackClick", "call GalleryController.OnButtonGalleryListFilterClick", "wait 1");
        // A tap on the Complete toggle turns it on, which calls the handler wired to it.
        Game.Run(s, "call Toggle@toggleComplete.OnPointerClick", "call UI_DialogGalleryFilter.OnFilterStateClick toggleComplete", "call UI_DialogGalleryFilter.OnOkClick", "wait 1");
        Assert.Equal(0, GameObject.Find("scrGalleryTopList").GetComponent<UI_ScrollExt>().ItemNum);
    }

    [Fact]
    public void OwningTheDrumListsItsGalleryTooAndTheSortOrdersTheTwo()
    {
        var s = Game.Home();
        Game.Run(s, "call UI_Footer.OnButtonClick ButtonShop", "call UI_Footer.OnButtonClick ButtonShopNormal", "wait 5",
            "call ShopController.OnButtonShopItemClick content/Toy4", "call ShopController.OnButtonShopBuyClick", "wait 3",
            "call ShopController.OnButtonHomeClick", "wait 5", "call UI_Footer.OnButtonClick ButtonGallery", "wait 3");
        int[] Listed() => Object.FindObjectsOfType<UI_GalleryItem>().OrderBy(i => i.transform.GetSiblingIndex()).Select(i => i.galleryId).ToArray();
        Assert.Equal(new[] { 2, 1 }, Listed()); // newest first
        Game.Run(s, "call GalleryController.OnButtonGalleryListFilterClick", "wait 1", "call Toggle@toggleOld.OnPointerClick",
            "call UI_DialogGalleryFilter.OnSortOrderClick toggleOld", "call UI_DialogGalleryFilter.OnOkClick", "wait 1");
        Assert.Equal(new[] { 1, 2 }, Listed());
    }

    [Fact]
    public void MinigamesListTheMasterGamesAndStartOne()
    {
        var s = Game.Home();
        Game.Run(s, "call UI_Footer.OnButtonClick ButtonMinigame", "wait 3");
        Assert.Equal("Minigames", SceneManager.GetActiveScene().name);
        Assert.Single(Object.FindObjectsOfType<UI_MinigameItem>()); // the one row of the Minigame master
        // The first pick shows the game's tutorial page; the next one starts the game's scene.
        Game.Run(s, "call UI_MinigameItem.OnClick", "wait 1");
        Assert.EndsWith(Core.I.App.master.minigame[1].tutorialImages, Object.FindObjectOfType<UI_DialogWebView>().url);
        Game.Run(s, "call UI_DialogWebView.OnClose", "wait 1", "call UI_MinigameItem.OnClick", "wait 3");
        Assert.Equal(Core.I.App.master.minigame[1].sceneName, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void PuzzleBuyPlayClear()
    {
        var s = Game.Home();
        Game.Run(s, "call UI_Footer.OnButtonClick ButtonMinigame", "wait 3", "call UI_MinigameItem.OnClick", "wait 1", "call UI_DialogWebView.OnClose", "call UI_MinigameItem.OnClick", "wait 3");
        Assert.Equal("Puzzle", SceneManager.GetActiveScene().name);
        var app = Core.I.App;
        var coin = app.user.Coin;
        var price = Object.FindObjectOfType<UI_PuzzleSelect>().Price;
        // The first puzzle is bought with coins; the buyer closes the buy-complete dialog.
        Game.Run(s, "call Button@select/buy.OnPointerClick", "wait 1", "call UI_DialogPuzzleFromDia.OnButtonYesClick", "wait 3",
            "call UI_Dialog@buyCompleteDialogPrefab(Clone).Close", "wait 1");
        Assert.Equal(coin - price, app.user.Coin);
        Assert.True(app.user.PuzzleList.Single(p => p.productId == 1).buy);
        // Its easy level is played: the video hint completes a piece, the others are dropped on their places (the shuffle
        // put them below the board, each place is a strip across it), the last piece clears the puzzle and the server gives its reward.
        Game.Run(s, "call Button@select/easy.OnPointerClick", "wait 1", "call Button@loading/start.OnPointerClick", "wait 3", "call UI_DialogOk.OnOkClick",
            "call Button@game/Board/Bottom/Hints.OnPointerClick", "wait 1", "call UI_DialogYesNo.OnYesClick", "wait 5");
        Assert.False(app.user.PuzzleList.Single(p => p.productId == 1).easy);
        void Drags(string level)
        {
            foreach (var (piece, up) in new[] { ("/Move/Cell00/Move00", 510), ("/Move/Cell01/Move01", 360), ("/Move/Cell02/Move02", 210) })
                Game.Run(s, "call UI_PuzzleMoveItem@" + level + piece + ".OnBeginDrag @375,100", "call UI_PuzzleMoveItem@" + level + piece + ".OnDrag @375," + (100 + up),
                    "call UI_PuzzleMoveItem@" + level + piece + ".OnEndDrag @375," + (100 + up), "wait 1");
            Game.Run(s, "wait 5");
        }
        Drags("Easy");
        Assert.True(app.user.PuzzleList.Single(p => p.productId == 1).easy);
        var gift = app.master.gifts.Single();
        Assert.Equal(app.master.puzzleItems[1].easyReward, gift.num);
        Assert.True(Object.FindObjectOfType<UI_PuzzleSelect>().gameObject.activeInHierarchy);
        // In the same visit, back on the first puzzle, its normal level is played: the hint (the video one is used up) is paid with coins and places a piece.
        coin = app.user.Coin;
        Assert.Empty(Game.Exceptions(s, "call Button@select/normal.OnPointerClick", "wait 1", "call Button@loading/start.OnPointerClick", "wait 3",
            "call Button@game/Board/Bottom/Hints.OnPointerClick", "wait 1", "call UI_DialogYesNo.OnYesClick", "wait 5"));
        Assert.Equal((coin - app.master.puzzle[1].hintPrice, 2), (app.user.Coin, Object.FindObjectOfType<UI_PuzzleMove>().RemainPiece));
        Drags("Normal");
        Assert.True(app.user.PuzzleList.Single(p => p.productId == 1).normal);
    }

    [Fact]
    public void PuzzleTwoIsPagedToPlayedAndSoldByTheInGameMenu()
    {
        var s = Game.Home();
        Game.Run(s, "call UI_Footer.OnButtonClick ButtonMinigame", "wait 3", "call UI_MinigameItem.OnClick", "wait 1", "call UI_DialogWebView.OnClose", "call UI_MinigameItem.OnClick", "wait 3");
        // A flick to the left pages to the second puzzle; its easy level is played and the game's menu offers it to buy.
        Assert.Empty(Game.Exceptions(s, "call UI_ScrollPageSnap@select.OnBeginDrag", "call UI_ScrollPageSnap@select.OnEndDrag", "wait 1",
            "call Button@select/easy.OnPointerClick", "wait 1", "call Button@loading/start.OnPointerClick", "wait 3", "call UI_DialogOk.OnOkClick",
            "call Button@game/Board/Bottom/Menu.OnPointerClick", "wait 1", "call Button@menu/Buy.OnPointerClick", "wait 1"));
        Assert.IsType<UI_DialogPuzzleFromDia>(Core.I.App.dialogManager.GetTopDialog());
        var coin = Core.I.App.user.Coin;
        Assert.Empty(Game.Exceptions(s, "call UI_DialogPuzzleFromDia.OnButtonYesClick", "wait 3"));  // the bought puzzle counts as solved
        Assert.Equal(coin - Core.I.App.master.puzzleItems[2].GetPriceByRarity(), Core.I.App.user.Coin);
        // The buy-complete dialog stays open over the game until it is closed; then the choice comes back on puzzle 2, bought and its easy level cleared.
        Assert.Equal("buyCompleteDialogPrefab(Clone)", Core.I.App.dialogManager.GetTopDialog()?.name);
        Game.Run(s, "call UI_Dialog@buyCompleteDialogPrefab(Clone).Close", "wait 3");
        var select = Object.FindObjectOfType<UI_PuzzleSelect>();
        Assert.True(select.gameObject.activeInHierarchy);
        var bought = Core.I.App.user.PuzzleList.Single(p => p.productId == select.SelectId);
        Assert.Equal((2, true, true), (select.SelectId, bought.buy, bought.easy));
    }

    [Fact]
    public void StockListShowsOwnedItemsAndTakesAToyOut()
    {
        var s = Game.Home();
        var app = Core.I.App;
        Game.Run(s, "call UI_Footer.OnButtonClick ButtonStock", "wait 3");
        Assert.Equal("StockList", SceneManager.GetActiveScene().name);
        // The toy list shows the one toy that the skipped tutorial gives, the present list its one present, the interior list none.
        var toy = Object.FindObjectsOfType<App.UI.UI_ToyItem>().Single();
        Assert.Equal(app.master.toys[app.user.ToyList[0].toyId].name, toy.transform.Find("textName").GetComponent<Text>().text);
        Game.Run(s, "call StockListController.OnPresentListButtonClick", "wait 1");
        var present = Object.FindObjectsOfType<App.UI.UI_PresentItem>().Single();
        Assert.Equal((0, app.user.PresentList[0].num), (present.listIdx, present.num));
        Game.Run(s, "call StockListController.OnInteriorListButtonClick", "wait 1");
        Assert.Empty(Object.FindObjectsOfType<App.UI.UI_PresentItem>());
        // The toy is put in the room's first play area, then taken out from the stock list: the play is confirmed away.
        Game.Run(s, "call StockListController.OnToyListButtonClick", "call StockListController.OnItemClick ItemOriginal(Clone)", "call StockListController.OnButtonPutToyClick", "wait 5",
            "call PutToyController.OnPlayAreaClick 0", "wait 1", "call UI_DialogPutToy.OnOkClick", "wait 20");
        Assert.Equal(0, app.user.room.playArea[0].toyListIndex);
        Game.Run(s, "call UI_Footer.OnButtonClick ButtonStock", "wait 3", "call StockListController.OnItemClick ItemOriginal(Clone)", "call StockListController.OnButtonTakeToyClick", "wait 1",
            "call UI_DialogTakeToyConfirm.OnYesClick", "wait 1");
        Assert.Equal((-1, 0), (app.user.room.playArea[0].toyListIndex, app.user.room.playArea[0].presentId));
        Assert.NotNull(Object.FindObjectOfType<App.UI.UI_DialogTakeToy>());
    }
}
