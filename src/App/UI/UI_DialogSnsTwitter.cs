/*
 * Dialog for writing a Twitter post. Pressing Yes passes the dialog to OnYes, which reads Message
 * and can set ErrorMessage. A nonempty error shows the error text object itself and an empty one
 * hides it. Start clears the error when the dialog opens.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Cymemex.Framework.UI;
using Cymemex.Framework;
using Cymemex.Framework.Entity;

namespace App.UI
{
    public class UI_DialogSnsTwitter : App.UI.UI_Dialog
    {
        [Header("Private Reference")]
        [SerializeField]
        private InputField inputField;
        [SerializeField]
        private Text textErrMsg;

        public Action<UI_DialogSnsTwitter> OnYes { get; set; }

        public string Message
        {
            set
            {
                inputField.text = value;
            }
            get
            {
                return inputField.text;
            }
        }

        public string ErrorMessage
        {
            set
            {
                textErrMsg.text = value;
                // A null value throws here. Unlike the nickname dialog, this toggles the text
                // object itself, not its parent.
                if (value.Length > 0)
                {
                    textErrMsg.gameObject.SetActive(true);
                }
                else
                {
                    textErrMsg.gameObject.SetActive(false);
                }
            }
            get
            {
                return textErrMsg.text;
            }
        }

        // Use this for initialization
        void Start()
        {
            ErrorMessage = string.Empty;
        }

        // Update is called once per frame
        void Update()
        {
        }

        // はいボタン押下
        public void OnButtonYesClick()
        {
            Debug.Log("Twitter投稿 " + inputField.text);
            if (OnYes != null)
            {
                // The handler gets the dialog, so it can read Message and show an error.
                OnYes(this);
            }
        }
    }
}
