using UnityEngine;
using Cymemex.Framework;

namespace App.Test
{
	/// <summary>
	/// Test that opens the standard OK dialog.
	/// </summary>
	public class DialogTestController : MonoBehaviour
	{
		// Use this for initialization
		void Start () {
		
		}
	
		// Update is called once per frame
		void Update () {
		
		}

		public void OnDialogOpen()
		{
			Core.I.App.OpenOkDialog ((dlg) => 
				{
					Debug.Log("Ok!");
					// The callback has to close the dialog itself.
					dlg.Close();
				});
		}

	}
}
