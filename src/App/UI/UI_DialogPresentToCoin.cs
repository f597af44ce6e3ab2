/*
 * Confirms that a present was turned into coins: the name and coin amount are written into the
 * dialog's texts, and the OK button closes the dialog before running the caller's OnOk.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App.UI
{
    public class UI_DialogPresentToCoin : UI_Dialog
    {
        /// <summary>押してほしいボタン</summary>
        public global::System.Action OnOk { get; set; }

        [UnityEngine.HeaderAttribute("Private Reference")]
        [SerializeField]
        private Text textName = null;

        [SerializeField]
        private Text textCoin = null;

        // MEMO: プロパティを作ると何故か迷子になる

        /// <summary>名前</summary>
        public string Name
        {
            get { return textName.text; }
            set { textName.text = value; }
        }

        private int _coin;
        public int Coin
        {
            get { return _coin; }
            set
            {
                _coin = value;
                // The current text serves as the format template, so the first set turns "{0}"
                // into the amount. A later set only changes the text if a placeholder is still
                // there.
                textCoin.text = string.Format(textCoin.text, value);
            }
        }

        // Use this for initialization
        void Start()
        {
            // The name object is deactivated and reactivated in the same frame, which makes Unity
            // run its disable and enable handlers.
            textName.gameObject.SetActive(false);
            textName.gameObject.SetActive(true);
        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>押してボタン</summary>
        public void OnButtonOkClick()
        {
            Debug.Log("プレゼントコイン変換のOK");
            // The dialog closes before OnOk runs, so a callback that opens another dialog does so
            // after this one is closed.
            Close();

            if (OnOk != null)
            {
                OnOk();
            }
        }
    }
}
