/*
 * Holds the parts of a window frame (body, title, OK/Yes/No buttons and their labels) and its open
 * and close tween settings. Awake hides all three buttons, so UI_WindowController shows only the
 * ones it wires up.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Cymemex.Library;

namespace App.UI
{
	public class UI_Window : MonoBehaviour
	{
		public GameObject window;
		public GameObject title;
		public Button buttonOk;
		public Button buttonYes;
		public Button buttonNo;
		public Image buttonOkLabelImage;
		public Image buttonYesLabelImage;
		public Text buttonYesLabelText;
		public Image buttonNoLabelImage;
		public Text buttonNoLabelText;

		public DoTweenControllerSetting openTweenSetting;
		public DoTweenControllerSetting closeTweenSetting;
		
		public Type type
		{
			get;
			private set;
		}
		
		void Awake()
		{
			buttonOk.gameObject.SetActive(false);
			buttonYes.gameObject.SetActive(false);
			buttonNo.gameObject.SetActive(false);
		}
		
		void Start()
		{
		}
		
		void Update()
		{
		}
	}
}
