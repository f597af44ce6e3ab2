/*
 * Wallpaper variant of the dress dialog. Start clones the template into four entries with dressId
 * 1 to 4, sets thumbnails as their loads call back, and preselects the entry that matches the
 * room's wallpaperId. It then hides the template so only the clones remain.
 */
using UnityEngine;
using UnityEngine.UI;
using Cymemex.Framework;

namespace App.UI
{
	public class UI_DialogDressWall : UI_DialogDressBase
	{
		// Use this for initialization
		void Start()
		{ 
			itemOriginal.gameObject.SetActive(true);
			
			for (int i = 0; i < 4; i++)
			{
				UI_DressItemBase item = itemOriginal.gameObject.Instantiate().GetComponent<UI_DressItemBase>();
				item.transform.SetParent(itemOriginal.transform.parent, false);
				item.gameObject.name = "DressWallItem" + i;
				item.dressId = i + 1;
				item.Selected = false;
				Core.I.App.assetBundleController.LoadDressWallThumb(item.dressId, s =>
				{
					item.Thumb.sprite = s;
				});

				if (item.dressId == Core.I.App.user.room.wallpaperId)
				{
					SelectItem(item);
				}
			}
			
			itemOriginal.gameObject.SetActive(false);
		}
	}
}
