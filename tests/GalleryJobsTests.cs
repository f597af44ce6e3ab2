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
        // The gallery of the toy that the skipped tutorial gives lists its present as owned: 1 of the gallery's 16.
        var row = Object.FindObjectsOfType<UI_GalleryItem>().Single();
        Assert.Equal(toy.themeId, row.galleryId);
        Assert.Equal("1/16", row.transform.Find("textCompNum").GetComponent<Text>().text);
        Game.Run(s, "call GalleryController.OnButtonGalleryItemClick " + row.name, "call GalleryController.OnButtonGalleryPresentItemClick Present0", "wait 1");
        var detail = Object.FindObjectsOfType<UI_GalleryDetailItem>().Single().GalleryPresentDetail;
        Assert.Equal(master.presents[11].name, detail.transform.Find("textName").GetComponent<Text>().text);
        Assert.False(detail.Exist);
        Game.Run(s, "call GalleryController.OnButtonBackClick", "call GalleryController.OnButtonBackClick", "call GalleryController.OnButtonGalleryListFilterClick", "wait 1");
        GameObject.Find("toggleComplete").GetComponent<Toggle>().isOn = true; // the tap turns the toggle on, then calls its handler
        Game.Run(s, "call UI_DialogGalleryFilter.OnFilterStateClick toggleComplete", "call UI_DialogGalleryFilter.OnOkClick", "wait 1");
        Assert.Equal(0, GameObject.Find("scrGalleryTopList").GetComponent<UI_ScrollExt>().ItemNum);
    }
}
