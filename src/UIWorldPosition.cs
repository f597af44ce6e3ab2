/*
 * Moves this object's world position onto a UI element that is seen through another camera. The
 * target's screen point is converted back into a world point on the target's own plane. That point
 * is scaled by the ratio of the two cameras' orthographic sizes, offset, and written to the x
 * and/or y axis. The mode decides whether this runs every frame, once in Awake or Start, or for a
 * set number of frames.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using System;

public class UIWorldPosition : MonoBehaviour 
{
	enum SetMode
	{
		None,
		Update,
		Awake,
		Start,
		Frame,
	};

	[SerializeField]private RectTransform target;
	[SerializeField]private Camera targetUICamera;
	[SerializeField]private Camera selfViewCamera;
	[SerializeField]private bool setX;
	[SerializeField]private bool setY;
	[SerializeField] int frame;
	[SerializeField]private SetMode mode;
	[SerializeField]Vector2 sizeOffset = Vector2.zero;

	void Awake()
	{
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


	void Run ()
	{
		if (target == null ||  targetUICamera == null)
		{
			return;
		}
		var fixPos = GetAnchoredWorldPosition (target, target, targetUICamera);

		var targetTransform = transform;
		var origin = targetTransform.position;

		var scale = 1.0f;
		if (selfViewCamera != null)
		{
			// The scale maps between the two camera sizes; for example, a view size of 5 against a
			// UI size of 10 halves the coordinates.
			scale = selfViewCamera.orthographicSize/ targetUICamera.orthographicSize;
		}

		if (setX)
		{
			origin.x = fixPos.x * scale + sizeOffset.x;
		}
		if (setY)
		{
			origin.y = fixPos.y * scale + sizeOffset.y;
		}
		targetTransform.position = origin;
	}

	static public Vector3 GetAnchoredWorldPosition(RectTransform self, RectTransform target, Camera targetUICamera)
	{
		var resultPos = new Vector3();
		var screenPoint = targetUICamera.WorldToScreenPoint( target.position);
		RectTransformUtility.ScreenPointToWorldPointInRectangle(self, screenPoint, targetUICamera, out resultPos);
		return resultPos;
	}

}
