/*
 * First-run consent dialog with yes, no and privacy-policy buttons. Start is a coroutine that
 * waits one frame, binds the child fields by name, and clones the yes button to make the
 * privacy-policy button. It then waits another frame before fixing the background's size and
 * position by hand. Only after that are the three buttons wired to handlers. Each handler runs its
 * callback and then closes the dialog if AutoClose is set.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Diagnostics;
using LSLibrary.AttributeLoader;

namespace App.UI
{
    /// <remarks>
    /// 初回利用時だけなので他のやり方はやっていない
    /// </remarks>
    public class UI_DialogFirstRunPrivacyPolicy : UI_Dialog
    {
        /// <summary>
        /// One shared logger is used for every instance of this dialog.
        /// </summary>
        private static UniRx.Diagnostics.Logger logger = new UniRx.Diagnostics.Logger("UI_DialogFirstRunPrivacyPolicy");

        [SerializeField] private Sprite yesSprite;
        [SerializeField] private Sprite noSprite;
        [SerializeField] private Sprite privacyPolicySprite;

        public bool AutoClose = false;
        private GameObject privacyPolicyObject;

        [ChildComponent("ButtonYes")] private Image yesImage;
        [ChildComponent("ButtonNo")] private Image noImage;
        private Image privacyPolicyImage;

        [ChildComponent("ButtonYes")] private Button yesButton;
        [ChildComponent("ButtonNo")] private Button noButton;
        private Button privacyPolicyButton;

        [ChildComponent("ButtonYes/Image")] private GameObject yesDeactive;
        [ChildComponent("ButtonNo/Image")] private GameObject noDeactive;

        [ChildComponent("Layout")] private VerticalLayoutGroup verticalLayout;
        [ChildComponent("ContentsBg")] private RectTransform contentsBgRectTransform;
        [ChildComponent("ContentsBg")] private LayoutElement contentsBgLayoutElement;

        public Action OnYes {get; set;}
        public Action OnNo {get; set;}
        public Action OnPrivacyPolicy {get; set;}
        public string text { get; set; }

        // Use this for initialization
        IEnumerator Start()
        {
            // load attributes
            yield return null;
            // The fields tagged with ChildComponent stay null until this load runs, so nothing may
            // use them before this point.
            AttributeLoader.Load(this);
            // The greyed-out overlays are hidden before the yes button is cloned, so the clone's
            // "Image" child also starts hidden.
            yesDeactive.SetActive(false);
            noDeactive.SetActive(false);

            //プライバシーポリシーボタンのインスタンス生成
            privacyPolicyObject = UnityEngine.Object.Instantiate(yesImage.gameObject);
            privacyPolicyObject.transform.SetParent(yesImage.transform.parent);
            // SetParent keeps world position by default, which can change the clone's scale, so
            // the scale is reset to one.
            privacyPolicyObject.transform.localScale = Vector3.one;
            //名前
            privacyPolicyObject.name = "ButtonCancel";
            //画像
            privacyPolicyImage = privacyPolicyObject.GetComponent<Image>();
            //ボタン
            privacyPolicyButton = privacyPolicyObject.GetComponent<Button>();

            yesImage.sprite = yesSprite;
            yesImage.SetNativeSize();
            noImage.sprite = noSprite;
            noImage.SetNativeSize();
            privacyPolicyImage.sprite = privacyPolicySprite;
            privacyPolicyImage.SetNativeSize();

            // The vertical layout is disabled right after placing the clone, so the group does not
            // rearrange the buttons and the clone stays 150 units up.
            privacyPolicyImage.transform.localPosition = new Vector3(0, 150, 0);
            verticalLayout.enabled = false;

            // A second frame passes before the background layout element is turned off and its
            // rect is set by hand.
            yield return null;

            contentsBgLayoutElement.enabled = false; //うまく切り替わらないので一瞬止める
            contentsBgRectTransform.sizeDelta = new Vector2(576, 390);
            contentsBgRectTransform.anchoredPosition = new Vector3(288, -200, 0);


            // The handlers are wired only at the end of Start, so clicks before the coroutine
            // finishes do nothing. AddTo ties each subscription to this component's lifetime.
            this.yesButton.OnClickAsObservable().Subscribe(_ => OnYesClick()).AddTo(this);
            this.noButton.OnClickAsObservable().Subscribe(_ => OnNoClick()).AddTo(this);
            this.privacyPolicyButton.OnClickAsObservable().Subscribe(_ => OnPrivacyPolicyClick()).AddTo(this);

            // The first Text found among the children gets the custom text, but only when text is
            // non-empty; otherwise the prefab's text stays.
            if (!string.IsNullOrEmpty(text)) {
                GetComponentInChildren<Text>().text = text;
            }
        }

        public void OnYesClick()
        {
            logger.Log("OnYes!");

            if (OnYes != null) {
                OnYes();
            }

            // The callback always runs before the optional close. The same order holds in the
            // other two handlers.
            if (AutoClose) {
                Close();
            }
        }

        public void OnNoClick()
        {
            logger.Log("OnNo!");

            if (OnNo != null) {
                OnNo();
            }

            if (AutoClose) {
                Close();
            }
        }

        public void OnPrivacyPolicyClick()
        {
            logger.Log("OnPrivacyPolicyClick!");

            if (OnPrivacyPolicy != null) {
                OnPrivacyPolicy();
            }

            if (AutoClose) {
                Close();
            }
        }
    }
}
