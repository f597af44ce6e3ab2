/*
 * Dialog shown after a flyer is viewed. It shows either the remaining panel or the obtained panel,
 * centres the Yes button and shows the user's Chirashi count and ten minus it. The counts are
 * drawn once at start and drawn again when the GetChirashi request calls back. Yes runs OnYes and
 * then closes the dialog when AutoClose is set.
 */
namespace App.UI
{
    using LSLibrary.AttributeLoader;
    using global::System;
    using global::System.Collections;
    using UniRx.Diagnostics;
    using UnityEngine;
    using UnityEngine.UI;
    using Logger = UniRx.Diagnostics.Logger;


    public class UI_DialogShownChirashi : UI_Dialog
    {
        public Action OnYes { get; set; }
        public Action OnNo { get; set; }
        public bool AutoClose = true;

        [ChildComponent("ButtonYes", false)]
        Button             buttonYes;

        [SerializeField] Text             description3;
        [SerializeField] Text             description4;
        [SerializeField] GameObject       remainObj;
        [SerializeField] GameObject       getObj;

        static Logger logger = new Logger("UI_DialogShownChirashi");

        public void Initialize(bool exchanged)
        {
        	  // Exactly one of the two panels is active: the obtained panel when exchanged is
        	  // true, the remaining panel otherwise.
        	  this.remainObj.SetActive(!exchanged);
        	  this.getObj.SetActive(exchanged);
        }

        IEnumerator Start()
        {
        	yield return null;
        	UI_WindowController wc = GetComponent<UI_WindowController>();

        	RectTransform rtf = wc.uiWindow.buttonYes.GetComponent<RectTransform>();
        	// A zero anchored position puts the Yes button on its anchor point.
        	rtf.anchoredPosition = Vector2.zero;

        	// 残り数更新
        	string saveDesc3 = this.description3.text;
        	// The original templates are saved because formatting in place would remove the
        	// placeholders needed for the second update.
        	string saveDesc4 = this.description4.text;
        	var UpdateText = new Action(() => {
        		this.description3.text = String.Format(saveDesc3, SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.Chirashi);
        	  this.description4.text = String.Format(saveDesc4, 10 - SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.Chirashi);
        	});
      		UpdateText();
      		// The counts are redrawn when the request calls back, whatever its result flag.
      		SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.api.GetChirashi((bool result) => {
      			UpdateText();
      		});

        	AttributeLoader.Load(this, false);
        	// buttonYes is filled only by the Load call above, so this assignment must come after
        	// it.
        	backButton = buttonYes;
        }

        public void OnYesClick()
        {
            logger.Log("OnYesClick");
            // OnYes runs before Close, and Close happens only while AutoClose is true, which is
            // the default.
            if (OnYes != null) OnYes();
            if (AutoClose) Close();
        }
   }
}
