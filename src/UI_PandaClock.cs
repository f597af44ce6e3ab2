/*
 * Turns the hour and minute hands to the local time, shifted by the inspector offsets. This
 * happens at Start and then once a minute for as long as the object lives.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;
using Cymemex.Framework;

public class UI_PandaClock : MonoBehaviour 
{
	[SerializeField]
	private Transform hourTarget;
	[SerializeField]
	private Transform minuteTarget;
	[SerializeField]
	private float offsetHour;
	[SerializeField]
	private float offsetMinute;

		void Start() 
		{
				// （初回はすぐに実行される）
				var SetTime = new Action( () =>
				{
						var dt = System.DateTime.Now;
						// 時モデルを回転
						float TimeForHour = ((dt.Hour + offsetHour ) % 12f) ;
						float TimeForMinute = (float)( dt.Minute + offsetMinute );
						float RotateForOneHour = 30;
						// 30 degree every hour and minute %
						float eulerHour = 360 - (RotateForOneHour * (TimeForHour + TimeForMinute / 60));
						this.hourTarget.rotation = Quaternion.Euler (0, 0, eulerHour);
						// 分モデルを回転	
						float RotateForOneMin = 6;
						// 6 degree every min
						float eulerMin =  360 - (RotateForOneMin * (TimeForMinute));
						this.minuteTarget.rotation = Quaternion.Euler (0, 0, eulerMin);
				});
				SetTime();
				Observable.Interval(TimeSpan.FromMinutes(1))
				.Subscribe(_ => SetTime())
						.AddTo(this);
		}
}
