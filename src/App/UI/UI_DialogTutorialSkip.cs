/*
 * Builds a three-button dialog at runtime: yes, no, and a skip button cloned from the yes button.
 * Start resolves child components through AttributeLoader, clones and places the buttons, assigns
 * their sprites and subscribes to each button's clicks. Yes and no go through OnYesClick and
 * OnNoClick, which run the callback and then close when AutoClose is set. The skip button runs
 * OnSkip directly. Optional text replaces the first Text found among the children.
 */
using UnityEngine;
using UnityEngine.UI;
using LSLibrary.AttributeLoader;
using UniRx;
using System;

namespace App.UI
{
    public class UI_DialogTutorialSkip : UI_Dialog
    {
        [SerializeField]
        private Sprite yesSprite;
        
        [SerializeField]
        private Sprite noSprite;
        
        [SerializeField]
        private Sprite skipSprite;
        
        /// <summary>
        /// Read at click time, so it can be changed after Start.
        /// </summary>
        public bool AutoClose;

        private GameObject skipObject;

        /// <summary>
        /// Filled by AttributeLoader.Load in Start from the named child paths; these fields are
        /// null before Start.
        /// </summary>
        [ChildComponent("ButtonYes", false)]
        private Image yesImage;
        
        [ChildComponent("ButtonNo", false)]
        private Image noImage;
        
        /// <summary>
        /// Has no attribute because the component only exists once Start clones the yes button;
        /// skipButton is the same.
        /// </summary>
        private Image skipImage;
        
        [ChildComponent("ButtonYes", false)]
        private Button yesButton;
        
        [ChildComponent("ButtonNo", false)]
        private Button noButton;
        
        private Button skipButton;

        [ChildComponent("ButtonYes/Image", false)] 
        private GameObject yesDeactive;
        
        [ChildComponent("ButtonNo/Image", false)]
        private GameObject noDeactive; 

        public Action OnYes { get; set; }
        public Action OnNo { get; set; }
        public Action OnSkip { get; set; }
        public string text { get; set; }

        // Use this for initialization
        void Start()
        {
            // Must run first, because every following line uses the fields it fills.
            AttributeLoader.Load(this, false);
            // Hides these children before cloning, so the cloned skip button copies the hidden
            // state.
            yesDeactive.SetActive(false);
            noDeactive.SetActive(false);
            
            // 他のボタンと同じ見栄えのスキップボタンを作成する
            skipObject = Instantiate(yesImage.gameObject);
            // The clone becomes a sibling of the yes button. Its scale is reset because SetParent
            // keeps world scale by default.
            skipObject.transform.SetParent(yesImage.transform.parent);
            skipObject.transform.localScale = Vector3.one;
            skipObject.name = "ButtonCancel";
            skipImage = skipObject.GetComponent<Image>();
            skipButton = skipObject.GetComponent<Button>();
            
            // Each image takes its sprite's native size and then a fixed local position: skip at x
            // -188, no at -3 and yes at 182, all at y -3.
            yesImage.sprite = yesSprite;
            yesImage.SetNativeSize();
            yesImage.transform.localPosition = new Vector3(182f, -3f, 0);
            noImage.sprite = noSprite;
            noImage.SetNativeSize();
            noImage.transform.localPosition = new Vector3(-3f, -3f, 0);
            skipImage.sprite = skipSprite;
            skipImage.SetNativeSize();
            skipImage.transform.localPosition = new Vector3(-188f, -3f, 0); 
            
            yesButton.OnClickAsObservable().Subscribe(_ => 
            {
                OnYesClick();
            }).AddTo(this);
            noButton.OnClickAsObservable().Subscribe(_ => 
            {
                OnNoClick();
            }).AddTo(this);
            // Skip calls OnSkip directly instead of OnSkipClick, so AutoClose does not close the
            // dialog on a skip click.
            skipButton.OnClickAsObservable().Subscribe(_ => 
            {
                if (OnSkip != null) OnSkip();
            }).AddTo(this);
            
            // Applied only once in Start, so text must be set before Start runs.
            if(!string.IsNullOrEmpty(text))
            {
                GetComponentInChildren<Text>().text = text;
            }
        }

        public void OnYesClick()
        {
            Debug.Log("UI_DialogTutorialSkip::OnYes!");
            
            // The callback runs before the optional Close in all three click handlers.
            if( OnYes != null ) OnYes.Invoke();
            
            if( AutoClose ) Close();
        }

        public void OnNoClick()
        {
            Debug.Log("UI_DialogTutorialSkip::OnNo!");
            
            if( OnNo != null )OnNo.Invoke();

            if( AutoClose )Close();
        }
        
        public void OnSkipClick()
        {
            Debug.Log("UI_DialogTutorialSkip::OnSkip!");
            
            if( OnSkip != null ) OnSkip.Invoke();
            
            if( AutoClose ) Close();
        }
    }
}
