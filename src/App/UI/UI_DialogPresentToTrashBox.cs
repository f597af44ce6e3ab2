using UnityEngine;

namespace App.UI
{
    public class UI_DialogPresentToTrashBox : UI_Dialog
    {
        public global::System.Action OnTrashBox { get; set; }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>OnTrashBox押すボタン</summary>
        public void OnButtonTrashBoxClick()
        {
            // Does not close itself; the OnTrashBox handler decides what happens next.
            Debug.Log("ゴミ箱行き");

            if (OnTrashBox != null)
            {
                OnTrashBox();
            }
        }
    }
}
