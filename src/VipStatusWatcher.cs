/*
 * Watches the VIP flag and checks the expiry date whenever the flag turns on or the app resumes
 * with it on. The check asks the server for the expiry date and starts a one-shot timer for the
 * time remaining. When the timer fires, it clears the VIP flag and runs the receipt check. At most
 * one timer is held, because every flag change, resume, new timer and destroy disposes the
 * previous timer first.
 */
using UnityEngine;
using System;
using App.UI;
using Cymemex.Utility;
using Cymemex.Framework;
using Cymemex.Framework.Log;
using UniRx;
using UniRx.Diagnostics;
using App;
using Logger = UniRx.Diagnostics.Logger;

public class VipStatusWatcher : MonoBehaviour 
{
	[SerializeField] UI_DialogiOSVipCheckExpire iOSVipExpireCheckDialogPrefab;

	private static Logger logger = new Logger("VipStatusWatcher");

	private IDisposable disposable;

	void Start()
	{
		logger.Log("Start");
		Core.I.App.iAPController.hasVip.Subscribe(hasVip =>
			{
				logger.Log("hasVip changed. " + hasVip);
				TimerDispose();
				if(hasVip) { Check(); }
			}).AddTo(this);	
	}

	void OnApplicationPause(bool isPause)
	{
		if(isPause == false)
		{
			logger.Log("Resume");
			TimerDispose();
			if(Core.I.App.iAPController.hasVip.Value) { Check(); }
		}
	}

	void OnDestroy()
	{
		logger.Log("Destroy");
		TimerDispose();
	}

	void TimerDispose()
	{
		logger.Log("TimerDispose");
		if (disposable != null)
		{
			disposable.Dispose();
			disposable = null;
		}
	}
		
	void Check()
	{
		Core.I.App.api.VipGetStatus((result, type, expireDateString, code) =>
			{
				DateTime expireDate;
				// If the date cannot be parsed or has already passed, no timer is left running and
				// the flag keeps its current value.
				if(DateTime.TryParse(expireDateString, out expireDate) == true)
				{
					logger.LogFormat("DataBase Date={0} Current Date={1}", expireDate, DateTime.Now);
					if (expireDate > DateTime.Now)
					{
						TimerDispose();

						var now = DateTime.Now;
						var remain = expireDate - now;
						logger.LogFormat("expireDate {0} now {1} remain {2}", expireDate,now, remain);

						disposable = Observable.Timer (remain).Subscribe (_ => {
							Core.I.App.iAPController.hasVip.Value = false;
							logger.LogFormat("now expired");
							Core.I.App.iAPManager.GoogleReceiptCheck();
						});
					}
					else
					{
						logger.LogFormat("already expired");	
					}
				}
				else
				{
					logger.LogFormat("Parse Error {0}", expireDateString);	
				}
			});
	}
}
