/*
 * Frame variant with custom title and bottom areas and a button area that can be hidden.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App.UI
{
	public class UI_WindowCustom2 : UI_Window
	{
		public GameObject titleCustom;
		public GameObject bottomCustom;
		public GameObject buttonArea;
	}
}
