/*
 * Shows a delivery sheet with the current user's id and nickname and at most one login-bonus line,
 * and calls back through OnOk once the stamp has been applied. Initialize rebuilds the item list
 * from a template row, OnButtonStampClick sets the stamp once and plays its tween, and
 * OnCompleteTweenStamp forwards to OnOk.
 */
namespace App.UI {

    using global::System.Collections;
    using global::System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using Cymemex.Framework.UI;
    using Cymemex.Framework;
    using App.Entity;
    using Cymemex.Library;
    using static AppMain;
    using global::System;

    public class UI_DeliverySheet : MonoBehaviour {

        [Header("Private Reference")]
        [SerializeField] private Text textUserId;
        [SerializeField] private Text textNickname;
        [SerializeField] private UI_DeliverySheetItem itemOriginal;
        [SerializeField] private Image imageStamp;
        [SerializeField] private DoTweenController tweenStamp;

        public Action OnOk { get; set; }

        public string UserId {
            set { textUserId.text = value; }
        }

        public string Nickname {
            set { textNickname.text = value; }
        }

        public bool Stamp {
            get { return imageStamp.gameObject.activeSelf; } set { 
                imageStamp.gameObject.SetActive(value);
            }
        }

        private void Start() {
        }

        public void Initialize(LoginBonusItem loginBonusItem) {
            UserId = SingletonMonoBehaviour<Core>.I.App.user.id;
            Nickname = SingletonMonoBehaviour<Core>.I.App.user.Nickname;
            Stamp = false;
            // Every sibling of the template is destroyed, clearing rows left by an earlier call
            // while keeping the template itself.
            foreach (Transform child in itemOriginal.transform.parent.transform) {
                if (child.gameObject != itemOriginal.gameObject) Destroy(child.gameObject);
            }
            // The template is activated before cloning so the clone starts active, then hidden
            // again below so only clones are visible.
            itemOriginal.gameObject.SetActive(true);

            int index = 1;
            if (loginBonusItem != null) {
                UI_DeliverySheetItem item = GameObjectExtensions.Instantiate(itemOriginal.gameObject).GetComponent<UI_DeliverySheetItem>();
                // Passing false keeps the clone's local layout values instead of preserving its
                // world position.
                item.transform.SetParent(itemOriginal.transform.parent, false);
                item.gameObject.name = "DeliverySheetItem" + index;
                item.No = index;
                // The bonus's reward category and item id are turned into the display text; with a
                // null bonus no row is added.
                item.Content = AppUtil.GetRewardItemName((RewardCategory)loginBonusItem.category, loginBonusItem.itemId);
            }

            itemOriginal.gameObject.SetActive(false);
        }

        public void OnButtonStampClick(Button button) {
            // Only the first click has effect: the stamp is shown and the button disabled so it
            // cannot be stamped again.
            if (!Stamp) {
                Stamp = true;
                button.interactable = false;
                // Sound and tween run only when a tween is assigned.
                if (tweenStamp != null) {
                    SingletonMonoBehaviour<Core>.I.App.PlaySe(AppMain.Se.Hanko);
                    tweenStamp.Play();
                }
            }
        }

        /// <summary>
        /// Nothing in this class calls it; it only forwards to OnOk when a listener is set.
        /// </summary>
        public void OnCompleteTweenStamp() {
            if (OnOk != null) OnOk();
        }
    }
}
