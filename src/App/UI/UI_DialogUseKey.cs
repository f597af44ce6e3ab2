/*
 * Asks whether to use a key and shows the current key stock. Yes goes ahead only if the user holds
 * at least one key; otherwise a key-shortage dialog opens. No closes the dialog and then runs
 * OnNo.
 */
using UnityEngine;
using Cymemex.Framework;

namespace App.UI
{
    public class UI_DialogUseKey : UI_Dialog
    {
        public global::System.Action OnNo { get; set; }
        public global::System.Action OnYes { get; set; }

        [UnityEngine.HeaderAttribute("Private Reference")]
        [SerializeField]
        private UI_DialogKeyLack DialogKeyLack;

        [SerializeField]
        private UI_KeyStock objKeyStock = null;

        // MEMO: プロパティを作ると何故か迷子になる

        public int Key
        {
            // Reads and writes the stock component's value, so setting Key updates what is
            // displayed.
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

        /// <summary>OnNo押すボタン</summary>
        public void OnButtonNoClick()
        {
            Close();

            if (OnNo != null)
            {
                OnNo();
            }
        }

        /// <summary>OnYes押すボタン</summary>
        public void OnButtonYesClick()
        {
            // One key is enough to continue; this class does not subtract any keys.
            if (Core.I.App.user.Key > 0)
            {
                Debug.Log("カギが足りる");
                Close();

                if (OnYes != null)
                {
                    OnYes();
                }
            }
            else
            {
                Debug.Log("カギが足りない");
                var dlg = this.OpenDialog<UI_DialogKeyLack>(DialogKeyLack);
                // After the shortage dialog's OK, the displayed count is refreshed from the user's
                // current key total, and this dialog stays open.
                dlg.OnOk = () => { Key = Core.I.App.user.Key; };
            }
        }
    }
}
