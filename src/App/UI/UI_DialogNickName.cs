/*
 * Nickname entry dialog. Pressing Yes hands the dialog itself to OnYes, which reads Nickname and
 * can report a problem by setting ErrorMessage. A nonempty message shows the error line's parent
 * object and an empty one hides it. Start clears it, so the dialog opens with no error shown.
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
    public class UI_DialogNickName : App.UI.UI_Dialog
    {
        [Header("Private Reference")]
        [SerializeField]
        private InputField inputField;
        [SerializeField]
        private Text textErrMsg;

        public Action<UI_DialogNickName> OnYes { get; set; }

        public string Nickname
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
                // A null value throws here. Only the empty string hides the error.
                if (value.Length > 0)
                {
                    // Toggles the parent, so any frame around the error text shows and hides with
                    // it.
                    textErrMsg.transform.parent.gameObject.SetActive(true);
                }
                else
                {
                    textErrMsg.transform.parent.gameObject.SetActive(false);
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
            Debug.Log("ニックネーム変更 " + inputField.text);
            if (OnYes != null)
            {
                // Passes the dialog itself, so the handler can read Nickname and set ErrorMessage
                // before deciding whether to close it.
                OnYes(this);
            }
        }
    }
}
