/*
 * Sets the GridLayoutGroup's cell width and height from the optional WidthFit and HeightFit rects
 * and keeps the other axis as it was. Start runs it once, and Exec is public so it can be rerun
 * after those rects change size.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(GridLayoutGroup))]
public class UI_MinSizeFitterGrid : MonoBehaviour {

	public RectTransform WidthFit;
	public RectTransform HeightFit;

	// Use this for initialization
	void Start () {
		Exec();
	}

	public void Exec() {
		var layout = GetComponent<GridLayoutGroup>();
		
		if (WidthFit  != null) layout.cellSize = new Vector2(WidthFit.rect.width, layout.cellSize.y);
		if (HeightFit != null) layout.cellSize = new Vector2(layout.cellSize.x, HeightFit.rect.height);
	}
}
