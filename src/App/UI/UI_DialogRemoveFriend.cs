/*
 * Asks whether to remove a friend. The message label's text is a template that is filled with the
 * nickname. Each button closes the dialog before running its own callback, if one is set.
 */
namespace App.UI
{
	using global::System;
    using UnityEngine;
    using UnityEngine.UI;

	/// <summary>
	/// ダイアログ：フレンド解除
	/// </summary>
    public class UI_DialogRemoveFriend : UI_Dialog
    {
		[SerializeField]
		private Text message;

		public Action OnNo { get; set; }
		public Action OnOk { get; set; }

        private void Start()
        {
        }

        private void Update()
        {
        }

		public void SetMessage(string nickname)
		{
			// The label's current text is the template, and after this call it holds the filled-in
			// text.
			message.text = string.Format(message.text, nickname);
		}

		public void OnButtonCancelClick()
		{
			Close();
            if (OnNo != null)
            {
                OnNo();
            }
		}
		
		public void OnButtonRemoveClick()
		{
			Close();
            if (OnOk != null)
            {
                OnOk();
            }
		}
	}
}
