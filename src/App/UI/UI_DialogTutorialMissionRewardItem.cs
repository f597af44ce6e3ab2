/*
 * Presents a single mission reward, with thumbnail, attribute icon, name and count, and an OK
 * button that closes the dialog. As in the other tutorial dialogs, Start forwards the window
 * controller's opened event to onOpened, and Cursor places a tap target over the OK button.
 */
namespace App.UI {
	using UnityEngine;
	using UnityEngine.UI;

	public class UI_DialogTutorialMissionRewardItem : UI_Dialog {
		/// <summary>
		/// 開いた時。
		/// </summary>
		public global::System.Action onOpened { get; set; }

		/// <summary>
		/// OK。
		/// </summary>
		public global::System.Action OnOk { get; set; }

		[Header("Private Reference")]
		[SerializeField]
		private Image imageThumb;

		[SerializeField]
		private UI_AttrIcon objIcon;
		[SerializeField]
		private Text textName;

		[SerializeField]
		private Text textNum;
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

		[SerializeField]
		private Button buttonOk;

		UI_TutorialCursor _cursor;
		public UI_TutorialCursor Cursor {
			get { return _cursor; }
			set {
				// Stores the instantiated copy, not the passed object, and positions it over
				// buttonOk.
				_cursor = Instantiate(value);
				_cursor.transform.SetParent(buttonOk.gameObject.transform.parent, false);
				_cursor.gameObject.SetActive(true);
				_cursor.transform.position = buttonOk.transform.position;
				_cursor.OnClick = () => {
					AppUtil.EmulateButtonTweenPush( buttonOk );
				};
			}
		}

		/// <summary>
		/// [Property]サムネ
		/// </summary>
		public Image Thumb { get {return imageThumb;} set {imageThumb=value;} }

		/// <summary>
		/// [Property]キャラ属性
		/// </summary>
		public AppMain.CharaAttr CharaAttr {
			get { return objIcon.CharaAttr;}
			set {
				objIcon.CharaAttr = value;
				// The icon is hidden for CharaAttr.None and shown for any other value; the value
				// is passed to the icon first in both cases.
				if( value == AppMain.CharaAttr.None ) {
					objIcon.gameObject.SetActive(false);
				}else{
					objIcon.gameObject.SetActive(true);
				}
			}
		}

		public string Name { get {return textName.text;} set {textName.text=value;} }

		AppMain.RewardCategory _rewardCategory;
		int _num;
		public int Num {
			get {return _num;}
		}
		/// <summary>
		/// Stores both values, then picks the coin, dia or other format by category, passing the
		/// count as the first argument.
		/// </summary>
		public void SetNum( AppMain.RewardCategory rewardCategory, int num ) {
			_rewardCategory = rewardCategory;
			_num = num;
			if( _rewardCategory == AppMain.RewardCategory.Coin ) {
				textNum.text = string.Format( strFmtCoinUnit, _num );
			}
			else if( _rewardCategory == AppMain.RewardCategory.Dia ) {
				textNum.text = string.Format( strFmtDiaUnit, _num );
			}
			else {
				textNum.text = string.Format( strFmtOtherUnit, _num );
			}
		}

		private void Start() {
			GetComponent<UI_WindowController>().onOpened = () => {
				onOpened?.Invoke();
			};
		}

		void Update() {

		}

		public void OnButtonOkClick(){
			Debug.Log("ミッション報酬受取完了のOK");
			// Closes before invoking OnOk, so the handler runs after the close has been requested.
			Close();
			OnOk?.Invoke();
		}

	}

}
