/*
 * Each test builds a small object tree by hand and keeps it inactive while components and private
 * fields are set. It is then switched on, so Awake runs with everything in place. The tests step
 * the engine loop on virtual time and check positions, active flags, callbacks and the current
 * animation. Child builds the tree and Run advances time for every test.
 */
using System.Collections;
using System.Reflection;
using Ad;
using App.Entity;
using App.SpriteStudioUtil;
using App.UI;
using Cymemex.Library;
using Library_SpriteStudio.Data;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The outside libraries as src/ uses them: the attribute loader filling a reward panel and the
// banner holder, DOTween driving DoTweenController and a character's walk, SpriteStudio's play
// and user data driving the one-shot effect.
[Collection("Engine")]
public class LibsTests
{
    /// <summary>
    /// Because the world position is not kept, the child's local transform stays at its defaults
    /// under the parent.
    /// </summary>
    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>
    /// The loop steps 0.1 s while the total is under the target, so each call advances at least the
    /// given time.
    /// </summary>
    static void Run(float seconds) { for (var t = 0f; t < seconds; t += 0.1f) EngineLoop.Step(0.1f); }

    [Fact]
    public void RewardPanelFindsItsChildrenByPathInAwake()
    {
        EngineLoop.Reset();
        var panel = new GameObject("Reward");
        // The panel stays inactive until its right/coin, right/dia and right/text children exist,
        // so the lookups by path in Awake find them.
        panel.SetActive(false);
        var right = Child(panel, "right");
        var coin = Child(right, "coin");
        var dia = Child(right, "dia");
        var text = Child(right, "text").AddComponent<Text>();
        var reward = panel.AddComponent<UI_PuzzleSelectReward>();
        panel.SetActive(true);

        // A coin reward of 5 should show the coin, hide the diamond and write the amount into the
        // text.
        reward.Initialize(PuzzleKind.Coin, 5);

        Assert.False(dia.activeSelf);
        Assert.True(coin.activeSelf);
        Assert.Contains("5", text.text);
    }

    [Fact]
    public void BannersHolderTakesEveryChildBannerAndItsHeader()
    {
        EngineLoop.Reset();
        var holder = new GameObject("Banners");
        holder.SetActive(false);
        var header = Child(holder, "Header").AddComponent<AdmobBanner>();
        var footer = Child(holder, "Footer").AddComponent<NendBanner>();
        // Both banners start hidden, so the first assertion shows that Show switched each one on.
        header.gameObject.SetActive(false);
        footer.gameObject.SetActive(false);
        var banners = holder.AddComponent<Banners>();
        holder.SetActive(true);

        banners.Show();
        Assert.True(header.gameObject.activeSelf && footer.gameObject.activeSelf);
        banners.HideHeader();
        Assert.False(header.gameObject.activeSelf);
        Assert.True(footer.gameObject.activeSelf);
    }

    [Fact]
    public void TweenControllerWaitsForPlayThenMovesAndReportsCompletion()
    {
        EngineLoop.Reset();
        var go = new GameObject("Tweened");
        go.SetActive(false);
        var controller = go.AddComponent<DoTweenController>();
        controller.tweenList.Add(new DoTweenController.DoTweenParams { tweenType = DoTweenController.TweenType.Move, finishVector3 = new Vector3(50, 0, 0), duration = 1f });
        controller.tweenList.Add(new DoTweenController.DoTweenParams { tweenType = DoTweenController.TweenType.Scale, finishVector3 = new Vector3(2, 2, 2), duration = 0.5f });
        var completed = 0;
        controller.OnComplete = new UnityEngine.Events.UnityEvent();
        controller.OnComplete.AddListener(() => completed++);
        go.SetActive(true);

        // A full second passes before Play, and the position stays at the origin, which shows the
        // tweens wait for Play.
        Run(1f);
        Assert.Equal(Vector3.zero, go.transform.localPosition);
        controller.Play();
        Run(0.5f);
        // Midway through the one-second move, x must lie strictly between the start and the end;
        // the exact easing curve is not checked.
        Assert.InRange(go.transform.localPosition.x, 1f, 49f);
        Run(1.5f);
        Assert.Equal(50f, go.transform.localPosition.x, 3);
        Assert.Equal(2f, go.transform.localScale.x, 3);
        // Both tweens have finished by now, and the completion event has fired exactly once.
        Assert.Equal(1, completed);
    }

    [Fact]
    public void WalkEndsWhenTheMoveEndsAndSwitchesToWaiting()
    {
        EngineLoop.Reset();
        // Both roots act as templates: the "(Clone)" names checked below show that the character
        // plays instantiated copies.
        var walk = new GameObject("Walk").AddComponent<Script_SpriteStudio_Root>();
        var wait = new GameObject("Wait").AddComponent<Script_SpriteStudio_Root>();
        var go = new GameObject("Chara");
        go.SetActive(false);
        var chara = go.AddComponent<AnimationCharacter>();
        typeof(AnimationCharacter).GetField("walkAnimation", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(chara, walk);
        typeof(AnimationCharacter).GetField("waitAnimations", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(chara, new[] { wait });
        go.SetActive(true);
        // One step lets the activated character settle before the walk starts.
        EngineLoop.Step(0.1f);

        var done = false;
        // The local iterator waits on the walk and then sets done, which exposes the walk's end.
        IEnumerator Walk() { yield return chara.PlayWalkAnimation(new Vector3(100, 40, 0), 1f, true); done = true; }
        chara.StartCoroutine(Walk());
        Assert.Equal("Walk(Clone)", chara.currentAnimation.gameObject.name);
        // At 0.5 s the one-second walk is still going; by 1.5 s in total it has ended at x = 100
        // and switched to the waiting animation.
        Run(0.5f);
        Assert.False(done);
        Run(1f);
        Assert.True(done);
        Assert.Equal(100f, go.transform.localPosition.x, 3);
        Assert.Equal("Wait(Clone)", chara.currentAnimation.gameObject.name);
    }

    [Fact]
    public void OneShotEffectReportsUserDataThenEndsAndRemovesItself()
    {
        EngineLoop.Reset();
        var effect = new GameObject("Smoke").AddComponent<Script_SpriteStudio_ControlPrefab>();
        var root = Library_SpriteStudio.Utility.Parts.RootGetChild(effect.gameObject);
        // One user-data key at 0.5 s carries the number 0, which the callback should report.
        root.UserDataKeys.Add(new Script_SpriteStudio_Root.UserDataKey { Time = 0.5f, Data = new AttributeUserData(0) });
        var shot = effect.gameObject.AddComponent<SSOneShot>();
        AttributeUserData reported = null;
        var ended = false;
        shot.PlayCallback = data => reported = data;
        shot.PlayEnd = () => ended = true;

        // 0.7 s passes the key's time, but the effect has not yet played out.
        Run(0.7f);
        Assert.True(reported != null && reported.IsNumber && reported.Number == 0);
        Assert.False(ended);
        Run(0.6f);
        Assert.True(ended);
        // Unity's == reports a destroyed object as null, so this checks that the effect's object
        // removed itself.
        Assert.True(effect == null);
    }
}
