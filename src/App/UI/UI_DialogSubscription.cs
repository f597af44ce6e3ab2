/*
 * Shows the reward the user has just received from a paid subscription. Awake takes the first
 * pending subscription and item pair from the user's temporary state and looks up the matching
 * master item and subscription. It then fills a 25-cell calendar, shows an expiry date 30 days
 * after the paid date, shows the reward amount and icon, and reports the item as finished to the
 * API. The OK button closes the dialog and then calls OnOk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using App.Entity;

namespace App.UI
{
    public class UI_DialogSubscription : UI_Dialog
    {
        /// <summary>
        /// Called after the dialog has closed. It may be left null.
        /// </summary>
        public Action OnOk { get; set; }

        [Header("Private Reference")]
        [SerializeField] private Text expire;
        [SerializeField] private Text day;
        [SerializeField] private Text info;
        [SerializeField] private Image icon;
        [SerializeField] private Sprite coinSprite;
        [SerializeField] private Sprite diaSprite;

        /// <summary>
        /// AttributeLoader.Load fills this dictionary in Awake, keyed by child object name. The
        /// calendar loop reads the keys "SubscriptionDay (1)" to "SubscriptionDay (25)".
        /// </summary>
        [LSLibrary.AttributeLoader.ChildComponents(true)]
        private Dictionary<string, UI_DialogSubscriptionDay> days;

        private void Awake()
        {
            // This must run before the calendar loop, because the loop indexes days.
            LSLibrary.AttributeLoader.AttributeLoader.Load(this, true);

            // Only the first pending entry is used. First throws if next is empty.
            var paids = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.userTemporary.subscription.next.First();
            var paid_subscriptionId = paids.Key;
            var paid_subscriptionItemId = paids.Value;

            // Both lookups use First, so Awake throws unless master data has a matching item and
            // subscription.
            var subscriptionItem = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.master.subscriptionItems.Where(one => one.subscriptionId == paid_subscriptionId && one.id == paid_subscriptionItemId).First();
            var subscription = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.master.subscriptions.Where(one => one.id == paid_subscriptionId).First();

            // Fills cells 1 to 25 from the master items whose no equals i. The claimed item's no
            // is passed as "today" so each cell can tell past, current and future days apart.
            for (int i = 1; i <= 25; i++)
            {
                var daySubscriptionItem = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.master.subscriptionItems.Where(one => one.subscriptionId == subscription.id && one.no == i).First();
                var dayIndex = "SubscriptionDay (" + i + ")";
                days[dayIndex].Initialize(daySubscriptionItem, subscriptionItem.no);
            }

            var paidDate = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.userTemporary.subscription.paidDate[paid_subscriptionId];
            var paidDateTime = DateTime.Parse(paidDate);
            // 30*24*60*60 = 2,592,000 seconds, which is exactly 30 days. For example, paid on day
            // 5 at noon expires on day 35 at noon, rolled into the next month.
            var expireTime = paidDateTime.AddSeconds(30 * 24 * 60 * 60);

            expire.text = string.Format("受取期限：{0}/{1}/{2}", expireTime.Year, expireTime.Month, expireTime.Day);
            day.text = string.Format("{0}日目", subscriptionItem.no);

            // Category 1 shows coins, and categories 2 and 7 show diamonds. Any other category
            // leaves info and icon as they were set in the editor.
            if (subscriptionItem.category == 1)
            {
                info.text = string.Format("コインx{0}個\n受け取りました", subscriptionItem.num);
                icon.sprite = coinSprite;
            }
            else if (subscriptionItem.category == 2 || subscriptionItem.category == 7)
            {
                info.text = string.Format("ダイヤx{0}個\n受け取りました", subscriptionItem.num);
                icon.sprite = diaSprite;
            }

            // The completion callback is empty, so the result does not affect the dialog.
            SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.api.FinishSubscription(paid_subscriptionItemId, (bool result) =>
            {
            });
        }

        public void OnButtonOkClick()
        {
            Close();
            if (OnOk != null) OnOk();
        }
    }
}
