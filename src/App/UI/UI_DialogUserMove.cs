/*
 * Dialog for entering a user ID and password. Pressing Yes passes the dialog to OnYes, which reads
 * both values from the input fields.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Cymemex.Framework;
using Cymemex.Framework.UI;
using Cymemex.Framework.Entity;

namespace App.UI
{
    public class UI_DialogUserMove : App.UI.UI_Dialog
    {
        [Header("Private Reference")]
        [SerializeField]
        private InputField inputUserId;
        [SerializeField]
        private InputField inputPassword;

        public Action<UI_DialogUserMove> OnYes { get; set; }

        /// <summary>
        /// Read-only, so callers cannot prefill the fields from code, unlike the backup dialog.
        /// </summary>
        public string UserId
        {
            get
            {
                return inputUserId.text;
            }
        }

        public string Password
        {
            get
            {
                return inputPassword.text;
            }
        }

        // はいボタン押下
        public void OnButtonYesClick()
        {
            if (OnYes != null)
            {
                // The handler gets this dialog and reads UserId and Password from it.
                OnYes(this);
            }
        }
    }
}
