/*
 * Plays a fixed chain of scale, move and wait steps on a RectTransform. Awake turns the inspector
 * list into one paused DOTween sequence, Play restarts that sequence from the beginning with a
 * completion callback, and OnDestroy kills it.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace App.UI {
	public class UI_Tween : MonoBehaviour
	{
		[Serializable]
		public class TweenSetting
		{
			public enum Method
			{
				None,
				Scale,
				Move,
				Delay
			}
	        public Method method;
	        public Vector3 value;
	        public float duration;
	        public Ease ease;
		}
		public RectTransform targetTransform;
		public TweenSetting[] tweenSettings;

		private Sequence seq { get; set; }

		void Awake()
		{
			if (tweenSettings != null && tweenSettings.Length > 0)
			{
				var target = targetTransform;
				// Auto-kill is off so the finished sequence stays alive and Play can restart it
				// any number of times. It starts paused so nothing runs before Play.
				seq = DOTween.Sequence().SetAutoKill(false).Pause();
				for (var i = 0; i < tweenSettings.Length; i ++)
				{
					var setting = tweenSettings[i];
					switch (setting.method)
					{
						case TweenSetting.Method.None:
							break;
						case TweenSetting.Method.Scale:
							seq.Append(target.DOScale(setting.value, setting.duration).SetEase(setting.ease));
							break;
						case TweenSetting.Method.Move:
							seq.Append(target.DOLocalMove(setting.value, setting.duration).SetEase(setting.ease));
							break;
						case TweenSetting.Method.Delay:
							seq.AppendInterval(setting.duration);
							break;
					}
				}
			}
		}

		/// <summary>
		/// With no steps the callback still runs, immediately. OnComplete replaces any earlier
		/// callback, so passing null clears it.
		/// </summary>
		public void Play(TweenCallback endCallback = null)
		{
			if (seq != null)
			{
				// The callback is set as the completion callback, so it runs after every step has finished.
				seq.OnComplete(endCallback);
		        seq.Restart();
		    }
		    else if (endCallback != null)
		        endCallback();
		}

		void OnDestroy()
		{
			if (seq != null)
				seq.Kill();
		}
	}
}
