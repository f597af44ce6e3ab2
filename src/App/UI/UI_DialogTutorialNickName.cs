namespace App.UI {
	using UnityEngine;
	using UnityEngine.UI;
	using LSLibrary.AttributeLoader;
	using Cymemex.Framework;

	public class UI_DialogTutorialNickName : UI_Dialog {

		/// <summary>
		/// 完了イベント
		/// </summary>
		public global::System.Action<UI_DialogTutorialNickName> OnOk { get; set; }

		/// <summary>
		/// [Private Reference]ニックネーム入力フィールド。
		/// </summary>
		[Header("Private Reference")]
		[SerializeField]
		private InputField inputField;

		/// <summary>
		/// [Private Reference]利用規約。
		/// </summary>
		[SerializeField]
		private Toggle toggleTerm;

		/// <summary>
		/// [Private Reference]エラーメッセージ。
		/// </summary>
		[SerializeField]
		private Text textErrMsg;

		/// <summary>
		/// [Private Resource]利用規約WebView。
		/// </summary>
		[SerializeField]
		private UI_DialogWebView DialogWebView;

		/// <summary>
		/// [Property]ニックネーム。
		/// </summary>
		public string Nickname { get {return inputField.text;} set {inputField.text=value;} }

		/// <summary>
		/// [Property]利用規約。
		/// </summary>
		public bool Term { get {return toggleTerm.isOn;} set {toggleTerm.isOn=value;} }

		/// <summary>
		/// The error panel is the text's parent and shows only for non-empty text; setting null
		/// would throw on Length.
		/// </summary>
		public string ErrorMessage { get { return textErrMsg.text; } set {
			textErrMsg.text = value; 
				if( value.Length > 0 ) {
					textErrMsg.transform.parent.gameObject.SetActive( true );
				}else{
					textErrMsg.transform.parent.gameObject.SetActive( false );
				}
		} }

		/// <summary>
		/// Startメソッド
		/// </summary>
		void Start() {
			// Starts with no message so the error panel is hidden when the dialog opens.
			ErrorMessage = string.Empty;
		}

		/// <summary>
		/// Updateメソッド
		/// </summary>
		void Update(){
			
		}

		/// <summary>
		/// 利用規約ボタン。
		/// </summary>
		public void OnButtonTermClick(){
			UI_DialogWebView w;
			w = this.OpenDialog<UI_DialogWebView>(DialogWebView);
			// The terms page is built from the API base URL, so it follows the server environment.
			w.url = SingletonMonoBehaviour<Core>.I.App.api.BaseUrl + "page/term.html";
		}

		/// <summary>
		/// OKボタン。
		/// </summary>
		public void OnButtonOkClick() {
			// The dialog is passed to the handler, which reads Nickname and Term and can set
			// ErrorMessage; the dialog does not close itself.
			OnOk?.Invoke(this);
		}

	}

}
