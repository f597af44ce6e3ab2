/*
 * Builds and drives a DOTween sequence in the same way as DoTweenController, but reads loop,
 * delay, autoplay and the tween-step list from a DoTweenControllerSetting asset instead of its own
 * fields. Awake passes the serialized setting to Init, and Init may also be called later with
 * another asset. Each call builds a new paused sequence on the targets as they are at that moment.
 * Play, Restart and Pause act on the sequence from the latest Init that received a non-null
 * setting, so such a call must come before them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Cymemex.Library;
using DG;
using DG.Tweening;


namespace Cymemex.Library
{
    public class DoTweenControllerEx : MonoBehaviour
    {

        public DoTweenControllerSetting setting;

        /// <summary>
        /// Null until Init succeeds with a non-null setting.
        /// </summary>
        Sequence seqence { get; set; }

        public GameObject baseTarget;
        public UnityEvent OnComplete;

        // Use this for initialization
        void Awake()
        {
            Init(setting);
        }

        public void Init(DoTweenControllerSetting setting)
        {
            // The given setting is stored even when it is null, replacing the Inspector value. A
            // null setting returns before any sequence is built.
            this.setting = setting;
            if (this.setting == null)
            {
                return;
            }

            seqence = DOTween.Sequence();
            if (null == baseTarget)
            {
                baseTarget = gameObject;
            }

            // This writes into the asset itself, so every controller using the same setting sees
            // the clamped value.
            if (setting.loopCount < -1)
            {
                setting.loopCount = -1;
            }

            foreach (DoTweenController.DoTweenParams param in setting.tweenList)
            {
                Tween t = null;
                // Each step falls back to baseTarget, which defaults to this GameObject, when its
                // own target is empty.
                GameObject tmpTarget = param.target != null ? param.target : baseTarget;

                RectTransform r = tmpTarget.GetComponent<RectTransform>();

                switch (param.tweenType)
                {
                    case DoTweenController.TweenType.Move:
                        if (r != null)
                        {
                            // The offset is added to the anchored position read now. For example,
                            // (0, 40) plus (10, -40, 0) ends at (10, 0), with z dropped.
                            t = r.DOAnchorPos(r.anchoredPosition + (Vector2)param.finishVector3, param.duration).SetDelay(param.delay).SetEase(param.easeType);
                        }
                        else
                        {
                            t = tmpTarget.transform.DOLocalMove(tmpTarget.transform.localPosition + param.finishVector3, param.duration).SetDelay(param.delay).SetEase(param.easeType);
                        }
                        break;
                    case DoTweenController.TweenType.Position:
                        if (r != null)
                        {
                            t = r.DOAnchorPos((Vector2)param.finishVector3, param.duration).SetDelay(param.delay).SetEase(param.easeType);
                        }
                        else
                        {
                            t = tmpTarget.transform.DOLocalMove(param.finishVector3, param.duration).SetDelay(param.delay).SetEase(param.easeType);
                        }
                        break;
                    case DoTweenController.TweenType.Scale:
                        t = tmpTarget.transform.DOScale(param.finishVector3, param.duration).SetDelay(param.delay).SetEase(param.easeType);
                        break;
                    case DoTweenController.TweenType.Rotate:
                        t = tmpTarget.transform.DORotate(param.finishVector3, param.duration).SetDelay(param.delay).SetEase(param.easeType);
                        break;
                    case DoTweenController.TweenType.Alpha:
                        CanvasGroup targetCG = tmpTarget.GetComponent<CanvasGroup>();
                        if (null == targetCG)
                        {
                            targetCG = tmpTarget.AddComponent<CanvasGroup>();
                        }
                        // Fades through a generic DOTween.To on the CanvasGroup's alpha, starting
                        // from the alpha it has at build time. A CanvasGroup is added above when
                        // the target has none.
                        t = DOTween.To(val => targetCG.alpha = val, targetCG.alpha, param.finishValue, param.duration).SetDelay(param.delay).SetEase(param.easeType);
                        break;
                    case DoTweenController.TweenType.ImageColor:
                        Image image = tmpTarget.GetComponent<Image>();
                        if (null != image)
                        {
                            t = image.DOColor(param.finishColor, param.duration).SetDelay(param.delay).SetEase(param.easeType);
                        }
                        break;
                    case DoTweenController.TweenType.TextColor:
                        Text text = tmpTarget.GetComponent<Text>();
                        if (null != text)
                        {
                            t = text.DOColor(param.finishColor, param.duration).SetDelay(param.delay).SetEase(param.easeType);
                        }
                        break;
                }

                // Joined steps start together with the preceding step, while appended steps wait
                // for all earlier steps.
                if (param.isJoin)
                {
                    seqence.Join(t);
                }
                else
                {
                    seqence.Append(t);
                }
            }

            // A loop count of -1 loops forever, 2 and above repeat that many times, and 0 and 1
            // play once.
            if (setting.loopCount < 0 || setting.loopCount > 1)
            {
                seqence.SetLoops(setting.loopCount, setting.loopType);
            }

            if (setting.delay > 0)
            {
                seqence.SetDelay(setting.delay);
            }

            if (OnComplete != null)
            {
                seqence.OnComplete(() =>
                {
                    OnComplete.Invoke();
                });
            }

            seqence.SetId(GetInstanceID());
            seqence.SetAutoKill(false);
            seqence.Pause();

            // The null check repeats the guard at the top of Init. A sequence built without
            // playOnAwake stays paused until Play is called.
            if (setting != null && setting.playOnAwake)
            {
                Play();
            }
        }

        void Start()
        {
        }

        public void Play()
        {
            // Auto-kill is off, so the sequence survives completion. A finished run is rewound and
            // replayed, including its start delay.
            if (seqence.IsComplete())
            {
                seqence.Restart(true);
            }

            seqence.Play();
        }

        /// <summary>
        /// Rewinds to the start and plays again, whatever the current state.
        /// </summary>
        public void Restart()
        {
            seqence.Restart(true);

        }
        /// <summary>
        /// Holds the current position, and a later Play continues from there.
        /// </summary>
        public void Pause()
        {
            seqence.Pause();
        }
    }

}
