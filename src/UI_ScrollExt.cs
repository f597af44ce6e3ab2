/*
 * Turns a ScrollRect into a recycling grid: a fixed pool of ItemOriginal copies stands in for
 * ItemNum entries. ColNum views run across the fixed axis and RowNum along the scrolling one. The
 * content's GridLayoutGroup is disabled and only lends its cell size, padding and spacing to the
 * position math. Views that scroll out of the viewport jump a whole pool length forward or back,
 * and OnChanged gets the new data index and view so the caller can refill it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class UI_ScrollExt:MonoBehaviour
{
	public GameObject rayTarget;

	[Tooltip ("配置するゲームオブジェクト")]
	public RectTransform ItemOriginal;

	[Tooltip ("スクロールしない方の数")]
	public int ColNum;

	[Tooltip ("スクロールする方で見える数")]
	public int RowNum;

	public int ItemNum { get; set; }

	/// <summary>
	/// Must be assigned before Initialize, because Reload calls it without a null check.
	/// </summary>
	public Action<int, GameObject> OnChanged{ get; set; }

	private bool isHorizontal 	= false;
	
	private ScrollRect 		scrollRect{ get; set; }

	private Item[] 			items{ get; set; }

	private GridLayoutGroup gridLayout{ get; set; }

	private float			Width{ get; set; }

	private float			Height{ get; set; }

	private class Item
	{
		public RectTransform rect;
		public int index;
	}

	public Vector2 ScrollPosition {
		get {
			return scrollRect.content.anchoredPosition;
		}
		set {
			scrollRect.content.anchoredPosition = value;
		}
	}
	
	void Awake()
	{
		
		this.scrollRect = GetComponent<ScrollRect>();
		// The grid is disabled so it does not lay out the clones itself; calcPosFromIndex places
		// them instead.
		this.gridLayout = scrollRect.content.GetComponent<GridLayoutGroup>();
		this.gridLayout.enabled = false;
		if(this.scrollRect.horizontal) {
			isHorizontal = true;
		} else {
			isHorizontal = false;
		}
		
		var itemSize = new Vector2(this.gridLayout.cellSize.x, this.gridLayout.cellSize.y);
		this.ItemOriginal.sizeDelta = itemSize;
		// Top-left anchors match calcPosFromIndex, which measures from the content's top-left
		// corner with y negative downward.
		this.ItemOriginal.anchorMin = new Vector2(0, 1);
		this.ItemOriginal.anchorMax = new Vector2(0, 1);
	}
	
	void Start()
	{
		scrollRect.onValueChanged.AddListener(OnValueChanged);
		this.Width = GetComponent<RectTransform>().rect.width;
		this.Height = GetComponent<RectTransform>().rect.height;
	}
	
	public void Initialize(int itemNum, bool resetPosition = true)
	{
		if(this.items != null) {
			for(var i = 0; i < this.items.Length; i++) {
				Destroy(this.items[i].rect.gameObject);
			}
		}
		
		if(resetPosition) {
			scrollRect.normalizedPosition = new Vector2(0.0f, 1.0f);
		}
		
		this.ItemNum = itemNum;
		
		this.ItemOriginal.gameObject.SetActive(true);
		// The line count is ItemNum divided by ColNum, rounded up. ItemNum 5 with ColNum 2 gives
		// (5 + 1) / 2 = 3, so the size is the padding plus three cell-and-spacing steps minus one
		// trailing spacing. Only the scrolling axis is resized.
		var width = gridLayout.padding.left		+ gridLayout.padding.right	 + (gridLayout.cellSize.x	+ gridLayout.spacing.x) * ((ItemNum + ColNum -1) / ColNum) - gridLayout.spacing.x;

		var height = gridLayout.padding.top		+ gridLayout.padding.bottom	 + (gridLayout.cellSize.y	+ gridLayout.spacing.y) * ((ItemNum + ColNum -1) / ColNum) - gridLayout.spacing.y;
		
		if(isHorizontal) {
			this.scrollRect.content.sizeDelta = new Vector2(	width,scrollRect.content.sizeDelta.y);
		} else {
			this.scrollRect.content.sizeDelta = new Vector2(	scrollRect.content.sizeDelta.x, height);
		}
		
		// The pool holds one screenful of views, or fewer if there are fewer items. ColNum 2,
		// RowNum 4 and ItemNum 5 give 5 views.
		var createNum = Mathf.Min(ColNum*RowNum, ItemNum);
		
		this.items = new Item[createNum];
		
		for(var i = 0; i < createNum; i++) {
			var obj = GameObjectExtensions.Instantiate(this.ItemOriginal.gameObject);
			
			obj.transform.SetParent(scrollRect.content, false);
			
			this.items[i] = new Item();
			this.items[i].rect = obj.GetComponent<RectTransform>();
			this.items[i].rect.anchoredPosition = calcPosFromIndex(i);
			this.items[i].index = i;
		}

		this.ItemOriginal.gameObject.SetActive(false);
		Reload();
	}
	
	public void Reload()
	{
		if(this.items != null) {
			for(var i = 0; i < this.items.Length; i++) {
				OnChanged(this.items[i].index, items[i].rect.gameObject);
			}
		}
	}

	public int GetIndex(GameObject obj) {
		if(this.items != null) {
			for(var i = 0; i < this.items.Length; i++) {
			if(this.items[i].rect.gameObject == obj)
				return this.items[i].index;
		}
		}

		return -1;
	}

	public void SetScrollToIndex(int index) {
		// Page snapping is switched off while the content moves and the pool is rebound, then
		// switched back on.
		var focus = GetComponent<UI_ScrollPageSnap>();
		
		if(focus != null) {
			focus.enabled = false;
		}
		
		if(this.isHorizontal) {
			// Makes the content x equal to -(padding.left + column × (cell.x + spacing.x)).
			var xPos = calcPosFromIndex(index).x - this.gridLayout.cellSize.x/2.0f;
			scrollRect.content.anchoredPosition = new Vector2(-xPos, scrollRect.content.anchoredPosition.y);
		} else {
			// For row r, this makes the content y equal to padding.top + r × (cell.y + spacing.y)
			// − spacing.y.
			var yPos = calcPosFromIndex(index).y + this.gridLayout.spacing.y + this.gridLayout.cellSize.y/2.0f;
			scrollRect.content.anchoredPosition = new Vector2(scrollRect.content.anchoredPosition.x, -yPos);
		}
		
		if(this.items != null) {
			
			var idx = index;
			
			// Clamps the start so the pool's consecutive indices end at the last item. ItemNum 20,
			// a pool of 6 and index 17 give a start of 14, so the views show 14 to 19.
			if(idx + this.items.Length > this.ItemNum) {
				idx = this.ItemNum - this.items.Length;
			}
			
			for(var i = 0; i < this.items.Length; i++) {
				this.items[i].index = idx + i;
				this.items[i].rect.anchoredPosition = calcPosFromIndex(this.items[i].index);
				this.OnChanged(this.items[i].index, items[i].rect.gameObject);
			}
		}
		
		if(focus != null) {
			focus.enabled = true;
		}
	}
	
	private Vector2 calcPosFromIndex(int index)
	{
		if(this.isHorizontal) {
			return calcPosFromIndexH(index);
		} else {
			return calcPosFromIndexV(index);
		}
	}
	
	private Vector2 calcPosFromIndexH(int index)
	{
		
		var xIndex = index / this.ColNum;
		var yIndex = index % this.ColNum;
		
		var xPos = this.gridLayout.padding.left	 + (this.gridLayout.cellSize.x + this.gridLayout.spacing.x) * xIndex + this.gridLayout.cellSize.x/2.0f;
		var yPos = this.gridLayout.padding.top	 + (this.gridLayout.cellSize.y + this.gridLayout.spacing.y) * yIndex + this.gridLayout.cellSize.y/2.0f;

		return new Vector2(xPos, -yPos);
		
	}
	
	private Vector2 calcPosFromIndexV(int index)
	{
		
		// Vertical grids fill a row first: with ColNum 3, index 7 lands in row 2, column 1. Each
		// result is the cell centre, with y negated because it runs down from the top.
		var xIndex = index % this.ColNum;
		var yIndex = index / this.ColNum;
		
		var xPos = this.gridLayout.padding.left	 + (this.gridLayout.cellSize.x + this.gridLayout.spacing.x) * xIndex + this.gridLayout.cellSize.x/2.0f;
		var yPos = this.gridLayout.padding.top	 + (this.gridLayout.cellSize.y + this.gridLayout.spacing.y) * yIndex + this.gridLayout.cellSize.y/2.0f;
		
		return new Vector2(xPos, -yPos);
	}

	/// <summary>
	/// Casts at the centre of rayTarget's BoxCollider2D on the UI layer. It returns the data index
	/// of the first hit that carries UI_StockListItem, or 1 when there is no rayTarget or no such
	/// hit.
	/// </summary>
	public int GetCurrentIndexForSave(float pos) {
		if(rayTarget != null) {
			var pos2D = rayTarget.GetComponent<BoxCollider2D>().bounds.center;
			var hit2Ds = Physics2D.RaycastAll(pos2D, Vector2.zero , 999999, LayerMask.GetMask("UI"));
			foreach(var hit2D in hit2Ds) {
				if(hit2D.collider.GetComponent<App.UI.UI_StockListItem>()) {
					var index = GetIndex(hit2D.collider.gameObject);
					return index;
				}
			}
		}

		return 1;
	}

	// スクロールの先頭位置から保持すべき先頭インデックスを返す
	private int calcIndexFromPosH(float pos)
	{
		// Content x grows more negative as the content scrolls right, so it is flipped here. The
		// expression reduces to (pos − step) / step × 3. With step 110, content width 1120 and
		// padding 10 on each side, pos 550 gives (440 / 1100) × 10 × 3 = 12, and anything below
		// one step gives 0.
		pos *= -1;
		var wid =	gridLayout.cellSize.x + gridLayout.spacing.x;
		var scrollAreaWid = scrollRect.content.rect.width - gridLayout.padding.left - gridLayout.padding.right;
		var oneWidPercent = scrollAreaWid / wid;
		var index = Mathf.Max((pos - wid) / (scrollAreaWid) * (oneWidPercent) * 3 ,0);
		return Mathf.FloorToInt(index);
	}
	
	void OnTriggerEnter(Collider other) {
		Debug.Log("hello");
	}

	public void OnValueChanged(Vector2 v)
	{
		if(this.items == null) return;
		
		if(isHorizontal) {
			OnValueChangedH(v);
		} else {
			OnValueChangedV(v);
		}
		
	}
	
	public void OnValueChangedH(Vector2 v)
	{
		var head = calcIndexFromPosH(scrollRect.content.anchoredPosition.x);
		
		// A view more than one cell left of the viewport moves a pool length forward, if that
		// index exists. A view at least the viewport width plus one cell to the right moves back.
		// Each check fires at most once per event.
		for(var i = 0; i < items.Length; i++) {
			var xPos = items[i].rect.anchoredPosition.x + scrollRect.content.anchoredPosition.x;
			if(xPos < -gridLayout.cellSize.x && items[i].index + ColNum*RowNum < ItemNum) {
				items[i].index += ColNum*RowNum;
				items[i].rect.anchoredPosition = calcPosFromIndex(items[i].index);
				OnChanged(items[i].index, items[i].rect.gameObject);
			}
			if(xPos >= Width + gridLayout.cellSize.x && items[i].index >= ColNum*RowNum) {
				items[i].index -= ColNum*RowNum;
				items[i].rect.anchoredPosition = calcPosFromIndex(items[i].index);
				OnChanged(items[i].index, items[i].rect.gameObject);
			}
		}
		
	}
	
	public void OnValueChangedV(Vector2 v)
	{
		for(var i = 0; i < items.Length; i++) {
			// A view at least one cell above the top moves a pool length forward if that index
			// exists. With a pool of 8, index 3 becomes 11. A view past the viewport height plus
			// one cell below moves back.
			var yPos = items[i].rect.anchoredPosition.y + scrollRect.content.anchoredPosition.y;
			if(yPos >= gridLayout.cellSize.y && items[i].index + ColNum*RowNum < ItemNum) {
				items[i].index += ColNum*RowNum;
				items[i].rect.anchoredPosition = calcPosFromIndex(items[i].index);
				OnChanged(items[i].index, items[i].rect.gameObject);
			}
			if(yPos < -Height - gridLayout.cellSize.y && items[i].index >= ColNum*RowNum) {
				items[i].index -= ColNum*RowNum;
				items[i].rect.anchoredPosition = calcPosFromIndex(items[i].index);
				OnChanged(items[i].index, items[i].rect.gameObject);
			}
		}
	}
	
	/// <summary>
	/// Rebinds the whole pool as a consecutive run starting at the index calcIndexFromPosH derives
	/// from the content x. The start is clamped the same way as in SetScrollToIndex.
	/// </summary>
	public void OnScrollbarDrag()
	{
		if(this.items != null) {
			var head = calcIndexFromPosH((float)scrollRect.content.anchoredPosition.x);

			if(head + this.items.Length > this.ItemNum) {
				head = this.ItemNum - this.items.Length;
			}
			
			for(var i = 0; i < this.items.Length; i++) {
				this.items[i].index = head + i;
				this.items[i].rect.anchoredPosition = calcPosFromIndex(this.items[i].index);
				this.OnChanged(this.items[i].index, items[i].rect.gameObject);
			}
		}
	}
	
}
