// Stand-in for the native review pop-up (AndroidRateUsPopUp, AndroidDialogResult): the pop-up is
// not drawn; at the end of the frame it reports the player's answer, by default "remind me later".
using System;
using UnityEngine;

public enum AndroidDialogResult { RATED, REMIND, DECLINED }

public class AndroidRateUsPopUp
{
    /// <summary>What the player answers to every pop-up.</summary>
    public static AndroidDialogResult Answer = AndroidDialogResult.REMIND;

    public event Action<AndroidDialogResult> ActionComplete;

    public static AndroidRateUsPopUp Create(string title, string message, string url, string rate, string remind, string decline)
    {
        var popUp = new AndroidRateUsPopUp();
        Debug.Log("AndroidRateUsPopUp: " + title + " / " + message);
        EngineLoop.EndOfFrame.Enqueue(() => popUp.ActionComplete?.Invoke(Answer));
        return popUp;
    }
}
