/*
 * Reads typed values out of a response dictionary and copies them into application state reached
 * through Core.I.App. Each value is taken as the entry's ToString() text and then parsed, so a
 * missing key or unparsable text throws. The HasKeyTo* overloads check only that a key is present;
 * they then return a default, or call Success with the parsed value or else Fail. The SetUser* and
 * SetMaster* methods build on them, so a key absent from the response leaves the stored field
 * unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using App;
using App.Api;
using App.Entity;
using Cymemex.Framework;
using UnityEngine;

namespace App.Api {
    public static class ConnectResultExtensions {

        #region Dictionary<string, object>
        /// <summary>
        /// Throws KeyNotFoundException for a missing key and FormatException for non-integer text;
        /// for example, "12" gives 12 but "12.0" fails.
        /// </summary>
        public static int ToInt(this Dictionary<string, object> self, string key) {
 			return int.Parse(self[key].ToString());
        }

        /// <summary>
        /// bool.Parse accepts "True" or "false" in any letter case, but text such as "1" throws.
        /// </summary>
        public static bool ToBool(this Dictionary<string, object> self, string key) {
 			return bool.Parse(self[key].ToString());
        }

        public static string ToString(this Dictionary<string, object> self, string key) {
 			return self[key].ToString();
        }

        /// <summary>
        /// DateTime.Parse reads the text with the current culture, so the same text can parse
        /// differently under different device settings.
        /// </summary>
        public static DateTime ToDateTime(this Dictionary<string, object> self, string key) {
 			return DateTime.Parse(self[key].ToString());
        }

        public static int HasKeyToInt(this Dictionary<string, object> self, string key, int defaultValue) {
            // Only the key's presence is checked, not whether its value parses, so a present but
            // malformed value still throws.
            if (self.ContainsKey(key)) return self.ToInt(key);
            return defaultValue;
        }
        public static void HasKeyToInt(this Dictionary<string, object> self, string key, Action<int> Success) {
            // A missing key does nothing, because Fail is an empty action.
            self.HasKeyToInt(key, Success, () => { });
        }
        public static void HasKeyToInt(this Dictionary<string, object> self, string key, Action<int> Success, Action Fail) {
            if (self.ContainsKey(key)) Success(self.ToInt(key));
            else                       Fail();
        }

        public static bool HasKeyToBool(this Dictionary<string, object> self, string key, bool defaultValue) {
            if (self.ContainsKey(key)) return self.ToBool(key);
            return defaultValue;
        }
        public static void HasKeyToBool(this Dictionary<string, object> self, string key, Action<bool> Success) {
            self.HasKeyToBool(key, Success, () => { });
        }
        public static void HasKeyToBool(this Dictionary<string, object> self, string key, Action<bool> Success, Action Fail) {
            if (self.ContainsKey(key)) Success(self.ToBool(key));
            else                       Fail();
        }

        public static string HasKeyToString(this Dictionary<string, object> self, string key, string defaultValue) {
            if (self.ContainsKey(key)) return self.ToString(key);
            return defaultValue;
        }
        public static void HasKeyToString(this Dictionary<string, object> self, string key, Action<string> Success) {
            self.HasKeyToString(key, Success, () => { });
        }
        public static void HasKeyToString(this Dictionary<string, object> self, string key, Action<string> Success, Action Fail) {
            if (self.ContainsKey(key)) Success(self.ToString(key));
            else                       Fail();
        }

        public static DateTime HasKeyToDateTime(this Dictionary<string, object> self, string key, DateTime defaultValue) {
            if (self.ContainsKey(key)) return self.ToDateTime(key);
            return defaultValue;
        }
        public static void HasKeyToDateTime(this Dictionary<string, object> self, string key, Action<DateTime> Success) {
            self.HasKeyToDateTime(key, Success, () => { });
        }
        public static void HasKeyToDateTime(this Dictionary<string, object> self, string key, Action<DateTime> Success, Action Fail) {
            if (self.ContainsKey(key)) Success(self.ToDateTime(key));
            else                       Fail();
        }

        /// <summary>
        /// Reads the "code" entry; a response without it throws.
        /// </summary>
        public static int ToCode(this Dictionary<string, object> self) {
            return self.ToInt("code");
        }

        public static void ToCode(this Dictionary<string, object> self, Action Success) {
            // Failure codes are ignored here.
            self.ToCode(Success, code => { });
        }
        public static void ToCode(this Dictionary<string, object> self, Action Success, Action<int> Fail) {
            var code = self.ToCode();
            // A code of 0 is success; for example, a code of 3 calls Fail(3).
            if (code == 0) {
                Success();
            } else {
                Fail(code);
            }
        }

        public static void SetUserCoin(this Dictionary<string, object> self) {
            self.HasKeyToInt("coin", (value) => {
                Core.I.App.user.Coin = value;
            });
        }

        public static void SetUserDia(this Dictionary<string, object> self) {
            self.HasKeyToInt("dia", (value) => {
                Core.I.App.user.Dia = value;
            });
        }

        public static void SetUserKey(this Dictionary<string, object> self) {
            self.HasKeyToInt("key", (value) => {
                Core.I.App.user.Key = value;
            });
        }


        public static void SetUserTemporaryAdFreeKey(this Dictionary<string, object> self) {
            self.HasKeyToInt("freeAdKey", (value) => {
                // This value goes into userTemporary, not into user like the neighbouring setters.
                Core.I.App.userTemporary.freeAdKey = value;
            });
        }

        public static void SetUserGachaTicket(this Dictionary<string, object> self) {
            self.HasKeyToInt("gachaTicket", (value) => {
                Core.I.App.user.GachaTicket = value;
            });
        }

        public static void SetMasterGiftsAndUserTemporaryGiftExjsts(this Dictionary<string, object> self) {
            self.HasKeyToString("gifts", (value) => {
                // Parses the "gifts" text as JSON into a Gift table that replaces the previous
                // one; giftExists is true only when the table has at least one entry.
                Core.I.App.master.gifts = Table<Gift>.InitWithJsonObject<Gift>(value);
                Core.I.App.userTemporary.giftExists = Core.I.App.master.gifts.Count > 0;
            });
        }

        public static void SetUserLast(this Dictionary<string, object> self) {
            self.HasKeyToDateTime("last", (DateTime value) => {
                var nowTime = DateTime.Now;
                // Logs the current time minus the received time as a TimeSpan; only the received
                // value is stored.
                Debug.LogFormat("SetUserLast now {0} value {1} remain {2}",
                    nowTime,
                    value,
                    nowTime - value);
                
                Core.I.App.user.LastGetKeyTime = value;
            });
        }
        
        public static void SetUserTemporaryPackBuyList(this Dictionary<string, object> self) {
            self.HasKeyToString("packBuyList", (value) => {
                var packBuyList = Table<KeyValue>.InitWithJsonObject<KeyValue>(value);
                var dic = new Dictionary<int, int>();
                // Each entry maps id to value, and a repeated id overwrites the earlier one, so
                // entries (1,2) then (1,5) give {1: 5}.
                for (int i = 0; i < packBuyList.Count; i++) {
                    var obj = packBuyList.GetByIndex(i);
                    dic[obj.id] = obj.value;
                }
                // Replaces the whole dictionary, so ids missing from this response are dropped.
                Core.I.App.userTemporary.packBuyList = dic;
            });
        }
        #endregion

        #region Nested Type KeyValue

        [Serializable]
        public class KeyValue : EntityBase {
            public int id;
            public int value;

            /// <summary>
            /// Takes id and value from the first two list positions, so [7, 3] gives id 7 and value
            /// 3; a shorter list throws.
            /// </summary>
            public override void initWithList(IList list) {
                id = int.Parse(list[0].ToString());
                value = int.Parse(list[1].ToString());
            }
        }
        #endregion
    }
}
