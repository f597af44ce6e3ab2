/*
 * Shows a flyer image whose button stays locked until its tweens have all completed once. A click
 * then fades the image out and destroys it, and notifies anyone subscribed through
 * OnClickAsObservable. The image, button and tweens come from this GameObject through the
 * CurrentComponent attributes.
 */
namespace App.UI
{
    using DG.Tweening;
    using LSLibrary.AttributeLoader;
    using Cymemex.Library;
    using global::System.Linq;
    using UniRx;
    using global::System;
    using UniRx.Diagnostics;
    using UnityEngine;
    using UnityEngine.UI;


    public class UI_Chirashi : AttributeLoaderBaseBehaviour
    {
        [CurrentComponent]
        Image       image;

        [CurrentComponent]
        Button      button;

        [CurrentComponents]
        DoTweenControllerEx[]     tweens;

        Subject<Unit> click;

        private void Start()
        {
            button.interactable = false;

            // Zip pairs one completion from each tween, so the button unlocks only when the last
            // of them has finished.
            tweens.Select(one => one.OnComplete.AsObservable())
                .Zip()
                  .Subscribe(_ =>
                  {
                      button.interactable = true;
                  })
                  .AddTo(this);

            button.OnClickAsObservable().Subscribe(_ =>
            {
                // Locked again at once, so taps during the 0.5 second fade cannot fire a second
                // click.
                button.interactable = false;

                image.DOColor(new Color(1.0f, 1.0f, 1.0f, 0f), 0.5f)
                     .OnComplete(() =>
                     {
                         Destroy(this.gameObject);
                     });

                this.OnClick();
            })
          .AddTo(this);
        }

        public void DisableButton()
        {
            button.interactable = false;
        }

        void OnClick()  
        {
          // Clicks are only delivered once OnClickAsObservable has created the subject; earlier
          // clicks go nowhere.
          if (this.click != null) this.click.OnNext(Unit.Default);
        }

        public IObservable<Unit> OnClickAsObservable()
        {
          // Creates the subject on first call and returns the same one after that.
          return this.click ?? (this.click = new Subject<Unit>());
        }
    }
}
