/*
 * After the base class builds the frame, casts it to UI_WindowCustom, so prefabWindow must be that
 * type. The title and bottom areas are shown only for positive heights, with each height set as
 * the LayoutElement minHeight; zero or a negative height hides the area.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App.UI
{
	public class UI_WindowCustomController : UI_WindowController
	{
		public int titleCustomHeight;
		public int bottomCustomHeight;

		protected override void Start()
		{
			base.Start();

			UI_WindowCustom uiWindowCustom = (UI_WindowCustom)uiWindow;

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
			if (bottomCustomHeight  > 0)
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
