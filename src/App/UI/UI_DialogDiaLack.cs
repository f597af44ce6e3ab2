/*
 * Tells the player they lack diamonds. They can either cancel, which closes it and fires OnNo, or
 * open the diamond shop as a child. When the shop reports OK, this dialog also closes and fires
 * its own OnOk.
 */
using System;
using UnityEngine;

namespace App.UI
{
    public class UI_DialogDiaLack : UI_Dialog
    {
        [Header("Private Reference")]
        [SerializeField] private UI_DialogDiaShop DialogDiaShop;

        public Action OnNo {get; set;}
        public Action OnOk {get; set;}

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }

        public void OnButtonCancelClick()
        {
            // This dialog closes before OnNo runs, so the callback sees it already closing.
            Close();
            if (OnNo != null) {
                OnNo();
            }
        }

        public void OnButtonShopClick()
        {
            Debug.Log("ダイヤお店へ");

            UI_DialogDiaShop shopdialog = OpenDialog(DialogDiaShop);
            // The shop's OnOk fires from its close button, so leaving the shop also dismisses this
            // dialog and passes OK on to whoever opened it.
            shopdialog.OnOk = () => {
                Close();

                if (OnOk != null) {
                    OnOk();
                }
            };
        }
    }
}
