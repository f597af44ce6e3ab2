/*
 * Gives a button a press effect from two tween controllers built at Awake from serialized
 * settings, and plays a sound on each interactable press. It tracks presses and drags with onDown
 * and onEnter. Down restarts the down tween. Leaving or releasing over the button pauses the down
 * tween and restarts the up tween. Push fakes a tap from code: it calls the down handler, waits
 * 0.2 s, calls the up handler, waits 0.1 s, then runs the callback.
 */
using System;
using System.Collections;
using Cymemex.Framework;
using Cymemex.Library;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace App.UI
{
	[RequireComponent (typeof(Button))]
	public class UI_ButtonTween : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler
	{
		public DoTweenControllerSetting buttonDownTweenSetting;

		public DoTweenControllerSetting buttonUpTweenSetting;

		private DoTweenControllerEx buttonDown;

		private DoTweenControllerEx buttonUp;

		private Button button;

		private bool onDown;

		private bool onEnter;

		public AppMain.Se seId = AppMain.Se.ButtonTap;

		void Awake ()
		{
			// Both controllers are added to this same GameObject during Awake, so they exist
			// before any pointer event reaches the handlers.
			this.buttonDown = this.gameObject.AddComponent<DoTweenControllerEx> ();
			this.buttonDown.Init (this.buttonDownTweenSetting);
			this.buttonUp = this.gameObject.AddComponent<DoTweenControllerEx> ();
			this.buttonUp.Init (this.buttonUpTweenSetting);
		}

		// Use this for initialization
		void Start ()
		{
			this.button = base.GetComponent<Button> ();
		}
	
		// Update is called once per frame
		void Update ()
		{
		}

		void OnEnable ()
		{
			// 初回はONDOWNEvent通らないので強制的にScaleを小さくしとく
			this.transform.localScale = Vector3.one;
		}

		#region IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler

		public void Push (Action animeComplete)
		{
			// Runs as a coroutine on this component, so the callback is lost if the object is
			// disabled or destroyed before the 0.3 s have passed.
			this.StartCoroutine (this.PushProc (animeComplete));
		}

		IEnumerator PushProc (Action animeComplete)
		{
			// Passing null works because none of the handlers read eventData.
			this.OnPointerDown (null);
			yield return new WaitForSeconds (0.2f);
			// The up tween plays here only if the down call set onEnter, which needs an
			// interactable button; the callback runs either way.
			this.OnPointerUp (null);
			yield return new WaitForSeconds (0.1f);
			if (animeComplete != null) {
				animeComplete ();
			}
		}

		public void OnPointerDown (PointerEventData eventData)
		{
			if (this.button.interactable) {
				// The sound plays only for an interactable press, before the tween starts.
				Core.I.App.PlaySe (this.seId);
				this.onDown = true;
				this.onEnter = true;
				if (this.buttonDown != null) {
					this.buttonDown.Restart ();
				}
			}
		}

		public void OnPointerEnter (PointerEventData eventData)
		{
			if (this.onDown && !this.onEnter) {
				if (this.buttonDown != null) {
					this.buttonDown.Restart ();
				}
				this.onEnter = true;
			}
		}

		public void OnPointerExit (PointerEventData eventData)
		{
			if (this.onDown) {
				if (this.buttonDown != null) {
					// The down tween is paused so it does not keep running while the up tween
					// restarts.
					this.buttonDown.Pause ();
				}
				if (this.buttonUp != null) {
					this.buttonUp.Restart ();
				}
			}
			this.onEnter = false;
		}

		public void OnPointerUp (PointerEventData eventData)
		{
			if (this.onEnter) {
				if (this.buttonDown != null) {
					this.buttonDown.Pause ();
				}
				if (this.buttonUp != null) {
					this.buttonUp.Restart ();
				}
			}
			this.onDown = false;
		}

		#endregion
	}
}
