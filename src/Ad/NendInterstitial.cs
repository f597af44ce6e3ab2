/*
 * Drives the Nend interstitial plugin and turns its load, show and click events into the base
 * class's ready, shown, failed and close notifications. Start subscribes to the shared plugin
 * instance and requests the first ad, and OnDestroy unsubscribes. Show displays the ad only once
 * the base reports it ready; otherwise it reserves the request. In the Unity editor the plugin is
 * never touched.
 */
using System;
using NendUnityPlugin.AD;
using UniRx;
using UniRx.Diagnostics;
using UnityEngine;

namespace Ad
{
	public class NendInterstitial : InterstitialBase
	{
		[Serializable]
		private class NendInterstitialID
		{
			public string apiKey = string.Empty;
			public string spotID = string.Empty;
		}

		[SerializeField]
		private NendInterstitialID android;
		[SerializeField]
		private NendInterstitialID iOS;

		NendAdInterstitial interstitial;
		static Logger logger = new Logger("NendAdInterstitial");

		private NendInterstitialID Id { get { return android; } }

		void Start()
		{
			// Returning here leaves interstitial null, and Show, Hide and Cancel check for that
			// before calling the plugin.
			if (Application.isEditor)
			{
				return;
			}

			interstitial = NendAdInterstitial.Instance;
			interstitial.AdLoaded += AdLoaded;
			interstitial.AdShown += AdShown;
			interstitial.AdClicked += AdClicked;

			interstitial.Load(Id.apiKey, Id.spotID);
		}

		void OnDestroy()
		{
			if (Application.isEditor)
			{
				return;
			}

			// Handlers are removed from the shared instance so it stops calling into this
			// destroyed component.
			interstitial.AdLoaded -= AdLoaded;
			interstitial.AdShown -= AdShown;
			interstitial.AdClicked -= AdClicked;
		}

		void AdLoaded(object sender, NendAdInterstitialLoadEventArgs e)
		{
			logger.LogFormat("AdLoaded Id: {0} StatusCode: {1}", e.SpotId, e.StatusCode);
			// A failed load goes to OnFailed, and no new load is requested here.
			if (e.StatusCode == NendAdInterstitialStatusCode.SUCCESS)
			{
				OnReady();
			}
			else
			{
				OnFailed();
			}
		}

		void AdShown(object sender, NendAdInterstitialShowEventArgs e)
		{
			logger.LogFormat("AdShown Id: {0} Result: {1}", e.SpotId, e.ShowResult);
			if (e.ShowResult == NendAdInterstitialShowResult.AD_SHOW_SUCCESS)
			{
				OnShow();
			}
			else
			{
				OnFailed();
			}
		}

		void AdClicked(object sender, NendAdInterstitialClickEventArgs e)
		{
			logger.LogFormat("AdClicked Id: {0} ClickType: {1}", e.SpotId, e.ClickType);
			// A click is reported as a close. The shown ad is spent, so the next one is loaded first.
			interstitial.Load(Id.apiKey, Id.spotID);
			OnClose();
		}

		public override void Show()
		{
			if (IsReady)
			{
				if (interstitial != null)
				{
					logger.Log("Show");
					interstitial.Show();
				}
			}
			else
			{
				Reserve();
				logger.Log("Show not ready! reserve");
			}
		}

		public override void Hide()
		{
			if (interstitial != null)
			{
				logger.Log("Hide");
				interstitial.Dismiss();
			}
		}

		public override void Cancel()
		{
			// The base cancellation runs before the plugin is told to dismiss the ad.
			base.Cancel();
			if (interstitial != null)
			{
				logger.Log("Cancel");
				interstitial.Dismiss();
			}
		}
	}
}
