/*
 * Switches the lamp sprite by local hour: it is off from onStart through onEnd inclusive and on
 * otherwise. With the defaults 6 and 17, the lamp stays off until 17:59. It is checked at Start
 * and then every minute for as long as the object lives.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;
using Cymemex.Framework;

public class UI_HalloweenLamp : MonoBehaviour 
{
	[SerializeField]
	private UnityEngine.UI.Image lamp;
	[SerializeField]
	private UnityEngine.Sprite imageOn;
	[SerializeField]
	private UnityEngine.Sprite imageOff;
	[SerializeField]
	private int onStart = 6;
	[SerializeField]
	private int onEnd = 17;

	void Start() 
	{
		// （初回はすぐに実行される）
		var SetTime = new Action( () =>
		{
			var dt = DateTime.Now;
			Debug.Log("time now: " + dt.Hour  );
			if(dt.Hour >= onStart && dt.Hour <= onEnd )
			{
				lamp.sprite = imageOff;
			}
			else
			{
				lamp.sprite = imageOn;
			}
		}) ;
		SetTime();
		Observable.Interval(TimeSpan.FromMinutes(1))
			.Subscribe(_ => SetTime())
			.AddTo(this);
	}
}
