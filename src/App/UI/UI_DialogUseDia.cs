/*
 * Confirms spending a dia amount. Setting Dia fills the label. The OK button either opens the
 * dia-shortage dialog or closes the dialog and runs OnOk.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Cymemex.Framework;

namespace App.UI
{
    public class UI_DialogUseDia : UI_Dialog
    {
        [Header("Private Reference")]
        [SerializeField] private UI_DialogDiaLack DialogDiaLack;
        [SerializeField] private Text textDia;
        private int _dia;
        public Action OnOk { get; set; }
        public int Dia
        {
            get { return _dia; }
            set
            {
                _dia = value;
                // Uses the label's current text as the template, so only the first set replaces
                // its placeholder.
                textDia.text = string.Format(textDia.text, value);
            }
        }

        void Start()
        {

        }

        void Update()
        {

        }
        //	「OK」ボタンを押した時
        public void OnButtonYesClick()
        {
            Debug.Log("時間短縮");
            // Strictly less, so an equal balance is enough; for example, 10 dia against a cost of
            // 10 proceeds. This dialog does not deduct dia itself.
            if (SingletonMonoBehaviour<Core>.I.App.user.Dia < Dia)
            {
                Debug.Log("ダイヤ不足");
                //	足りない時アラート表示
                var dialog = this.OpenDialog<UI_DialogDiaLack>(DialogDiaLack);
                // Choosing No on the shortage dialog also closes this dialog.
                dialog.OnNo = () =>
                {
                    Close();
                };
                return;
            }
            else
            {
                Debug.Log("ダイヤ足りてる" + SingletonMonoBehaviour<Core>.I.App.user.Dia + "/" + Dia);
                Close();
                if (OnOk != null)
                {
                    OnOk();
                }
            }
        }
    }
}
