/*
 * When the scene starts, waits for the transition to open, records tutorial step 2 and saves it,
 * then plays the opening movie full screen and switches to the Tutorial1 scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cymemex.Framework;
using App.System;
using UnityEngine.UI;

public class TutorialMovieController : MonoBehaviour {

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        StartCoroutine(Tutorial1());
    }


    public IEnumerator Tutorial1()
    {
        while (!Cymemex.Framework.Core.I.Transition.IsOpen)
        {
            yield return null;
        }

        // The step is saved before the movie starts, so it is already stored when the scene
        // changes.
        Cymemex.Framework.Core.I.App.user.TutorialStep = 2;
        Cymemex.Framework.Core.I.App.user.Save();
        yield return null;
        // Hidden mode shows no playback controls and does not offer tap-to-skip.
        Handheld.PlayFullScreenMovie("op.mp4", Color.black, FullScreenMovieControlMode.Hidden);
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        Cymemex.Framework.Core.I.ChangeScene("Tutorial1");
    }


}
