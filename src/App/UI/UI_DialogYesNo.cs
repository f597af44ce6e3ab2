/*
 * Yes/No dialog. Start copies text into the first child Text when it is not empty. Each click
 * handler runs its optional callback, then closes the dialog if AutoClose is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace App.UI
{
	public class UI_DialogYesNo : UI_Dialog
	{
		public bool AutoClose;

		public Action OnYes
		{
			get;
			set;
		}

		public Action OnNo
		{
			get;
			set;
		}

		public string text
		{
			get;
			set;
		}

		// Use this for initialization
		void Start()
		{
			if (!string.IsNullOrEmpty(text))
			{
				GetComponentInChildren<Text>().text = text;
			}
		}

		// Update is called once per frame
		void Update()
		{
		}

		public void OnYesClick()
		{
			Debug.Log("UI_DialogYesNo::OnYes!");
			// The callback runs before Close, so it still sees the dialog open; with AutoClose
			// false the caller has to close the dialog.
			if (OnYes != null)
			{
				OnYes();
			}
			if (AutoClose)
			{
				Close();
			}
		}

		public void OnNoClick()
		{
			Debug.Log("UI_DialogYesNo::OnNo!");
			if (OnNo != null)
			{
				OnNo();
			}
			if (AutoClose)
			{
				Close();
			}
		}
	}
}
