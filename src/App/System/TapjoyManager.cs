/*
 * Connects a MonoBehaviour to the Tapjoy SDK. Start subscribes to the connect and
 * placement-request events, and the connect events set IsReady. ShowPlacement stores a callback,
 * shows the loading indicator and requests the "offerwall_unit" placement. The request handlers
 * hide the loading indicator. They either show the content or pass false to the stored callback.
 */
using UnityEngine;
using TapjoyUnity;
using System;
using Cymemex.Framework;

namespace App.System
{
	/// <summary>
	/// Tapjoy管理クラス
	/// </summary>
	public class TapjoyManager : MonoBehaviour {

		private Action<bool> onFinish;
		public TJPlacement placement {set;get;}
		public bool IsReady {set;get;}

		// Use this for initialization
		void Start () {
			placement = null;
			IsReady = false;

			Tapjoy.OnConnectSuccess += HandleOnConnectSuccess;
			Tapjoy.OnConnectFailure += HandleOnConnectFailure;
			TJPlacement.OnRequestSuccess += HandlePlacementRequestSuccess;
			TJPlacement.OnRequestFailure += HandlePlacementRequestFailure;
		}

		public void ShowPlacement(Action<bool> onFinish)
		{
			// Only one callback is kept. A later call replaces it before the earlier request
			// answers.
			this.onFinish = onFinish;
			Core.I.App.ShowLoading (true);
			TJPlacement placment = TJPlacement.CreatePlacement ("offerwall_unit");
			placment.RequestContent ();
		}

		void HandleOnConnectSuccess()
		{
			IsReady = true;
		}
		void HandleOnConnectFailure()
		{
			IsReady = false;
		}

		void HandlePlacementRequestSuccess(TJPlacement placement)
		{
			// These are static events that fire for any placement. Content is shown only for
			// "offerwall_unit", and this path does not call onFinish.
			if (placement.IsContentAvailable () && placement.GetName () == "offerwall_unit") {
				placement.ShowContent ();
				Core.I.App.ShowLoading (false);
			} else {
				Core.I.App.ShowLoading (false);
				Debug.Log ("C#: No content available for " + placement.GetName ());
				if (this.onFinish != null)
					this.onFinish (false);
			}
		}

		void HandlePlacementRequestFailure(TJPlacement placement, string error)
		{
			Debug.Log ("C#: HandlePlacementRequestFailure");
			Debug.Log ("C#: Request for " + placement.GetName () + " has failed because: " + error);
			Core.I.App.ShowLoading (false);
			if (this.onFinish != null)
				this.onFinish (false);
		}
    }
}
