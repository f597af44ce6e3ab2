/*
 * Asks the user to confirm spending a dia amount on a pack, with packProductId exposed for the
 * caller. Setting Dia fills the label. The yes button compares Dia with the user's dia balance and
 * opens the dia-shortage dialog when the balance is lower. No closes the dialog and runs OnNo.
 */
using UnityEngine;
using UnityEngine.UI;
using App.Entity;
using UniRx;
using System;
using Cymemex.Framework;

namespace App.UI
{
    public class UI_DialogPackShopConfirm2 : UI_Dialog
    {
        [Header("Private Reference")]
        [SerializeField] private UI_DialogDiaLack DialogDiaLack;
        [SerializeField] private UI_DialogOk DialogPackShopComplete;
        [SerializeField] private Text textDia;
        private int _dia;
        public Action OnNo { get; set; }
        public Action OnOk { get; set; }

        public int packProductId { get; set; }
        public int Dia
        {
            get { return _dia; }
            set
            {
                _dia = value;
                // The current label text is the format template, so it must hold a {0}
                // placeholder. After the first set the placeholder is replaced, and later sets
                // leave the text unchanged.
                textDia.text = string.Format(textDia.text, value);
            }
        }

        void Start()
        {

        }

        void Update()
        {

        }

        public void OnButtonNoClick()
        {
            Close();
            if (OnNo != null)
            {
                OnNo();
            }
        }

        public void OnButtonYesClick()
        {
            if (SingletonMonoBehaviour<Core>.I.App.user.Dia < Dia)
            {
                //  足りない時アラート表示
                var dialog = this.OpenDialog<UI_DialogDiaLack>(DialogDiaLack);
                // Choosing No on the shortage dialog also closes this confirm dialog.
                dialog.OnNo = () =>
                {
                    Close();
                };
            }
        }
    }
}
