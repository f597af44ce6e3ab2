/*
 * Confirms that diamonds were traded for keys. It shows the key count through a UI_KeyStock. OK
 * closes the dialog and then fires OnOk, which UI_DialogKeyFromDia uses to close itself.
 */
using System;
using UnityEngine;

namespace App.UI
{
    public class UI_DialogKeyFromDiaComplete : UI_Dialog
    {
        [Header("Private Reference")]
        [SerializeField] private UI_KeyStock objKeyStock;

        public Action OnOk {get; set;}

        /// <summary>
        /// Key is passed straight through to the key stock display, which keeps the actual value.
        /// </summary>
        public int Key
        {
            get { return objKeyStock.Key; }
            set { objKeyStock.Key = value; }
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
            Debug.Log("カギ交換完了のOK");

            Close();

            if (OnOk != null) {
                OnOk();
            }
        }
    }
}
