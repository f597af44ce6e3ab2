/*
 * Shows a purchase confirmation for one floor: it fills in the sample background image, a dia or
 * coin icon, and the formatted price. It then routes the window's yes and no events to optional
 * subscribers before closing. Callers get those events from YesAsObservable and NoAsObservable,
 * which create their subjects on first call. A press is only forwarded if one of these methods was
 * called before it. Component references are loaded once in Initialize and loaded again one frame
 * later, just before the yes-button sprite is swapped.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;

namespace App.UI
{
    public class UI_DialogFloorConfirm : UI_Dialog
    {
        /// <summary>
        /// Assigned to the yes button's image one frame after Initialize, replacing whatever sprite
        /// the button started with.
        /// </summary>
        [SerializeField] private Sprite buyLabelSprite;

        [LSLibrary.AttributeLoader.ChildComponent("Dia", true)]
        private Image dia;

        [LSLibrary.AttributeLoader.ChildComponent("Coin", true)]
        private Image coin;

        [LSLibrary.AttributeLoader.ChildComponent("Text", true)]
        private Text price;

        [LSLibrary.AttributeLoader.ChildComponent("Image", true)]
        private Image image;

        [LSLibrary.AttributeLoader.CurrentComponent]
        private UI_WindowController window;

        [LSLibrary.AttributeLoader.ChildComponent("ButtonYes/Image", true)]
        private Image buttonYesImage;

        /// <summary>
        /// Created lazily by YesAsObservable. While it is null, OnYes emits nothing.
        /// </summary>
        private Subject<Unit> yes;
        private Subject<Unit> no;

        /// <summary>
        /// 初期化処理
        /// </summary>
        public void Initialize(App.Entity.Floor json)
        {
            // AttributeLoaderの再取得
            LSLibrary.AttributeLoader.AttributeLoader.Load(this);

            // 初期化後に差し替え
            Observable.Return(0).DelayFrame(1).Subscribe(_ =>
                {
                    // The attribute load is repeated after the one-frame delay so buttonYesImage
                    // is resolved again right before its sprite changes. AddTo(this) disposes this
                    // subscription if the dialog is destroyed before the frame passes.
                    LSLibrary.AttributeLoader.AttributeLoader.Load(this);
                    buttonYesImage.sprite = buyLabelSprite;
                }).AddTo(this);

            // 背景取得
            SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.assetBundleController.LoadFloorBuySample(json.id, (Sprite sprite) =>
                {
                    // A missing sample hides the image object instead of showing an empty image.
                    if (sprite == null)
                    {
                        image.gameObject.SetActive(false);
                    }
                    else
                    {
                        image.sprite = sprite;
                    }
                });

            // The integer kind is cast to FloorKind. A value that is neither Dia nor Coin hides
            // both icons and leaves the price text unchanged.
            var kind = (App.Entity.FloorKind)json.kind;

            // 種類によってコストの表示を変える
            dia.gameObject.SetActive(kind == App.Entity.FloorKind.Dia);
            coin.gameObject.SetActive(kind == App.Entity.FloorKind.Coin);

            // 価格
            if (kind == App.Entity.FloorKind.Dia)
            {
                // "#,0" adds digit grouping, so 12000 becomes 12,000 with the counter suffix after
                // it.
                price.text = json.price.ToString("#,0") + "個";
            }
            else if (kind == App.Entity.FloorKind.Coin)
            {
                price.text = json.price.ToString("#,0") + "枚";
            }

            // はい
            window.OnYes.AsObservable().Subscribe(_ =>
            {
                // Subscribers are notified before Close, so they run while the dialog is still
                // open.
                OnYes();
                Close();
            }).AddTo(this);

            // いいえ
            window.OnNo.AsObservable().Subscribe(_ =>
            {
                OnNo();
                Close();
            }).AddTo(this);
        }

        /// <summary>
        /// はい
        /// </summary>
        private void OnYes()
        {
            // A null subject means no caller asked for the yes stream, so the press is dropped.
            if (yes != null)
            {
                yes.OnNext(Unit.Default);
            }
        }

        /// <summary>
        /// いいえ
        /// </summary>
        private void OnNo()
        {
            if (no != null)
            {
                no.OnNext(Unit.Default);
            }
        }

        /// <summary>
        /// はい
        /// </summary>
        public IObservable<Unit> YesAsObservable()
        {
            // The first call creates the subject and later calls return the same one, so every
            // subscriber shares a single stream.
            return yes ?? (yes = new Subject<Unit>());
        }

        /// <summary>
        /// いいえ
        /// </summary>
        public IObservable<Unit> NoAsObservable()
        {
            return no ?? (no = new Subject<Unit>());
        }
    }
}
