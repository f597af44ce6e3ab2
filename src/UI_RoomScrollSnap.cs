/*
 * Snaps a horizontal ScrollRect to whole room pages, with one page per user RoomLevel. While no
 * drag is active, Update moves the normalized position 10% of the remaining distance toward
 * nextPos each frame. OnEndDrag picks nextPos as the nearest page, moved one page further after a
 * quick flick.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Cymemex.Framework;

[RequireComponent (typeof (ScrollRect))]
public class UI_RoomScrollSnap : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
	private ScrollRect scrollRect;
	private bool isDrag;
	private float nextPos;

	//　フリック判定に必要
	private float beginDragTime;
	private Vector2 beginDragPos;

	void Start()
	{
		Debug.Log ("UI_RoomScrollSnap:Start");
		isDrag = false;
		scrollRect = GetComponent<ScrollRect>();
		//　初期位置にするため
		this.Invoke(1, () => OnEndDrag (null));
	}

	void Update(){
		if (!isDrag && scrollRect.enabled) {
			scrollRect.horizontalNormalizedPosition = Mathf.Lerp (scrollRect.horizontalNormalizedPosition, nextPos, 0.1f);
		}
	}

	void OnEnable(){
		if (scrollRect != null) {
			nextPos = scrollRect.horizontalNormalizedPosition;
		}
	}

	public void SetNextPos(float pos) {
		nextPos = pos;
	}

	#region IBeginDragHandler Event
	public void OnBeginDrag(PointerEventData eventData)
	{
		isDrag = true;
		beginDragTime = Time.realtimeSinceStartup;
		beginDragPos = eventData.position;
	}
	#endregion

	#region IEndDragHandler Event
	public void OnEndDrag(PointerEventData eventData)
	{
		Debug.Log ("UI_RoomScrollSnap:OnEndDrag");
		isDrag = false;
		float pos = scrollRect.horizontalNormalizedPosition;
		var maxLevel = Core.I.App.user.RoomLevel -1;
		// With RoomLevel 3, maxLevel is 2, and a position of 0.6 gives 1.2, which rounds to page
		// 1. A drag ending within 0.5 s that moved right steps back to page 0, giving nextPos 0;
		// one that moved left steps on to page 2, giving 1.
		int snapPos = Mathf.RoundToInt (pos * maxLevel);


		if (eventData != null && maxLevel > 0 && Time.realtimeSinceStartup - beginDragTime < 0.5f)
		{
			if ((eventData.position - beginDragPos).x > 0)
			{
				snapPos --;
			}
			else
			{				
				snapPos ++;
			}
		}

		Debug.Log (pos + "/" + maxLevel + "/" + pos * maxLevel);
		Debug.Log ((float)snapPos / (float)maxLevel);

		// With maxLevel 0 there is a single page and the target is 0; Clamp01 bounds overshoot
		// from a flick at either end, e.g. page 3 of 2 gives 1.
		nextPos = maxLevel > 0 ? Mathf.Clamp01 ((float)snapPos / (float)maxLevel) : 0f;
	}
	#endregion
}
