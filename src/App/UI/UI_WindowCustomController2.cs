/*
 * Like UI_WindowCustomController but for UI_WindowCustom2 frames, with an optional hidden button
 * area. The title shows only for a positive height, while the bottom area shows for any nonzero
 * height, so a negative value becomes its minHeight.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App.UI
{
	public class UI_WindowCustomController2 : UI_WindowController
	{
		public int titleCustomHeight;
		public int bottomCustomHeight;

		[SerializeField]
		private bool hideButtonArea = false;

		protected override void Start()
		{
			base.Start();
			
			UI_WindowCustom2 uiWindowCustom = (UI_WindowCustom2)uiWindow;

			if (hideButtonArea)
			{
				uiWindowCustom.buttonArea.SetActive(false);
			}

			//タイトル
			if (titleCustomHeight > 0)
			{
				uiWindowCustom.titleCustom.SetActive(true);
				uiWindowCustom.titleCustom.GetComponent<LayoutElement>().minHeight = titleCustomHeight;
			}
			else
			{
				uiWindowCustom.titleCustom.SetActive(false);
			}
			
			//ボタン
			if (bottomCustomHeight  != 0)
			{
				uiWindowCustom.bottomCustom.SetActive(true);
				uiWindowCustom.bottomCustom.GetComponent<LayoutElement>().minHeight = bottomCustomHeight;
			}
			else
			{
				uiWindowCustom.bottomCustom.SetActive(false);
			}
		}
	}
}
