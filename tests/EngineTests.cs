/*
 * Checks engine behaviour the game relies on. Each test starts from EngineLoop.Reset and advances
 * time by hand. The tests cover a message window's typing and taps, objects kept across a scene
 * load, and 2D trigger messages from overlapping box colliders.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The project's components driven by the stand-in engine's frame loop, as a scene would run them.
[Collection("Engine")]
public class EngineTests
{
    [Fact]
    public void MessageWindowTypesOnTimeSkipsOnTapAndWaitsForASecondTap()
    {
        EngineLoop.Reset();
        var prefab = (GameObject)Resources.Load("Prefabs/UI_MessageWindow");
        var window = Object.Instantiate(prefab).GetComponent<UI_MessageWindow>();
        var text = window.MessageText.GetComponent<UnityEngine.UI.Text>();
        window.MessageText.speed = 0.5f;
        var finished = false;
        // finished turns true only when MessageProc's coroutine has ended.
        IEnumerator Show() { yield return window.StartCoroutine(window.MessageProc("Hello")); finished = true; }
        window.StartCoroutine(Show());

        // 1.2 s of frames leaves the typing part-way, with one to three of the five letters shown
        // and no cursor.
        for (var i = 0; i < 12; i++) EngineLoop.Step(0.1f);
        Assert.InRange(text.text.Length, 1, 3);
        Assert.False(window.MessageCursor.gameObject.activeSelf);

        // The first tap shows the full text and the cursor without changing speed, but the
        // coroutine keeps waiting for a second tap.
        window.OnPointerClick(null);
        for (var i = 0; i < 6; i++) EngineLoop.Step(0.1f);
        Assert.Equal("Hello", text.text);
        Assert.True(window.MessageCursor.gameObject.activeSelf);
        Assert.Equal(0.5f, window.MessageText.speed);
        Assert.False(finished);

        window.OnPointerClick(null);
        EngineLoop.Step(0.1f);
        Assert.True(finished);
    }

    [Fact]
    public void DontDestroyOnLoadObjectOutlivesASceneChange()
    {
        EngineLoop.Reset();
        var kept = new GameObject("Kept");
        kept.AddComponent<DontDestroyOnLoadObject>();
        var child = new GameObject("Child");
        child.transform.SetParent(kept.transform);
        var left = new GameObject("Left");

        SceneManager.LoadScene("Title");
        // The load is not done at once: Left survives until the next frame step, after which the
        // engine's overloaded == reports it destroyed.
        Assert.True(left != null);
        EngineLoop.Step(0.02f);

        Assert.Equal("Title", SceneManager.GetActiveScene().name);
        Assert.True(kept != null && child != null);
        Assert.True(left == null);
        Assert.Same(kept, GameObject.Find("Kept"));
    }

    /// <summary>Keeps the trigger messages its object gets, by private handlers as a game's script has them.</summary>
    class TriggerLog : MonoBehaviour
    {
        public readonly List<string> Messages = new List<string>();
        void OnTriggerEnter2D(Collider2D other) { Messages.Add("enter " + other.name); }
        void OnTriggerStay2D(Collider2D other) { Messages.Add("stay " + other.name); }
        void OnTriggerExit2D(Collider2D other) { Messages.Add("exit " + other.name); }
    }

    [Fact]
    public void TriggersEnterStayAndExitOnceEachAsTheirBoundsOverlapAndPart()
    {
        EngineLoop.Reset();
        var piece = new GameObject("Piece", typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(TriggerLog));
        var place = new GameObject("Place", typeof(TriggerLog));
        place.AddComponent<BoxCollider2D>().isTrigger = true;
        place.transform.localScale = new Vector3(100, 20, 1);  // 100 wide, 20 high around the origin
        // With unit boxes, the piece at x 60 spans 59.5 to 60.5, clear of the place's -50 to 50,
        // so the first step sends nothing.
        piece.transform.position = new Vector3(60, 0, 0);
        EngineLoop.Step(0.02f);
        // At x 40 the boxes overlap, so one step sends enter and the next sends stay.
        piece.transform.position = new Vector3(40, 0, 0);
        EngineLoop.Step(0.02f);
        EngineLoop.Step(0.02f);
        // At y 15 the piece spans 14.5 to 15.5, above the place's -10 to 10, so the next step
        // sends exit and the one after sends nothing.
        piece.transform.position = new Vector3(40, 15, 0);
        EngineLoop.Step(0.02f);
        EngineLoop.Step(0.02f);
        Assert.Equal(new[] { "enter Place", "stay Place", "exit Place" }, piece.GetComponent<TriggerLog>().Messages);
        Assert.Equal(new[] { "enter Piece", "stay Piece", "exit Piece" }, place.GetComponent<TriggerLog>().Messages);

        // Without a Rigidbody2D on either, or with neither a trigger, nothing is sent.
        Object.DestroyImmediate(piece.GetComponent<Rigidbody2D>());
        piece.transform.position = Vector3.zero;
        EngineLoop.Step(0.02f);
        // Now only the place has a Rigidbody2D, but neither collider is a trigger, so the piece's
        // log still holds three messages.
        place.AddComponent<Rigidbody2D>();
        place.GetComponent<BoxCollider2D>().isTrigger = false;
        EngineLoop.Step(0.02f);
        Assert.Equal(3, piece.GetComponent<TriggerLog>().Messages.Count);
    }
}
