/*
 * Lets a tutorial wait on the player: WaitClick yields until a tap on the cursor or the fifth
 * stroke sets isClick.
 */
namespace App.UI {
	using UnityEngine;
	using UnityEngine.EventSystems;

	public class UI_TutorialCursor : MonoBehaviour, IPointerClickHandler {
		/// <summary>
		/// [Private Reference]撫でる
		/// </summary>
		[Header("Private Reference")]
		[SerializeField]
		private StrokeController strokeController;

		public global::System.Action OnClick { get; set; }
		public global::System.Action OnStroking { get; set; }

		public StrokeController StrokeController {
			get {
				return this.strokeController;
			}
		}

		void Awake() {
		}

		bool isClick;
		public global::System.Collections.IEnumerator WaitClick() {
			isClick = false;
			yield return new WaitWhile(() => {return !isClick;});
		}

		public void OnPointerClick(PointerEventData eventData) {
			// Taps are ignored while the stroke controller is enabled, so only strokes can end the
			// wait.
			if(this.StrokeController.enabled) {
				return;
			}
			OnClick?.Invoke();
			isClick = true;
		}

		public void OnStroke() {
			// Counts below 5 raise OnStroking, exactly 5 ends the wait, and higher counts do
			// nothing.
			if( strokeController.strokeCount < 5 ) {
				Debug.Log("撫でる！！");
				OnStroking?.Invoke();
			}else if( strokeController.strokeCount == 5 ) {
				isClick = true;
			}
		}
	}
}
