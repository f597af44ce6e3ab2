/*
 * On devices whose model name contains "iPad", Awake replaces the RectTransform offsets with TL
 * and BR and the layout spacing with space; other devices keep the authored layout.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_AdjustContent : MonoBehaviour
{
	public Vector2 TL = new Vector2(0f, 0f);
	public Vector2 BR = new Vector2(0f, 0f);
	public float space = 0f;

	private void Awake()
	{
		if (SystemInfo.deviceModel.Contains ("iPad")) { 
			var rectTransform = GetComponent<RectTransform> ();
			rectTransform.offsetMin = TL;
			rectTransform.offsetMax = BR;
			GetComponent<HorizontalLayoutGroup> ().spacing = space;
		}
	}

}
