/*
 * Builds one DOTween sequence per component from an Inspector-edited list of tween steps, and
 * plays it on demand. Awake walks tweenList in order and turns each entry into a move, position,
 * scale, rotate, fade or color tween on the entry's own target or on baseTarget. Each tween is
 * either appended after the earlier steps or run alongside the previous one. The finished sequence
 * is kept paused and stays alive after it completes, so Play can start it the first time and
 * rewind it on later calls. Awake must run before Play.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;
using DG;
using DG.Tweening;

namespace Cymemex.Library
{
    public class DoTweenController : MonoBehaviour
    {

        public bool playOnAwake;
        public LoopType loopType;
        /// <summary>
        /// Values below -1 are raised to -1 in Awake. Only -1 and values of 2 or more reach
        /// SetLoops, so 0 and 1 both play the sequence once.
        /// </summary>
        [Tooltip("-1:無限 / 0,1:ループしない / 2～:ループ回数")]
        public int loopCount;
        public float delay;
        /// <summary>
        /// Used for every tween step whose own target is unset. When left empty, Awake fills it
        /// with this component's GameObject.
        /// </summary>
        public GameObject baseTarget;
        public UnityEvent OnComplete;

        [System.Serializable]
        public class DoTweenParams
        {
            /// <summary>
            /// True runs this step at the same start time as the step added before it (Join). False
            /// places it after everything already in the sequence (Append).
            /// </summary>
            public bool isJoin;
            public TweenType tweenType;
            public Ease easeType;
            public GameObject target;
            /// <summary>
            /// Read as an offset for Move, an end point for Position, an end scale for Scale and
            /// end Euler angles for Rotate. Move and Position drop z when the target has a
            /// RectTransform.
            /// </summary>
            public Vector3 finishVector3;
            public float finishValue;
            public Color finishColor;
            public float duration;
            public float delay;
        }

        public enum TweenType
        {
            Move = 4096,
            Position = 5376,
            Scale = 8192,
            Rotate = 12288,
            Alpha = 16384,
            ImageColor = 20480,
            TextColor = 24576,
        }

        public List<DoTweenParams> tweenList = new List<DoTweenParams>();

        private Sequence seqence;
        public System.Action onComplete;

        // Use this for initialization
        void Awake()
        {
            seqence = DOTween.Sequence();

            if (null == baseTarget)
            {
                baseTarget = gameObject;
            }

            if (loopCount < -1)
            {
                loopCount = -1;
            }

            foreach (DoTweenParams param in tweenList)
            {
                Tween t = null;
                GameObject tmpTarget = param.target != null ? param.target : baseTarget;

                // Whether a RectTransform is present decides if Move and Position work in anchored
                // UI coordinates or in local transform space.
                RectTransform r = tmpTarget.GetComponent<RectTransform>();

                switch (param.tweenType)
                {
                    case TweenType.Move:
                        if (r != null)
                        {
                            // The end point is computed once here from the current anchored
                            // position. For example, anchoredPosition (100, 0) plus finishVector3
                            // (50, 20, 5) targets (150, 20). Replays return to that same end point
                            // instead of adding the offset again.
                            t = r.DOAnchorPos(r.anchoredPosition + (Vector2)param.finishVector3, param.duration).SetDelay(param.delay).SetEase(param.easeType);
                        }
                        else
                        {
                            t = tmpTarget.transform.DOLocalMove(tmpTarget.transform.localPosition + param.finishVector3, param.duration).SetDelay(param.delay).SetEase(param.easeType);
                        }
                        break;
                    case TweenType.Position:
                        if (r != null)
                        {
                            t = r.DOAnchorPos((Vector2)param.finishVector3, param.duration).SetDelay(param.delay).SetEase(param.easeType);
                        }
                        else
                        {
                            t = tmpTarget.transform.DOLocalMove(param.finishVector3, param.duration).SetDelay(param.delay).SetEase(param.easeType);
                        }
                        break;
                    case TweenType.Scale:
                        t = tmpTarget.transform.DOScale(param.finishVector3, param.duration).SetDelay(param.delay).SetEase(param.easeType);
                        break;
                    case TweenType.Rotate:
                        t = tmpTarget.transform.DORotate(param.finishVector3, param.duration).SetDelay(param.delay).SetEase(param.easeType);
                        break;
                    case TweenType.Alpha:
                        // Fading needs a CanvasGroup, so one is added to the target when it is
                        // absent, and it then stays on the object.
                        CanvasGroup cg = tmpTarget.GetComponent<CanvasGroup>();
                        if (null == cg)
                        {
                            cg = tmpTarget.AddComponent<CanvasGroup>();
                        }
                        t = cg.DOFade(param.finishValue, param.duration).SetDelay(param.delay).SetEase(param.easeType);
                        break;
                    case TweenType.ImageColor:
                        Image image = tmpTarget.GetComponent<Image>();
                        if (null != image)
                        {
                            t = image.DOColor(param.finishColor, param.duration).SetDelay(param.delay).SetEase(param.easeType);
                        }
                        break;
                    case TweenType.TextColor:
                        Text text = tmpTarget.GetComponent<Text>();
                        if (null != text)
                        {
                            t = text.DOColor(param.finishColor, param.duration).SetDelay(param.delay).SetEase(param.easeType);
                        }
                        break;
                }

                if (param.isJoin)
                {
                    seqence.Join(t);
                }
                else
                {
                    seqence.Append(t);
                }

            }

            // -1 means endless looping, and 2 or more sets that many loops. 0 and 1 skip this
            // call, so the sequence plays once.
            if (loopCount < 0 || loopCount > 1)
            {

                seqence.SetLoops(loopCount, loopType);
            }

            if (delay > 0)
            {
                seqence.SetDelay(delay);
            }

            if (OnComplete != null)
            {
                seqence.OnComplete(() =>
                {
                    OnComplete.Invoke();
                });
            }

            // Tagging the sequence with the instance id lets DOTween's id-based calls address this
            // sequence.
            seqence.SetId(GetInstanceID());
            // Keeping the sequence after it finishes is what lets Play restart it. Pause holds the
            // freshly built sequence so nothing runs until Play is called.
            seqence.SetAutoKill(false);
            seqence.Pause();

            if (playOnAwake)
            {
                Play();
            }
        }

        void Start()
        {
        }

        public void Play()
        {
            // A completed sequence is rewound and started again, and Restart(true) includes the
            // start delay set on the sequence.
            if (seqence.IsComplete())
            {
                seqence.Restart(true);
            }

            seqence.Play();
        }
    }
}
