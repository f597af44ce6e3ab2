/*
 * Dialog that shows a how-to-play message for the cleaning scene through the Message property.
 */
using UnityEngine;
using UnityEngine.UI;
using UI = UnityEngine.UI.Image;


namespace App.UI
{
    /// <summary>
    /// お手伝いシーン 遊び方ダイアログ
    /// </summary>
    public class UI_DialogCleaningHowTo : UI_Dialog
    {
        [Header("Private Reference")]
        [SerializeField] Text textMsg;

        /// <summary>
        /// Reads and writes the Text component directly, so the set value is shown at once.
        /// </summary>
        public string Message
        {
            get
            {
                return textMsg.text;
            }
            set
            {
                textMsg.text = value;
            }
        }

        void Start()
        {
        }

        void Update()
        {
        }
    }
}
