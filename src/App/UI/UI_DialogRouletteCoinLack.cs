/*
 * Coin-shortage notice that offers a way to the roulette. Cancel closes the dialog and runs OnNo.
 * The roulette button asks Core to change to the "Roulette" scene and then closes the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Cymemex.Framework;

namespace App.UI
{
    public class UI_DialogRouletteCoinLack : UI_Dialog
    {
	    [Header("Private Reference")]
	    [SerializeField] private UI_DialogRouletteCoinLack DialogDiaShop;
	    public Action OnNo { get; set; }
	    public Action OnOk { get; set; }

	    public void OnButtonCancelClick ()
	    {
		    Close ();
		    if (OnNo != null) {
			    OnNo();
		    }
	    }

	    public void OnButtonRouletteClick ()
	    {
		    Debug.Log("Pressed Roulette Button");
		    // The scene change is requested before Close.
		    SingletonMonoBehaviour<Core>.Instance.ChangeScene ("Roulette");
		    Close();
	    }
    }
}
