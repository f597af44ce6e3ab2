/*
 * Snaps a horizontal ScrollRect to whole pages. When a drag ends it rounds the position to the
 * nearest page and moves one page further for a quick flick. While no drag is active, Update eases
 * the scroll toward that target. The page count comes from UI_ScrollExt when it is present,
 * otherwise from the active children. Subscribers get each snap through an observable.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx;

[RequireComponent (typeof(ScrollRect))]
public class UI_ScrollPageSnap : MonoBehaviour,IBeginDragHandler,IEndDragHandler
{
	
		private ScrollRect scrollRect;
		private UI_ScrollExt scrollExt;
		private bool isDrag;
		private float nextPos;
		private float beginDragTime;
		private Vector2 beginDragPos;
		/// <summary>
		/// Number of gaps between pages, which is items minus one, so page i sits at normalized
		/// position i / contentsNum.
		/// </summary>
		private int contentsNum;
		private Vector2 endDragPos;
		private int lastIndex = -1;

		private Subject<UI_ScrollPageSnap> snapSubject;

		private void Start ()
		{
				Debug.Log ("UI_ScrollOpt:Start");
				isDrag = false;
				scrollRect = GetComponent<ScrollRect> ();
				scrollExt = GetComponent<UI_ScrollExt>();
				nextPos = scrollRect.horizontalNormalizedPosition;
		}

		void Update ()
		{
				
				if (!isDrag && scrollRect.enabled == true) {
						// Moves 10% of the remaining distance each frame, so the snap slows as it
						// nears the target.
						scrollRect.horizontalNormalizedPosition = Mathf.Lerp (scrollRect.horizontalNormalizedPosition, nextPos, 0.1f);
				}
				
		}

		private void OnEnable ()
		{
				// scrollRect is set only in Start, after the first OnEnable. On re-enable the
				// target is reset to the current position so the view does not spring back to an
				// old page.
				if (scrollRect != null) {
						contentsNum = GetContentsNum ();
						nextPos = scrollRect.horizontalNormalizedPosition;
				}
		}

		public void OnBeginDrag (PointerEventData eventData)
		{
				isDrag = true;
				beginDragTime = Time.realtimeSinceStartup;
				beginDragPos = eventData.position;
		}

		public int GetIndex ()
		{
				// The small epsilon stops a product just below a whole number from flooring to the
				// previous page. A negative result, as when there are no items, becomes 0.
				int idx = Mathf.FloorToInt (nextPos * contentsNum + 0.000001f);
				if (idx >= 0) {
						return idx;
				} else {
						return 0;
				}
		}

		private int GetContentsNum ()
		{
				int count = 0;
				if (scrollExt != null) {
						count = scrollExt.ItemNum;
				} else {
						foreach (Transform child in scrollRect.content) {
								if (child.gameObject.activeSelf) {
										count++;
								}
						}
				}
				count--;
				return count;
		}

		public void OnEndDrag (PointerEventData eventData)
		{
				isDrag = false;
				endDragPos = eventData.position;

				//スクロールの長さで地点を丸める
				float currentPos = scrollRect.horizontalNormalizedPosition;
				contentsNum = GetContentsNum ();
				int Offset = Mathf.RoundToInt (currentPos * contentsNum);

				// A drag shorter than 0.5 s counts as a flick: dragging right goes back a page and
				// dragging left goes forward. Example: 5 items give contentsNum 4; position 0.3
				// rounds to page 1, and a quick left flick makes it page 2, so the target is 0.5.
				if (contentsNum > 0 && Time.realtimeSinceStartup - beginDragTime < 0.5f) {
						//早送りだったら何ページ分進めるか調整
						if ((eventData.position - beginDragPos).x > 0) {
								Offset -= 1;
						} else {
								Offset += 1;
						}
				}

				lastIndex = Offset;

				Debug.Log (currentPos + "/" + contentsNum + "/" + (currentPos * contentsNum));
				Debug.Log ((float)Offset / contentsNum);
				// With one item or none there is no gap to divide by, so the target is 0.
				nextPos = contentsNum > 0 ? Mathf.Clamp01 ((float)Offset / contentsNum) : 0f;
				if (snapSubject != null) {
						snapSubject.OnNext (this);
				}
		}

		public IObservable<UI_ScrollPageSnap> OnEndDragAsObsv ()
		{
				// Created on the first call. Until then OnEndDrag publishes nothing.
				return snapSubject ?? (snapSubject = new Subject<UI_ScrollPageSnap> () );
		}

		public bool isMove {
				get {
						// True only within 0.5 s of the last drag start, when no drag is active,
						// and when the rounded page differs from lastIndex, whatever the drag
						// direction.
						if (Time.realtimeSinceStartup - beginDragTime < 0.5f && !isDrag) {
								float currentPos = scrollRect.horizontalNormalizedPosition;
								contentsNum = GetContentsNum ();
								int endCurrentPos = Mathf.RoundToInt (currentPos * contentsNum);
								if (lastIndex == endCurrentPos) {
								} else {
										//  現在-開始(^^)
										Vector2 newPos = endDragPos - beginDragPos;
										if (newPos.x > 0) {
												return true;
										} else if ((endDragPos - beginDragPos).x <= 0) {//0＝動かなかったけど?
												return true;
										}
								}
						}
						return false;
				}
		}
}
