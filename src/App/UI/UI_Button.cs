/*
 * Plays press and release tweens on a Button as the pointer goes down, leaves, comes back and goes
 * up. onDown records a press that began while the button was interactable. onEnter records whether
 * the pointer is over the button during that press. Together they let the down tween replay when
 * the pointer comes back, and the up tween play once on exit or release.
 */
using Cymemex.Library;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace App.UI
{
	[RequireComponent (typeof(Button))]
	public class UI_Button : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler
	{
		public DoTweenController buttonDown;

		public DoTweenController buttonUp;

		private Button button;

		private bool onDown;

		private bool onEnter;

		// Use this for initialization
		void Start ()
		{
			// The pointer handlers read this cached Button, so they rely on Start having run
			// first.
			this.button = base.GetComponent<Button> ();
		}
	
		// Update is called once per frame
		void Update ()
		{
		}

		/// <summary>
		/// OnEnable runs on every enable, not only the first, so a button disabled in the middle of
		/// a press also comes back at scale one.
		/// </summary>
		void OnEnable ()
		{
			// 初回はONDOWNEvent通らないので強制的にScaleを小さくしとく
			this.transform.localScale = Vector3.one;
		}

		#region IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler

		public void OnPointerDown (PointerEventData eventData)
		{
			if (this.button.interactable) {
				this.onDown = true;
				this.onEnter = true;
				if (this.buttonDown != null) {
					this.buttonDown.Play ();
				}
			}
		}

		public void OnPointerEnter (PointerEventData eventData)
		{
			if (this.onDown && !this.onEnter) {
				if (this.buttonDown != null) {
					this.buttonDown.Play ();
				}
				this.onEnter = true;
			}
		}

		public void OnPointerExit (PointerEventData eventData)
		{
			if (this.onDown) {
				if (this.buttonUp != null) {
					this.buttonUp.Play ();
				}
			}
			// onEnter is cleared even with no press active, so a later enter during a press plays
			// the down tween again.
			this.onEnter = false;
		}

		public void OnPointerUp (PointerEventData eventData)
		{
			// If the pointer already left, the exit handler played the up tween, so it is not
			// played again here; onDown is cleared in both cases.
			if (this.onEnter) {
				if (this.buttonUp != null) {
					this.buttonUp.Play ();
				}
			}
			this.onDown = false;
		}

		#endregion
	}
}
