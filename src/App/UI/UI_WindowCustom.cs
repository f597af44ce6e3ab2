/*
 * Window frame variant that adds custom title and bottom areas, sized by
 * UI_WindowCustomController.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App.UI
{
	public class UI_WindowCustom : UI_Window
	{
		public GameObject titleCustom;
		public GameObject bottomCustom;
	}
}
