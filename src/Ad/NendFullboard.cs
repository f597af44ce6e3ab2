namespace Ad
{
	using UnityEngine;

	using UniRx;
	using UniRx.Diagnostics;

	public class NendFullboard : InterstitialBase
	{

		static Logger logger = new Logger("NendAdFullboard");

		[SerializeField] NendInterstitialID android;
		[SerializeField] NendInterstitialID iOS;

		/// <summary>
		/// Always returns the android IDs, so the iOS field is never read here.
		/// </summary>
		NendInterstitialID Id{ get{ return android; } }

		[System.Serializable]
		class NendInterstitialID
		{

			public string apiKey = string.Empty;
			public string spotID = string.Empty;
		}

		NendUnityPlugin.AD.FullBoard.NendAdFullBoard interstitial;

		#region MonoBehaviour functions

		void Start()
		{
			// In the editor no plugin instance is created, so interstitial stays null and Show and
			// Hide skip the plugin call.
			if (Application.isEditor)
			{
				return;
			}

			// create NendFullboard instance.
			interstitial = NendUnityPlugin.AD.FullBoard.NendAdFullBoard.NewFullBoardAd(Id.spotID, Id.apiKey);
			// set Delegate function.
			interstitial.AdLoaded += AdLoaded;
			interstitial.AdShown += AdShown;
			interstitial.AdClicked += AdClicked;
			interstitial.AdFailedToLoad += AdFailedToLoad;
			interstitial.AdDismissed += AdDismissed;

			// The first load starts at Start; a ready event then comes through AdLoaded and
			// OnReady.
			interstitial.Load();
		}

		void OnDestroy()
		{
			// Mirrors Start: in the editor nothing was subscribed, and interstitial is null here.
			if (Application.isEditor)
			{
				return;
			}

			interstitial.AdLoaded -= AdLoaded;
			interstitial.AdShown -= AdShown;
			interstitial.AdClicked -= AdClicked;
			interstitial.AdFailedToLoad -= AdFailedToLoad;
			interstitial.AdDismissed -= AdDismissed;

		}

		#endregion

		#region Delegate functions

		/// <summary>
		/// Called when ad loaded.
		/// </summary>
		/// <param name="instance">NendAdFullBoard which is sender.</param>
		void AdLoaded(NendUnityPlugin.AD.FullBoard.NendAdFullBoard instance)
		{
			logger.LogFormat("AdLoaded");
			OnReady();
		}

		/// <summary>
		/// Called when ad shown.
		/// </summary>
		/// <param name="instance">NendAdFullBoard which is sender.</param>
		void AdShown(NendUnityPlugin.AD.FullBoard.NendAdFullBoard instance)
		{
			logger.LogFormat("AdShown");
			OnShow();
		}

		/// <summary>
		/// Called when ad clicked.
		/// </summary>
		/// <param name="instance">NendAdFullBoard which is sender.</param>
		void AdClicked(NendUnityPlugin.AD.FullBoard.NendAdFullBoard instance)
		{
			logger.LogFormat("AdClicked");
			// A click is reported as a close, so listeners see the same event as for a dismissal.
			OnClose();
		}

		/// <summary>
		/// Called When Receive AD is Failed.
		/// </summary>
		/// <param name='instance'>NendAdFullBoard which is sender.</param>
		/// <param name='error'>FullBoard ad error type.</param>
		void AdFailedToLoad(NendUnityPlugin.AD.FullBoard.NendAdFullBoard instance, NendUnityPlugin.AD.FullBoard.NendAdFullBoard.FullBoardAdErrorType error)
		{
			switch (error)
			{
				case NendUnityPlugin.AD.FullBoard.NendAdFullBoard.FullBoardAdErrorType.FailedAdRequest:
					logger.LogFormat("FailedAdRequest");
					break;
				case NendUnityPlugin.AD.FullBoard.NendAdFullBoard.FullBoardAdErrorType.FailedDownloadImage:
					logger.LogFormat("FailedDownloadImage");
					break;
				case NendUnityPlugin.AD.FullBoard.NendAdFullBoard.FullBoardAdErrorType.InvalidAdSpaces:
					logger.LogFormat("InvalidAdSpaces");
					break;
			}
			// OnFailed runs for every error type, including ones the switch does not log.
			OnFailed();
		}

		/// <summary>
		/// Called when dismiss fullscreen.
		/// </summary>
		/// <param name='instance'>NendAdFullBoard which is sender.</param>
		void AdDismissed(NendUnityPlugin.AD.FullBoard.NendAdFullBoard instance)
		{
			logger.LogFormat("AdDismissed");
			// Starts loading the next ad before close listeners run, so a later Show can find it
			// ready.
			interstitial.Load();
		
			OnClose();
		}

		#endregion

		#region IInterstitial function

		public override void Show()
		{
			// IsReady is set by OnReady and cleared once an ad is shown, until the next one loads.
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
				//Reserve if not loaded.
				Reserve();
				logger.Log("Show not ready! reserve");
			}

		}

		public override void Hide()
		{
			if (interstitial != null)
			{
				logger.Log("Hide");
				// Hide and Cancel dispose the plugin instance and then create and load a new one,
				// so a later Show calls into a live instance.
				interstitial.Dispose();
				OnDestroy();
				Start();
			}
		}

		public override void Cancel()
		{
			// Clears the reservation first, so a load after cancelling does not show the ad.
			base.Cancel();
			if (interstitial != null)
			{
				logger.Log("Cancel");
				interstitial.Dispose();
				OnDestroy();
				Start();
			}
		}

		#endregion
	}
}
