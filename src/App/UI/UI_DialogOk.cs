/*
 * Shows a one-button message dialog. Text that is not empty replaces the first child Text at
 * Start. Pressing OK runs OnOk and closes the dialog only when AutoClose is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


namespace App.UI
{
	public class UI_DialogOk : UI_Dialog
	{
        public bool AutoClose = false;


		public Action OnOk { get; set; }

		public string text { get; set; }

		private void Start()
		{
			if(!string.IsNullOrEmpty(text))
			{
				GetComponentInChildren<Text>().text = text;
			}
		}

		private void Update()
		{

		}

		public void OnOkClick()
		{
			Debug.Log("UI_DialogOk::OnOk!");

			if(OnOk != null)
			{
				OnOk();
			}

            if(AutoClose)
            {
                Close();
            }
        }
    }
}
