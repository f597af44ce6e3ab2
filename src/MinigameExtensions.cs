/*
 * Adds a window check and loaders for minigame banner and tutorial sprites, both requesting assets
 * through Core.I.App.assetBundleController with callbacks.
 */
using System;
using System.Collections.Generic;
using App.Entity;
using Cymemex.Framework;
using UnityEngine;

/// <summary>
/// ミニゲームの拡張
/// </summary>
public static class MinigameExtensions
{
  public static bool IsExpired(this Minigame self, DateTime currentDate)
  {
    return CommonExpireCheck.IsExpired(currentDate, self.openDate, self.endDate);
  }

  public static Sprite GetBanner(this Minigame self)
  {
    Sprite banner = null;
    // The return value holds only what the callback stored before this call returns; a callback
    // that runs later cannot reach the caller.
    Core.I.App.assetBundleController.LoadMinigameTutorialBanner(self.thumb, delegate (Sprite image)
    {
      if (image != null)
      {
        banner = image;
      }
    });

    return banner;
  }

  public static List<Sprite> GetTutorialImages(this Minigame self)
  {
    var sprites = new List<Sprite>();
    // Split on commas with no trimming; sprites that load as null are skipped, so the list can be
    // shorter than the name count.
    var images = self.tutorialImages.Split(',');
    foreach (var imageName in images)
    {
      void OnLoadImage(Sprite image)
      {
        if (image != null)
        {
          sprites.Add(image);
        }
      }

      Core.I.App.assetBundleController.LoadMinigameTutorialImage(imageName, OnLoadImage);
    }

    return sprites;
  }
}
