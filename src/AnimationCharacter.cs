/*
 * Keeps one current SpriteStudio animation instance as a child of this object and swaps it for a
 * wait, walk or given prefab. Each play method destroys the current instance, reactivates this
 * object, instantiates a prefab under it and hands it the shared draw manager. Walking also tweens
 * the position, and it goes back to waiting in two ways: when the tween completes, or when the
 * walk animation's end callback fires.
 */
using System;
using DG.Tweening;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class AnimationCharacter : MonoBehaviour {
    public Script_SpriteStudio_ManagerDraw drawManager;
    [SerializeField]private Script_SpriteStudio_Root[] waitAnimations;
    [SerializeField]private Script_SpriteStudio_Root walkAnimation;

    /// <summary>
    /// The live child instance that the next play call destroys; it is null until some play method
    /// has run.
    /// </summary>
    public Script_SpriteStudio_Root currentAnimation {
        get; private set;
    }

    void Awake() {

    }
        
    void Start () {
        // Another script may already have started an animation before Start runs; only when none
        // has does a random wait animation begin.
        if (currentAnimation == null) {
            this.PlayWaitAnimation();
        }
    }
	
	void Update () {
        // Copies local y into local z every frame, so z always follows the vertical position; for
        // example, a local y of 3 gives a local z of 3.
        this.transform.SetLocalPositionZ(this.transform.localPosition.y);
    }

    public void PlayToyAnimation(Script_SpriteStudio_Root ssRootPrefab) {
        if (currentAnimation != null) {
            Destroy(currentAnimation.gameObject);
        }

        this.gameObject.SetActive(true);
        var newSSRootObj = ssRootPrefab.gameObject.Instantiate();
        // Passing false keeps the prefab's own local position, rotation and scale relative to this
        // object instead of preserving its world placement.
        newSSRootObj.transform.SetParent(this.transform, false);

        currentAnimation = newSSRootObj.GetComponent<Script_SpriteStudio_Root>();
        // Unlike the other play methods, this one makes no AnimationPlay call after wiring the
        // draw manager.
        currentAnimation.InstanceManagerDraw = drawManager;
    }

    public void PlayWaitAnimation () {
        // Reuses the end callback with null arguments, since it never reads them, to start a
        // randomly chosen wait animation.
        FunctionCallBackPlayEnd(null, null);
    }
    public void PlayWaitAnimation (int n) {
        if (currentAnimation != null) {
            Destroy(currentAnimation.gameObject);
        }

        this.gameObject.SetActive(true);
        // n must be a valid index into waitAnimations, or this throws before anything is created.
        var newSSRootObj = waitAnimations[n].gameObject.Instantiate();
        newSSRootObj.transform.SetParent(this.transform, false);

        currentAnimation = newSSRootObj.GetComponent<Script_SpriteStudio_Root>();
        currentAnimation.InstanceManagerDraw = drawManager;
        
        currentAnimation.AnimationPlay(
            0,
            -1, -1,
            0.0f,
            Script_SpriteStudio_Root.PlayStyle.NO_CHANGE,
            string.Empty,
            int.MinValue,
            string.Empty,
            int.MaxValue
        );
    }

    public IEnumerator PlayWalkAnimation (Vector3 toWorldPosition, float frame = 10.0f, bool autoPlayWaitAnime = true) {
        if (currentAnimation != null) {
            Destroy(currentAnimation.gameObject);
        }

        this.gameObject.SetActive(true);
        var newSSRootObj = walkAnimation.gameObject.Instantiate();
        newSSRootObj.transform.SetParent(this.transform, false);
        
        currentAnimation = newSSRootObj.GetComponent<Script_SpriteStudio_Root>();
        currentAnimation.InstanceManagerDraw = drawManager;
        
        // The integer Random.Range excludes its upper bound, so the second argument is a random
        // value from 20 to 39.
        currentAnimation.AnimationPlay(
            0,
            UnityEngine.Random.Range(20, 40), -1,
            0.0f,
            Script_SpriteStudio_Root.PlayStyle.NO_CHANGE,
            string.Empty,
            int.MinValue,
            string.Empty,
            int.MaxValue
        );
        
        // When the walk animation ends, FunctionCallBackPlayEnd swaps in a random wait animation,
        // even if the tween is still moving the object.
        currentAnimation.FunctionPlayEnd = FunctionCallBackPlayEnd;

        Debug.Log("--------------");
        Debug.Log(gameObject.name);
        Debug.Log("current: " + this.transform.position);
        Debug.Log("to: " + toWorldPosition);
        Debug.Log("tolocal: " + toWorldPosition);
        // Moves the local position linearly toward the given vector over a tween duration of
        // `frame`, which defaults to 10.
        var tween = this.transform
            .DOLocalMove(toWorldPosition, frame)
            .SetEase(Ease.Linear)
            .OnComplete(() => {
                // The tween's completion always picks wait animation index 0, not a random one.
                if (autoPlayWaitAnime) {
                    this.PlayWaitAnimation(0);
                }
            });

        // Waits one frame, then waits while the tween plays, then waits one more frame, so a
        // caller yielding on this coroutine resumes only after the movement.
        yield return 0;
        yield return new WaitWhile(() => tween.IsPlaying());
        yield return 0;
    }

    bool FunctionCallBackPlayEnd (Script_SpriteStudio_Root InstanceRoot,GameObject ObjectControl) {
        if (currentAnimation != null) {
            Destroy(currentAnimation.gameObject);
        }

        this.gameObject.SetActive(true);
        // The upper bound is exclusive, so with three wait animations the index is 0, 1 or 2; an
        // empty array makes the index out of range.
        var newSSRootObj = waitAnimations[UnityEngine.Random.Range(0, waitAnimations.Length)].gameObject.Instantiate();
        newSSRootObj.transform.SetParent(this.transform, false);

        currentAnimation = newSSRootObj.GetComponent<Script_SpriteStudio_Root>();
        currentAnimation.InstanceManagerDraw = drawManager;

        currentAnimation.AnimationPlay(
            0,
            -1, -1,
            0.0f,
            Script_SpriteStudio_Root.PlayStyle.NO_CHANGE,
            string.Empty,
            int.MinValue,
            string.Empty,
            int.MaxValue
        );

        // Always returns true, whichever caller invoked it.
        return true;
    }

}
