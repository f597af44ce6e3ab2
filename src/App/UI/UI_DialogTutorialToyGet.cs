/*
 * Announces an obtained toy with thumbnail, attribute icon and name, and offers a place button.
 * Start forwards the window's opened event to onOpened, and Cursor puts a tap target over the
 * place button.
 */
namespace App.UI {
	using UnityEngine;
	using UnityEngine.UI;

	public class UI_DialogTutorialToyGet : UI_Dialog {
		/// <summary>
		/// 完了イベント
		/// </summary>
		public global::System.Action OnPlace { get; set; }

		/// <summary>
		/// 開いた時。
		/// </summary>
		public global::System.Action onOpened { get; set; }

		[Header("Private Reference")]
		[SerializeField]
		private Image imageThumb;
		[SerializeField]
		private UI_AttrIcon objIcon;
		[SerializeField]
		private Text textName;
		[SerializeField]
		private Button buttonPut;

		UI_TutorialCursor _cursor;
		public UI_TutorialCursor Cursor {
			get { return _cursor; }
			set {
				// The getter returns this instantiated copy, placed over buttonPut, whose tap
				// emulates pressing it.
				_cursor = Instantiate(value);
				_cursor.transform.SetParent(buttonPut.gameObject.transform.parent, false);
				_cursor.gameObject.SetActive(true);
				_cursor.transform.position = buttonPut.transform.position;
				_cursor.OnClick = () => {
					AppUtil.EmulateButtonTweenPush( buttonPut );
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
		public AppMain.CharaAttr CharaAttr { get { return objIcon.CharaAttr; } set { objIcon.CharaAttr=value; } }

		public string Name { get {return textName.text;} set {textName.text=value;} }

		private void Start() {
			GetComponent<UI_WindowController>().onOpened = () =>
			{
				// Tests for null inside the lambda, so a handler assigned after Start is still
				// picked up.
				if(onOpened != null) 
				{
					onOpened();
				}
			};
		}

		void Update() {
			
		}

		/// <summary>
		/// Invokes OnPlace without closing the dialog.
		/// </summary>
		public void OnButtonPlaceClick(){
			Debug.Log("OnButtonPlaceClick");
			OnPlace?.Invoke();
		}

	}

}
