using UnityEngine;

namespace App.UI
{
    public class UI_DialogPresentToKeepBox : UI_Dialog
    {
        public global::System.Action OnKeepBox { get; set; }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>OnKeepBox押すボタン</summary>
        public void OnButtonKeepBoxClick()
        {
            // Does not close itself; the OnKeepBox handler decides what happens next.
            Debug.Log("保留箱行き");

            if (OnKeepBox != null)
            {
                OnKeepBox();
            }
        }
    }
}
