/*
 * Plays the login bonus sequence. Initialize first reports the bonus item to the server and builds
 * the view only on success. Building collects every master item in the same login bonus, keyed by
 * day number, and shows today's reward, the end date and one page of five day slots. The delivery
 * sheet's OK reveals the bonus panel and plays its tweens. Tween completion handlers then show the
 * big and small stamps, mark today's slots as received and enable the OK button. OK closes the
 * dialog and then calls OnOk.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Cymemex.Library;
using static AppMain;

using App.Entity;

namespace App.UI
{
    public class UI_DialogLoginBonus : UI_Dialog
    {
        // 1画面に表示するログインボーナスの数
        public const int LOGINBONUS_ITEM_UNIT = 5;

        [Header("Private Reference")]

        [SerializeField]
        private UI_DeliverySheet objDeliverySheet;
        [SerializeField]
        private GameObject objDelivery;
        [SerializeField]
        private DoTweenController tweenDeliverySheet;

        [SerializeField]
        private GameObject objLoginBonus;
        [SerializeField]
        private DoTweenController tweenLoginBonus;

        [SerializeField]
        private DoTweenController tweenGetStampBig;
        [SerializeField]
        private DoTweenController tweenGetStamp;

        [SerializeField]
        private UI_LoginBonusItem objTodayLoginBonus;
        /// <summary>
        /// Set while building the page to the clone for today's day number. The small stamp is
        /// positioned on it.
        /// </summary>
        private UI_LoginBonusItem objNextLoginBonus;

        [SerializeField]
        private UI_LoginBonusItem loginBonusItemOriginal;

        [SerializeField]
        private Text textTerm;

        [SerializeField]
        private Button buttonOk;

        private int loginBonusId = 0;
        private int loginBonusItemId = 0;

        private Dictionary<int,LoginBonusItem> loginBonusItemList;

        public Action OnOk{ get; set; }

        /// <summary>
        /// The label's current text is the format template, so it must still contain its
        /// placeholder when this is set.
        /// </summary>
        public string Term{
            set{
                this.textTerm.text=string.Format( this.textTerm.text,value);
            }
        }

        void Awake () {
            // Both panels and both stamps stay hidden until the sequence shows them.
            objDelivery.SetActive(false);
            objLoginBonus.SetActive(false);
            tweenGetStampBig.gameObject.SetActive(false);
            tweenGetStamp.gameObject.SetActive(false);

            foreach (var item in GetComponentsInChildren<DoTweenController>(true))
            {
                foreach (var tween in item.tweenList)
                {
                    // Halves every tween in the children, including inactive ones, so a 0.8 second
                    // tween plays in 0.4 seconds.
                    tween.duration = tween.duration / 2;
                }
            }
        }

        void Start () {
        
        }

        void Update () {
        
        }

        public void Initialize(int id) {
            loginBonusItemId = id;
            // When the server reports failure, nothing is built and the panels stay hidden from
            // Awake.
            SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.api.FinishLoginBonus(loginBonusItemId, _ =>
            {
                if (!_)
                {
                    return;
                }
                
                _Initialize(loginBonusItemId);
            });
        }
        
        private void _Initialize (int id) {
            // Reads the id stored by Initialize to find today's item and its login bonus id.
            LoginBonusItem loginBonusItem = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.master.loginBonusItems[loginBonusItemId];
            loginBonusId = loginBonusItem.loginBonusId;

            loginBonusItemList = new Dictionary<int, LoginBonusItem>();
            // Scans every master item by index and keeps those of the same login bonus, keyed by
            // day number. A repeated number keeps the last item.
            for (var index = 0; index < SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.master.loginBonusItems.Count; index++)
            {
                LoginBonusItem item = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.master.loginBonusItems.GetByIndex(index);

                if (item.loginBonusId != loginBonusId)
                {
                continue;
                }

                loginBonusItemList[item.no] = item;
            }

            // The end date string is parsed and shown as month/day through the term label's format
            // placeholder.
            DateTime endDate = DateTime.Parse(SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.master.loginBonuses[loginBonusId].endDate);
            textTerm.text = string.Format( textTerm.text , endDate.ToString("MM/dd") );

            objTodayLoginBonus.SetRewardNum((RewardCategory)loginBonusItem.category, loginBonusItem.num);

            AppUtil.SetRewardImageThumb(objTodayLoginBonus.Thumb, (RewardCategory)loginBonusItem.category, loginBonusItem.itemId);
            // Today's big slot starts unstamped and is marked in OnCompleteTweenGetStampBig.
            objTodayLoginBonus.Got = false;

            foreach (Transform child in loginBonusItemOriginal.transform.parent.transform) {
                if (child.gameObject != loginBonusItemOriginal.gameObject) {
                    Destroy (child.gameObject);
                }
            }

            int start = 0;
            if (loginBonusItem.no > 1) {
                // For day 5, (5-1)/5*5 is 0, so the page shows days 1 to 5. For day 6 the start is
                // 5, so it shows 6 to 10.
                start = (loginBonusItem.no - 1) / LOGINBONUS_ITEM_UNIT * LOGINBONUS_ITEM_UNIT;
            }

            loginBonusItemOriginal.gameObject.SetActive(true);
            foreach (int key in loginBonusItemList.Keys) {
                // Only keys in the range (start, start+5] belong to the current page.
                if (key <= start || key > start + LOGINBONUS_ITEM_UNIT) {
                    continue;
                }
                LoginBonusItem item = loginBonusItemList[key];

                UI_LoginBonusItem comp = loginBonusItemOriginal.gameObject.Instantiate().GetComponent<UI_LoginBonusItem>();
                comp.transform.SetParent(loginBonusItemOriginal.transform.parent, false);
                comp.name = "LoginBonusItem" + key;

                comp.SetRewardNum((RewardCategory)item.category, item.num);
                AppUtil.SetRewardImageSmall(comp.Thumb, (RewardCategory)item.category, item.itemId);
                // Earlier days show as received. Today's slot stays unstamped until the small
                // stamp tween finishes.
                if (key < loginBonusItem.no) {
                    comp.Got = true;
                } else {
                    comp.Got = false;
                    if (key == loginBonusItem.no) {
                        objNextLoginBonus = comp;
                    }
                }
                // The slot for the next day is highlighted.
                comp.Shiny = key == loginBonusItem.no + 1;
            }
            loginBonusItemOriginal.gameObject.SetActive(false);

            // Today's number is always in the list because its own item passed the login bonus
            // filter.
            objDeliverySheet.Initialize(loginBonusItemList[loginBonusItem.no]);
            objDeliverySheet.OnOk = () => {
                objLoginBonus.SetActive(true);
                if (tweenLoginBonus != null) {
                    tweenLoginBonus.Play();
                }
                if (tweenDeliverySheet != null) {
                    tweenDeliverySheet.Play();
                }
            };
            objDelivery.SetActive(true);
            objLoginBonus.SetActive(false);
            // OK stays disabled until OnCompleteTweenLoginBonus starts the stamp tweens.
            buttonOk.interactable = false;
        }

        public void OnCompleteTweenDeliverySheet() {
            objDelivery.SetActive(false);
        }
        public void OnCompleteTweenGetStampBig() {
            // Marks today's big slot as received when the big stamp finishes.
            objTodayLoginBonus.Got = true;
            tweenGetStampBig.gameObject.SetActive(false);
        }

        public void OnCompleteTweenGetStamp() {
            // Marks today's page slot as received when the small stamp finishes.
            objNextLoginBonus.Got = true;
            tweenGetStamp.gameObject.SetActive(false);
        }


        public void OnCompleteTweenLoginBonus() {
            if (tweenGetStampBig != null) {
                tweenGetStampBig.gameObject.SetActive(true);
                tweenGetStampBig.Play();
            }
            if (tweenGetStamp != null) {
                // The small stamp is moved onto today's slot before it plays.
                tweenGetStamp.gameObject.transform.position = objNextLoginBonus.transform.position;
                tweenGetStamp.gameObject.SetActive(true);
                tweenGetStamp.Play();
            }
            buttonOk.interactable = true;
        }

        public void OnButtonOkClick() {
			// Disabled first so a second click cannot trigger OnOk again.
			buttonOk.interactable = false;
            Close();
            if (this.OnOk != null) {
                this.OnOk();
            }
        }
    }
}
