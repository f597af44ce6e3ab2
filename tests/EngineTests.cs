using System.Collections;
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
        IEnumerator Show() { yield return window.StartCoroutine(window.MessageProc("Hello")); finished = true; }
        window.StartCoroutine(Show());

        for (var i = 0; i < 12; i++) EngineLoop.Step(0.1f);
        Assert.InRange(text.text.Length, 1, 3);
        Assert.False(window.MessageCursor.gameObject.activeSelf);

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
        Assert.True(left != null);
        EngineLoop.Step(0.02f);

        Assert.Equal("Title", SceneManager.GetActiveScene().name);
        Assert.True(kept != null && child != null);
        Assert.True(left == null);
        Assert.Same(kept, GameObject.Find("Kept"));
    }
}
