/*
 * A web-view dialog with yes and no buttons. Each handler closes the shared web view, runs its
 * optional callback and then always closes the dialog; there is no AutoClose switch.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Cymemex.UniRxExtention;
using LSLibrary.AttributeLoader;
using UniRx;
using UniRx.Diagnostics;
using Cymemex.Framework.Log;
using Cymemex.Framework;
using Logger = UniRx.Diagnostics.Logger;

namespace App.UI
{
	public class UI_DialogiOSVipCheckExpire : UI_DialogWebView
	{	
		public Action OnYes{ get; set; }
		public Action OnNo{ get; set; }

		private static Logger logger = new Logger("UI_DialogiOSVipCheckExpire");

		public void OnYesClick()
		{
			logger.Log("OnYesClick");

			Core.I.App.webViewController.Close();

			if (OnYes != null)
			{
				OnYes();
			}

			Close();
		}

		public void OnNoClick()
		{
			logger.Log("OnNoClick");

			Core.I.App.webViewController.Close();

			if (OnNo != null)
			{
				OnNo();
			}

			Close();
		}
	}
}
