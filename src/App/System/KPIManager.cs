/*
 * Sends game analytics to two SDKs at once: each public method makes one call on the
 * AtsurilaAdbrix singleton and one on the static Tapjoy API. Level and mission events go to adbrix
 * Retention and tutorial steps go to FirstTimeExperience, while both also set a numbered Tapjoy
 * cohort slot. Purchases go to adbrix Purchage and Tapjoy TrackPurchase. No state is kept here,
 * and Initialize is empty, so nothing in this class has to be called before the others.
 */
using System;

namespace App.System
{
    /// <summary>
    /// KPI計測を行う機能
    /// </summary>
    public class KPIManager
    {
        public static void Initialize()
        {         
        }

        /// <summary>
        /// Passes the id straight to Tapjoy only; adbrix gets no user id from this class.
        /// </summary>
        public static void SetUserId(string userId)
        {
            // Tapjoy
            TapjoyUnity.Tapjoy.SetUserID(userId);   
        }

        /// <summary>
        /// KPIイベントを送る
        /// </summary>
        public static void SendEvent(KPIManager.Event eventId, int val)
        {
            // The label is the event name followed by the number, so SendEvent(Event.ShopLevel, 5)
            // sends "ShopLevel5" to Retention and sets Tapjoy cohort slot 2 to the same text. Each
            // event kind writes its own slot (ShopLevel 2, RoomLevel 3, MustMissionPresent 4), and
            // a value outside the three cases sends nothing.
            switch (eventId)
            {
                case Event.ShopLevel:
                    // adbrix
                    SingletonMonoBehaviour<AtsurilaAdbrix>.Instance.Retention("ShopLevel" + val);
                    
                    // tapjoy
                    TapjoyUnity.Tapjoy.SetUserCohortVariable(2, "ShopLevel" + val);                    
                    break;
                case Event.RoomLevel:
                    // adbrix
                    SingletonMonoBehaviour<AtsurilaAdbrix>.Instance.Retention("RoomLevel" + val);
                    
                    // tapjoy
                    TapjoyUnity.Tapjoy.SetUserCohortVariable(3, "RoomLevel" + val);                    
                    break;
                case Event.MustMissionPresent:
                    // adbrix
                    SingletonMonoBehaviour<AtsurilaAdbrix>.Instance.Retention("MustMissionPresent" + val);
                    
                    // tapjoy
                    TapjoyUnity.Tapjoy.SetUserCohortVariable(4, "MustMissionPresent" + val);                    
                    break;
            }
        }

        public static void SendEvent(Tutorial eventId)
        {
            // All seven tutorial steps write the same cohort slot 1. The label is the enum
            // member's name, not its numeric value.
            switch (eventId)
            {
                case Tutorial.Tutorial1:
                    // adbrix                    
                    SingletonMonoBehaviour<AtsurilaAdbrix>.Instance.FirstTimeExperience("Tutorial1");                    
                    
                    // tapjoy
                    TapjoyUnity.Tapjoy.SetUserCohortVariable(1, "Tutorial1");                    
                    break;
                case Tutorial.Tutorial2:
                    // adbrix                    
                    SingletonMonoBehaviour<AtsurilaAdbrix>.Instance.FirstTimeExperience("Tutorial2");
                    
                    // tapjoy
                    TapjoyUnity.Tapjoy.SetUserCohortVariable(1, "Tutorial2");                    
                    break;
                case Tutorial.Tutorial3:
                    // adbrix
                    SingletonMonoBehaviour<AtsurilaAdbrix>.Instance.FirstTimeExperience("Tutorial3");
                    
                    // tapjoy
                    TapjoyUnity.Tapjoy.SetUserCohortVariable(1, "Tutorial3");
                    break;
                case Tutorial.Tutorial4:
                    // adbrix
                    SingletonMonoBehaviour<AtsurilaAdbrix>.Instance.FirstTimeExperience("Tutorial4");
                    
                    // tapjoy
                    TapjoyUnity.Tapjoy.SetUserCohortVariable(1, "Tutorial4");
                    break;
                case Tutorial.Tutorial5:
                    // adbrix
                    SingletonMonoBehaviour<AtsurilaAdbrix>.Instance.FirstTimeExperience("Tutorial5");
                    
                    // tapjoy
                    TapjoyUnity.Tapjoy.SetUserCohortVariable(1, "Tutorial5");
                    break;
                case Tutorial.Tutorial6:
                    // adbrix
                    SingletonMonoBehaviour<AtsurilaAdbrix>.Instance.FirstTimeExperience("Tutorial6");
                    
                    // tapjoy
                    TapjoyUnity.Tapjoy.SetUserCohortVariable(1, "Tutorial6");
                    break;
                case Tutorial.Tutorial7:
                    // adbrix
                    SingletonMonoBehaviour<AtsurilaAdbrix>.Instance.FirstTimeExperience("Tutorial7");
                    
                    // tapjoy
                    TapjoyUnity.Tapjoy.SetUserCohortVariable(1, "Tutorial7");
                    break;
            }
        }

        /// <summary>
        /// itemCode must not be null, since StartsWith is called on it. Only the adbrix string
        /// loses the fixed prefix; Tapjoy receives the unchanged code, with the currency fixed to
        /// JPY.
        /// </summary>
        public static void SendPurchase(string itemCode, double itemPrice)
        {
            var cleanItemCode = itemCode;
            var prefix = "jp.co.meltarix.rilakkuma.atsumete";
            // For an itemCode made of the prefix followed by ".coin10" and a price of 120, adbrix
            // receives "Code:.coin10 Price120". The dot stays because only the prefix's own length
            // is cut off, and a code without the prefix is sent whole.
            if (cleanItemCode.StartsWith(prefix))
            {
                cleanItemCode = cleanItemCode.Substring(prefix.Length);
            }

            // adbrix
            SingletonMonoBehaviour<AtsurilaAdbrix>.Instance.Purchage(string.Format("Code:{0} Price{1}", cleanItemCode, itemPrice));

            // tapjoy
            TapjoyUnity.Tapjoy.TrackPurchase(itemCode, "JPY", itemPrice, null);
        }

        /// <summary>
        /// KPIイベント一覧 イベント名より値を用いた方がログが見やすい点から列挙型のバリューは静的な値を設定する
        /// </summary>
        public enum Event
        {
            ShopLevel = 0,
            RoomLevel = 1,
            MustMissionPresent = 2,
        }

        /// <summary>
        /// Each member matches one case in SendEvent(Tutorial); a member with no case there sends
        /// nothing.
        /// </summary>
        public enum Tutorial
        {
            Tutorial1 = 0,
            Tutorial2 = 1,
            Tutorial3 = 2,
            Tutorial4 = 3,
            Tutorial5 = 4,
            Tutorial6 = 5,
            Tutorial7 = 6
        }
    }
}
