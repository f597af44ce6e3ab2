/*
 * Shows the reward for the current start-dash bonus day and reports that day as finished. Awake
 * loads child references, halves every tween duration under the dialog, reads today's day number
 * from userTemporary, and uses that day's master reward to fill the day label, message and icon.
 * It then sets up the seven per-day items and calls FinishStartDashBonus. The OK button closes the
 * dialog and then runs OnOk.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using Cymemex.Library;
using LSLibrary.AttributeLoader;
using Cymemex.Framework;
using App.Entity;

namespace App.UI
{
    public class UI_DialogStartDashBonus : UI_Dialog
    {
        // ダイアログの Private Reference
        [Header("Private Reference")]
        [SerializeField]
        private Text day = null; // 日付
        [SerializeField]
        private Text info = null; // 説明文
        [SerializeField]
        private Image icon = null; // アイコン
        [SerializeField]
        private Sprite coinSprite = null; // コインのアイコン
        [SerializeField]
        private Sprite diaSprite = null; // ダイヤのアイコン
        /// <summary>
        /// Filled by AttributeLoader.Load in Awake, including inactive children, and looked up by
        /// names such as "LoginDay (3)".
        /// </summary>
        [ChildComponents(true)]
        private Dictionary<string, UI_DialogStartDashBonusDay> days = null; // 曜日ごとのプレファブが入っている

        public Action OnOk { get; set; }

        void Awake()
        {
            // Must run first, because days is read further down in Awake.
            AttributeLoader.Load(this, true);
            foreach (var t in GetComponentsInChildren<Cymemex.Library.DoTweenController>(true))
            {
                foreach (var p in t.tweenList)
                {
                    // Each tween runs twice as fast, e.g. a duration of 0.6 seconds becomes 0.3.
                    p.duration /= 2;
                }
            }
            int today = SingletonMonoBehaviour<Core>.I.App.userTemporary.startDashBonusId; // 本日

            day.text = string.Format("{0}日目", today);

            // その日に受け取る報酬
            var item = SingletonMonoBehaviour<Core>.I.App.master.startDashBonusItems.Where(one => one.day == today).First();

            // 説明文とアイコンを登録
            if (item.category == 1)
            {
                // Only categories 1, 2 and 6 are handled; any other category leaves info and icon
                // as they were. Icons arrive through callbacks, so icon.sprite may change after
                // Awake returns.
                info.text = string.Format("{0}x{1}枚\n受け取りました", AppMain.NAME_COIN, item.num);
                SingletonMonoBehaviour<Core>.I.App.assetBundleController.LoadCommonCoinThumb(s => { icon.sprite = s; });
            }
            else if (item.category == 2)
            {
                info.text = string.Format("{0}x{1}個\n受け取りました", AppMain.NAME_DIA, item.num);
                SingletonMonoBehaviour<Core>.I.App.assetBundleController.LoadCommonDiaThumb(s => { icon.sprite = s; });
            }
            else if (item.category == 6)
            {
                info.text = string.Format("{0}x{1}個\n受け取りました", SingletonMonoBehaviour<Core>.I.App.master.snacks[item.itemId].name, item.num);
                SingletonMonoBehaviour<Core>.I.App.assetBundleController.LoadSnackThumb(item.itemId, s => { icon.sprite = s; });
			}

			

            // 日付ごとに必要な情報を反映する
            for (int i = 1; i <= 7; i++)
            {
                // First throws if the master has no row for day i, so days 1 through 7 must all
                // exist.
                var one = SingletonMonoBehaviour<Core>.I.App.master.startDashBonusItems.Where(a => a.day == i).First();
                string gameObjectName = string.Format("LoginDay ({0})", i);

                // A missing "LoginDay (i)" child throws KeyNotFoundException.
                days[gameObjectName].Initialize(one, today);
            }

            // The result is ignored.
            SingletonMonoBehaviour<Core>.I.App.api.FinishStartDashBonus(today, result => { });
        }

        // Update is called once per frame
        void Update()
        {
        }

        public void OnButtonOkClick()
        {
            Close();
            if (OnOk != null)
            {
                OnOk();
            }
        }
    }
}
