/*
 * Coin-shortage notice whose OK button closes the dialog and then runs OnOk if set.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace App.UI
{
    public class UI_DialogPuzzleCoinLack : UI_Dialog
    {
	    public Action OnOk { get; set; }

	    public void OnButtonOkClick ()
	    {
		    Close ();
		    if (OnOk != null) {
			    OnOk();
		    }
	    }
    }
}
