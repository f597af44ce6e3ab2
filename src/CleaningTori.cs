/*
 * Walks a sprite back and forth. MoveLeft and MoveRight each play an animation while stepping one
 * unit per frame for as long as it plays, then play another animation while standing. When that
 * ends, the next direction is chosen by the side of x = 0 the object is on. The running coroutine
 * is kept in a property so OnDisable can stop it and OnEnable can resume it where it stopped.
 * Update keeps the z position equal to the local y position every frame.
 */
using Cymemex.Framework;
using System;
using System.Collections;
using UnityEngine;

public class CleaningTori : MonoBehaviour
{
    #region Private Reference
    [Header("Private Reference")]
    [SerializeField]
    private Script_SpriteStudio_Root ssAnime;
    #endregion

    #region Properties
    private IEnumerator coroutine { get; set; }
    #endregion

    private void Awake()
    {
        // Starts animation 1 in Awake so the sprite is animating before Start replaces it with the
        // first walk.
        this.ssAnime.AnimationPlay(
            1, 0, -1, 0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE,
            string.Empty, int.MinValue, string.Empty, int.MaxValue
            );
    }

    private void Start()
    {
        Debug.Log("Tori::Start");
        // The first leg always goes left; the coroutine is stored so the enable and disable
        // handlers can reach it.
        this.coroutine = this.MoveLeft();
        this.StartCoroutine(this.coroutine);
    }

    private void Update()
    {
        // Tying z to y makes depth order follow the vertical position.
        this.transform.SetLocalPositionZ(this.transform.localPosition.y);
    }

    /// <summary>
    /// Stopping a coroutine keeps its iterator where it was, so OnEnable can continue the same
    /// walk; the animation is paused to match.
    /// </summary>
    private void OnDisable()
    {
        Debug.Log("Tori::OnDisable");
        if (this.coroutine != null)
        {
            this.ssAnime.AnimationPause(true);
            this.StopCoroutine(this.coroutine);
        }
    }

    /// <summary>
    /// On the first enable, which runs before Start, coroutine is still null and nothing is started
    /// here.
    /// </summary>
    private void OnEnable()
    {
        Debug.Log("Tori::OnEnable");
        if (this.coroutine != null)
        {
            this.ssAnime.AnimationPause(false);
            this.StartCoroutine(this.coroutine);
        }
    }

    public IEnumerator MoveLeft()
    {
        this.ssAnime.AnimationPause(false);
        // Random.Range with ints excludes the maximum, so the second argument is 1 to 4 here and 2
        // to 5 in the standing animations.
        this.ssAnime.AnimationPlay(
            3, UnityEngine.Random.Range(1, 5), -1, 0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE,
            string.Empty, int.MinValue, string.Empty, int.MaxValue
            );
        // dy is -1, 0 or 1, so each leg drifts 0.25 per frame down, not at all, or up.
        var dy = UnityEngine.Random.Range(-1, 2);
        while (this.ssAnime.AnimationCheckPlay())
        {
            this.transform.AddPositionX(-1f);
            this.transform.AddPositionY(0.25f * dy);
            // Waits one frame, so the step is per frame and not scaled by frame time.
            yield return 0;
        }
        this.ssAnime.AnimationPlay(
            0, UnityEngine.Random.Range(2, 6), -1, 0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE,
            string.Empty, int.MinValue, string.Empty, int.MaxValue
            );
        yield return new WaitWhile(() => this.ssAnime.AnimationCheckPlay());
        // Uses the world x, so any object at or right of 0 walks left next and any object left of
        // 0 walks right, pulling it back toward 0; at exactly 0 it goes left.
        if (this.transform.position.x < 0)
        {
            // The new leg is stored before it starts, so the enable and disable handlers act on
            // the live coroutine and not on this one, which ends right after.
            this.coroutine = MoveRight();
        }
        else
        {
            this.coroutine = this.MoveLeft();
        }
        this.StartCoroutine(this.coroutine);
    }

    /// <summary>
    /// Mirror of MoveLeft with +1 per frame and the other two animation indices.
    /// </summary>
    public IEnumerator MoveRight()
    {
        this.ssAnime.AnimationPause(false);
        this.ssAnime.AnimationPlay(
            5, UnityEngine.Random.Range(1, 5), -1, 0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE,
            string.Empty, int.MinValue, string.Empty, int.MaxValue
            );
        var dy = UnityEngine.Random.Range(-1, 2);
        while (this.ssAnime.AnimationCheckPlay())
        {
            this.transform.AddPositionX(1f);
            this.transform.AddPositionY(0.25f * dy);
            yield return 0;
        }
        this.ssAnime.AnimationPlay(
            2, UnityEngine.Random.Range(2, 6), -1, 0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE,
            string.Empty, int.MinValue, string.Empty, int.MaxValue
            );
        yield return new WaitWhile(() => this.ssAnime.AnimationCheckPlay());
        if (this.transform.position.x < 0)
        {
            this.coroutine = MoveRight();
        }
        else
        {
            this.coroutine = this.MoveLeft();
        }
        this.StartCoroutine(this.coroutine);
    }
}
