/*
 * Confirms opening a trashed present for diamonds. The dialog shows a character image and the
 * price. OK checks the user's diamond balance: too few opens a shortage dialog, and enough closes
 * this dialog and runs OnOk.
 */
using UnityEngine;
using UnityEngine.UI;
using Cymemex.Framework;
using CharaAttr = AppMain.CharaAttr;

namespace App.UI
{
    public class UI_DialogTrashBoxConfirm : UI_Dialog
    {
        // 押してほしいボタン
        public global::System.Action OnOk { get; set; }

        [UnityEngine.HeaderAttribute("Private Reference")]
        [SerializeField]
        private UI_DialogDiaLack DialogDiaLack;

        [SerializeField]
        private Image imageChara = null;

        [SerializeField]
        private Sprite[] spritesChara = null;

        [SerializeField]
        private Text textDia = null;

        // MEMO: プロパティを作ると何故か迷子になる

        public CharaAttr CharaAttr
        {
            set
            {
                // The first matching flag wins, in the order Kuma, Kokuma, Tori; for example,
                // Kokuma plus Tori gives 1. No flag leaves the image unchanged.
                var index = -1;
                if ((value & CharaAttr.Kuma) > 0) index = 0;
                else if ((value & CharaAttr.Kokuma) > 0) index = 1;
                else if ((value & CharaAttr.Tori) > 0) index = 2;

                if (index >= 0 && index < spritesChara.Length) imageChara.sprite = spritesChara[index];
            }
        }

        private int _dia;

        public int Dia
        {
            get { return _dia; }
            set
            {
                _dia = value;
                // The existing text is the template; after the first set replaces "{0}", later
                // values do not show.
                textDia.text = string.Format(textDia.text, value);
            }
        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>押してボタン</summary>
        public void OnButtonOkClick()
        {
            Debug.Log("開封する");

            // The check compares the balance with the price that was set through Dia; nothing is
            // deducted in this class.
            if (Core.I.App.user.Dia < Dia)
            {
                Debug.Log("ダイヤ不足");
                var dlgDiaLack = this.OpenDialog<UI_DialogDiaLack>(DialogDiaLack);
                // Dismissing the shortage dialog with No also closes this confirmation.
                dlgDiaLack.OnNo = () => { Close(); };
            }
            else
            {
                Debug.Log("ダイヤ消費、プレゼント開封");
                // Closes before OnOk runs, and only when the balance covers the price.
                Close();

                if (OnOk != null)
                {
                    OnOk();
                }
            }            
        }
    }
}
