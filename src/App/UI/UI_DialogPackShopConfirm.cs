/*
 * Shows a confirmation dialog for one pack product and carries out its purchase. Initialize stores
 * the product and wires everything else from it. The VIP flag stream and a once-per-second
 * discount-expiry poll both rerun SetPrice. The confirm image is downloaded from the pack host. A
 * purchase-success event republishes the product on the global message broker, and the
 * buy-dialog-ok event opens a completion dialog whose OK closes this one and then calls OnOk.
 * OnButtonYesClick branches on the product kind: kind 3 starts a store purchase, while kinds 1 and
 * 2 check the coin or dia balance first.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;
using System.Collections.Generic;
using App.Entity;
using Cymemex.Framework;

namespace App.UI
{
    public class UI_DialogPackShopConfirm : UI_Dialog
    {
        [Header("Private Reference")]
        [SerializeField] private UI_DialogDiaLack DialogDiaLack;
        [SerializeField] private UI_DialogOk DialogPackShopComplete;
        [SerializeField] private Text textPrice;
        [SerializeField] private RawImage image;
        public Action OnNo { get; set; }
        public Action OnOk { get; set; }

        /// <summary>
        /// Set by Initialize and read by SetPrice and OnButtonYesClick, so Initialize must run
        /// before either of them.
        /// </summary>
        private PackProduct json;
        /// <summary>
        /// Handle of the discount-expiry poll; the poll disposes it and sets it to null from inside
        /// its own tick.
        /// </summary>
        private IDisposable timerDisposable;
        private UniRx.Diagnostics.Logger logger = new UniRx.Diagnostics.Logger(nameof(UI_DialogPackShopConfirm));

        /// <summary>
        /// The price comes from vipDiscount.GetPrice, not from json.price. Kind 1 appends the coin
        /// suffix and kind 2 the dia suffix. Kind 3 uses the label's current text as the format
        /// template, so the serialized label supplies the layout. Any other kind leaves the label
        /// unchanged.
        /// </summary>
        private void SetPrice()
        {
            var price = SingletonMonoBehaviour<Core>.I.App.master.vipDiscount.GetPrice(json);
            if (json.kind == 1)
            {
                textPrice.text = string.Format(
                    "{0}コイン",
                    price
                );
            }
            else if (json.kind == 2)
            {
                textPrice.text = string.Format(
                    "{0}ダイヤ",
                    price
                );
            }
            else if (json.kind == 3)
            {
                textPrice.text = string.Format(
                    textPrice.text,
                    price
                );
            }
        }

        public void Initialize(PackProduct json)
        {
            this.json = json;
            // Recomputes the shown price on every emission of the VIP flag, so a change in VIP
            // status updates the label while the dialog is open.
            SingletonMonoBehaviour<Core>.I.App.iAPController.hasVip.Subscribe(_ =>
            {
                SetPrice();
            }).AddTo(this);
            // A missing or already expired discount is only logged. Only a live discount starts
            // the poll, because its expiry is the one later event here that changes the price.
            var discount = SingletonMonoBehaviour<Core>.I.App.master.vipDiscount.Find(json);
            if (discount == null)
                logger.Log("discount master not found: id " + json.id);
            else if (discount.IsExpired())
                logger.Log("Discount IsExpired");
            else
            {
                // Checks once a second and stops at the first tick where the discount reports
                // expired. For example, a discount that expires 3.5 s after opening leaves the
                // ticks at 1, 2 and 3 s idle; the 4 s tick disposes the poll and refreshes the
                // price once.
                timerDisposable = Observable.Interval(TimeSpan.FromSeconds(1))
                    .Subscribe(_ =>
                    {
                        if (discount.IsExpired())
                        {
                            timerDisposable.Dispose();
                            timerDisposable = null;
                            SetPrice();
                        }
                    });
                // Ties the poll to this component, so it also stops when the dialog is destroyed
                // before the discount expires.
                timerDisposable.AddTo(this);
            }
            // Fully transparent until the download succeeds; on failure it stays invisible.
            image.color = new Color(1, 1, 1, 0);
            // The URL is PackUrl followed by the product's confirmImage. CatchIgnore logs the
            // error details and ends the sequence, so a failed request never reaches the success
            // handler.
            ObservableWWW.GetWWW(HostSettings.Current.PackUrl + json.confirmImage).CatchIgnore((WWWErrorException ex) =>
            {
                var sb = new global::System.Text.StringBuilder();
                sb.AppendLine(ex.RawErrorMessage);
                // The status code is appended only when a response exists; headers are appended in
                // either case.
                if (ex.HasResponse)
                {
                    sb.AppendLine(string.Empty + ex.StatusCode);
                }

                foreach (KeyValuePair<string, string> entry in ex.ResponseHeaders)
                {
                    sb.AppendLine(entry.Key + ":" + entry.Value);
                }
                Debug.Log(sb.ToString());
            }).Subscribe(www =>
            {
                image.color = new Color(1, 1, 1, 1);
                image.texture = www.texture;
                // Sets sampling on the downloaded texture, and SetNativeSize resizes the image to
                // the texture's pixel size.
                image.texture.filterMode = FilterMode.Trilinear;
                image.texture.anisoLevel = 16;
                image.SetNativeSize();
            }).AddTo(this);
            // The productId argument is not checked, so any success reported while this dialog
            // exists publishes this dialog's product as a PackProduct message.
            SingletonMonoBehaviour<Core>.I.App.iAPController.SucceededAsObservable().Subscribe(productId =>
            {
                MessageBroker.Default.Publish(json);
            }).AddTo(this);
            SingletonMonoBehaviour<Core>.I.App.iAPController.BuyDialogOkAsObservable().Subscribe(_ =>
            {
                var dialog = this.OpenDialog<UI_DialogOk>(DialogPackShopComplete);
                // Closes this confirm dialog before running OnOk.
                dialog.OnOk = () =>
                {
                    Close();
                    if (OnOk != null)
                    {
                        OnOk();
                    }
                };
            }).AddTo(this);
        }

        public void OnButtonNoClick()
        {
            // Closes first, then runs the caller's OnNo if one is set.
            Close();
            if (OnNo != null)
            {
                OnNo();
            }
        }

        public void OnButtonYesClick()
        {
            if (json.kind == 3)
            {
                // Starts the store purchase only when no purchase is in progress; otherwise it
                // shows a not-ready message and buys nothing.
                if ((SingletonMonoBehaviour<Core>.I.App.iAPManager.isPurchaseInProgress == false)) {
                    SingletonMonoBehaviour<Core>.I.App.iAPController.BuyItem(json.productId);
                }else{ 
                    SingletonMonoBehaviour<Core>.I.App.dialogManager.OpenOkDialog("購入の準備ができていません", null);
                }
            }
            else
            {
                if (json.kind == 1)
                {
                    // Compares the balance against json.price. For example, with price 100 and 99
                    // coins, it shows the shortage message and returns.
                    if (SingletonMonoBehaviour<Core>.I.App.user.Coin < json.price)
                    {
                        SingletonMonoBehaviour<Core>.I.App.dialogManager.OpenOkDialog("コインが足りません", _ =>
                        {});

                        return;
                    }
                }
                else if (json.kind == 2)
                {
                    if (SingletonMonoBehaviour<Core>.I.App.user.Dia < json.price)
                    {
                        // OK closes only the shortage dialog, so this confirm dialog stays open.
                        var dialog1 = SingletonMonoBehaviour<Core>.I.App.dialogManager.OpenDialog<UI_DialogDiaLack>(DialogDiaLack, true);
                        dialog1.OnOk = () =>
                        {
                            dialog1.Close();
                        };
                        return;
                    }
                }
                // Reached when the coin or dia balance covers the price, or for any other kind,
                // which has no balance check.
                SingletonMonoBehaviour<Core>.I.App.iAPController.BuyPackForDiaOrCoin(json);
            }
        }
    }
}
