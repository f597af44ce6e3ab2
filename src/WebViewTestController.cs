/*
 * Opens a shared web view either full screen with zero margins or fitted to a rect inside a
 * canvas, and closes it when the page sends a close message through the registered callback.
 */
using UnityEngine;
using Cymemex.Framework;

public class WebViewTestController : MonoBehaviour {

  [SerializeField]
  private GameObject webViewWindowObj;
  [SerializeField]
  private RectTransform viewRectTransform;
  [SerializeField]
  private Canvas canvas;

  void Start() {
    webViewWindowObj.SetActive(false);
    Core.I.App.webViewController.Callback = WebViewCallBack;
  }

  public void OnButtonOpenWebViewFullScreenClick() {
    Core.I.App.webViewController.SetMargins(0, 0, 0, 0);
    Core.I.App.webViewController.Open("http://webview.example/page/sample.html");
  }
  public void OnButtonOpenWebViewWindowClick() {
    webViewWindowObj.SetActive(true);
    Core.I.App.webViewController.SetMarginsInCanvas(viewRectTransform, canvas);
    Core.I.App.webViewController.Open("http://webview.example/page/sample.html");
  }

  private void WebViewCallBack(string message) {
    // Only "web_close" is handled, hiding the window frame and closing the view; any other message
    // is ignored.
    switch (message) {
      case "web_close":
        webViewWindowObj.SetActive(false);
        Core.I.App.webViewController.Close();
        break;
    }
  }
}
