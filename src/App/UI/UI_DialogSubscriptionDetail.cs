/*
 * Shows the details of one subscription passed to Initialize. It downloads the subscription's
 * detail image and shows it at native size once loaded. Two frames later it sets the window title
 * and relabels the window's buttons, depending on whether the user already owns the subscription.
 * The stored bought flag decides whether Yes calls OnYes or OnNo.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using App.Entity;

namespace App.UI
{
    public class UI_DialogSubscriptionDetail : UI_Dialog
    {
        public Action OnNo { get; set; }
        public Action OnYes { get; set; }

        [Header("Private Reference")]
        [SerializeField] RawImage rawImage;
        [SerializeField] Sprite buySprite;
        [SerializeField] Sprite closeSprite;

        /// <summary>
        /// This is set only inside the delayed step of Initialize, so it stays false until two
        /// frames have passed.
        /// </summary>
        private bool bought;

        public void Initialize(Subscription json)
        {
            Debug.Log("UI_DialogSubscriptionDetail " + HostSettings.Current.SubscriptionUrl + " " + json.detailedImage);

            // The image stays hidden unless the download succeeds. On a WWW error the exception is
            // logged and CatchIgnore ends the stream without showing anything.
            rawImage.gameObject.SetActive(false);
            ObservableWWW.GetWWW(HostSettings.Current.SubscriptionUrl + json.detailedImage)
                .CatchIgnore((WWWErrorException ex)=>
                {
                    Debug.Log(ex.CreateLog());
                })
                .Subscribe(www =>
                {
                    rawImage.gameObject.SetActive(true);
                    rawImage.texture = www.texture;
                    rawImage.SetNativeSize();
                }).AddTo(this);

            // The window's child parts are read two frames later, not immediately. AddTo(this)
            // ties both subscriptions to this component's lifetime.
            Observable.Return(1).DelayFrame(2).Subscribe(_ =>
            {
                var window = GetComponentInChildren<UI_Window>();
                window.title.GetComponentInChildren<Text>().text = json.name;

                Button yes = window.buttonYes;
                bought = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.userTemporary.subscription.has.Contains(json.id);
                // When the subscription is already owned, the No button is hidden and Yes is moved
                // to x = 0 with its y kept.
                if (bought)
                {
                    RectTransform rectTransform = yes.GetComponent<RectTransform>();
                    Vector2 v = rectTransform.anchoredPosition;
                    rectTransform.anchoredPosition = new Vector2(0f, v.y);
                    window.buttonNo.gameObject.SetActive(false);
                }
                else
                {
                    // Child index 1 of each button is taken to be the label image that receives
                    // the sprite.
                    Image yesImage = yes.transform.GetChild(1).GetComponent<Image>();
                    yesImage.sprite = buySprite;
                    yesImage.SetNativeSize();
                }

                Image noImage = window.buttonNo.transform.GetChild(1).GetComponent<Image>();
                noImage.sprite = closeSprite;
                noImage.SetNativeSize();
            }).AddTo(this);
        }

        public void OnButtonNoClick()
        {
            Close();
            if (OnNo != null)
                OnNo();
        }

        /// <summary>
        /// When the subscription is already owned, Yes is treated as a close and calls OnNo instead
        /// of OnYes.
        /// </summary>
        public void OnButtonYesClick()
        {
            Close();
            if (bought)
            {
                if (OnNo != null)
                    OnNo();
            }
            else
            {
                if (OnYes != null)
                    OnYes();
            }
        }
    }
}
