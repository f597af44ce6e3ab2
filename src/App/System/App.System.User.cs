/*
 * Holds one player's saved game state as a Unity-serializable object and moves it to and from a
 * JSON text file through the framework's file service. Nested serializable types describe the
 * room, play areas, owned items, daily missions and boxes, and DateTimeEx wraps each DateTime so
 * it survives serialization as text. Load reads the file and returns a fresh User when the text is
 * missing, unparsable or of another Version. It clears cached master data when the master version
 * differs, then drops display entries whose indexes no longer fit the owned lists. The InitBy
 * methods overwrite parts of the state for a fresh start, tutorial steps and test setups, several
 * of them also calling the shared app api and reading master tables. The Add and Get methods keep
 * one entry per id in each owned list, either adding to its count or appending a new entry.
 */
using Cymemex.Framework;

namespace App.System {

	/// <summary>
	/// Root of the save data; JsonUtility writes its SerializeField and public fields by name, so
	/// renaming one changes its JSON key and existing saves would no longer fill that field when
	/// loaded.
	/// </summary>
	[global::System.Serializable]
	public class User {
		/// <summary>
		/// Unity's serializer does not write System.DateTime, so this struct mirrors dateTime into
		/// dateTimeText before serialization and parses it back afterwards; every persisted time in
		/// this class is stored as one of these and exposed as a DateTime through a property.
		/// </summary>
		[global::System.Serializable]
		public struct DateTimeEx:UnityEngine.ISerializationCallbackReceiver{
			/// <summary>
			/// Culture-formatted text of dateTime; this is the part that ends up in the JSON.
			/// </summary>
			public string dateTimeText;
			public global::System.DateTime dateTime;
		
			/// <summary>
			/// DateTime.ToString uses the current culture's general format, which has whole seconds
			/// only, so a save and load round trip drops fractions of a second.
			/// </summary>
			public void OnBeforeSerialize(){
				dateTimeText = dateTime.ToString();
			}
		
			/// <summary>
			/// Parses with the current culture, mirroring the culture-dependent ToString above;
			/// text that DateTime.Parse cannot read makes it throw.
			/// </summary>
			public void OnAfterDeserialize(){
				dateTime = global::System.DateTime.Parse(dateTimeText);
			}
		}
		/// <summary>
		/// Save-format version; Load(string) discards a file whose stored Version differs, keeping
		/// only its id and guid.
		/// </summary>
		public static readonly int CurrentVersion = 15;
		/// <summary>
		/// Stamped from CurrentVersion by the constructor and overwritten by the file's value on
		/// load, which is what Load(string) compares.
		/// </summary>
		[UnityEngine.SerializeField]
		private int _version;
		
		/// <summary>
		/// Master-data version; a mismatch on load clears the cached master data but keeps this
		/// user's data.
		/// </summary>
		public static readonly int CurrentMasterVersion = 9;
		[UnityEngine.SerializeField]
		private int _mversion;
		
		/// <summary>
		/// ユーザーID
		/// </summary>
		[UnityEngine.SerializeField]
		public string id = string.Empty;
	
		/// <summary>
		/// ソーシャルID
		/// </summary>
		[UnityEngine.SerializeField]
		public string guid = string.Empty;
	
		/// <summary>
		/// セッション
		/// </summary>
		[UnityEngine.SerializeField]
		public string session = string.Empty;
	
		/// <summary>
		/// チュートリアルが終わったか
		/// </summary>
		[UnityEngine.SerializeField]
		private bool _tutorial = false;
		/// <summary>
		/// つのくりランキングイベントを開いたか.
		/// </summary>
		[UnityEngine.SerializeField]
		private bool _tutorialRankingEvent = true;
		/// <summary>
		/// チュートリアルの場所
		/// </summary>
		[UnityEngine.SerializeField]
		private int _tutorialStep = 0;
	
		/// <summary>
		/// ニックネーム
		/// </summary>
		[UnityEngine.SerializeField]
		private string _nickname = string.Empty;
	
		/// <summary>
		/// コイン
		/// </summary>
		[UnityEngine.SerializeField]
		private int _coin = 5000;
	
		/// <summary>
		/// ダイヤ
		/// </summary>
		[UnityEngine.SerializeField]
		private int _dia = 100;
	
		/// <summary>
		/// かぎ
		/// </summary>
		[UnityEngine.SerializeField]
		private int _key = 1;
	
		/// <summary>
		/// ポイント入手した日付
		/// </summary>
		[UnityEngine.SerializeField]
		private DateTimeEx _lastKeyTime = new DateTimeEx();
	
		/// <summary>
		/// レベル [0]
		/// </summary>
		[UnityEngine.SerializeField]
		private int _level = 0;
	
		/// <summary>
		/// 部屋レベル
		/// </summary>
		[UnityEngine.SerializeField]
		private int _roomLevel = 1;

		/// <summary>
		/// 部屋ランキングスコア
		/// </summary>
		[UnityEngine.SerializeField]
		private RoomScoreList _roomScoreList = new RoomScoreList();
		/// <summary>
		/// Score data with the time it was last fetched and a string-keyed map of arbitrary values,
		/// exposed through RoomScores.
		/// </summary>
		[global::System.Serializable]
		public class RoomScoreList{
			public global::System.DateTime updatedAt;	// 最終取得時間
			public global::System.Collections.Generic.Dictionary<string, object> data;
		}
	
		/// <summary>
		/// 部屋 [0]
		/// </summary>
		[global::System.Serializable]
		public class DisplayPresent {
			/// <summary>
			/// Index into an owned list: for room.displayPresents it points into PresentList, for
			/// displayInterior into InteriorList, for displayPuzzlePresents into PuzzlePresentList;
			/// RemoveInvalidDisplayPresents deletes entries whose index falls outside that list.
			/// </summary>
			public int presentListIndex;
			public string place;
			public UnityEngine.Vector2 position;
			public int floor;
		}
		
		/// <summary>
		/// プレイエリア [0]
		/// </summary>
		[global::System.Serializable]
		public class PlayArea {
			public int turn;			// ベニト現在の周回
			public int heartLevel;
			public int isTimeUp;		// 次に回数が満たされるか
			public int isSnack;			// おやつがあるか
			public int presentId;
			public int specialPresentId;
			public DateTimeEx _pt;		// 抽選時間
			public DateTimeEx _bt;		// ベニト現在の基準時間(置いた時間 or 最終期限)
			/// <summary>
			/// Starts at -1; the tutorial setup sets it to 0 for play area 0 when placing the
			/// starting toy.
			/// </summary>
			public int toyListIndex = -1;
			public bool previoursHasVip;
		
			/// <summary>
			/// putTime and baseTime read and write through the DateTimeEx fields, so the times are
			/// persisted as text.
			/// </summary>
			public global::System.DateTime putTime {
				get { return _pt.dateTime;	}
				set { _pt.dateTime = value; }
			}
		
			public global::System.DateTime baseTime {
				get { return _bt.dateTime; }
				set { _bt.dateTime = value; }
			}
		}
	
		/// <summary>
		/// 部屋 [0]
		/// </summary>
		[global::System.Serializable]
		public class Room {
			public global::System.Collections.Generic.List<DisplayPresent> displayPresents = new global::System.Collections.Generic.List<DisplayPresent>();
			public global::System.Collections.Generic.List<DisplayPresent> displayInterior = new global::System.Collections.Generic.List<DisplayPresent>();
			public global::System.Collections.Generic.List<DisplayPresent> displayPuzzlePresents = new global::System.Collections.Generic.List<DisplayPresent>();
			/// <summary>
			/// The array starts with three null slots; the User constructor and the InitBy methods
			/// create a PlayArea in each slot before use.
			/// </summary>
			public PlayArea[] playArea = new PlayArea[3];
			public int specialPresentId;
			/// <summary>
			/// Default wallpaper and carpet ids, also restored by InitByTutorialSkipData and the
			/// 22–25 tutorial branch.
			/// </summary>
			public int wallpaperId = 2;
			public int carpetId = 1;
		
		}

		/// <summary>
		/// 部屋
		/// </summary>
		[UnityEngine.SerializeField]
		public Room room = new Room();
	
		/// <summary>
		/// おもちゃリスト
		/// </summary>
		[UnityEngine.SerializeField]
		private global::System.Collections.Generic.List<ToyItem> _toyList = new global::System.Collections.Generic.List<ToyItem>();
		/// <summary>
		/// Owned toy count keyed by toyId; the backing fields are serialized as "id" and "n", so
		/// those short names are the JSON keys in saved files and must stay as they are for older
		/// saves to load.
		/// </summary>
		[global::System.Serializable]
		public class ToyItem {
			[UnityEngine.SerializeField]
			private int id;
			[UnityEngine.SerializeField]
			private int n;
			
			public int toyId {
				get { return id; }
				set { id = value; }
			}
			public int num {
				get { return n; }
				set { n = value; }
			}
		}
	
		/// <summary>
		/// おやつリスト
		/// </summary>
		[UnityEngine.SerializeField]
		private global::System.Collections.Generic.List<SnackItem> _snackList = new global::System.Collections.Generic.List<SnackItem>();
		/// <summary>
		/// Same layout as ToyItem, keyed by snackId.
		/// </summary>
		[global::System.Serializable]
		public class SnackItem {
			[UnityEngine.SerializeField]
			private int id;
			[UnityEngine.SerializeField]
			private int n;
			public int snackId {
				get { return id; }
				set { id = value; }
			}
			public int num {
				get { return n; }
				set { n = value; }
			}
		}
	
		/// <summary>
		/// プレゼントリスト
		/// </summary>
		[UnityEngine.SerializeField]
		private global::System.Collections.Generic.List<PresentItem> _presentList = new global::System.Collections.Generic.List<PresentItem>();
		/// <summary>
		/// Same layout as ToyItem; used for both PresentList and PuzzlePresentList.
		/// </summary>
		[global::System.Serializable]
		public class PresentItem {
			[UnityEngine.SerializeField]
			private int id;
			[UnityEngine.SerializeField]
			private int n;
			
			public int presentId {
				get { return id; }
				set { id = value; }
			}
			public int num {
				get { return n; }
				set { n = value; }
			}
		}
	
		/// <summary>
		/// インテリアリスト
		/// </summary>
		[UnityEngine.SerializeField]
		private global::System.Collections.Generic.List<InteriorItem> _interiorList = new global::System.Collections.Generic.List<InteriorItem>();
		/// <summary>
		/// Same layout as ToyItem, keyed by interiorId.
		/// </summary>
		[global::System.Serializable]
		public class InteriorItem {
			[UnityEngine.SerializeField]
			private int id;
			[UnityEngine.SerializeField]
			private int n;
			
			public int interiorId {
				get { return id; }
				set { id = value; }
			}
			public int num {
				get { return n; }
				set { n = value; }
			}
		}
	
		/// <summary>
		/// パズルプレゼントリスト
		/// </summary>
		[UnityEngine.SerializeField]
		private global::System.Collections.Generic.List<PresentItem> _puzzlePresentList = new global::System.Collections.Generic.List<PresentItem>();
	
		/// <summary>
		/// デイリーミッション
		/// </summary>
		[UnityEngine.SerializeField]
		public DailyMission dailyMission = new DailyMission();
		/// <summary>
		/// Clear counts per mission id, one entry per id, incremented by AddMissionCleared.
		/// </summary>
		[UnityEngine.SerializeField]
		public global::System.Collections.Generic.List<MissionCleared> dailyMissionCleared = new global::System.Collections.Generic.List<MissionCleared>();
		/// <summary>
		/// Entries here are marked finished by SetDailyMissionMustReserveFinish, which sets
		/// isFinish to 1.
		/// </summary>
		[UnityEngine.SerializeField]
		public global::System.Collections.Generic.List<MissionMustReserve> dailyMissionMustReserve = new global::System.Collections.Generic.List<MissionMustReserve>();
		[global::System.Serializable]
		public class MissionCleared
		{
			public int missionId;
			public int num;
		}
		[global::System.Serializable]
		public class MissionMustReserve
		{
			public int missionId;
			public int isFinish;
		}
		/// <summary>
		/// Progress record for one of the three daily slots; IsCanGet compares its num with the
		/// master entry's required num.
		/// </summary>
		[global::System.Serializable]
		public class MissionItem {
			public int missionId;
			public int num;
		}
		/// <summary>
		/// Three mission slots plus one packed int, idx, holding the current slot index and the
		/// per-slot received flags.
		/// </summary>
		[global::System.Serializable]
		public class DailyMission {
			/// <summary>
			/// Bit layout: bits 0–7 hold the current index, bit 8+n is set once slot n's reward is
			/// received, and bit 16 (0x010000) marks that the one-time conversion in the index
			/// getter has run.
			/// </summary>
			[UnityEngine.SerializeField]
			private int idx;
			public DateTimeEx _orderTime;
			/// <summary>
			/// Slots start null; the User constructor fills them, and IsCanGet and the other checks
			/// dereference them directly.
			/// </summary>
			public MissionItem[] mission = new MissionItem[3];
			public global::System.DateTime orderTime {
				get { return _orderTime.dateTime; }
				set { _orderTime.dateTime = value; }
			}
		
			/// <summary>
			/// Reading the index has a side effect: the first read on data without bit 16 treats
			/// the stored value as a plain index, marks slots 1 through that value as received and
			/// sets bit 16 so it never runs again. Example: idx 2 becomes 2 | 0x200 | 0x400 |
			/// 0x010000 = 0x010602, and the getter returns 2.
			/// </summary>
			public int index {
				get {
					if((idx & 0x010000) != 0x010000){
						for(int i = idx, j = 1; j <= i; j++){
							SetReceived(j);
						}
						idx = idx | 0x010000;
					}
					// Masks off the flag bits to return only the low byte.
					return idx & 0x0000ff;
				}
				set {
					UnityEngine.Debug.Log("@@@DailyMission "+ value);
					// Zero wipes everything, including bit 16, so the next read repeats the
					// conversion, which with an index of 0 marks nothing and only sets bit 16
					// again.
					if (value == 0){
						idx = 0;
					}
					else {
						// Keeps the received flags and bit 16 (mask 0x01ff00), drops the old low
						// byte and ORs in the new index; the value itself is not masked, so only
						// 0–255 stays inside the index byte. Example: 0x010301 set to 2 gives
						// 0x010302.
						idx = (idx & 0x01ff00) | value;
					}
				}
			}
		
			/// <summary>
			/// Master table of daily missions, indexed by mission id.
			/// </summary>
			private App.Entity.Table<App.Entity.DailyMission> Master { get { return Core.I.App.master.dailyMissions; } }
		
			/// <summary>
			/// 報酬を受取たミッションか [フラグ]
			/// 全部揃って = 承り = 受取 ならば次のミッションが開始できる
			/// </summary>
			public void SetReceived(int number) {
				// Shift binds looser than +, so this sets bit 8 + number: slot 0 is 0x100, slot 1
				// is 0x200, slot 2 is 0x400. Numbers 0 to 7 stay below bit 16; number 8 would land
				// on the conversion bit.
				idx = idx | 1 << 8 + number;
			}
		
			/// <summary>
			/// 報酬を受取たミッションか [判定]
			/// </summary>
			public bool IsReceived(int number) {
				// Tests the same bit that SetReceived sets, using the same precedence.
				return (idx & 1 << 8 + number) != 0;
			}
		
			/// <summary>
			/// 受取を受けていないミッションの数
			/// </summary>
			/// <value>The receivable count.</value>
			public int ReceivableCount {
				get {
					// Starts from the three slots and subtracts each received one; with slots 0
					// and 2 received the result is 1.
					int t = 3;
					for(int i = 0; i < 3; i++){
						if (IsReceived(i)) {
							t--;
						}
					}
					return t;
				}
			}
		
			/// <summary>
			/// 現在のミッションの進捗状況でクリアしているかを判断する
			/// </summary>
			public bool IsCanGet(int number) {
				// A received slot never counts as clearable, whatever its progress.
				if (IsReceived(number))
					return false;
				var m = mission[number];
				// Looks up the master entry by the slot's missionId; the slot is clearable once
				// its progress num reaches the entry's required num, for example 5 of 5.
				var e = Master[m.missionId];
				return m.num >= e.num;
			}
		
			/// <summary>
			/// 何個クリア状態なのか
			/// </summary>
			public int GetableCount {
				get {
					// Counts slots 0–2 for which IsCanGet is true, so all three mission entries
					// must be present and known to the master table.
					int c = 0;
					for (int i = 0; i < 3; i++){
						if (IsCanGet(i))
							c++;
					}
					return c;
				}
			}
		
			/// <summary>
			/// 固定ミッションを含むか
			/// </summary>
			public bool IsContainMust {
				get {
					for(int i = 0; i < 3; i++){
						// A clearLimit above zero marks a fixed mission; returns true on the first
						// such slot, whether received or not.
						if (Master[mission[i].missionId].clearLimit > 0) 
							return true;
					}
					return false;
				}
			}
		
			/// <summary>
			/// 受け取っていない固定ミッションを含むか
			/// 他のページに遷移する役で必要.
			/// </summary>
		
			public bool IsContainMustWithNotReceived {
				get { 
					for(int i = 0; i < 3; i++){
						// When a slot's mission id has no master entry, missions are initialized
						// through the api before clearLimit is read on the next line.
						if (Master[mission[i].missionId] == null) {
							Core.I.App.api.InitializeMission();
						}
						// Only fixed missions whose reward is still unclaimed count here.
						if (Master[mission[i].missionId].clearLimit > 0 && !IsReceived(i)) 
							return true;
					}
					return false;
				}
			}
		}

		[UnityEngine.SerializeField]
		private int _chirashi;

		public int Chirashi {
			get { return _chirashi; }
			set { _chirashi = value; }
		}

		/// <summary>
		/// キープボックスリスト
		/// </summary>
		[UnityEngine.SerializeField]
		private global::System.Collections.Generic.List<KeepBoxItem> _keepBoxList = new global::System.Collections.Generic.List<KeepBoxItem>();
		/// <summary>
		/// A present held in the keep box with the time it was put there, persisted through
		/// DateTimeEx.
		/// </summary>
		[global::System.Serializable]
		public class KeepBoxItem {
			public int presentId;
			public DateTimeEx _keepDate;
		
			public global::System.DateTime keepDate {
				get { return _keepDate.dateTime; }
				set { _keepDate.dateTime = value; }
			}
		}
	
		/// <summary>
		/// ゴミ箱リスト
		/// </summary>
		[UnityEngine.SerializeField]
		private global::System.Collections.Generic.List<TrashBoxItem> _trashBoxList = new global::System.Collections.Generic.List<TrashBoxItem>();
		/// <summary>
		/// A present in the trash box with the time it was discarded, persisted through DateTimeEx.
		/// </summary>
		[global::System.Serializable]
		public class TrashBoxItem {
			public int presentId;
			public DateTimeEx _trashDate;
			
			public global::System.DateTime trashDate {
				get { return _trashDate.dateTime; }
				set { _trashDate.dateTime = value; }
			}
		}
	
		/// <summary>
		/// ギャラリー
		/// </summary>
		[UnityEngine.SerializeField]
		private global::System.Collections.Generic.List<GalleryItem> _galleryList = new global::System.Collections.Generic.List<GalleryItem>();
		/// <summary>
		/// One entry per unlocked gallery id; AddGallery keeps the ids unique.
		/// </summary>
		[global::System.Serializable]
		public class GalleryItem {
			public int galleryId;
		}
	
		/// <summary>
		/// 商品セレクト
		/// </summary>
		[UnityEngine.SerializeField]
		public global::System.Collections.Generic.List<int> productSelected = new global::System.Collections.Generic.List<int>();
	
		/// <summary>
		/// インテリア商品セレクト
		/// </summary>
		[UnityEngine.SerializeField]
		public global::System.Collections.Generic.List<int> productInteriorSelected = new global::System.Collections.Generic.List<int>();
	
		/// <summary>
		/// Snsリスト
		/// </summary>
		[UnityEngine.SerializeField]
		private global::System.Collections.Generic.List<SnsItem> _snsList = new global::System.Collections.Generic.List<SnsItem>();
		/// <summary>
		/// One entry per SNS category with the last post time; AddSns updates the time instead of
		/// adding a second entry.
		/// </summary>
		[global::System.Serializable]
		public class SnsItem {
			public int category;
			public DateTimeEx _postDate;
		
			public global::System.DateTime postDate {
				get { return _postDate.dateTime; }
				set { _postDate.dateTime = value; }
			}
		}
	
		/// <summary>
		/// フロアリスト
		/// </summary>
		[UnityEngine.SerializeField]
		private global::System.Collections.Generic.List<int> _floorList = new global::System.Collections.Generic.List<int>();
	
		/// <summary>
		/// 未取得のFree課金URLリスト
		/// </summary>		
		[UnityEngine.SerializeField]
		private global::System.Collections.Generic.List<string> _giftUrlList = new global::System.Collections.Generic.List<string>();
		
		/// <summary>
		/// ジグソーパズル商品リスト
		/// </summary>
		[UnityEngine.SerializeField]
		private global::System.Collections.Generic.List<PuzzleItem> _puzzleList = new global::System.Collections.Generic.List<PuzzleItem>();
		/// <summary>
		/// Puzzle product state: whether it is bought and one flag per difficulty; InitByMaxData
		/// marks every puzzle bought with all three difficulty flags false.
		/// </summary>
		[global::System.Serializable]
		public class PuzzleItem {
			public int productId;
			public bool buy;
			public bool easy;
			public bool normal;
			public bool hard;
		}

		/// <summary>
		/// ビデオ視聴で抽選スキップ中の状態である時.
		/// </summary>
		[UnityEngine.SerializeField]
		private DateTimeEx _nextPuzzleShowVideoTime = new DateTimeEx();

		/// <summary>
		/// ガチャチケット.
		/// </summary>
		[UnityEngine.SerializeField]
		private int _gachaTicket;
		
		/// <summary>
		/// ガチャルーレットのステータス
		/// </summary>
		[global::System.Serializable]
		public class RouletteStatus
		{
			/// <summary>
			/// 回転の状態
			/// </summary>
			public int status = 0;
			/// <summary>
			/// 回転の角度
			/// </summary>
			public float rotation = 0f;
			/// <summary>
			/// セルフゲーム一時領域
			/// </summary>
			public global::System.Collections.Generic.List<int> winningCells = new global::System.Collections.Generic.List<int>();

			/// <summary>
			/// Returns the roulette to status 0 and rotation 0 and swaps in a new empty
			/// winningCells list, so a caller still holding the old list keeps its contents.
			/// </summary>
			public void Reset()
			{
				this.status = 0;
				this.rotation = 0f;
				this.winningCells = new global::System.Collections.Generic.List<int>();
			}
		}
		
		/// <summary>
		/// ガチャルーレットのステータス
		/// </summary>
		public RouletteStatus rouletteStatus = new RouletteStatus();

		/// <summary>
		/// Stays at DateTime.MinValue until Save schedules it for a VIP user; Save schedules only
		/// while it is still MinValue.
		/// </summary>
		[UnityEngine.SerializeField]
		private DateTimeEx _nextGachaVipPopTime = new DateTimeEx();

		/// <summary>
		/// Scheduled by Save together with the gacha time, five days out instead of two.
		/// </summary>
		[UnityEngine.SerializeField]
		private DateTimeEx _nextCleaningVipPopTime = new DateTimeEx();

		/// <summary>
		/// Default arguments give an empty id and a generated guid; a null or empty guid is always
		/// replaced with a new one, while passing a stored guid keeps the player's identity across
		/// a version reset in Load(string).
		/// </summary>
		public User(string id = "", string guid = "") {
			this.id = id;
			if (string.IsNullOrEmpty(guid)) {
				this.guid = Cymemex.Framework.Utility.CreateGUID();
			} else {
				this.guid = guid;
			}
		
			// Stamping the current versions here lets a freshly created user pass the version
			// checks in Load(string) after its first Save.
			this.Version = CurrentVersion;
			this.MasterVersion = CurrentMasterVersion;
			
			// Array slots start null, so each play area and mission slot is created here before
			// any other code reads them.
			for (int i = 0; i < this.room.playArea.Length; i++) {
				this.room.playArea[i] = new PlayArea();
			}
			
			for (int i = 0; i < this.dailyMission.mission.Length; i++) {
				this.dailyMission.mission[i] = new MissionItem();
			}

			// Set on every construction, including the fresh users returned by Load's fallbacks;
			// the preference is stored as a string value.
			Core.I.App.pref.QualifiesForStartDashBonus = "true";
		
			// MinValue marks both VIP popup times as unscheduled, which is the condition Save
			// tests.
			NextClearningVipPopTime = global::System.DateTime.MinValue;
			NextGachaVipPopTime = global::System.DateTime.MinValue;
		}
		
		public int Version {
			get { return this._version; }
			set { this._version = value; }
		}
		
		public int MasterVersion {
			get { return this._mversion; }
			set { this._mversion = value; }
		}
		
		public string Nickname {
			get { return this._nickname; }
			set { this._nickname = value; }
		}
		
		public bool Tutorial {
			get { return this._tutorial; }
			set { this._tutorial = value; }
		}
		
		public bool TutorialRankingEvent {
			get { return this._tutorialRankingEvent; }
			set { this._tutorialRankingEvent = value; }
		}
		
		public int TutorialStep {
			get { return this._tutorialStep; }
			set { this._tutorialStep = value; }
		}
		
		public int Coin {
			get { return this._coin; }
			set { this._coin = value; }
		}
		
		public int Dia {
			get { return this._dia; }
			set { this._dia = value; }
		}
		
		public int Key {
			get { return this._key; }
			// Clamps only the upper end: assigning 5 stores 3, while negative values are stored
			// unchanged.
			set { this._key = global::System.Math.Min(value, 3); }
		}
		
		public global::System.DateTime LastGetKeyTime {
			get { return this._lastKeyTime.dateTime; }
			set { this._lastKeyTime.dateTime = value; }
		}
		
		public int Level {
			get { return this._level; }
			set { this._level = value; }
		}
		
		public int RoomLevel {
			get { return this._roomLevel; }
			set { this._roomLevel = value; }
		}

		public RoomScoreList RoomScores {
			get { return this._roomScoreList; }
			set { this._roomScoreList = value; }
		}
		
		public global::System.Collections.Generic.List<ToyItem> ToyList {
			get { return this._toyList; }
			set { this._toyList = value; }
		}
		
		public global::System.Collections.Generic.List<SnackItem> SnackList {
			get { return this._snackList; }
			set { this._snackList = value; }
		}
		
		public global::System.Collections.Generic.List<PresentItem> PresentList {
			get { return this._presentList; }
			set { this._presentList = value; }
		}
		
		public global::System.Collections.Generic.List<InteriorItem> InteriorList {
			get { return this._interiorList; }
			set { this._interiorList = value; }
		}
		
		public global::System.Collections.Generic.List<PresentItem> PuzzlePresentList {
			get { return this._puzzlePresentList; }
			set { this._puzzlePresentList = value; }
		}
		
		public global::System.Collections.Generic.List<KeepBoxItem> KeepBoxList {
			get { return this._keepBoxList; }
			set { this._keepBoxList = value; }
		}
		
		public global::System.Collections.Generic.List<TrashBoxItem> TrashBoxList {
			get { return this._trashBoxList; }
			set { this._trashBoxList = value; }
		}
		
		public global::System.Collections.Generic.List<GalleryItem> GalleryList {
			get { return this._galleryList; }
			set { this._galleryList = value; }
		}
		
		public global::System.Collections.Generic.List<SnsItem> SnsList {
			get { return this._snsList; }
			set { this._snsList = value; }
		}
		
		public global::System.Collections.Generic.List<int> FloorList {
			get { return this._floorList; }
			set { this._floorList = value; }
		}
		
		public global::System.Collections.Generic.List<string> GiftUrlList {
			get { return this._giftUrlList; }
			set { this._giftUrlList = value; }
		}

		public global::System.Collections.Generic.List<PuzzleItem> PuzzleList {
			get { return this._puzzleList; }
			set { this._puzzleList = value; }
		}

		public global::System.DateTime NextPuzzleShowVideoTime {
			get { return this._nextPuzzleShowVideoTime.dateTime; }
			set { this._nextPuzzleShowVideoTime.dateTime = value; }
		}
	
		public int GachaTicket {
			get { return this._gachaTicket; }
			set { this._gachaTicket = value; }
		}
	
		public global::System.DateTime NextGachaVipPopTime {
			get { return this._nextGachaVipPopTime.dateTime; }
			set { this._nextGachaVipPopTime.dateTime = value; }
		}
	
		public global::System.DateTime NextClearningVipPopTime {
			get { return this._nextCleaningVipPopTime.dateTime; }
			set { this._nextCleaningVipPopTime.dateTime = value; }
		}

		[UnityEngine.SerializeField]
		private bool _firstRunPrivacyPolicy;

		public bool FirstRunPrivacyPolicy {
			get { return this._firstRunPrivacyPolicy; }
			set { this._firstRunPrivacyPolicy = value; }
		}
		
		/// <summary>
		/// FindObjectOfType searches loaded scene objects, so when no DataStore exists the VIP
		/// scheduling is skipped and the save still happens.
		/// </summary>
		public void Save() {
			var data = UnityEngine.Object.FindObjectOfType<DataStore>();
			// Schedules the VIP popups only once, because after the first save as a VIP
			// NextGachaVipPopTime is no longer MinValue. Example: saving at noon on a Monday sets
			// the gacha time to Wednesday noon and the cleaning time to Saturday noon.
			if (data != null && data.vip && NextGachaVipPopTime == global::System.DateTime.MinValue) 
			{
				NextGachaVipPopTime = global::System.DateTime.Now.AddDays(2);
				NextClearningVipPopTime = global::System.DateTime.Now.AddDays(5);
			}
			
			UnityEngine.Debug.LogWarning("ユーザーデータのセーブ");
			{
				// Pretty-printed JSON of every serialized field, written under the fixed file name
				// that Load and Delete also use.
				string json = UnityEngine.JsonUtility.ToJson(this,true);
				Core.I.file.SaveText("kuma.dat", json);
			}
			
		}
		
		/// <summary>
		/// Missing or empty save text yields a new User with an empty id and a fresh guid; that
		/// user is not written to disk here.
		/// </summary>
		public static User Load() {
			UnityEngine.Debug.LogWarning("ユーザーデータのロード");
			var json = Core.I.file.LoadText("kuma.dat");
			if (string.IsNullOrEmpty(json))
			{
				UnityEngine.Debug.LogWarning("user.txt が見つからなかった為新規データを作成します。");
				return new User(string.Empty);
			}

			return Load(json);
		}
		
		/// <summary>
		/// Checks run in order: a null result cleans master data and starts fresh; a different
		/// Version cleans master data and starts fresh but keeps id and guid; a different
		/// MasterVersion cleans master data and keeps the user. Any exception in these steps is
		/// logged and also yields a fresh User.
		/// </summary>
		public static User Load(string json) {
			try {
				var model = UnityEngine.JsonUtility.FromJson<User>(json);
				if (model == null)
				{
					UnityEngine.Debug.LogWarning("jsonが null だった為新規データを作成します。");
					Core.I.App.CleanMasterData();
					return new User(string.Empty);
				}
				
				if (model.Version != CurrentVersion) 
				{
					UnityEngine.Debug.LogWarning("ファイルのバージョンが変わった為新規データを作成します。");
					Core.I.App.CleanMasterData();
					return new User(model.id,model.guid);
				}

				if(model.MasterVersion != CurrentMasterVersion){
					UnityEngine.Debug.LogWarning("マスターファイルのバージョンが変わった為キャッシュを削除します。");
					Core.I.App.CleanMasterData();
				}
				
				// Runs only on data that passed the version checks, before it is returned, so
				// display entries never point outside the owned lists right after loading.
				model.RemoveInvalidDisplayPresents();

				return model;
			} catch (global::System.Exception) {
				UnityEngine.Debug.LogWarning("Jsonに変換できなかった為新規データを作成します。");
			}
			return new User(string.Empty);
		}
		
		/// <summary>
		/// Walks each display list from the end so RemoveAt does not shift entries not yet checked.
		/// An index is valid when it is between 0 and Count - 1 of its list: with two interiors
		/// owned, an entry pointing at 2 or at -1 is removed.
		/// </summary>
		private void RemoveInvalidDisplayPresents(){
			for (int i = room.displayInterior.Count - 1; i > -1; i--) {
				int ii = room.displayInterior[i].presentListIndex;
				if(ii < 0 || ii > InteriorList.Count - 1){
					UnityEngine.Debug.LogWarning("Found Invalid DisplayInterior");
					room.displayInterior.RemoveAt(i);
				}
			}
			for (int i = room.displayPresents.Count - 1; i > -1; i--) {
				int ii = room.displayPresents[i].presentListIndex;
				if(ii < 0 || ii > PresentList.Count - 1){
					UnityEngine.Debug.LogWarning("Found Invalid DisplayPresent");
					room.displayPresents.RemoveAt(i);
				}
			}
			for (int i = room.displayPuzzlePresents.Count - 1; i > -1; i--) {
				int ii = room.displayPuzzlePresents[i].presentListIndex;
				if(ii < 0 || ii > PuzzlePresentList.Count - 1){
					UnityEngine.Debug.LogWarning("Found Invalid DisplayPuzzlepresent");
					room.displayPuzzlePresents.RemoveAt(i);
				}
			}
		}
		
		/// <summary>
		/// Removes only the save file; this object keeps its fields in memory, so a later Save
		/// writes them out again.
		/// </summary>
		public void Delete() {
			Core.I.file.Delete("kuma.dat");
		}
		
		/// <summary>
		/// 保有しているおもちゃの数を返す
		/// </summary>
		/// <param name="toyId">いくらの数が欲しいのか</param>
		/// <returns>The toy number.</returns>
		public int GetToyNum(int toyId) {
			// Linear search returning the count of the first entry with this id, or 0 when the id
			// is not owned.
			for (int i = 0; i < Core.I.App.user.ToyList.Count; i++){
				if (this.ToyList[i].toyId == toyId)
					return this.ToyList[i].num;
			}
			return 0;
		}
		
		/// <summary>
		/// 保有しているおやつの数を返す
		/// </summary>
		/// <param name="snackId">いくらの数が欲しいのか</param>
		/// <returns>The snack number.</returns>
		public int GetSnackNum(int snackId) {
			// Same search over SnackList; an absent id gives 0.
			for (int i = 0; i < Core.I.App.user.SnackList.Count; i++){
				if (this.SnackList[i].snackId == snackId)
					return this.SnackList[i].num;
			}
			return 0;
		}
		
		public bool ExistsSnack(int snackId){
			// Reports whether an entry exists, even one whose count has dropped to 0, which
			// GetSnackNum cannot tell apart from not owned.
			for (int i = 0; i < Core.I.App.user.SnackList.Count; i++){
				if (this.SnackList[i].snackId == snackId)
					return true;
			}
			return false;
		}
		
		/// <summary>
		/// 保有しているプレゼントの数を返す
		/// </summary>
		/// <param name="presentId">いくらの数が欲しいのか</param>
		/// <returns>The present number.</returns>
		public int GetPresentNum(int presentId) {
			for (int i = 0; i < Core.I.App.user.PresentList.Count; i++){
				if (this.PresentList[i].presentId == presentId)
					return this.PresentList[i].num;
			}
			return 0;
		}
		
		/// <summary>
		/// 保有しているインテリアの数を返す
		/// </summary>
		/// <param name="interiorId">いくらの数が欲しいのか</param>
		/// <returns>The interior number.</returns>
		public int GetInteriorNum(int interiorId) {
			for (int i = 0; i < Core.I.App.user.InteriorList.Count; i++){
				if (this.InteriorList[i].interiorId == interiorId)
					return this.InteriorList[i].num;
			}
			return 0;
		}
		
		/// <summary>
		/// データを初期化する
		/// </summary>
		public void InitByDefaultData() {
			// Resets to starting values that differ from a new User's field initializers: 500
			// coins and 50 diamonds here versus 5000 and 100.
			this.Nickname = string.Empty;
			this.Coin = 500;
			this.Dia = 50;
			// Goes through the Key setter, so AppMain.KeyMax is capped at 3.
			this.Key = AppMain.KeyMax;
			this.LastGetKeyTime = global::System.DateTime.MinValue;
			this.Level = 0;
			
			this.RoomLevel = 1;
			// A new Room brings empty display lists and the default wallpaper and carpet; its
			// three play-area slots are null until the loop below fills them.
			this.room = new Room();
			this.room.displayPresents = new global::System.Collections.Generic.List<User.DisplayPresent>();
			for (int i = 0; i < this.room.playArea.Length; i++) {
				this.room.playArea[i] = new PlayArea();
			}
			
			this.ToyList = new global::System.Collections.Generic.List<User.ToyItem>();
			this.SnackList = new global::System.Collections.Generic.List<User.SnackItem>();
			this.PresentList = new global::System.Collections.Generic.List<User.PresentItem>();
			this.InteriorList = new global::System.Collections.Generic.List<User.InteriorItem>();
			
			// Mission state is replaced before the tutorial missions are set up, so the api call
			// below starts from empty mission data.
			this.dailyMission = new DailyMission();
			dailyMissionCleared = new global::System.Collections.Generic.List<MissionCleared>();
			dailyMissionMustReserve = new global::System.Collections.Generic.List<MissionMustReserve>();
			this.KeepBoxList = new global::System.Collections.Generic.List<User.KeepBoxItem>();
			this.TrashBoxList = new global::System.Collections.Generic.List<User.TrashBoxItem>();
			this.GalleryList = new global::System.Collections.Generic.List<User.GalleryItem>();
			
			this.productSelected = new global::System.Collections.Generic.List<int>();
			this.productInteriorSelected = new global::System.Collections.Generic.List<int>();
			
			// FloorList, PuzzleList, PuzzlePresentList, GiftUrlList, GachaTicket and the tutorial
			// flags are not touched by this reset.
			this.SnsList = new global::System.Collections.Generic.List<User.SnsItem>();
			
			////チュートリアルミッションの初期化
			Core.I.App.api.InitializeTutorialMission();
		}
		
		/// <summary>
		/// チュートリアルスキップ時で使われるデータ
		/// </summary>
		public void InitByTutorialSkipData() {
			// Toy id 95 and the present its master entry lists as presentIdKuma form the starting
			// pair granted below; the master lookup happens before any state changes.
			var kumaToyId = 95;
			var kumaTwinId = Core.I.App.master.toys[kumaToyId].presentIdKuma;
			
			this.Nickname = "くま";
			this.Coin = 500;
			this.Dia = 50;
			this.Level = 0;
			
			// Unlike InitByDefaultData this keeps the existing Room and resets its parts, leaving
			// displayPuzzlePresents and specialPresentId as they were.
			this.room.displayPresents = new global::System.Collections.Generic.List<User.DisplayPresent>();
			this.room.displayInterior = new global::System.Collections.Generic.List<User.DisplayPresent>();
			for (int i = 0; i < this.room.playArea.Length; i++) {
				this.room.playArea[i] = new PlayArea();
			}
			this.room.wallpaperId = 2;
			this.room.carpetId = 1;
			
			// SnackList, KeepBoxList and TrashBoxList are not reset on this path.
			this.ToyList = new global::System.Collections.Generic.List<User.ToyItem>();
			this.PresentList = new global::System.Collections.Generic.List<User.PresentItem>();
			this.GalleryList = new global::System.Collections.Generic.List<User.GalleryItem>();
			this.InteriorList = new global::System.Collections.Generic.List<User.InteriorItem>();
			
			this.productSelected = new global::System.Collections.Generic.List<int>();
			this.productInteriorSelected = new global::System.Collections.Generic.List<int>();
			
			this.dailyMission = new DailyMission();
			dailyMissionCleared = new global::System.Collections.Generic.List<MissionCleared>();
			dailyMissionMustReserve = new global::System.Collections.Generic.List<MissionMustReserve>();
			
			////チュートリアルミッションの初期化
			Core.I.App.api.InitializeTutorialMission();
			
			// Runs after InitializeTutorialMission so the count applies to the freshly set-up
			// missions; then the starting toy and its present are granted through the api.
			Core.I.App.api.AddMissionCount(AppMain.MissionType.PresentKuma, 1);
			Core.I.App.api.AddToy(kumaToyId, 1);
			Core.I.App.api.AddPresent(kumaTwinId, 1);
			
			// Selects every toy-category product whose item is the starting toy, skipping ids
			// already in productSelected so repeated calls add no duplicates; the list is reached
			// through Core.I.App.user.
			for (int i = 0; i < Core.I.App.master.products.Count; i++){
				var product = Core.I.App.master.products.GetByIndex(i);
				if (product.IsCategoryToy() && product.itemId == kumaToyId) {
					if (Core.I.App.user.productSelected.IndexOf(product.id) == -1) {
						Core.I.App.user.productSelected.Add(product.id);
					}
				}
			}
		}
		
		/// <summary>
		/// チュートリアルで使われるデータ
		/// </summary>
		public void InitByTutorialData(int tutorialNo) {
			// Branches on ascending thresholds, so exactly one block runs: below 3, 3–7, 8–10,
			// 11–14, 15–18, 19–21 and 22–25; 26 and above change nothing. Example: tutorialNo 9
			// takes the 8–10 block.
			var kumaToyId = 95;
			var kumaTwinId = Core.I.App.master.toys[kumaToyId].presentIdKuma;
			// The earliest steps only clear the nickname.
			if (tutorialNo < 3) {
				this.Nickname = string.Empty;
			} else if (tutorialNo < 8) {
				// Steps 3–7 clear play areas, owned lists and selections without granting
				// anything.
				for (int i = 0; i < this.room.playArea.Length; i++) {
					this.room.playArea[i] = new PlayArea();
				}
				
				this.ToyList = new global::System.Collections.Generic.List<User.ToyItem>();
				this.PresentList = new global::System.Collections.Generic.List<User.PresentItem>();
				this.GalleryList = new global::System.Collections.Generic.List<User.GalleryItem>();
				this.InteriorList = new global::System.Collections.Generic.List<User.InteriorItem>();
				
				this.productSelected = new global::System.Collections.Generic.List<int>();
				this.productInteriorSelected = new global::System.Collections.Generic.List<int>();
			} else if (tutorialNo < 11) {
				// Steps 8–10 grant the starting toy and place it in play area 0 with heart level
				// 0; productInteriorSelected is kept in this block.
				for (int i = 0; i < this.room.playArea.Length; i++) {
					this.room.playArea[i] = new PlayArea();
				}
				
				this.ToyList = new global::System.Collections.Generic.List<User.ToyItem>();
				this.PresentList = new global::System.Collections.Generic.List<User.PresentItem>();
				this.GalleryList = new global::System.Collections.Generic.List<User.GalleryItem>();
				this.InteriorList = new global::System.Collections.Generic.List<User.InteriorItem>();
				
				this.productSelected = new global::System.Collections.Generic.List<int>();
				
				
				Core.I.App.api.AddToy(kumaToyId, 1);
				
				int index = 0;
				Core.I.App.user.room.playArea[index].toyListIndex = 0;
				// Area 0 gets the starting toy's present id, a put time of now and a baseTime of
				// DateTime.MinValue.
				Core.I.App.user.room.playArea[index].putTime = global::System.DateTime.Now;
				Core.I.App.user.room.playArea[index].baseTime = global::System.DateTime.MinValue;
				Core.I.App.user.room.playArea[index].turn = 0;
				Core.I.App.user.room.playArea[index].heartLevel = 0;
				Core.I.App.user.room.playArea[index].isSnack = 0;
				Core.I.App.user.room.playArea[index].presentId = kumaTwinId;
				
				for (int ii = 0; ii < Core.I.App.master.products.Count; ii++){
					var product = Core.I.App.master.products.GetByIndex(ii);
					if (product.IsCategoryToy() && product.itemId == kumaToyId) {
						if (Core.I.App.user.productSelected.IndexOf(product.id) == -1) {
							Core.I.App.user.productSelected.Add(product.id);
						}
					}
				}
			} else if (tutorialNo < 15) {
				// Steps 11–14 repeat the 8–10 setup but also reset display lists, interior
				// selection and missions, and set heart level to AppMain.HeartLevelMax instead of
				// 0.
				this.room.displayPresents = new global::System.Collections.Generic.List<User.DisplayPresent>();
				this.room.displayInterior = new global::System.Collections.Generic.List<User.DisplayPresent>();
				for (int i = 0; i < this.room.playArea.Length; i++) {
					this.room.playArea[i] = new PlayArea();
				}
				
				this.ToyList = new global::System.Collections.Generic.List<User.ToyItem>();
				this.PresentList = new global::System.Collections.Generic.List<User.PresentItem>();
				this.GalleryList = new global::System.Collections.Generic.List<User.GalleryItem>();
				this.InteriorList = new global::System.Collections.Generic.List<User.InteriorItem>();
				
				this.productInteriorSelected = new global::System.Collections.Generic.List<int>();
				this.productSelected = new global::System.Collections.Generic.List<int>();
				
				this.dailyMission = new DailyMission();
				dailyMissionCleared = new global::System.Collections.Generic.List<MissionCleared>();
				dailyMissionMustReserve = new global::System.Collections.Generic.List<MissionMustReserve>();
				
				////チュートリアルミッションの初期化
				Core.I.App.api.InitializeTutorialMission();
				
				Core.I.App.api.AddToy(kumaToyId, 1);
				
				int index = 0;
				Core.I.App.user.room.playArea[index].toyListIndex = 0;
				Core.I.App.user.room.playArea[index].putTime = global::System.DateTime.Now;
				Core.I.App.user.room.playArea[index].baseTime = global::System.DateTime.MinValue;
				Core.I.App.user.room.playArea[index].turn = 0;
				Core.I.App.user.room.playArea[index].heartLevel = AppMain.HeartLevelMax;
				Core.I.App.user.room.playArea[index].isSnack = 0;
				Core.I.App.user.room.playArea[index].presentId = kumaTwinId;
				
				for (int ii = 0; ii < Core.I.App.master.products.Count; ii++){
					var product = Core.I.App.master.products.GetByIndex(ii);
					if (product.IsCategoryToy() && product.itemId == kumaToyId) {
						if (Core.I.App.user.productSelected.IndexOf(product.id) == -1) {
							Core.I.App.user.productSelected.Add(product.id);
						}
					}
				}
			} else if (tutorialNo < 19) {
				// Steps 15–18 only restore coins and diamonds.
				this.Coin = 500;
				this.Dia = 50;
			} else if(tutorialNo < 22){
				// Steps 19–21 restore diamonds and level and rebuild missions with one PresentKuma
				// count, without touching coins or owned items.
				this.Dia = 50;
				this.Level = 0;
				
				this.dailyMission = new DailyMission();
				dailyMissionCleared = new global::System.Collections.Generic.List<MissionCleared>();
				dailyMissionMustReserve = new global::System.Collections.Generic.List<MissionMustReserve>();
				
				////チュートリアルミッションの初期化
				Core.I.App.api.InitializeTutorialMission();
				
				Core.I.App.api.AddMissionCount(AppMain.MissionType.PresentKuma, 1);
			} else if (tutorialNo < 26) {
				// Before ToyList is cleared, remembers a toy to refund: the second entry when
				// there are two or more, otherwise the first entry when its count is above 1, else
				// -1 for no refund.
				var toyId = -1;
				if (this.ToyList.Count > 1) {
					toyId = this.ToyList[1].toyId;
				} else if (this.ToyList[0].num > 1) {
					toyId = this.ToyList[0].toyId;
				}
				
				for (int i = 0; i < this.room.playArea.Length; i++) {
					this.room.playArea[i] = new PlayArea();
				}
				this.room.wallpaperId = 2;
				this.room.carpetId = 1;
				
				this.ToyList = new global::System.Collections.Generic.List<User.ToyItem>();
				this.PresentList = new global::System.Collections.Generic.List<User.PresentItem>();
				this.GalleryList = new global::System.Collections.Generic.List<User.GalleryItem>();
				this.InteriorList = new global::System.Collections.Generic.List<User.InteriorItem>();
				
				this.productSelected = new global::System.Collections.Generic.List<int>();
				this.productInteriorSelected = new global::System.Collections.Generic.List<int>();
				
				this.dailyMission = new DailyMission();
				dailyMissionCleared = new global::System.Collections.Generic.List<MissionCleared>();
				dailyMissionMustReserve = new global::System.Collections.Generic.List<MissionMustReserve>();
				
				////チュートリアルミッションの初期化
				Core.I.App.api.InitializeTutorialMission();
				
				Core.I.App.api.AddMissionCount(AppMain.MissionType.PresentKuma, 1);
					
				// Reads the current slot through dailyMission.index, whose getter may run its
				// one-time conversion, then records that mission as cleared and advances to the
				// next one.
				var nowMission = Core.I.App.user.dailyMission.mission[Core.I.App.user.dailyMission.index];
				var nowEntity = Core.I.App.master.dailyMissions[nowMission.missionId];
				
				Core.I.App.api.AddMissionCleared(nowEntity.id);
				Core.I.App.api.NextMission();
				Core.I.App.api.AddToy(kumaToyId, 1);
				Core.I.App.api.AddPresent(kumaTwinId, 1);
				
				for (int i = 0; i < Core.I.App.master.products.Count; i++){
					var product = Core.I.App.master.products.GetByIndex(i);
					if (product.IsCategoryToy() && product.itemId == kumaToyId) {
						if (Core.I.App.user.productSelected.IndexOf(product.id) == -1) {
							Core.I.App.user.productSelected.Add(product.id);
						}
					}
					
					//プレゼントした商品はお金を個別に与える
					if (toyId != -1 && product.IsCategoryToy() && product.itemId == toyId) {
						// For each toy product matching the remembered toy, refunds its price:
						// priceCoin when the product kind is coin or both, otherwise priceDia.
						// Example: a 300-coin product adds 300 to Coin.
						if (Core.I.App.master.products[product.id].GetKind().IsCoinOrBoth()) {
							Coin += product.priceCoin;
						} else {
							Dia += product.priceDia;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Overwrites currencies, level and several owned lists with fixed literal ids and counts;
		/// GalleryList, InteriorList and displayInterior are left as they were.
		/// </summary>
		public void InitByTestData() {
			this.Coin = 50000;
			this.Dia = 1000;
			// 3 is also the most the Key setter stores.
			this.Key = 3;
			this.Level = 5;
			this.RoomLevel = 3;
			this.ToyList = new global::System.Collections.Generic.List<User.ToyItem>();
			this.ToyList.Add(new User.ToyItem() { toyId = 1, num = 3 });
			this.ToyList.Add(new User.ToyItem() { toyId = 2, num = 3 });
			this.ToyList.Add(new User.ToyItem() { toyId = 4, num = 3 });
			this.ToyList.Add(new User.ToyItem() { toyId = 7, num = 3 });
			this.ToyList.Add(new User.ToyItem() { toyId = 8, num = 3 });
			this.ToyList.Add(new User.ToyItem() { toyId = 9, num = 3 });
			this.ToyList.Add(new User.ToyItem() { toyId = 10, num = 3 });
			this.ToyList.Add(new User.ToyItem() { toyId = 12, num = 3 });
			this.ToyList.Add(new User.ToyItem() { toyId = 13, num = 3 });
			this.ToyList.Add(new User.ToyItem() { toyId = 14, num = 3 });
			this.ToyList.Add(new User.ToyItem() { toyId = 15, num = 3 });
			this.ToyList.Add(new User.ToyItem() { toyId = 16, num = 3 });
			this.ToyList.Add(new User.ToyItem() { toyId = 21, num = 3 });
			this.ToyList.Add(new User.ToyItem() { toyId = 23, num = 3 });
			this.ToyList.Add(new User.ToyItem() { toyId = 27, num = 3 });
			this.ToyList.Add(new User.ToyItem() { toyId = 28, num = 3 });
			this.ToyList.Add(new User.ToyItem() { toyId = 38, num = 3 });
			this.ToyList.Add(new User.ToyItem() { toyId = 42, num = 3 });
			this.ToyList.Add(new User.ToyItem() { toyId = 43, num = 3 });
			
			
			this.PresentList = new global::System.Collections.Generic.List<User.PresentItem>();
			this.PresentList.Add(new User.PresentItem() { presentId =  1, num = 1 });
			this.PresentList.Add(new User.PresentItem() { presentId =  2, num = 1 });
			this.PresentList.Add(new User.PresentItem() { presentId =  3, num = 1 });
			this.PresentList.Add(new User.PresentItem() { presentId =  4, num = 1 });
			this.PresentList.Add(new User.PresentItem() { presentId =  5, num = 1 });
			this.PresentList.Add(new User.PresentItem() { presentId =  6, num = 1 });
			// Display presents are cleared so no entry keeps an index into the replaced
			// PresentList.
			this.room.displayPresents = new global::System.Collections.Generic.List<User.DisplayPresent>();
			
			for (int i = 0; i < this.room.playArea.Length; i++) {
				this.room.playArea[i] = new PlayArea();
			}
			
			this.SnackList = new global::System.Collections.Generic.List<User.SnackItem>();
			this.SnackList.Add(new User.SnackItem() { snackId = 1, num = 10 });
			this.SnackList.Add(new User.SnackItem() { snackId = 2, num = 10 });
			this.SnackList.Add(new User.SnackItem() { snackId = 3, num = 10 });
			this.SnackList.Add(new User.SnackItem() { snackId = 4, num = 10 });
			
			this.KeepBoxList = new global::System.Collections.Generic.List<User.KeepBoxItem>();
			// Every keep and trash entry is stamped with the current time.
			this.KeepBoxList.Add(new User.KeepBoxItem() { presentId = 1, keepDate = global::System.DateTime.Now});
			this.KeepBoxList.Add(new User.KeepBoxItem() { presentId = 2, keepDate = global::System.DateTime.Now});
			this.KeepBoxList.Add(new User.KeepBoxItem() { presentId = 3, keepDate = global::System.DateTime.Now});
			this.KeepBoxList.Add(new User.KeepBoxItem() { presentId = 4, keepDate = global::System.DateTime.Now});
			this.KeepBoxList.Add(new User.KeepBoxItem() { presentId = 5, keepDate = global::System.DateTime.Now});
			this.KeepBoxList.Add(new User.KeepBoxItem() { presentId = 6, keepDate = global::System.DateTime.Now});
			this.KeepBoxList.Add(new User.KeepBoxItem() { presentId = 7, keepDate = global::System.DateTime.Now});
			this.KeepBoxList.Add(new User.KeepBoxItem() { presentId = 8, keepDate = global::System.DateTime.Now});
			
			this.TrashBoxList = new global::System.Collections.Generic.List<User.TrashBoxItem>();
			this.TrashBoxList.Add(new User.TrashBoxItem() { presentId = 1, trashDate = global::System.DateTime.Now});
			this.TrashBoxList.Add(new User.TrashBoxItem() { presentId = 2, trashDate = global::System.DateTime.Now});
			this.TrashBoxList.Add(new User.TrashBoxItem() { presentId = 3, trashDate = global::System.DateTime.Now});
			this.TrashBoxList.Add(new User.TrashBoxItem() { presentId = 4, trashDate = global::System.DateTime.Now});
			this.TrashBoxList.Add(new User.TrashBoxItem() { presentId = 5, trashDate = global::System.DateTime.Now});
			this.TrashBoxList.Add(new User.TrashBoxItem() { presentId = 6, trashDate = global::System.DateTime.Now});
			this.TrashBoxList.Add(new User.TrashBoxItem() { presentId = 7, trashDate = global::System.DateTime.Now});
			this.TrashBoxList.Add(new User.TrashBoxItem() { presentId = 8, trashDate = global::System.DateTime.Now});
		}
		
		/// <summary>
		/// Grants every master toy (3 each), every present but one (10 each), the interiors on
		/// sale, and every gallery, floor, puzzle and puzzle present.
		/// </summary>
		public void InitByMaxData() {
			
			this.Coin = 50000;
			this.Dia = 1000;
			this.Key = 3;
			this.Level = 5;
			this.RoomLevel = 3;
			this.ToyList = new global::System.Collections.Generic.List<User.ToyItem>();

			for (int i = 0; i < Core.I.App.master.toys.Count; i++) {
				this.ToyList.Add(new User.ToyItem() { toyId = Core.I.App.master.toys.GetByIndex(i).id, num = 3 });
			}
			
			this.PresentList = new global::System.Collections.Generic.List<User.PresentItem>();
			
			for (int i = 0; i < Core.I.App.master.presents.Count; i++) {
				
				var present = Core.I.App.master.presents.GetByIndex(i);
				
				//ステルス贈答品フィルタリング
				if(present.id == 1134){
					continue;
				}
				
				this.PresentList.Add(new User.PresentItem() { presentId =  present.id, num = 10});
			}
			
			//販売期間中のインテリアのみ
			global::System.Func<int, bool> isOnSale = (int interiorId) => {
				// Uses the first shop entry with a matching itemId: the interior is on sale when
				// that entry is not expired now between its openDate and endDate; an interior with
				// no shop entry counts as not on sale.
				foreach (var interiorShop in Core.I.App.master.productInterior) {
					if (interiorShop.itemId == interiorId) {
						return !CommonExpireCheck.IsExpired(global::System.DateTime.Now, interiorShop.openDate, interiorShop.endDate);
					}
				}
				return false;
			};
			
			this.InteriorList = new global::System.Collections.Generic.List<User.InteriorItem>();
			for (int i = 0; i < Core.I.App.master.interiorItem.Count; i++) {
				var interior = Core.I.App.master.interiorItem.GetByIndex(i);
				if (isOnSale(interior.id)) {
					this.InteriorList.Add(new User.InteriorItem() { interiorId =  interior.id, num = 10});
				}
			}
			this.room.displayPresents = new global::System.Collections.Generic.List<User.DisplayPresent>();
			
			for (int i = 0; i < this.room.playArea.Length; i++) {
				this.room.playArea[i] = new PlayArea();
			}
			
			this.SnackList = new global::System.Collections.Generic.List<User.SnackItem>();
			this.SnackList.Add(new User.SnackItem() { snackId = 1, num = 10 });
			this.SnackList.Add(new User.SnackItem() { snackId = 2, num = 10 });
			this.SnackList.Add(new User.SnackItem() { snackId = 3, num = 10 });
			this.SnackList.Add(new User.SnackItem() { snackId = 4, num = 10 });
			
			this.GalleryList = new global::System.Collections.Generic.List<User.GalleryItem>();
			for (int i = 0; i < Core.I.App.master.gallerys.Count; i++) {
				this.GalleryList.Add(new User.GalleryItem() { galleryId =  Core.I.App.master.gallerys.GetByIndex(i).id });
			}
			
			this.KeepBoxList = new global::System.Collections.Generic.List<User.KeepBoxItem>();
			this.KeepBoxList.Add(new User.KeepBoxItem() { presentId = 1, keepDate = global::System.DateTime.Now});
			this.KeepBoxList.Add(new User.KeepBoxItem() { presentId = 2, keepDate = global::System.DateTime.Now});
			this.KeepBoxList.Add(new User.KeepBoxItem() { presentId = 3, keepDate = global::System.DateTime.Now});
			this.KeepBoxList.Add(new User.KeepBoxItem() { presentId = 4, keepDate = global::System.DateTime.Now});
			this.KeepBoxList.Add(new User.KeepBoxItem() { presentId = 5, keepDate = global::System.DateTime.Now});
			this.KeepBoxList.Add(new User.KeepBoxItem() { presentId = 6, keepDate = global::System.DateTime.Now});
			this.KeepBoxList.Add(new User.KeepBoxItem() { presentId = 7, keepDate = global::System.DateTime.Now});
			this.KeepBoxList.Add(new User.KeepBoxItem() { presentId = 8, keepDate = global::System.DateTime.Now});
			
			this.TrashBoxList = new global::System.Collections.Generic.List<User.TrashBoxItem>();
			this.TrashBoxList.Add(new User.TrashBoxItem() { presentId = 1, trashDate = global::System.DateTime.Now});
			this.TrashBoxList.Add(new User.TrashBoxItem() { presentId = 2, trashDate = global::System.DateTime.Now});
			this.TrashBoxList.Add(new User.TrashBoxItem() { presentId = 3, trashDate = global::System.DateTime.Now});
			this.TrashBoxList.Add(new User.TrashBoxItem() { presentId = 4, trashDate = global::System.DateTime.Now});
			this.TrashBoxList.Add(new User.TrashBoxItem() { presentId = 5, trashDate = global::System.DateTime.Now});
			this.TrashBoxList.Add(new User.TrashBoxItem() { presentId = 6, trashDate = global::System.DateTime.Now});
			this.TrashBoxList.Add(new User.TrashBoxItem() { presentId = 7, trashDate = global::System.DateTime.Now});
			this.TrashBoxList.Add(new User.TrashBoxItem() { presentId = 8, trashDate = global::System.DateTime.Now});
			
			// FloorList, PuzzleList and PuzzlePresentList are appended to without being cleared
			// first, so calling this twice leaves duplicate entries.
			foreach (var floor in Core.I.App.master.floors) {
				FloorList.Add(floor.id);
			}
			
			// Every puzzle is marked bought with no difficulty flag set.
			foreach (var puzzle in Core.I.App.master.puzzleItems) {
				var puzzleItem = new PuzzleItem();
				puzzleItem.productId = puzzle.id;
				puzzleItem.buy = true;
				puzzleItem.easy = false;
				puzzleItem.normal = false;
				puzzleItem.hard = false;
				PuzzleList.Add(puzzleItem);
			}
			
			foreach (var puzzlePresent in Core.I.App.master.puzzlePresents) {
				var puzzlePresentItem = new PresentItem();
				puzzlePresentItem.presentId = puzzlePresent.id;
				puzzlePresentItem.num = 1;
				PuzzlePresentList.Add(puzzlePresentItem);
			}
		}
		
		/// <summary>
		/// Builds a state just short of a complete gallery: every gallery is registered, each
		/// gallery's first present is left out of PresentList, and the toys that yield presents are
		/// granted.
		/// </summary>
		public void InitByNearGalleryCompleteData() {
			
			this.Coin = 50000;
			this.Dia = 1000;
			this.Key = 3;
			this.Level = 5;
			this.RoomLevel = 3;
			this.ToyList = new global::System.Collections.Generic.List<User.ToyItem>();
			this.PresentList = new global::System.Collections.Generic.List<User.PresentItem>();
			this.room.displayPresents = new global::System.Collections.Generic.List<User.DisplayPresent>();
			
			for (int i = 0; i < this.room.playArea.Length; i++) {
				this.room.playArea[i] = new PlayArea();
			}
			
			////ギャラリー報酬取得のためのデータを生成
			global::System.Collections.Generic.Dictionary<int, global::System.Collections.Generic.List<int>> galleryPresentList = new global::System.Collections.Generic.Dictionary<int, global::System.Collections.Generic.List<int>>();
			// Maps a present id to the toy ids that yield it, built from the specials table (three
			// goods ids per entry, each looked up in toys) and from each toy's own three present
			// ids; a toy can appear more than once for the same present.
			global::System.Collections.Generic.Dictionary<int, global::System.Collections.Generic.List<int>> specialPresentList = new global::System.Collections.Generic.Dictionary<int, global::System.Collections.Generic.List<int>>();
			for (int i = 0; i < Core.I.App.master.presents.Count; i++) {
				var present = Core.I.App.master.presents.GetByIndex(i);
				// Groups every master present under its galleryId, in master table order.
				if (!galleryPresentList.ContainsKey(present.galleryId)) galleryPresentList[present.galleryId] = new global::System.Collections.Generic.List<int>();
				galleryPresentList[present.galleryId].Add(present.id);
			}
			for (int i = 0; i < Core.I.App.master.specials.Count; i++) {
				var special = Core.I.App.master.specials.GetByIndex(i);
				if (!specialPresentList.ContainsKey(special.presentId)) specialPresentList[special.presentId] = new global::System.Collections.Generic.List<int>();
				// Goods ids of 0 or below mean none, so they are skipped.
				if (special.goodsIdKuma > 0) {
					var toy = Core.I.App.master.toys[special.goodsIdKuma];
					specialPresentList[special.presentId].Add(toy.id);
				}
				if (special.goodsIdKokuma > 0) {
					var toy = Core.I.App.master.toys[special.goodsIdKokuma];
					specialPresentList[special.presentId].Add(toy.id);
				}
				if (special.goodsIdTori > 0) {
					var toy = Core.I.App.master.toys[special.goodsIdTori];
					specialPresentList[special.presentId].Add(toy.id);
				}
			}
			for (int i = 0; i < Core.I.App.master.toys.Count; i++) {
				var toy = Core.I.App.master.toys.GetByIndex(i);
				if (toy.presentIdKuma > 0) {
					if (!specialPresentList.ContainsKey(toy.presentIdKuma)) specialPresentList[toy.presentIdKuma] = new global::System.Collections.Generic.List<int>();
					specialPresentList[toy.presentIdKuma].Add(toy.id);
				}
				if (toy.presentIdKokuma > 0) {
					if (!specialPresentList.ContainsKey(toy.presentIdKokuma)) specialPresentList[toy.presentIdKokuma] = new global::System.Collections.Generic.List<int>();
					specialPresentList[toy.presentIdKokuma].Add(toy.id);
				}
				if (toy.presentIdTori > 0) {
					if (!specialPresentList.ContainsKey(toy.presentIdTori)) specialPresentList[toy.presentIdTori] = new global::System.Collections.Generic.List<int>();
					specialPresentList[toy.presentIdTori].Add(toy.id);
				}
			}

			////ギャラリーに登録されている贈答品を取得するおもちゃを1体追加
			/////それ以外の贈答品はギャラリーに登録するだけ
			foreach (var galleryId in galleryPresentList.Keys) {
				for (int i = 0; i < galleryPresentList[galleryId].Count; i++) {
					var presentId = galleryPresentList[galleryId][i];
					// i > 0 skips the first present of each gallery, so a gallery with presents
					// 10, 11 and 12 gets only 11 and 12; the first present still has its toys
					// granted below.
					if (i > 0)
						PresentList.Add(new User.PresentItem() { presentId =  presentId, num = 1});
					
					if (!specialPresentList.ContainsKey(presentId)) continue;
					////欠片等でもらえるおもちゃ
					for (int j = 0; j < specialPresentList[presentId].Count; j++) {
						// Each toy is granted once per occurrence in the present's list, capped at
						// that occurrence count: for toys A, A, B the count of A reaches 2 and B
						// gets 1, and a later present listing A only once leaves A at 2.
						var newToyId = specialPresentList[presentId][j];
						int k = 0;
						for (; k < ToyList.Count; k++) {
							if (ToyList[k].toyId == newToyId) {
								if (ToyList[k].num < specialPresentList[presentId].FindAll((x) => x == newToyId).Count) ToyList[k].num += 1;
								break;
							}
						}
						// k reaching Count means no entry matched, so the toy is appended with
						// count 1.
						if (k == ToyList.Count) ToyList.Add(new User.ToyItem() { toyId =  newToyId, num = 1});
					}
				}
			}

			// Registers every master gallery, replacing the previous GalleryList.
			this.GalleryList = new global::System.Collections.Generic.List<User.GalleryItem>();
			for (int i = 0; i < Core.I.App.master.gallerys.Count; i++) {
				this.GalleryList.Add(new User.GalleryItem() { galleryId =  Core.I.App.master.gallerys.GetByIndex(i).id });
			}
		}
		
		/// <summary>
		/// おもちゃが所持数を引数に指定した数分だけ増える
		/// </summary>
		/// <param name="toyId">おもちゃのID</param>
		/// <param name="num">増加数</param>
		public void AddToy(int toyId, int num) {
			// Adds to the first matching entry or appends a new one; a negative num lowers the
			// count, and for an id not yet owned it creates an entry with that negative count.
			int i = 0;
			for (i = 0; i < this.ToyList.Count; i++) {
				if (this.ToyList[i].toyId == toyId) {
					this.ToyList[i].num += num;
					break;
				}
			}
			if (i == this.ToyList.Count) {
				this.ToyList.Add(new ToyItem() { toyId = toyId, num = num });
			}
		}
		
		/// <summary>
		/// おやつが所持数を引数に指定した数分だけ増える
		/// </summary>
		/// <param name="snackId">お菓子のID</param>
		/// <param name="num">増加数</param>
		public void AddSnack(int snackId, int num) {
			// Same find-or-append as AddToy, on SnackList.
			int i = 0;
			for (i = 0; i < this.SnackList.Count; i++) {
				if (this.SnackList[i].snackId == snackId) {
					this.SnackList[i].num += num;
					break;
				}
			}
			if (i == this.SnackList.Count) {
				this.SnackList.Add(new SnackItem() { snackId = snackId, num = num });
			}
		}
		
		/// <summary>
		/// プレゼントが所持数を引数に指定した数分だけ増える
		/// </summary>
		/// <param name="presentId">贈答品ID</param>
		/// <param name="num">増加数</param>
		public bool AddPresent(int presentId, int num) {
			// Returns true only when the present was not owned before and a new entry was
			// appended; adding to an existing entry returns false whatever num is.
			int i = 0;
			for (i = 0; i < this.PresentList.Count; i++) {
				if (this.PresentList[i].presentId == presentId) {
					this.PresentList[i].num += num;
					break;
				}
			}
			if (i == this.PresentList.Count) {
				this.PresentList.Add(new PresentItem() { presentId = presentId, num = num });
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// インテリアが所持数を引数に指定した数分だけ増える
		/// </summary>
		/// <param name="interiorId">インテリアID</param>
		/// <param name="num">増加数</param>
		public bool AddInterior(int interiorId, int num) {
			// Same find-or-append; true means the interior is newly owned.
			int i = 0;
			for (i = 0; i < this.InteriorList.Count; i++) {
				if (this.InteriorList[i].interiorId == interiorId) {
					this.InteriorList[i].num += num;
					break;
				}
			}
			if (i == this.InteriorList.Count) {
				this.InteriorList.Add(new InteriorItem() { interiorId = interiorId, num = num });
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// パズルプレゼントが所持数を引数に指定した数分だけ増える
		/// </summary>
		/// <param name="presentId">贈答品ID</param>
		/// <param name="num">増加数</param>
		public bool AddPuzzlePresent(int presentId, int num) {
			// Works on PuzzlePresentList, separate from PresentList; true means the present was
			// newly added.
			int i = 0;
			for (i = 0; i < this.PuzzlePresentList.Count; i++) {
				if (this.PuzzlePresentList[i].presentId == presentId) {
					this.PuzzlePresentList[i].num += num;
					break;
				}
			}
			if (i == this.PuzzlePresentList.Count) {
				this.PuzzlePresentList.Add(new PresentItem() { presentId = presentId, num = num });
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// ギャラリーに追加する
		/// </summary>
		/// <param name="galleryId">ギャラリーID</param>
		
		public void AddGallery(int galleryId) {
			// Keeps gallery ids unique: an id already present is left as is.
			int i = 0;
			for (i = 0; i < this.GalleryList.Count; i++) {
				if (this.GalleryList[i].galleryId == galleryId){
					break;
				}
			}
			if (i == this.GalleryList.Count) {
				this.GalleryList.Add(new GalleryItem() { galleryId = galleryId });
			}
		}
		
		/// <summary>
		/// Snsに追加する
		/// </summary>
		/// <param name="category">カテゴリー</param>
		
		public void AddSns(AppMain.SnsCategory category) {
			// One entry per category: repeats refresh postDate to now instead of adding another
			// entry.
			int i = 0;
			for (i = 0; i < this.SnsList.Count; i++) {
				if ((int)category == this.SnsList[i].category){
					this.SnsList[i].postDate = global::System.DateTime.Now;
					break;
				}
			}
			if (i == this.SnsList.Count) {
				this.SnsList.Add(new SnsItem() { category = (int)category, postDate = global::System.DateTime.Now});
			}
		}

		/// <summary>
		/// クリアしたミッションを記録 [達成] を後から生成した時にログイン爆弾が発生する.
		/// 従来の記録位置とは変わって来てしまうので注意.
		/// </summary>
		public void AddMissionCleared(int missionId) {
			// Counts clears per mission id: the first clear of an id appends an entry with num 1
			// and later clears increment it, so entries stay in first-clear order.
			int i = 0;
			for (; i < dailyMissionCleared.Count; i++) {
				if (missionId == dailyMissionCleared [i].missionId) {
					dailyMissionCleared [i].num++;
					break;
				}
			}
			if (i == dailyMissionCleared.Count) {
				dailyMissionCleared.Add (new MissionCleared () { missionId = missionId, num = 1 });
			}
		}
		
		/// <summary>
		/// 固定ミッションを完了状態に更新する
		/// </summary>
		public void SetDailyMissionMustReserveFinish(int missionId) {
			// Marks only the first entry with this id and stops; an id not in the list changes
			// nothing.
			for (int i = 0; i < dailyMissionMustReserve.Count; i++) {
				if (missionId != dailyMissionMustReserve [i].missionId) 
					continue;
				dailyMissionMustReserve[i].isFinish = 1;
				break;
			}
		}
	}
}
