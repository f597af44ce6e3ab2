using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace App.UI
{
	public class UI_DialogMenu : UI_Dialog
	{
		#if !UNITY_EDITOR
		#if UNITY_ANDROID
		string readExternalPermission = "android.permission.READ_EXTERNAL_STORAGE";
		string writeExternalPermission = "android.permission.WRITE_EXTERNAL_STORAGE";
		#endif
		#endif


		[Header("Private Reference")]
		[SerializeField] private UI_DialogSnsTwitter DialogSnsTwitter;
        [SerializeField] private UI_DialogGiftArrival DialogGiftArrival;
		[SerializeField] private UI_DialogGift DialogGift;
		[SerializeField] private UI_DialogInfo DialogInfo;
		[SerializeField] private UI_DialogNickName DialogNickName;
		[SerializeField] private UI_DialogOk DialogNickNameComplete;
		[SerializeField] private UI_DialogSetting DialogSetting;
		[SerializeField] private UI_DialogUserBackup DialogUserBackup;
		[SerializeField] private UI_DialogWebView DialogWebView;
		[SerializeField] private UI_DialogVipBuyCheck DialogVipBuyCheck;
		[SerializeField] private UI_DialogVipStatus DialogVipStatus;
        [SerializeField] private GameObject objExistsGift;
		[SerializeField] private GameObject objExistsGiftShort;
		[SerializeField] private Toggle toggleBgm;
		[SerializeField] private Toggle toggleSe;
		[SerializeField] private GameObject buttonAd;
		[SerializeField] private GameObject giftButton;
		[SerializeField] private GameObject giftShortButton;
		[SerializeField] private GameObject vipButton;
		[SerializeField] private GameObject twitterCancelCooperation;

		public global::System.Action OnOk { get; set; }
		public HomeController homeController { get; set; }

		public bool Bgm
		{
			get { return toggleBgm.isOn; }
			set { toggleBgm.isOn = value; }
		}

		public bool Se
		{
			get { return toggleSe.isOn; }
			set { toggleSe.isOn = value; }
		}

		private void Start()
		{
			DataStore data = FindObjectOfType<DataStore>();

			if(data != null && data.vip){

				giftButton.SetActive (false);

			} else {

				giftShortButton.SetActive (false);
				vipButton.SetActive (false);
			}

			twitterCancelCooperation.SetActive(false);

            UpdateGiftCount();

			Bgm = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.pref.Bgm;
			Se = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.pref.Se;

			ScrollRect sv = gameObject.GetComponentInChildren<ScrollRect>();
			sv.vertical = false;
			UI_WindowController wc = gameObject.GetComponent<UI_WindowController>();
			wc.onOpened = () => sv.vertical = true;
		}

		void UpdateGiftCount()
		{
			if(SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.userTemporary.giftExists)
			{
				objExistsGift.SetActive(true);
				objExistsGiftShort.SetActive(true);
			}
			else
			{
				objExistsGift.SetActive(false);
				objExistsGiftShort.SetActive(false);
			}
		}

		private void Update()
		{
            UpdateGiftCount();
		}

		private bool HasPermissions()
		{
			#if !UNITY_EDITOR && UNITY_ANDROID
			var p = AndroidRuntimePermissions.CheckPermissions(new string[] {readExternalPermission, writeExternalPermission});
			Debug.LogFormat("UI_DialogMenu: HasPermissions {0} {1}", p[0], p[1]);
			return p[0] == AndroidRuntimePermissions.Permission.Granted || p[1] == AndroidRuntimePermissions.Permission.Granted;
			#else
			return true;
			#endif
		}

		private bool CanShowPermissionDialog()
		{
			#if !UNITY_EDITOR && UNITY_ANDROID
			var p = AndroidRuntimePermissions.CheckPermissions(new string[] {readExternalPermission, writeExternalPermission});
			Debug.LogFormat("UI_DialogMenu: HasPermissions {0} {1}", p[0], p[1]);
			return p[0] == AndroidRuntimePermissions.Permission.ShouldAsk || p[1] == AndroidRuntimePermissions.Permission.ShouldAsk;
			#else
			return true;
			#endif
		}

		private bool ShowPermissionDialog()
		{
			#if !UNITY_EDITOR
			#if UNITY_ANDROID
			var p = AndroidRuntimePermissions.RequestPermissions(new string[] {readExternalPermission, writeExternalPermission});
			if(p[0] == AndroidRuntimePermissions.Permission.Granted && p[1] == AndroidRuntimePermissions.Permission.Granted)
			{
				return true;
			}
			#endif
			#endif
			return false;
		}

		private void PermissionProcess(global::System.Action Run)
		{
			global::System.Action<UI_DialogYesNo, int> FiftySecond = (dlg, y) => {
				Observable.Return(1).DelayFrame(1, FrameCountType.Update).Subscribe(_ => {
					Text t = dlg.GetComponentInChildren<Text>();
					Vector3 pos = t.gameObject.transform.localPosition;
					t.gameObject.transform.localPosition = new Vector3(pos.x, pos.y + y, pos.z);
				});
				dlg.AutoClose = true;
			};

			if(HasPermissions())
			{
				Run();
			}
			else if(CanShowPermissionDialog())
			{
				var dlg = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.dialogManager.OpenYesNoDialog(
					"画像の投稿に権限の許可が必要です。\n" + "次の画面で許可すると投稿できます。"
					, () => 
					{
						if(ShowPermissionDialog())
						{
							Run();
						}
					}
					, () =>
					{
						SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.dialogManager.OpenOkDialog("投稿をキャンセルしました").AutoClose = true;
					}
				);

				FiftySecond(dlg, 25); 
			}
			else
			{
				var dlg = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.dialogManager.OpenYesNoDialog(
					"画像の投稿に権限の許可が必要です。\n"
					+ "設定画面から手動で許可する必要があります。\n開きますか？"
					, () => 
					{
						AndroidRuntimePermissions.OpenSettings();
					}
					, () =>
					{
						SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.dialogManager.OpenOkDialog("投稿をキャンセルしました").AutoClose = true;
					}
				);

				FiftySecond(dlg, 50); 
			}
		}

		public void OnButtonLineClick() {
			Debug.Log("LINEボタンをクリック");

			this.PermissionProcess(() => { 
				
				this.homeController.GetRoomScreenShot((filePath)=>
				{
					var sns = AppUtil.GetSns(AppMain.SnsCategory.Line);

	        		SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.api.PostSnsLine(sns.message, filePath, (errCode, errMsg)=> 
						{	
							if(errCode != 0)
							{
								if(errCode == 102) {
									SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.dialogManager.OpenOkDialog("投稿に失敗しました\n<color=#ff0000ff>" + errMsg + "</color>", (uidlg)=> {uidlg.Close();});
								}
								else
								{
									SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.dialogManager.OpenOkDialog("投稿に失敗しました");
								}
							}
							else 
							{
								FinishSnsPost(AppMain.SnsCategory.Line);
							}
	                 	});
				});
			});
		}

		public void OnButtonTwitterClick() {
			Debug.Log("Twitterボタンをクリック");

			var sns = AppUtil.GetSns(AppMain.SnsCategory.Twitter);

			this.PermissionProcess( () => {
				this.homeController.GetRoomScreenShot((filePath)=>
				{
	        	SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.api.PostSnsTwitter(sns.message, filePath, (errCode, errMsg)=> 
						{	
							if(errCode != 0)
							{
								if(errCode == 102) {
									SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.dialogManager.OpenOkDialog("投稿に失敗しました\n<color=#ff0000ff>" + errMsg + "</color>", (uidlg)=> {uidlg.Close();});
								}
								else
								{
									SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.dialogManager.OpenOkDialog("投稿に失敗しました");
								}
							}
							else
							{
								FinishSnsPost(AppMain.SnsCategory.Twitter);
							}
	                 	});
				});
			});
		}

		public void FinishSnsPost(AppMain.SnsCategory category)
		{
			if( AppUtil.IsSnsPosted(category) == false) {
						Debug.Log("今日はSNS未投稿");
						SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.api.FinishSnsPost(category, (isSuccess)=> {
						if(!isSuccess)
						{
							return;
						}

						var dlg = OpenDialog<UI_DialogGiftArrival>(DialogGiftArrival);
						dlg.OnGift = ()=>
						{
							var dlg2 = OpenDialog<UI_DialogGift>(DialogGift);

						};
						});
			} else {
				Debug.Log("今日はSNS投稿済み");
			}
		}


		public void OnButtonGiftClick()
		{
			var dlg = OpenDialog<UI_DialogGift>(DialogGift);
		}

		public void OnButtonVipClick()
		{
			SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.api.VipExpireDateCheckForMySQL ((result, isExpire, code) => {
				SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.iAPController.hasVip.Value = !isExpire;

				if (SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.iAPController.hasVip.Value) {

					//VIP時の表示画面
					var dlg = OpenDialog<UI_DialogVipStatus> (DialogVipStatus);

				} else {

					//VIP購入時の画面
					var dlgBuy = OpenDialog<UI_DialogVipBuyCheck> (DialogVipBuyCheck);

				}
			});
		}

		public void OnButtonInfoClick()
		{
			this.OpenDialog<UI_DialogInfo>(DialogInfo);
		}

		public void OnButtonAdClick()
		{
			Debug.Log("FreeダイヤGETボタンをクリック");
            
            SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.tapjoyManager.ShowPlacement(result =>
            {
                if (!result)
                {
                    SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.dialogManager.OpenOkDialog("現在は使用できません");
                }
            });
		}

		public void OnButtonNickNameClick()
		{
			var dlg = OpenDialog<UI_DialogNickName>(DialogNickName);
			dlg.Nickname = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.Nickname;
			dlg.OnYes = (UI_DialogNickName dlgobj)=> {
				if(dlgobj.Nickname.Length < 1)
				{
					dlg.ErrorMessage = "・文字が入力されていません";
					return;
				}

				SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.api.ValidateNickname(dlgobj.Nickname, (errCode, errMsg)=>
					{
						if(errCode != 0)
						{
							dlg.ErrorMessage = errMsg;
						}
						else
						{
							SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.Nickname = dlgobj.Nickname;
							SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.Save();

							var dlg2 = dlg.OpenDialog<UI_DialogOk>(DialogNickNameComplete);
							dlg2.OnOk = () => {
								dlg2.Close();
								dlg.Close();
							};
						}
					}
				);
			};
		}

		public void OnButtonSettingClick()
		{
			this.OpenDialog<UI_DialogSetting>(DialogSetting);
		}

		public void OnButtonBackupClick()
		{
			SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.api.Login((code) =>
			{
				if(code == 0)
				{
					SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.api.UserBackup(
						(password) => 
						{
							var dlg = OpenDialog<UI_DialogUserBackup>(DialogUserBackup);
							dlg.UserId = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.id;
							dlg.Password = password;
						}
					);
				}
				else
				{
					SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.dialogManager.OpenOkDialog("引き継ぎコードの発行に失敗しました。\n(" + code + ")");
				}
			});
		}

		public void OnButtonBgmClick(Toggle toggle)
		{
			SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.pref.Bgm = toggle.isOn;
			SingletonMonoBehaviour<Cymemex.Framework.Core>.I.Bgm.Mute(!toggle.isOn);
		}

		public void OnButtonSeClick(Toggle toggle)
		{
			SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.pref.Se = toggle.isOn;
			SingletonMonoBehaviour<Cymemex.Framework.Core>.I.Se.Mute(!toggle.isOn);
		}

		public void OnButtonDressClick()
		{
			Debug.Log("もようがえ！");
			OnClose();

			if(homeController != null)
			{
				homeController.OnDress();
			}
		}

		public void OnButtonHelpClick()
		{
			UI_DialogWebView dlg = OpenDialog<UI_DialogWebView>(DialogWebView);
			dlg.url = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.api.BaseUrl + "page/help.html";
		}

		public void OnButtonTermClick()
		{
			UI_DialogWebView dlg = OpenDialog<UI_DialogWebView>(DialogWebView);
			dlg.url = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.api.BaseUrl + "page/term.html";
		}

		public void OnButtonPolicyClick()
		{
			UI_DialogWebView dlg = OpenDialog<UI_DialogWebView>(DialogWebView);
			dlg.url = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.api.BaseUrl + "page/policy.html?" + GetSupportQuery();
		}

		public void OnButtonInquiryClick()
		{
			string url = "https://support.example/game/support.php?" + GetSupportQuery();
			UI_DialogWebView dlg = OpenDialog<UI_DialogWebView>(DialogWebView);
			dlg.url = url;
		}

		public void OnButtonOfficialCommunity(){

			CommunityBridge.OpenOfficialCommunity ();
		}

		public static string GetSupportQuery()
		{
			string user_id = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.id;
			string nickname = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.Nickname;
			string device_name = Cymemex.Framework.SystemInfo.DeviceName;
			string os_version = Cymemex.Framework.SystemInfo.OSVersion;
			string app_version = Cymemex.Framework.SystemInfo.VersionName;

			Debug.Log("user_id=" + user_id + "&nickname=" + WWW.EscapeURL(nickname) + "&device_name=" + WWW.EscapeURL(device_name) + "&os_version=" + WWW.EscapeURL(os_version) + "&app_version=" + app_version);
			return "user_id=" + user_id + "&nickname=" + WWW.EscapeURL(nickname) + "&device_name=" + WWW.EscapeURL(device_name) + "&os_version=" + WWW.EscapeURL(os_version) + "&app_version=" + app_version;
		}

		public void OnButtonBackTitleClick()
		{
			SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.OpenYesNoDialog("タイトルに戻ります。\nよろしいですか？", ()=>
			{
				SingletonMonoBehaviour<Cymemex.Framework.Core>.I.ChangeScene("Title");
			}, null);
		}

		#region
		public void OnButtonTwitterCancelCooperation(){
			SWorker.SocialWorker.LogoutTwitter ();
		}
		#endregion

		public void OnClose()
		{
			SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.Save();

			Close();

			if(OnOk != null)
			{
				OnOk();
			}

		}
	}
}
