/*
 * Copies the size of the optional WidthFit and HeightFit rects into the LayoutElement's minimum
 * width and height once, at Start. Later changes to those rects are not followed.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(LayoutElement))]
public class UI_MinSizeFitter : MonoBehaviour {

	public RectTransform WidthFit;
	public RectTransform HeightFit;

	// Use this for initialization
	void Start () {
		var layout = GetComponent<LayoutElement>();

		if (WidthFit  != null) layout.minWidth  = WidthFit.rect.width;
		if (HeightFit != null) layout.minHeight = HeightFit.rect.height;
	}
}
