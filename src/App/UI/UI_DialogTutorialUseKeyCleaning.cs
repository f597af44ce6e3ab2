/*
 * Asks a yes or no question while showing the key stock count, with a tutorial cursor over the OK
 * button. Both answer buttons close the dialog before calling their handler.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App.UI {
	public class UI_DialogTutorialUseKeyCleaning : UI_Dialog {

		/// <summary>
		/// 開いた時。
		/// </summary>
		public global::System.Action onOpened { get; set; }

		/// <summary>
		/// キャンセル
		/// </summary>
		public global::System.Action OnNo { get; set; }

		/// <summary>
		/// OK。
		/// </summary>
		public global::System.Action OnYes { get; set; }

		[Header("Private Reference")]
		[SerializeField]
		private UI_KeyStock objKeyStock;

		[SerializeField]
		private Button buttonOk;

		UI_TutorialCursor _cursor;
		public UI_TutorialCursor Cursor {
			get { return _cursor; }
			set {
				// The cursor is a new instance parented next to buttonOk and moved onto it;
				// tapping it emulates pressing buttonOk.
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
		/// [Property]鍵数
		/// </summary>
		public int Key { get {return objKeyStock.Key;} set {objKeyStock.Key=value;} }

		private void Start() {
			GetComponent<UI_WindowController>().onOpened = () => {
				onOpened?.Invoke();
			};
		}

		void Update() {
			
		}

		/// <summary>
		/// Close comes first, then OnNo; OnButtonYesClick keeps the same order with OnYes.
		/// </summary>
		public void OnButtonNoClick(){
			Close();
			OnNo?.Invoke();
		}

		public void OnButtonYesClick(){
			Close();
			OnYes?.Invoke();
		}

	}
}
