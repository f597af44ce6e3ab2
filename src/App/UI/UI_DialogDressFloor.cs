/*
 * Floor variant of the dress dialog. Start clones the template item into four entries with dressId
 * 1 to 4, fills each thumbnail when its asset load calls back, and preselects the entry that
 * matches the room's carpetId. OK starts a login call, fires OnOk and closes. Back fires OnBack
 * and closes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Cymemex.Framework;

namespace App.UI
{
	public class UI_DialogDressFloor : UI_DialogDressBase
	{
		public Action<UI_DialogDressBase> OnBack { get; set; }
		
		// Use this for initialization
		void Start()
		{
			itemOriginal.gameObject.SetActive(true);
			for (int i = 0; i < 4; i++)
			{
				UI_DressItemBase item = itemOriginal.gameObject.Instantiate().GetComponent<UI_DressItemBase>();
				item.transform.SetParent(itemOriginal.transform.parent, false);
				item.gameObject.name = "DressFloorItem" + i;
				item.dressId = i + 1;	
				item.Selected = false;
				Core.I.App.assetBundleController.LoadDressFloorThumb(item.dressId, s =>
				{
					item.Thumb.sprite = s;
				});

				if (item.dressId == Core.I.App.user.room.carpetId)
				{
					SelectItem(item);
				}
			}
			itemOriginal.gameObject.SetActive(false);
		}
		
		public void OnBackClick()
		{
			if (OnBack != null)
			{
				OnBack(this);
			}
			Close();
		}
		
		public void OnOkClick()
		{
			if (OnOk != null)
			{
				// Nothing waits for the login callback, which only logs; OnOk and Close run
				// straight away. When OnOk is unset, no login is started.
				Core.I.App.api.Login(code =>
				{
					Debug.Log("ログイン開始");
					if (code == 0)
					{
						Debug.Log("ログイン成功");
					}
				});
				OnOk(this);
			}
			Close();
		}
	}
}
