/*
 * Wraps Unity PlayerPrefs as device-local settings. Most properties read a key with a default on
 * get, and on set write it and call PlayerPrefs.Save, so each change is flushed at once. Flags are
 * stored as 0/1 ints, sort types as enum ints, and dates as DateTime.ToString text that is read
 * back with DateTime.Parse. Three collections are stored as JsonUtility JSON strings: shown
 * mini-game tutorial ids, local notification on/off flags, and local notification data. Each is
 * loaded lazily into a field on first access and rewritten in full after every change. The
 * notification setters update both the backing list and a lookup dictionary before saving.
 */
using UnityEngine;
using System.Collections.Generic;

namespace App.System
{

	/// <summary>
	/// 端末保存データ
	/// </summary>
	public class Preferences
	{
	

		/// <summary>
		/// Stays null until IsShowMiniGameTutorial loads it. ShowMiniGameTutorial depends on that
		/// call running first.
		/// </summary>
		[SerializeField]
		public MiniGameTutorial miniGameTutorial;
		
		[global::System.Serializable]
		public class MiniGameTutorial {
			/// <summary>
			/// Ids of tutorials already shown. It is a public field, so JsonUtility serializes it.
			/// </summary>
			public List<int> showIdList = new List<int>();
		}
		
		/// <summary>
		/// The IsShowMiniGameTutorial call loads the list and also keeps out duplicate ids. The
		/// whole list is saved even when the id was already there.
		/// </summary>
		public void ShowMiniGameTutorial(int id){

			if(!IsShowMiniGameTutorial(id))
				this.miniGameTutorial.showIdList.Add(id);
			
			var data = JsonUtility.ToJson(this.miniGameTutorial);
			PlayerPrefs.SetString("MiniGameTutorial", data);
			PlayerPrefs.Save();
		}
		
		
		public bool IsShowMiniGameTutorial(int id){
			
			// Loads once per instance. If no string is saved, or it does not parse to an object, a
			// new empty record is used.
			if(miniGameTutorial == null){
				var data = PlayerPrefs.GetString("MiniGameTutorial", string.Empty);
				var check = JsonUtility.FromJson<MiniGameTutorial>(data);
	
				if(data == string.Empty || check == null)
					miniGameTutorial = new MiniGameTutorial();
				else
					miniGameTutorial = check;
			}

			return (this.miniGameTutorial.showIdList.Contains(id));
		}

		public bool CheckVipStatusByStore {
			// Only a stored 1 reads as true. A missing key reads as false.
			get { return PlayerPrefs.GetInt("CheckVipStatusByStore", 0) == 1; }
			set 
			{ 
				PlayerPrefs.SetInt("CheckVipStatusByStore", value ? 1 : 0);
				PlayerPrefs.Save();
			}
		}
		/// <summary>
		/// This field is static, so every Preferences instance shares the found DataStore. The
		/// scene search repeats on each read until one is found.
		/// </summary>
		private static DataStore dataStore; 
		public int VipExpireShowTime 
		{
			get  {
				// If no DataStore is found, the getter returns 3 * 24 * 60 = 4320 minutes. This
				// value is not cached.
				if(dataStore == null)
				{
					dataStore = GameObject.FindObjectOfType<DataStore>();
					if(dataStore == null)
					{
						Debug.Log("VipExpireShowTime: default 3 days");
						return 3 * 24 * 60;
					}
				}
				Debug.Log("VipExpireShowTime: " + dataStore.vipExipiredDialogWaitTime);
				return dataStore.vipExipiredDialogWaitTime;
			}
		}

		/// <summary>
		/// Returns true once at least VipExpireShowTime minutes have passed since
		/// LastVipExpireShowTime. For example, a time saved 2880 minutes ago against 4320 gives
		/// false. With nothing saved the last time is near DateTime.MaxValue, so the difference is
		/// negative and the result is false.
		/// </summary>
		public bool CanShowVipExpireDialog()
		{
			var b = false;
			var ts = global::System.DateTime.Now - this.LastVipExpireShowTime;
			b = ts.TotalMinutes >= this.VipExpireShowTime;
			Debug.Log("CheckVipExpireShowTime: " + (global::System.DateTime.Now - LastVipExpireShowTime).TotalMinutes +" "+ VipExpireShowTime + " " + b);
			return b;
		}


		public global::System.DateTime LastVipExpireShowTime {
			get 
			{
				var key = "LastVipExpireShowTime";
				// The default is DateTime.MaxValue as text. ToString and Parse both use the
				// current culture's format, so the stored text round-trips only under the same
				// culture.
				global::System.DateTime dt = global::System.DateTime.Parse (PlayerPrefs.GetString (key, global::System.DateTime.MaxValue.ToString()));
				Debug.Log("LastVipExpireShowTime get: "+dt);
				return dt;
			}
			set 
			{ 
				PlayerPrefs.SetString ("LastVipExpireShowTime", value.ToString());
				PlayerPrefs.Save();
				Debug.Log("LastVipExpireShowTime set: "+value);
			}
		}
		public bool AutoMoveCurrentFloor {
			get { return PlayerPrefs.GetInt ("AutoMoveCurrentFloor", 0) == 1; }
			set { 
				PlayerPrefs.SetInt ("AutoMoveCurrentFloor", value ? 1 : 0);
				PlayerPrefs.Save();
			}
		}
		public string ClearMasterVersion {
			get { return PlayerPrefs.GetString ("ClearMasterVersion", string.Empty); }
			set { 
				PlayerPrefs.SetString ("ClearMasterVersion", value);
				PlayerPrefs.Save();
			}
		}
		public int CurrentFloor {
			get { return PlayerPrefs.GetInt ("CurrentFloor", 0); }
			set { 
				PlayerPrefs.SetInt ("CurrentFloor", value);
				PlayerPrefs.Save();
			}
		}
		public AppMain.ItemSortType ToySortType {
			// When the key is unset, this reads as the ItemSortType whose int value is 2.
			get { return (AppMain.ItemSortType)PlayerPrefs.GetInt ("ToySortType", 2); }
			set { 
				PlayerPrefs.SetInt ("ToySortType", (int)value);
				PlayerPrefs.Save();
			}
		}
		public AppMain.ItemSortType PresentSortType {
			get { return (AppMain.ItemSortType)PlayerPrefs.GetInt ("PresentSortType", 2); }
			set { 
				PlayerPrefs.SetInt ("PresentSortType", (int)value);
				PlayerPrefs.Save();
			}
		}
		public bool DebugPackShow {
			get { return PlayerPrefs.GetInt ("DebugPackShow", 0) == 1; }
			set { 
				PlayerPrefs.SetInt ("DebugPackShow", value ? 1 : 0);
				PlayerPrefs.Save();
			}
		}
		public bool NoSubscriptionReBoughtRequest {
			get { return PlayerPrefs.GetInt ("NoSubscriptionReBoughtRequest", 0) == 1; }
			set { 
				PlayerPrefs.SetInt ("NoSubscriptionReBoughtRequest", value ? 1 : 0);
				PlayerPrefs.Save();
			}
		}
		public bool DebugSubscriptionCanReceive {
			get { return PlayerPrefs.GetInt ("DebugSubscriptionCanReceive", 0) == 1; }
			set { 
				PlayerPrefs.SetInt ("DebugSubscriptionCanReceive", value ? 1 : 0);
				PlayerPrefs.Save();
			}
		}
		public bool Gacha {
			get { return PlayerPrefs.GetInt ("Gacha", 0) == 1; }
			set { 
				PlayerPrefs.SetInt ("Gacha", value ? 1 : 0);
				PlayerPrefs.Save();
			}
		}
		public bool Gallery {
			get { return PlayerPrefs.GetInt ("Gallery", 0) == 1; }
			set { 
				PlayerPrefs.SetInt ("Gallery", value ? 1 : 0);
				PlayerPrefs.Save();
			}
		}
		public bool Bgm {
			// Bgm and Se default to 1, so sound is on until the user turns it off.
			get { return PlayerPrefs.GetInt ("Bgm", 1) == 1; }
			set { 
				PlayerPrefs.SetInt ("Bgm", value ? 1 : 0);
				PlayerPrefs.Save();
			}
		}
		public bool Se {
			get { return PlayerPrefs.GetInt ("Se", 1) == 1; }
			set { 
				PlayerPrefs.SetInt ("Se", value ? 1 : 0);
				PlayerPrefs.Save();
			}
		}
		public global::System.DateTime LastLogin {
			// When the key was never saved, this falls back to a fixed past date.
			get { return global::System.DateTime.Parse (PlayerPrefs.GetString ("LastLogin", "2016/1/1 00:00:00")); }
			set { 
				PlayerPrefs.SetString ("LastLogin", value.ToString());
				PlayerPrefs.Save();
			}
		}
		public global::System.DateTime LoginInfoTime {
			get { return global::System.DateTime.Parse (PlayerPrefs.GetString ("LoginInfoTime", "2016/1/1 00:00:00")); }
			set { 
				PlayerPrefs.SetString ("LoginInfoTime", value.ToString());
				PlayerPrefs.Save();
			}
		}
		/// <summary>
		/// True only while today's midnight is earlier than the stored moment, which means for the
		/// rest of the calendar day it was set. For example, set at 14:00: today 00:00 &lt; 14:00
		/// gives true, and tomorrow 00:00 &gt; 14:00 gives false. If it was set at exactly 00:00:00
		/// the two are equal, so it reads false.
		/// </summary>
		public bool NoInfoList {
			get {
				var data = PlayerPrefs.GetString ("NoInfoList", string.Empty);
				if (data != string.Empty) {
					var cur = global::System.DateTime.Now;
					return cur.Date.CompareTo (global::System.DateTime.Parse (data)) <= -1;
				}
				return false;
			}
			set { 
				// True stores the current time. False stores an empty string, which the getter
				// treats as false.
				if (value)
					PlayerPrefs.SetString ("NoInfoList", global::System.DateTime.Now.ToString ());
				else
					PlayerPrefs.SetString ("NoInfoList", string.Empty);
				PlayerPrefs.Save();
			}
		}
		public string NoInfoDetailList {
			get { return PlayerPrefs.GetString ("NoInfoDetailList", string.Empty); }
			set { 
				PlayerPrefs.SetString ("NoInfoDetailList", value);
				PlayerPrefs.Save();
			}
		}
		public string ReadInfoList {
			get { return PlayerPrefs.GetString ("ReadInfoList", string.Empty); }
			set { 
				PlayerPrefs.SetString ("ReadInfoList", value);
				PlayerPrefs.Save();
			}
		}
		public string QualifiesForStartDashBonus {
			// These are stored and returned as raw strings, defaulting to "false". Nothing parses
			// them here.
			get { return PlayerPrefs.GetString ("QualifiesForStartDashBonus", "false"); }
			set { 
				PlayerPrefs.SetString ("QualifiesForStartDashBonus", value);
				PlayerPrefs.Save();
			}
		}
		public string QualifiesForComebackBonus {
			get { return PlayerPrefs.GetString ("QualifiesForComebackBonus", "false"); }
			set { 
				PlayerPrefs.SetString ("QualifiesForComebackBonus", value);
				PlayerPrefs.Save();
			}
		}
		/// <summary>
		/// ローカルプッシュ通知
		/// </summary>
		[global::System.Serializable]
		public class LocalNotificationList
		{
			public List<LocalNotificationItem> list;
		}
		
		[global::System.Serializable]
		public class LocalNotificationItem
		{
			public int type;
			/// <summary>
			/// Enabled by default, both for new items and for JSON that omits the field.
			/// </summary>
			public bool fg = true;
		}
		
		/// <summary>
		/// Stays null until the LocalNotification getter loads it.
		/// </summary>
		[SerializeField]
		private LocalNotificationList _localNotification;
		private Dictionary<int, bool> _localNotificationDic;
		public Dictionary<int, bool> LocalNotification {
			get {
				if (_localNotification == null) {
					var data = PlayerPrefs.GetString ("LocalNotification", string.Empty);
					var check = JsonUtility.FromJson<LocalNotificationList> (data);
					
                    // If there is no data, it does not parse, or the list is empty, three types
                    // are used, all enabled. This default is only written to PlayerPrefs when
                    // SetLocalNotification saves.
                    if (data == string.Empty || check == null || check.list.Count < 1)
                    {
                        _localNotification = new LocalNotificationList();
                        _localNotification.list = new List<LocalNotificationItem>();
                        _localNotification.list.Add(new LocalNotificationItem()
                                                    { type = AppMain.LocalNotificationType.Stroke, fg = true });
                        _localNotification.list.Add(new LocalNotificationItem()
                                                    { type = AppMain.LocalNotificationType.HeartDecrease, fg = true });
                        _localNotification.list.Add(new LocalNotificationItem()
                                                    { type = AppMain.LocalNotificationType.LastAccess, fg = true });
                    }
                    else
                    {
                        _localNotification = check;
                    }
				}
				// Built once from the list. If a type repeats, the later item's flag wins.
				if (_localNotificationDic == null) {
					_localNotificationDic = new Dictionary<int, bool> ();
					foreach (var lnItem in _localNotification.list) {
						_localNotificationDic [lnItem.type] = lnItem.fg;
					}
				}
				return _localNotificationDic;
			}
		}
		
		/// <summary>
		/// LNのPREF設定処理
		/// </summary>
		/// <param name="lnType">設定するLNの種類</param>
		/// <param name="value">ON && OFF</param>
		public void SetLocalNotification(int lnType, bool value) {
			int hitListNo = -1;
			// Reading LocalNotification in the loop condition forces the lazy load. This makes
			// _localNotification and _localNotificationDic non-null before they are used below.
			for (int i = 0; i < this.LocalNotification.Count; i++) {
				if (_localNotification.list[i].type == lnType) {
					hitListNo = i;
					break;
				}
			}
			// An unknown type is appended, and a known one has its flag changed in place. The
			// dictionary is updated in both cases.
			if (hitListNo == -1) {
				_localNotification.list.Add(new LocalNotificationItem() { type = lnType, fg = value });
			} else {
				_localNotification.list [hitListNo].fg = value;
			}
			_localNotificationDic [lnType] = value;
			
			// The whole list is serialized and saved.
			var data = JsonUtility.ToJson (_localNotification);
			PlayerPrefs.SetString ("LocalNotification", data);
			PlayerPrefs.Save ();
		}

		[global::System.Serializable]
		public class LocalNotificationDataList
		{
			public List<LocalNotificationDataItem> list;
		}

		[global::System.Serializable]
		public class LocalNotificationDataItem
		{
			public int id;
			/// <summary>
			/// JsonUtility saves fields, not properties. The time property therefore persists only
			/// through _time.
			/// </summary>
			public User.DateTimeEx _time;
			public global::System.DateTime time {get{ return _time.dateTime;} set{ _time.dateTime = value;}}
			public string msg = string.Empty;
		}

		[SerializeField]
		private LocalNotificationDataList _localNotificationData;
		private Dictionary<int, LocalNotificationDataItem> _localNotificationDataDic;
		public Dictionary<int, LocalNotificationDataItem> LocalNotificationData {
			get {
				if (_localNotificationData == null) {
					var data = PlayerPrefs.GetString ("LocalNotificationData", string.Empty);
					var check = JsonUtility.FromJson<LocalNotificationDataList> (data);
					
					// Unlike the flags, no default entries are created here. The list starts
					// empty.
					if (data == string.Empty || check == null || check.list.Count < 1)
					{
						_localNotificationData = new LocalNotificationDataList();
						_localNotificationData.list = new List<LocalNotificationDataItem>();
					}
					else
					{
						_localNotificationData = check;
					}
				}
				if (_localNotificationDataDic == null) {
					_localNotificationDataDic = new Dictionary<int, LocalNotificationDataItem> ();
					foreach (var lnItem in _localNotificationData.list) {
						_localNotificationDataDic [lnItem.id] = lnItem;
					}
				}
				return _localNotificationDataDic;
			}
		}
		/// <summary>
		/// Adds or updates the time and message stored for a notification id, then saves the whole
		/// list.
		/// </summary>
		public void SetLocalNotificationData(int lnId, global::System.DateTime time, string message) {
			int hitListNo = -1;
			for (int i = 0; i < this.LocalNotificationData.Count; i++) {
				if (_localNotificationData.list[i].id == lnId) {
					hitListNo = i;
					break;
				}
			}
			if (hitListNo == -1) {
				_localNotificationData.list.Add(new LocalNotificationDataItem() { id = lnId, time = time, msg = message});
				// For a new id, the list and the dictionary each get their own item built from the
				// same values.
				_localNotificationDataDic [lnId] = new LocalNotificationDataItem() { id = lnId, time = time, msg = message};
			} else {
				_localNotificationData.list[hitListNo].time = time;
				_localNotificationData.list[hitListNo].msg = message;
			}
			// This runs in both branches, so the dictionary entry for lnId always ends up with the
			// new time and message.
			_localNotificationDataDic [lnId].time = time;
			_localNotificationDataDic [lnId].msg = message;
			
			var data = JsonUtility.ToJson (_localNotificationData);
			PlayerPrefs.SetString ("LocalNotificationData", data);
			PlayerPrefs.Save ();
		}

		/// <summary>
		/// Removes the first item with this id from both the list and the dictionary. The list is
		/// saved even when nothing matched.
		/// </summary>
		public void DeleteLocalNotificationData(int lnId) {
			for (int i = 0; i < this.LocalNotificationData.Count; i++) {
				if (_localNotificationData.list[i].id == lnId) {
                    _localNotificationData.list.RemoveAt(i);
                    _localNotificationDataDic.Remove(lnId);
					break;
				}
			}

			var data = JsonUtility.ToJson (_localNotificationData);
			PlayerPrefs.SetString ("LocalNotificationData", data);
			PlayerPrefs.Save ();
		}
        
	}
}
