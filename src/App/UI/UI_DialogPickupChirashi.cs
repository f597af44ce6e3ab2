/*
 * Asks whether to show or drop a picked-up flyer. The dialog swaps its Yes and No labels for two
 * sprites and fills its texts with the pickup count, the user's current Chirashi count and ten
 * minus it. Yes and No run the caller's action and then close the dialog when AutoClose is set.
 */
namespace App.UI
{
    using global::System;
    using global::System.Collections;
    using UniRx.Diagnostics;
    using UnityEngine;
    using UnityEngine.UI;
    using Logger = UniRx.Diagnostics.Logger;


    public class UI_DialogPickupChirashi : UI_Dialog
    {
        public Action OnYes { get; set; }
        public Action OnNo { get; set; }
        public bool AutoClose = true;

        [SerializeField] Text             description1;
        [SerializeField] Text             description3;
        [SerializeField] Text             description4;
        [SerializeField] Sprite           showSprite;
        [SerializeField] Sprite           dropSprite;

        static Logger logger = new Logger("UI_DialogPickupChirashi");

        public void Initialize(int getCount)
        {
        	  // Formats the text in place, so a second call finds no placeholder left and shows
        	  // the first count.
        	  description1.text = String.Format(description1.text, getCount);
        }

        IEnumerator Start()
        {
        	// Waiting one frame defers the rest until after this frame's Start calls, so the
        	// window controller is read after that setup.
        	yield return null;
        	UI_WindowController wc = GetComponent<UI_WindowController>();

        	// ボタンのスプライト差し替え
        	wc.uiWindow.buttonYesLabelImage.sprite = showSprite;
        	// SetNativeSize resizes each label image to its new sprite's own dimensions.
        	wc.uiWindow.buttonYesLabelImage.SetNativeSize();

        	wc.uiWindow.buttonNoLabelImage.sprite = dropSprite;
        	wc.uiWindow.buttonNoLabelImage.SetNativeSize();

        	// 残り数更新
        	this.description3.text = String.Format(this.description3.text, SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.Chirashi);
        	// Example: with Chirashi 3, description3 shows 3 and description4 shows 7.
        	this.description4.text = String.Format(this.description4.text, 10 - SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.Chirashi);
        }

        public void OnYesClick()
        {
            logger.Log("OnYesClick");
            // The action runs before Close, and Close happens only while AutoClose is true, which
            // is the default.
            if (OnYes != null) OnYes();
            if (AutoClose) Close();
        }

        public void OnNoClick()
        {
            logger.Log("OnNoClick");
            if (OnNo != null) OnNo();
            if (AutoClose) Close();
        }
   }
}
