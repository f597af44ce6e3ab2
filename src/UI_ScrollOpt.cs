/*
 * Shows or hides the next and previous arrow objects from the horizontal position of the attached
 * ScrollRect, and can jump the scroll to a given child.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof(ScrollRect))]
public class UI_ScrollOpt : MonoBehaviour
{
		public GameObject nextCursor;
		public GameObject prevCursor;

		private ScrollRect scrollRect;
		/// <summary>
		/// Viewport size, read once in Start.
		/// </summary>
		private Rect rect;

		[SerializeField]
		private bool
		usePercent = true;

		[SerializeField]
		private float
		minOffset = 0.025f;

		[SerializeField]
		private float
		maxOffset = 0.975f;

		private void Start ()
		{
				Debug.Log ("UI_ScrollOpt:Start");
				scrollRect = GetComponent<ScrollRect> ();
				scrollRect.onValueChanged.AddListener (OnValueChanged);
				rect = GetComponent<RectTransform> ().rect;
				// The first check is deferred through Invoke, with the position given as zero,
				// which is the start.
				this.Invoke (1, () => {
						OnValueChanged (Vector2.zero);
				});
		}

		private void OnEnable ()
		{
				// scrollRect is still null on the first enable, which comes before Start. On later
				// enables the check runs again with the current position.
				if (scrollRect != null) {
						this.Invoke (1, () => {
								OnValueChanged (new Vector2 (scrollRect.horizontalNormalizedPosition, scrollRect.verticalNormalizedPosition));
						});
				}
		}

		public void OnValueChanged (Vector2 v)
		{
				float x = v.x;
				// In pixel mode x is how far the content has moved left, and the end test compares
				// it with the content width minus 640 and maxOffset.
				if (!usePercent) {
						x = -scrollRect.content.anchoredPosition.x;
				}

				// Content no wider than the viewport hides both arrows.
				if (rect.width >= scrollRect.content.rect.width) {
						prevCursor.SetActive (false);
						nextCursor.SetActive (false);
				} else if (x <= minOffset) {
						nextCursor.SetActive (true);
						prevCursor.SetActive (false);
				} else if (x >= maxOffset && usePercent) {
						nextCursor.SetActive (false);
						prevCursor.SetActive (true);
				} else if (x >= (scrollRect.content.rect.width - 640f - maxOffset) && !usePercent) {
						nextCursor.SetActive (false);
						prevCursor.SetActive (true);
				} else {
						nextCursor.SetActive (true);
						prevCursor.SetActive (true);
				}

		}

		public void ScrollHorizontal (RectTransform pos)
		{
				

				var parentRt = this.scrollRect.GetComponent<RectTransform> ();

				float width;

				width = scrollRect.content.sizeDelta.x - parentRt.rect.width;

				// Example: content 2000 wide, viewport 640 and a child at x 1000 give (1000 - 320)
				// / 1360 = 0.5. The result is then clamped to 0..1.
				var newPos = (pos.anchoredPosition.x - parentRt.rect.width / 2f) / width;

				newPos = Mathf.Clamp (newPos, 0, 1f);

				scrollRect.horizontalNormalizedPosition = newPos;
		}
}
