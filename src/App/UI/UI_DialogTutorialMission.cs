/*
 * Shows the player's current daily mission and its reward in a dialog, reading progress from the
 * user's dailyMission record and definitions from master data on the Core singleton. UpdateMission
 * fills every display property; Start calls it once and OnButtonReceiveClick calls it again after
 * notifying OnReceive. RewardItemCategory must be set before SetRewardNum, since the count format
 * is chosen from the stored category. Once every mission has been passed, the dialog switches to
 * its all-clear layout.
 */
using UnityEngine;
using UnityEngine.UI;
using Cymemex.Framework;

namespace App.UI {

	public class UI_DialogTutorialMission : UI_Dialog {
		/// <summary>
		/// 開いた時。
		/// </summary>
		public global::System.Action onOpened { get; set; }

		/// <summary>
		/// 受け取る
		/// </summary>
		public global::System.Action OnReceive { get; set; }
		/// <summary>
		/// ショップへ
		/// </summary>
		public global::System.Action OnShop { get; set; }

		[Header("Private Reference")]

		[SerializeField]
		UI_DialogTutorialMissionRewardItem DialogMissionRewardItem;

		[SerializeField]
		UI_DialogTutorialMissionRewardLevel DialogMissionRewardLevel;

		/// <summary>
		/// [Private Resource]イベントマーク。
		/// </summary>
		[SerializeField]
		private GameObject objEvent;

		/// <summary>
		/// [Private Resource]残りミッション数。
		/// </summary>
		[SerializeField]
		private Text textRemainNum;

		/// <summary>
		/// [Private Resource]ミッションタイトル。
		/// </summary>
		[SerializeField]
		private GameObject objTitle;
		/// <summary>
		/// [Private Resource]ミッションタイトル　最低限クリア。
		/// </summary>
		[SerializeField]
		private GameObject objTitleMust;
		/// <summary>
		/// [Private Resource]ミッション種別アイコン。
		/// </summary>
		[SerializeField]
		private Image imageThumb;
		/// <summary>
		/// [Private Resource]ミッション種別アイコン。
		/// </summary>
		[SerializeField]
		private Sprite[] spritesType;

		/// <summary>
		/// [Private Resource]ミッションテロップ。
		/// </summary>
		[SerializeField]
		private Text textMsg;

		/// <summary>
		/// [Private Resource]クリア進捗バー
		/// </summary>
		[SerializeField]
		private Slider sliderProgress;
		/// <summary>
		/// [Private Resource]クリア進捗テキスト
		/// </summary>
		[SerializeField]
		private Text textClearNum;

		/// <summary>
		/// [Private Resource]報酬受取済み
		/// </summary>
		[SerializeField]
		private GameObject objComplete;
		/// <summary>
		/// [Private Resource]報酬ゲット・中
		/// </summary>
		[SerializeField]
		private GameObject objChallenge;

		/// <summary>
		/// [Private Resource]報酬サムネ
		/// </summary>
		[SerializeField]
		private Image imageRewardThumb;

		/// <summary>
		/// [Private Resource]報酬コインアイコン
		/// </summary>
		[SerializeField]
		private GameObject imageIconCoin;
		/// <summary>
		/// [Private Resource]報酬ダイヤアイコン
		/// </summary>
		[SerializeField]
		private GameObject imageIconDia;

		/// <summary>
		/// [Private Resource]報酬数
		/// </summary>
		[SerializeField]
		private Text textRewardNum;
		/// <summary>
		/// [Private Resource]報酬数、コイン用フォーマット。
		/// </summary>
		[SerializeField]
		private string strFmtCoinUnit;
		/// <summary>
		/// [Private Resource]報酬数、ダイヤ用フォーマット。
		/// </summary>
		[SerializeField]
		private string strFmtDiaUnit;
		/// <summary>
		/// [Private Resource]報酬数、その他用フォーマット。
		/// </summary>
		[SerializeField]
		private string strFmtOtherUnit;

		/// <summary>
		/// [Private Resource]受取ボタン。
		/// </summary>
		[SerializeField]
		private Button buttonReceive;

		/// <summary>
		/// [Private Resource]ミッションすべてクリアしていない。
		/// </summary>
		[SerializeField]
		private GameObject objNotAllClear;
		/// <summary>
		/// [Private Resource]ミッションすべてクリアしていない、報酬。
		/// </summary>
		[SerializeField]
		private GameObject objRewardNotAllClear;
		/// <summary>
		/// [Private Resource]ミッションすべてクリア。
		/// </summary>
		[SerializeField]
		private GameObject objAllClear;
		/// <summary>
		/// [Private Resource]ミッションすべてクリア、報酬。
		/// </summary>
		[SerializeField]
		private GameObject objRewardAllClear;

		UI_TutorialCursor _cursor;
		public UI_TutorialCursor Cursor {
			get { return _cursor; }
			set {
				// Keeps an instantiated copy, not the passed object, and the getter returns that
				// copy. Parenting with worldPositionStays false and then copying the button's
				// world position puts the cursor over the receive button.
				_cursor = Instantiate(value);
				_cursor.transform.SetParent(buttonReceive.gameObject.transform.parent, false);
				_cursor.gameObject.SetActive(true);
				_cursor.transform.position = buttonReceive.transform.position;
				// A tap on the cursor is passed to AppUtil.EmulateButtonTweenPush with the receive
				// button.
				_cursor.OnClick = () => {
					AppUtil.EmulateButtonTweenPush(buttonReceive);
				};
			}
		}

		/// <summary>
		/// フロア報酬ID
		/// </summary>
		public int rewardId { get; set; }

		/// <summary>
		/// [Property]イベントマーク表示。
		/// </summary>
		public bool Event {
			get { return objEvent.activeSelf; }
			set {
				objEvent.SetActive(value);
			}
		}

		/// <summary>
		/// [Property]最低限クリア表示。
		/// </summary>
		public bool Must {
			get { return objTitleMust.activeSelf; }
			// Exactly one title shows: true shows objTitleMust and hides objTitle, false does the
			// reverse.
			set {
				objTitle.SetActive(!value);
				objTitleMust.SetActive(value);
			}
		}

		/// <summary>
		/// [Property]ミッション残数。
		/// </summary>
		int _remainNum;
		public int RemainNum {
			get { return _remainNum; }
			set {
				_remainNum = value;
				// Concatenating with an empty string turns the number into its decimal text, so 3
				// becomes "3".
				textRemainNum.text = string.Empty + value;
			}
		}

		/// <summary>
		/// [Property]ミッション種類。
		/// </summary>
		AppMain.MissionType _type;
		public AppMain.MissionType Type {
			get { return _type; }
			set {
				_type = value;
				// Types are offset by one against spritesType, so type 1 uses spritesType[0]. Type
				// 0 gives index -1, and that or any type past the array's end hides the icon.
				var index = (int)value - 1;
				if (0 <= index && index < spritesType.Length) {
					imageThumb.sprite = spritesType[index];
					imageThumb.gameObject.SetActive(true);
				} else {
				imageThumb.gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// [Property]ミッションメッセージ。
		/// </summary>
		public string Message {
			set {
				textMsg.text = value;
			}
		}

		private void Start() {
			UpdateMission();
			// Assigning replaces any handler already on the controller; onOpened is read when the
			// window opens, so a handler set later still fires.
			GetComponent<UI_WindowController>().onOpened = () => {
				onOpened?.Invoke();
			};
		}

		void Update() {
			
		}

		/// <summary>
		/// クリア進捗。
		/// </summary>
		/// <param name="clearNum">クリア数</param>
		/// <param name="clearMax">クリアモク標数</param>
		public int clearNum { get; private set; }
		public int clearMax { get; private set; }
		/// <summary>
		/// The raw arguments are stored before clamping, so clearNum may exceed clearMax; only the
		/// displayed copy is clamped, so 7 of 5 shows "5/5" and a full bar.
		/// </summary>
		public void SetProgress( int clearNum, int clearMax ) {
			this.clearNum = clearNum;
			this.clearMax = clearMax;

			if ( clearNum > clearMax ) {
				clearNum = clearMax;
			}
			textClearNum.text = clearNum + "/" + clearMax;
			// A zero count or zero target gives an empty bar and avoids dividing by zero;
			// otherwise 2 of 5 gives 0.4.
			if( clearNum == 0 || clearMax == 0 ) {
				sliderProgress.value = 0;
			} else {
				sliderProgress.value = (float)clearNum / (float)clearMax;
			}
		}

		/// <summary>
		/// [Property]報酬サムネイル
		/// </summary>
		public Image RewardThumb { get {return imageRewardThumb;} set {imageRewardThumb=value;} }

		AppMain.RewardCategory _rewardCategory;
		public AppMain.RewardCategory RewardItemCategory { get {return _rewardCategory;}
			// Coin shows only the coin icon, Dia only the dia icon, and any other category hides
			// both.
			set { _rewardCategory = value;
				if( RewardItemCategory == AppMain.RewardCategory.Coin ) {
					imageIconCoin.SetActive( true );
					imageIconDia.SetActive( false );
				}
				else if( RewardItemCategory == AppMain.RewardCategory.Dia ) {
					imageIconCoin.SetActive( false );
					imageIconDia.SetActive( true );
				}
				else {
					imageIconCoin.SetActive( false );
					imageIconDia.SetActive( false );
				}
			}
		}

		string _rewardName;
		public string RewardName {
			get {return _rewardName;}
			set {_rewardName=value;}
		}

		int _rewardNum;
		public int RewardNum {
			get {return _rewardNum;}
		}
		/// <summary>
		/// Picks the format from _rewardCategory, the value last set through RewardItemCategory,
		/// and passes the count as the first format argument.
		/// </summary>
		public void SetRewardNum( AppMain.RewardCategory rewardCategory, int num ) {
			_rewardNum = num;
			if( _rewardCategory == AppMain.RewardCategory.Coin ) {
				textRewardNum.text = string.Format( strFmtCoinUnit, _rewardNum );
			}
			else if( _rewardCategory == AppMain.RewardCategory.Dia ) {
				textRewardNum.text = string.Format( strFmtDiaUnit, _rewardNum );
			}
			else {
				textRewardNum.text = string.Format( strFmtOtherUnit, _rewardNum );
			}
		}

		/// <summary>
		/// [Property]報酬を受け取る。
		/// </summary>
		public bool Receive {
			get { return buttonReceive.interactable; }
			set {
				// True makes the button pressable, shows objComplete and hides objChallenge; false
				// does the opposite.
				buttonReceive.interactable = value;
				objComplete.SetActive( value );
				objChallenge.SetActive( !value );
			}
		}

		// 全部クリアした（本日分のミッションは完了）
		private bool AllClear {
			set {
				// Each call shows one pair and hides the other.
				objNotAllClear.SetActive( !value );
				objRewardNotAllClear.SetActive( !value );
				objAllClear.SetActive( value );
				objRewardAllClear.SetActive( value );
			}
		}

		/// <summary>
		/// Reads the user data fresh on each call; OnButtonReceiveClick calls it after OnReceive,
		/// so the refresh reflects whatever state that handler leaves.
		/// </summary>
		public void UpdateMission(){
			// index marks the current mission; below the list length there is one to show. With 3
			// missions and index 1, mission[1] is shown and RemainNum is 3 - 1 = 2.
			if( SingletonMonoBehaviour<Core>.I.App.user.dailyMission.index < SingletonMonoBehaviour<Core>.I.App.user.dailyMission.mission.Length ){
				App.System.User.MissionItem msgMission = SingletonMonoBehaviour<Core>.I.App.user.dailyMission.mission[ SingletonMonoBehaviour<Core>.I.App.user.dailyMission.index ];
				// Progress comes from the user record, while target, text, type and reward come
				// from the master entry found by missionId.
				App.Entity.DailyMission mstMission = SingletonMonoBehaviour<Core>.I.App.master.dailyMissions[ msgMission.missionId ];
				// レイアウト更新
				Event = false;
				RemainNum = SingletonMonoBehaviour<Core>.I.App.user.dailyMission.mission.Length - SingletonMonoBehaviour<Core>.I.App.user.dailyMission.index;
				Must = mstMission.clearLimit > 0;
				this.Type = (AppMain.MissionType)mstMission.type;
				// The description receives the target count as its format argument.
				this.Message = string.Format( mstMission.desc, mstMission.num );
				this.SetProgress( msgMission.num, mstMission.num );
				// 報酬情報
				rewardId = mstMission.rewardId;
				RewardItemCategory = (AppMain.RewardCategory)mstMission.rewardCategory;
				UnityEngine.Debug.LogFormat("報酬種類={0}, 報酬ID={1}, 報酬数={2}", mstMission.rewardCategory, mstMission.rewardId, mstMission.rewardNum );
				// Each branch sets RewardName and requests a thumbnail whose sprite is written to
				// RewardThumb in the loader's callback. Toy, Snack and Present read names from
				// their master tables by rewardId; Key, Coin and Dia use fixed names. Other
				// categories leave the name and thumbnail unchanged.
				if( RewardItemCategory == AppMain.RewardCategory.Toy ) {
					RewardName = SingletonMonoBehaviour<Core>.I.App.master.toys[mstMission.rewardId].name;
					SingletonMonoBehaviour<Core>.I.App.assetBundleController.LoadToyThumb( mstMission.rewardId, (Sprite s) => {
						RewardThumb.sprite = s;
					});
				}
				else if( RewardItemCategory == AppMain.RewardCategory.Snack ) {
					RewardName = SingletonMonoBehaviour<Core>.I.App.master.snacks[mstMission.rewardId].name;
					SingletonMonoBehaviour<Core>.I.App.assetBundleController.LoadSnackThumb( mstMission.rewardId, (Sprite s) => {
						RewardThumb.sprite = s;
					});
				}
				else if( RewardItemCategory == AppMain.RewardCategory.Present ) {
					RewardName = SingletonMonoBehaviour<Core>.I.App.master.presents[mstMission.rewardId].name;
					SingletonMonoBehaviour<Core>.I.App.assetBundleController.LoadPresentThumb( mstMission.rewardId, (Sprite s) => {
						RewardThumb.sprite = s;
					});
				}
				else if( RewardItemCategory == AppMain.RewardCategory.Key ) {
					RewardName = AppMain.NAME_KEY;
					SingletonMonoBehaviour<Core>.I.App.assetBundleController.LoadCommonKeyThumb((Sprite s) => {
						RewardThumb.sprite = s;
					});
				}
				else if( RewardItemCategory == AppMain.RewardCategory.Coin ) {
					RewardName = AppMain.NAME_COIN;
					SingletonMonoBehaviour<Core>.I.App.assetBundleController.LoadCommonCoinThumb((Sprite s) => {
						RewardThumb.sprite = s;
					});
				}
				else if( RewardItemCategory == AppMain.RewardCategory.Dia ) {
					RewardName = AppMain.NAME_DIA;
					SingletonMonoBehaviour<Core>.I.App.assetBundleController.LoadCommonDiaThumb((Sprite s) => {
						RewardThumb.sprite = s;
					});
				}
				SetRewardNum( RewardItemCategory, mstMission.rewardNum );
				// 受取ボタン
				Receive = (msgMission.num >= mstMission.num);		// ミッションクリアかどうか。
				// Reset explicitly so a dialog that showed the all-clear layout returns to the
				// mission layout.
				AllClear = false;

			} else {
				// Only the count and layout change here; mission text, progress and reward keep
				// their previous values.
				RemainNum = 0;
				AllClear = true;		// オールクリアした。
			}
		}
		//--------------------------------------------------------------------------
		// UI State
		//--------------------------------------------------------------------------
		// 受取ボタン
		public void OnButtonReceiveClick(){
			// コントローラーに通知
			OnReceive?.Invoke();

			// レイアウト更新
			UpdateMission();

		}
	}

}
