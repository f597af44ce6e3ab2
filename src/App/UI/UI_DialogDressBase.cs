/*
 * Base for dialogs where the player picks one dress item. Item clicks go through SelectItem, which
 * moves the highlight and fires OnSelect. The OK button fires OnOk with this dialog and then
 * closes it, and listeners read the choice through Selected.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace App.UI
{
	public class UI_DialogDressBase : UI_Dialog
	{
		[Header("Private Reference")]
		[SerializeField]
		protected UI_DressItemBase itemOriginal = null;

		protected UI_DressItemBase selectItem { get; set; }

		public Action<UI_DialogDressBase> OnOk { get; set; }
		public Action<UI_DialogDressBase> OnSelect { get; set; }

		public UI_DressItemBase Selected
		{
			get
			{
				return selectItem;
			}
		}

		// Use this for initialization
		void Start()
		{
		}
		
		public void OnButtonItemClick(UI_DressItemBase item)
		{
			SelectItem(item);
		}
		
		public void SelectItem(UI_DressItemBase item, bool isSelect = true)
		{
			// The old highlight is always cleared first, so at most one item shows as selected.
			if (selectItem != null)
			{
				selectItem.Selected = false;
			}
			
			if (selectItem != item)
			{
				if (isSelect)
				{
					selectItem = item;
					selectItem.Selected = true;
				
					if (OnSelect != null)
					{
						OnSelect(this);
					}
						
				}
			}
		}
		
		public void OnOkClick()
		{
			if (OnOk != null)
			{
				OnOk(this);
			}
			Close();
		}
	}
}
