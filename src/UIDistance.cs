/*
 * Resizes this RectTransform to the distance between two UI elements, which may be drawn by
 * different cameras. Each element is projected to a screen point through its own camera and then
 * into this rect's local space. The absolute x and y differences, plus an offset, become the width
 * and/or the height. The mode decides when this runs: every frame, once in Awake or Start, or on
 * each of a set number of frames.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class UIDistance : MonoBehaviour 
{
	enum SetMode
	{
		None,
		Update,
		Awake,
		Start,
		Frame,
	};
	[SerializeField]private RectTransform first;
	[SerializeField]private RectTransform second;
	[SerializeField]private Camera firstCamera;
	[SerializeField]private Camera secondCamera;
	[SerializeField]private bool setWidth;
	[SerializeField]private bool setHeight;

	private RectTransform self;
	[SerializeField] int frame;
	[SerializeField]private SetMode mode;

	[SerializeField]Vector2 sizeOffset = Vector2.zero;

	void Awake ()
	{
		self = GetComponent<RectTransform> ();
		// The update stream is tied to this component, so the subscription ends when the component
		// is destroyed.
		if (mode == SetMode.Update)
		{
			this.UpdateAsObservable().Subscribe(_ => 
				{
					Run();
				}).AddTo(this);
		}
		if (mode == SetMode.Awake)
		{
			Run ();
		}
		// Frame mode runs once per frame until frame reaches zero; for example, frame 3 runs three
		// times and then disposes the subscription. A frame value of 0 or less skips this mode
		// entirely.
		if (mode == SetMode.Frame && frame > 0)
		{
			IDisposable disposable = null;
			disposable = Observable.EveryUpdate().Subscribe(_ => 
				{
					Run();
					frame--;
					if (frame <= 0)
					{
						disposable.Dispose();
					}
				});
		}
	}

	void Start ()
	{
		if (mode == SetMode.Start)
		{
			Run ();
		}
	}


	void Run()
	{
		// If any reference is missing, the resize is skipped and sizeDelta stays unchanged.
		if (first == null || second == null || firstCamera == null || secondCamera == null)
		{
			return;
		}

		var distance = GetDistance (self, first, firstCamera, second, secondCamera);

		var origin = self.sizeDelta;
		if (setWidth)
		{
			origin.x = distance.x + sizeOffset.x;
		}

		if (setHeight)
		{
			origin.y = distance.y + sizeOffset.y;
		}
		self.sizeDelta = origin;
	}


	static public Vector2 GetAnchoredLocalPosition(RectTransform self, RectTransform target, Camera targetUICamera)
	{
		var resultPos =new Vector2();
		var screenPoint = targetUICamera.WorldToScreenPoint( target.position);
		RectTransformUtility.ScreenPointToLocalPointInRectangle(self, screenPoint, targetUICamera, out resultPos);
		return resultPos;
	}

	static public Vector2 GetDistance(RectTransform self, RectTransform first, Camera firstTargetUICamera ,RectTransform second, Camera secondTargetUICamera)
	{
		var firstPos = GetAnchoredLocalPosition (self, first, firstTargetUICamera);
		var secondPos = GetAnchoredLocalPosition (self, second, secondTargetUICamera);
		return new Vector2 (Mathf.Abs (firstPos.x - secondPos.x), Mathf.Abs (firstPos.y - secondPos.y));
	}
}
