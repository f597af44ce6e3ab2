/*
 * Button handler opening a yes/no dialog that logs the chosen answer, with AutoClose set
 * afterward.
 */
using UnityEngine;
using Cymemex.Framework;

public class UITestController : MonoBehaviour {
  public void OnButton1Click() {
    var dialog = Core.I.App.dialogManager.OpenYesNoDialog(() => {
      Debug.Log("Yes!");
    }, () => {
      Debug.Log("No!");
    });
    dialog.AutoClose = true;
  }

  
}
