/*
 * Summary dialog that forwards its window controller's opened event to onOpened and its OK button
 * to onOk.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace App.UI
{
    public class UI_DialogSummary : UI_Dialog
    {
        public Action onOpened { get; set; }
	    public Action onOk { get; set; }

	    // Use this for initialization
	    void Start ()
	    {
		    // onOpened is read when the event fires, so the caller can assign it any time before
		    // the window finishes opening.
		    this.GetComponent<UI_WindowController>().onOpened = () =>
		    {
			    if (onOpened != null)
			    {
				    onOpened();
			    }
		    };
	    }
	
	    // Update is called once per frame
	    void Update() {
	
	    }

	    /// <summary>
	    /// OK does not call Close here; only onOk runs.
	    /// </summary>
	    public void OnButtonOkClick ()
	    {
		    if (onOk != null) {
			    onOk();
		    }
	    }
    }
}
