/*
 * Hosts a web view in a dialog. Once the window controller reports it has opened, the shared web
 * view is fitted to viewRectTransform inside canvas and loads url. OnClose and OnDestroy both
 * close it.
 */
using Cymemex.Framework;
using UnityEngine;

namespace App.UI
{
	public class UI_DialogWebView : UI_Dialog
	{
		[Header("Private Reference")]
		[SerializeField]
		RectTransform viewRectTransform;

		[SerializeField]
		Canvas canvas;

		public string url
		{
			get;
			set;
		}

		// Use this for initialization
		void Start()
		{
			var ctrl = GetComponent<UI_WindowController>();
			// url is read only when onOpened fires, so it has to be set before the dialog finishes
			// opening.
			ctrl.onOpened = () =>
			{
				Core.I.App.webViewController.SetMarginsInCanvas(viewRectTransform, canvas);
				Core.I.App.webViewController.Open(url);
			};
		}

		public void OnClose()
		{
			Core.I.App.webViewController.Close();
			Close();
		}

		void OnDestroy()
		{
			// 遷移元に戻ったときに強制で閉じる
			Core.I.App.webViewController.Close();
		}
	}
}
