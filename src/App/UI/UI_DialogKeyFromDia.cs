/*
 * Asks whether to trade diamonds for keys. If the user has too few diamonds, it opens the
 * diamond-shortage dialog. Otherwise it calls the API to buy keys and, on success, shows a
 * completion dialog with the user's new key total. OK on that completion dialog closes this one
 * and fires OnOk.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Cymemex.Framework;
using App.Entity;

namespace App.UI
{
    public class UI_DialogKeyFromDia : UI_Dialog
    {
        [Header("Private Reference")]
        [SerializeField] private UI_DialogDiaLack DialogDiaLack;
        [SerializeField] private UI_DialogKeyFromDiaComplete DialogKeyDiaComplete;

        public Action OnNo {get; set;}
        public Action OnOk {get; set;}

        [SerializeField] private Text textDia;
        private int _dia = 0;
        public int Dia
        {
            get { return _dia; }
            // The label text is the format template and is replaced by the result, so the first
            // set fills in the cost.
            set { _dia = value; textDia.text = string.Format(textDia.text, value); }
        }

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }

        public void OnButtonNoClick()
        {
            Close();
            if (OnNo != null) {
                OnNo();
            }
        }

        public void OnButtonYesClick()
        {
            Debug.Log("ダイヤ交換");
            // The cost is compared with the user's diamonds. With 30 diamonds and a cost of 50,
            // the shortage dialog opens instead of buying.
            if (SingletonMonoBehaviour<Core>.I.App.user.Dia < Dia) {
                Debug.Log("ダイヤ不足");

                UI_DialogDiaLack dlg = OpenDialog(DialogDiaLack);
                // Cancelling the shortage dialog closes this dialog too, without firing OnNo.
                dlg.OnNo = () => {
                    Close();
                };
            } else {
                Debug.Log("ダイヤ足りてる" + SingletonMonoBehaviour<Core>.I.App.user.Dia + "/" + Dia);

                SingletonMonoBehaviour<Core>.I.App.api.BuyKey(_dia, isSuccess => {
                    // A failed purchase returns quietly and leaves this dialog open.
                    if (isSuccess == false) {
                        return;
                    }

                    UI_DialogKeyFromDiaComplete dlg = OpenDialog(DialogKeyDiaComplete);
                    // The key count shown is read from the user after the API callback, so it is
                    // the total after the purchase.
                    dlg.Key = SingletonMonoBehaviour<Core>.I.App.user.Key;
                    dlg.OnOk = () => {
                        Close();
                        if (OnOk != null) {
                            OnOk();
                        }
                    };
                });
            }
        }
    }
}
