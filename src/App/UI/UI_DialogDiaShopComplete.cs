/*
 * Confirms a completed diamond purchase. It shows a thumbnail and a message that has the diamond
 * count filled in. Its OK button closes the dialog and then fires OnOk.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace App.UI
{
    public class UI_DialogDiaShopComplete : UI_Dialog
    {
        [Header("Private Reference")]
        [SerializeField] private Image imageThumb;
        [SerializeField] private Text textMsg;

        public Action OnOk {get; set;}

        public Image Thumb
        {
            get { return imageThumb; }
            set { imageThumb = value; }
        }

        private int _dia = 0;
        public int Dia
        {
            get { return _dia; }
            // The label's current text serves as the format template and is overwritten by the
            // result. A template with {0} and a value of 100 becomes the text with 100 in place of
            // {0}.
            set { _dia = value; textMsg.text = string.Format(textMsg.text, value); }
        }

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }

        public void OnButtonOkClick()
        {
            Debug.Log("ダイア購入完了のOK");

            // This dialog closes before OnOk runs.
            Close();

            if (OnOk != null) {
                OnOk();
            }
        }
    }
}
