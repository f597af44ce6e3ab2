using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The project's components driven by the stand-in engine's frame loop, as a scene would run them.
[Collection("Engine")]
public class EngineTests
{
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
