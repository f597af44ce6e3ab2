/*
 * Shown when gacha tickets run out. Cancel closes the dialog and fires OnNo. The roulette button
 * switches to the "Roulette" scene and closes the dialog.
 */
using System;
using Cymemex.Framework;
using UnityEngine;

namespace App.UI
{
    public class UI_DialogGachaTicketLack : UI_Dialog
    {

        [Header("Private Reference")]
        [SerializeField] private UI_DialogDiaShop DialogDiaShop;

        public Action OnNo {get; set;}
        public Action OnOk {get; set;}

        public void OnButtonCancelClick()
        {
            Close();
            if (OnNo != null) {
                OnNo();
            }
        }

        /// <summary>
        /// ルーレット画面へ遷移します。
        /// </summary>
        public void OnButtonRouletteClick()
        {
            Debug.Log("Pressed Roulette Button");

            // The scene change is requested before the dialog closes.
            SingletonMonoBehaviour<Core>.Instance.ChangeScene("Roulette");
            Close();
        }
    }
}
