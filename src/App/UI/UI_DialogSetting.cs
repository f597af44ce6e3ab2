/*
 * Settings dialog with five toggles for BGM, sound effects and three kinds of local notification.
 * Start copies the stored preferences into the toggles. Each toggle handler writes its preference
 * straight away and then applies it, either by muting audio or by rescheduling or clearing
 * notifications. OnClose saves the user data, closes the dialog and then calls OnOk.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Cymemex.Framework;
using Cymemex.Framework.UI;
using App.Entity;

namespace App.UI
{
    public class UI_DialogSetting : App.UI.UI_Dialog
    {
        [Header("Private Reference")]
        [SerializeField]
        private Toggle toggleBgm;
        [SerializeField]
        private Toggle toggleSe;
        [SerializeField]
        private Toggle toggleStrokeLocalNotification;
        [SerializeField]
        private Toggle toggleHeartDescreaseLocalNotification;
        [SerializeField]
        private Toggle toggleLastAccessLocalNotification;

        public Action OnOk { get; set; }
        public HomeController homeController { get; set; }

        /// <summary>
        /// Each of these properties reads and writes its toggle directly, so the value always
        /// matches what is on screen.
        /// </summary>
        public bool Bgm
        {
            set
            {
                toggleBgm.isOn = value;
            }
            get
            {
                return toggleBgm.isOn;
            }
        }
        public bool Se
        {
            set
            {
                toggleSe.isOn = value;
            }
            get
            {
                return toggleSe.isOn;
            }
        }
        public bool StrokeLocalNotification
        {
            set
            {
                toggleStrokeLocalNotification.isOn = value;
            }
            get
            {
                return toggleStrokeLocalNotification.isOn;
            }
        }
        public bool HeartDescreaseLocalNotification
        {
            set
            {
                toggleHeartDescreaseLocalNotification.isOn = value;
            }
            get
            {
                return toggleHeartDescreaseLocalNotification.isOn;
            }
        }
        public bool LastAccessLocalNotification
        {
            set
            {
                toggleLastAccessLocalNotification.isOn = value;
            }
            get
            {
                return toggleLastAccessLocalNotification.isOn;
            }
        }

        // Use this for initialization
        void Start()
        {
            // Mute
            Bgm = Core.I.App.pref.Bgm;
            Se = Core.I.App.pref.Se;

            // LocalNotification
            StrokeLocalNotification = Core.I.App.pref.LocalNotification[AppMain.LocalNotificationType.Stroke];
            // Each notification type has its own entry in pref.LocalNotification.
            HeartDescreaseLocalNotification = Core.I.App.pref.LocalNotification[AppMain.LocalNotificationType.HeartDecrease];
            LastAccessLocalNotification = Core.I.App.pref.LocalNotification[AppMain.LocalNotificationType.LastAccess];
        }

        // Update is called once per frame
        void Update()
        {
        }

        // ミュート変更
        public void OnButtonBgmClick(Toggle toggle)
        {
            Core.I.App.pref.Bgm = toggle.isOn;
            // A toggle that is on means sound is on, so Mute gets the inverse.
            Core.I.Bgm.Mute(!toggle.isOn);
        }

        public void OnButtonSeClick(Toggle toggle)
        {
            Core.I.App.pref.Se = toggle.isOn;
            Core.I.Se.Mute(!toggle.isOn);
        }

        /// <summary>
        /// ラブのローカルプッシュの監視切り替え
        /// </summary>
        /// <param name="toggle"></param>
        public void OnButtonStrokeLocalNotificationClick(Toggle toggle)
        {
            // The preference is stored first, then each CharacterIndex value is handled: schedules
            // are restored when turned on and reset when turned off.
            Core.I.App.pref.SetLocalNotification(AppMain.LocalNotificationType.Stroke, toggle.isOn);
            if (toggle.isOn)
            {
                foreach (AppMain.CharacterIndex idx in Enum.GetValues(typeof(AppMain.CharacterIndex)))
                {
                    Core.I.App.RestoreStrokeLocalNotification(idx);
                }
            }
            else
            {
                foreach (AppMain.CharacterIndex idx in Enum.GetValues(typeof(AppMain.CharacterIndex)))
                {
                    Core.I.App.ResetStrokeLocalNotification(idx);
                }
            }
        }

        /// <summary>
        /// ハート減少のローカルプッシュの監視切り替え
        /// </summary>
        /// <param name="toggle"></param>
        public void OnButtonHeartDescreaseLocalNotificationClick(Toggle toggle)
        {
            // Works the same way as the Stroke handler, for the heart decrease notifications of
            // every character.
            Core.I.App.pref.SetLocalNotification(AppMain.LocalNotificationType.HeartDecrease, toggle.isOn);
            if (toggle.isOn)
            {
                foreach (AppMain.CharacterIndex idx in Enum.GetValues(typeof(AppMain.CharacterIndex)))
                {
                    Core.I.App.RestoreHeartDescreaseLocalNotification(idx);
                }
            }
            else
            {
                foreach (AppMain.CharacterIndex idx in Enum.GetValues(typeof(AppMain.CharacterIndex)))
                {
                    Core.I.App.ResetHeartDescreaseLocalNotification(idx);
                }
            }
        }

        /// <summary>
        /// 最終起動のローカルプッシュの監視切り替え
        /// </summary>
        /// <param name="toggle"></param>
        public void OnButtonLastAccessLocalNotificationClick(Toggle toggle)
        {
            // The last access notification is app-wide, so there is no loop over characters.
            Core.I.App.pref.SetLocalNotification(AppMain.LocalNotificationType.LastAccess, toggle.isOn);
            if (toggle.isOn)
            {
                Core.I.App.RestoreLastAccessLocalNotification();
            }
            else
            {
                Core.I.App.ResetLastAccessLocalNotification();
            }
        }

        /// <summary>
        /// クローズ時にセーブしてダイアログを閉じる
        /// </summary>
        public void OnClose()
        {
            // The save happens before Close and OnOk, so the changes made in the dialog are
            // already saved when the callback runs.
            Core.I.App.user.Save();
            Close();

            if (OnOk != null)
            {
                OnOk();
            }
        }
    }
}
