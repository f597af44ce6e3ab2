/*
 * Gives a Toggle a press animation. Pointer down on an interactable toggle that is off plays a
 * sound and the down tween, and leaving or releasing plays the up tween. onDown marks a press in
 * progress and onEnter whether the pointer is still over the control, so dragging out and back in
 * restarts the down tween. Push fakes a tap from code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Cymemex.Library;
using Cymemex.Framework;

namespace App.UI
{
	[RequireComponent(typeof (Toggle))]
	public class UI_ToggleTween :  MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler
	{
		public AppMain.Se seId = AppMain.Se.ButtonTap;
		public DoTweenControllerSetting buttonDownTweenSetting;
		public DoTweenControllerSetting buttonUpTweenSetting;


		private DoTweenControllerEx buttonDown;
		private DoTweenControllerEx buttonUp;

		private Toggle toggle;

		private bool onDown;
		private bool onEnter;

		void Awake()
		{
			// The tween controllers are created in Awake, before any pointer event can use them,
			// and each is configured from its inspector setting.
			buttonDown = gameObject.AddComponent<DoTweenControllerEx>();
			buttonDown.Init(buttonDownTweenSetting);

			buttonUp = gameObject.AddComponent<DoTweenControllerEx>();
			buttonUp.Init(buttonUpTweenSetting);
		}
		// Use this for initialization
		void Start ()
		{
			toggle = GetComponent<Toggle>();
		}
		
		// Update is called once per frame
		void Update ()
		{
			
		}

		void OnEnable()
		{
			transform.localScale = Vector3.one;
		}

		public void Push(Action animeComplete)
		{
			StartCoroutine(PushProc(animeComplete));
		}

		/// <summary>
		/// Simulates a tap with null event data: down, a 0.2 s hold, up, then 0.1 s more, so the
		/// callback runs about 0.3 s after Push.
		/// </summary>
		private IEnumerator PushProc(Action animeComplete)
		{
			OnPointerDown(null);
			yield return new WaitForSeconds(0.2f);
			OnPointerUp(null);
			yield return new WaitForSeconds(0.1f);

			if (animeComplete != null)
			{
				animeComplete();
			}
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			// Pressing a toggle that is already on plays nothing and leaves onDown false, so the
			// following exit plays no tween.
			if (toggle.interactable && !toggle.isOn)
			{
				Core.I.App.PlaySe(seId);
				onDown = true;
				onEnter = true;
				if (buttonDown != null)
				{
					buttonDown.Restart();
				}
			}
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			if (onDown)
			{
				if (!onEnter)
				{
					if (buttonDown != null)
					{
						buttonDown.Restart();
					}

					onEnter = true;
				}
			}
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			if (onDown)
			{
				if (buttonDown != null) {
					buttonDown.Pause ();
				}

				if (buttonUp != null)
				{
					buttonUp.Restart();
				}
			}

			onEnter = false;
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			// The up tween plays here only if the pointer is still over the control; after an exit
			// it has already played there.
			if (onEnter)
			{
				if (buttonDown != null)
				{
					buttonDown.Pause();
				}

				if (buttonUp != null)
				{
					buttonUp.Restart();
				}
			}

			onDown = false;
		}
	}	
}
