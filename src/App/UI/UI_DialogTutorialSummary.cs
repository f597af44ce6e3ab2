/*
 * Shows one numbered tutorial summary page chosen by TutorialNo, with its number and explanation
 * images and either an OK or a shop button. Both buttons start disabled in Start and stay so until
 * the Button property enables them.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App.UI{
	public class UI_DialogTutorialSummary : UI_Dialog {
		/// <summary>
		/// 開いた時
		/// </summary>
		public global::System.Action onOpened { get; set; }

		/// <summary>
		/// OK
		/// </summary>
		public global::System.Action onOk { get; set; }

		/// <summary>
		/// チュートリアル番号
		/// </summary>
		public TutorialBaseController.TutorialNo TutorialNo { set {
			// PopUp1 to PopUp6 map to indexes 0 to 5; any other value keeps -1 and leaves the
			// images unchanged. The bound is checked against spritesNo only, so spritesExplain
			// needs at least as many entries.
			var index = -1;
			switch(value) {
			case TutorialBaseController.TutorialNo.PopUp1:	index=0; break;
			case TutorialBaseController.TutorialNo.PopUp2:	index=1; break;
			case TutorialBaseController.TutorialNo.PopUp3:	index=2; break;
			case TutorialBaseController.TutorialNo.PopUp4:	index=3; break;
			case TutorialBaseController.TutorialNo.PopUp5:	index=4; break;
			case TutorialBaseController.TutorialNo.PopUp6:	index=5; break;
			default: break;
			}
			if( 0 <= index && index < spritesNo.Length ) {
				imageNo.sprite = spritesNo[ index ];
				imageExplain.sprite = spritesExplain[ index ];
			}
			// Only PopUp5 swaps the OK button for the shop button; every other value, including
			// unmapped ones, shows OK.
			if( value != TutorialBaseController.TutorialNo.PopUp5 ) {
				buttonOk.gameObject.SetActive( true );
				buttonShop.gameObject.SetActive( false );
			}else{
				buttonOk.gameObject.SetActive( false );
				buttonShop.gameObject.SetActive( true );
			}
		} }

		/// <summary>
		/// [Private Reference]番号画像
		/// </summary>
		[Header("Private Reference")]
		[SerializeField]
		private Image imageNo;

		/// <summary>
		/// [Private Reference]番号画像
		/// </summary>
		[SerializeField]
		private Sprite[] spritesNo;

		/// <summary>
		/// [Private Reference]説明画像
		/// </summary>
		[SerializeField]
		private Image imageExplain;

		/// <summary>
		/// [Private Reference]説明画像
		/// </summary>
		[SerializeField]
		private Sprite[] spritesExplain;

		/// <summary>
		/// [Private Reference]OKボタン。
		/// </summary>
		[SerializeField]
		private Button buttonOk;

		/// <summary>
		/// [Private Reference]ショップへボタン。
		/// </summary>
		[SerializeField]
		private Button buttonShop;

		/// <summary>
		/// [Property]ボタン状態。
		/// </summary>
		public bool Button { get {return buttonOk.interactable;} set {buttonOk.interactable=value; buttonShop.interactable=value;} }

		void Start() {
			// Both buttons start locked; the Button property, whose getter reads buttonOk alone,
			// unlocks them together.
			buttonOk.interactable = false;
			buttonShop.interactable = false;
			GetComponent<UI_WindowController>().onOpened = () => {
				onOpened?.Invoke();
			};
		}

		void Update() {
			
		}

		/// <summary>
		/// OKボタンクリック
		/// </summary>
		public void OnButtonOkClick(){
			onOk?.Invoke();
		}

	}
}
