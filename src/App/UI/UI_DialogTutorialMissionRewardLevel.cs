/*
 * A tutorial dialog showing a product name with a shop button; Start forwards the window's opened
 * event to onOpened.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App.UI {
	public class UI_DialogTutorialMissionRewardLevel : UI_Dialog {
		/// <summary>
		/// 開いた時
		/// </summary>
		public global::System.Action onOpened { get; set; }

		/// <summary>
		/// ショップへ
		/// </summary>
		public global::System.Action OnShop { get; set; }

		/// <summary>
		/// [Private Reference]商品名。
		/// </summary>
		[Header("Private Reference")]
		[SerializeField]
		private Text textProduct;

		[SerializeField]
		private Button buttonShop;

		UI_TutorialCursor _cursor;
		public UI_TutorialCursor Cursor {
			get { return _cursor; }
			set {
				// Instantiates a cursor copy over buttonShop whose tap emulates a press of that
				// button.
				_cursor = Instantiate(value);
				_cursor.transform.SetParent(buttonShop.gameObject.transform.parent, false);
				_cursor.gameObject.SetActive(true);
				_cursor.transform.position = buttonShop.transform.position;
				_cursor.OnClick = () => {
					AppUtil.EmulateButtonTweenPush( buttonShop );
				};
			}
		}

		/// <summary>
		/// [Property]商品名
		/// </summary>
		public string Product { get {return textProduct.text;} set {textProduct.text=value;} }

		private void Start() {
			GetComponent<UI_WindowController>().onOpened = () => {
				onOpened?.Invoke();
			};
		}


		void Update() {
			
		}

		/// <summary>
		/// Unlike the OK handlers in the sibling dialogs, this does not close the dialog; it only
		/// invokes OnShop.
		/// </summary>
		public void OnButtonShopClick(){
			OnShop?.Invoke();
		}

	}

}
