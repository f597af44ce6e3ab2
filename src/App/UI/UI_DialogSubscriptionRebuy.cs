/*
 * Offers to buy again a subscription queued in the user's rebuy list. Awake takes the first queued
 * id and removes it from the list, then finds the master subscription for it. It downloads the
 * detail image, relabels the buy and close buttons two frames later, and links a toggle to a
 * preference. Yes starts a purchase unless one is already running, then closes the dialog.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using App.Entity;

namespace App.UI
{
    public class UI_DialogSubscriptionRebuy : UI_Dialog
    {
        public Action OnNo { get; set; }
        public Action OnYes { get; set; }

        [Header("Private Reference")]
        [SerializeField] RawImage rawImage;
        [SerializeField] Toggle toggle;
        [SerializeField] Sprite buySprite;
        [SerializeField] Sprite closeSprite;

        Subscription json;

        void Awake()
        {
            // rebuy[0] throws on an empty list. The id is removed at once, so each opening of the
            // dialog uses up one queued entry, whichever button is pressed.
            int rebuyId = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.userTemporary.subscription.rebuy[0];
            // rebuyId needs to match a master subscription, because json is read below without a
            // check.
            json = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.master.subscriptions.Where(one => one.id == rebuyId).FirstOrDefault();
            SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.userTemporary.subscription.rebuy.RemoveAt(0);

            Debug.Log("UI_DialogSubscriptionRebuy " + HostSettings.Current.SubscriptionUrl + " " + json.detailedImage);

            rawImage.gameObject.SetActive(false);
            ObservableWWW.GetWWW(HostSettings.Current.SubscriptionUrl + json.detailedImage)
                .CatchIgnore((WWWErrorException ex) =>
                {
                    Debug.Log(ex.CreateLog());
                })
                .Subscribe(www =>
                {
                    rawImage.gameObject.SetActive(true);
                    rawImage.texture = www.texture;
                    // The downloaded texture gets trilinear filtering and anisoLevel 16 before the
                    // image is sized to it.
                    rawImage.texture.filterMode = FilterMode.Trilinear;
                    rawImage.texture.anisoLevel = 16;
                    rawImage.SetNativeSize();
                }).AddTo(this);

            Observable.Return(1).DelayFrame(2).Subscribe(_ =>
            {
                // This looks up UI_WindowCustom rather than UI_Window. Child index 1 of each
                // button is taken as its label image.
                var window = GetComponentInChildren<UI_WindowCustom>();

                Image yesImage = window.buttonYes.transform.GetChild(1).GetComponent<Image>();
                yesImage.sprite = buySprite;
                yesImage.SetNativeSize();

                Image noImage = window.buttonNo.transform.GetChild(1).GetComponent<Image>();
                noImage.sprite = closeSprite;
                noImage.SetNativeSize();
            }).AddTo(this);

            // Every change of the toggle is written straight to
            // pref.NoSubscriptionReBoughtRequest.
            toggle.OnValueChangedAsObservable().Subscribe(result =>
            {
                SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.pref.NoSubscriptionReBoughtRequest = result;

            }).AddTo(this);

            // This is set after the subscription above, so any value change it causes also reaches
            // the preference.
            toggle.isOn = false;
        }

        public void OnButtonNoClick()
        {
            Close();
            if (OnNo != null)
                OnNo();
        }

        public void OnButtonYesClick()
        {
            // BuyItem is skipped while a purchase is in progress, but the dialog still closes and
            // calls OnYes either way.
            if (!SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.iAPManager.isPurchaseInProgress)
            {
                SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.iAPController.BuyItem(json.productId);
            }

            Close();
            if (OnYes != null)
                OnYes();
        }
    }
}
