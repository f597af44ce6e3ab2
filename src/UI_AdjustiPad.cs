/*
 * On devices whose model name contains "iPad", Awake sets the RectTransform's offsetMin to LT;
 * other devices are unchanged.
 */
using UnityEngine;

public class UI_AdjustiPad : MonoBehaviour
{
	public Vector2 LT = new Vector2(0f, 0f);

	private void Awake()
	{
		if (SystemInfo.deviceModel.Contains ("iPad")) { 
			var rectTransform = GetComponent<RectTransform> ();
			rectTransform.offsetMin = LT;

		}
	}

}
