/*
 * Shows a VIP description page in a web view fitted to a rect inside this dialog. Initialize must
 * supply the VipDescription before Start runs. Start sets the title and waits for the window
 * controller's opened event, then fits the web view margins and loads BaseUrl plus json.url. Both
 * the OK path and destruction close the web view.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using App.Entity;
using Cymemex.Framework;

namespace App.UI
{
    public class UI_DialogVipDescriptionDetail : UI_Dialog
    {
        [SerializeField] private RectTransform viewRectTransform;
        [SerializeField] private Canvas canvas;
        [SerializeField] private Text textTitle;
        private VipDescription json;

        public void Initialize(VipDescription json)
        {
            this.json = json;
        }

        // Use this for initialization
        void Start()
        {
            textTitle.text = json.name;
            var windowController = GetComponent<UI_WindowController>();
            // Opens the page from the opened event rather than directly in Start.
            windowController.onOpened = () =>
            {
                SingletonMonoBehaviour<Core>.I.App.webViewController.SetMarginsInCanvas(viewRectTransform, canvas);
                SingletonMonoBehaviour<Core>.I.App.webViewController.Open(SingletonMonoBehaviour<Core>.I.App.api.BaseUrl + json.url);
            };
            // Routes the window controller's OK to the same handler as the button.
            windowController.OnOk.AsObservable().Subscribe(_ =>
            {
                OnButtonOkClick();
            }).AddTo(this);
        }

        public void OnButtonOkClick()
        {
            SingletonMonoBehaviour<Core>.I.App.webViewController.Close();
            Close();
        }

        void OnDestroy()
        {
            // Also closes the web view here, so it does not outlive the dialog when the dialog is
            // destroyed without OK; after OK the close runs twice.
            SingletonMonoBehaviour<Core>.I.App.webViewController.Close();
        }
    }
}
