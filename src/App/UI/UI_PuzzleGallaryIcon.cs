/*
 * A single gallery slot. Show stores the item, loads its thumbnail only when the user owns it, and
 * enables the image and button; Hide disables both. Button clicks are forwarded through a lazily
 * created subject, so anyone subscribed via ClickAsObservable receives this icon and can read
 * Item.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using System;
using ObdeNex.AttributeLoader;
using App.Entity;
using Cymemex.Framework;

namespace App.UI
{
    public class UI_PuzzleGallaryIcon : AttributeLoaderBaseBehaviour
    {

        [CurrentComponent]
        private Image image;

        [CurrentComponent]
        private Button button;

        public PuzzleItem Item { get; private set; }

        /// <summary>
        /// Stays null until ClickAsObservable is first called, so clicks before that are dropped.
        /// </summary>
        private Subject<UI_PuzzleGallaryIcon> click;

        private void Start()
        {
            button.OnClickAsObservable().Subscribe(_ =>
            {
                OnClick();
            }).AddTo(this);
        }

        public void Show(PuzzleItem item)
        {
            Item = item;
            var purchased = Core.I.App.user.PuzzleList.Find((App.System.User.PuzzleItem one) =>
            {
                return one.productId == item.id;
            }) != null;
            // Unowned items get no thumbnail load and keep whatever sprite the image already
            // holds.
            if (purchased)
            {
                Core.I.App.assetBundleController.LoadPuzzleThumbImage(item.id, sprite =>
                {
                    image.sprite = sprite;
                });
            }
            image.enabled = true;
            button.enabled = true;
        }

        public void Hide()
        {
            image.enabled = false;
            button.enabled = false;
        }

        private void OnClick()
        {
            if (click != null)
            {
                click.OnNext(this);
            }
        }

        public IObservable<UI_PuzzleGallaryIcon> ClickAsObservable()
        {
            // Repeated calls return the same subject, so all subscribers share one click stream.
            return click ?? (click = new Subject<UI_PuzzleGallaryIcon>());
        }
    }
}
