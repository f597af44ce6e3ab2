/*
 * Runs the present scene, which either draws a present for a play-area character or opens one
 * taken from the keep box or trash box, then plays the matching SpriteStudio animations and routes
 * back to Home. Start waits for the floor controller, locks room scrolling and calls Initialize,
 * which picks the path from CoreApp.I.App.appState and reads selectedIndex and currentIndex as its
 * inputs. The fields _charaIdx, _presentId, _presentGetState and _retryIndex carry the draw or
 * open result between the coroutines and the button handlers. Each exit writes appState, and
 * sometimes selectedIndex, before ChangeScene so Home knows what happened. A paid retry reloads
 * this same scene with the retry count in currentIndex.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Cymemex.Framework;
using CoreApp = SingletonMonoBehaviour<Cymemex.Framework.Core>;

#pragma warning disable 108

public class PresentController : MonoBehaviour
{
	/** プレゼント開始画面の管理. */
	public enum UIKind
	{
		/// <summary>
		/// None and Draw have no case in ShowUI, so showing either of them leaves every panel
		/// hidden.
		/// </summary>
		None,
		Draw,
		DrawFailue,
		Failue,
		Success,
		Open,
		GalleryComplete,
		/// <summary>
		/// Failue1 and Failue2 are the two give-up screens, shown by GiveupPresent1Proc and
		/// GiveupPresent2Proc in that order.
		/// </summary>
		Failue1,
		Failue2
	}

	[Header("Private Reference")]
	[SerializeField]
	private App.UI.FloorController floorController = null;

	/// <summary>
	/// Draw manager that InitializeAnime assigns to every animation clone it creates.
	/// </summary>
	[SerializeField]
	private Script_SpriteStudio_ManagerDraw draw;
	/// <summary>
	/// These four are not serialized. InitializeAnime fills them with clones taken from
	/// presentAnimeSets, so they stay null until that has run.
	/// </summary>
	private Script_SpriteStudio_Root animeSuccess;
	private Script_SpriteStudio_Root animeDrawFailure;
	private Script_SpriteStudio_Root animeGiveup1;
	private Script_SpriteStudio_Root animeGiveup2;
	[SerializeField]
	private Script_SpriteStudio_Root animeOpen;
	[SerializeField]
	private Script_SpriteStudio_Root animeOpenDia;
	[SerializeField]
	private Script_SpriteStudio_Root animeGalleryComplete;
	[SerializeField]
	private App.UI.UI_DialogKeyLack DialogKeyLack;
	[SerializeField]
	private App.UI.UI_DialogDiaLack DialogDiaLack;
	[SerializeField]
	private App.UI.UI_DialogPresentToCoin DialogPresentToCoin;
	/// <summary>
	/// Indexed by _charaIdx on the draw path, and by 0 for Kuma, 1 for Kokuma and 2 for Tori in
	/// InitializeDirectOpen. It must therefore have an entry for every index used.
	/// </summary>
	[SerializeField]
	private PresentAnimeSet[] presentAnimeSets = new PresentAnimeSet[3];

	[SerializeField]
	private GameObject objDraw;
	[SerializeField]
	private GameObject objDrawFailue;
	[SerializeField]
	private GameObject objFailue;
	[SerializeField]
	private GameObject objFailue1;
	[SerializeField]
	private GameObject objFailue2;
	[SerializeField]
	private GameObject objSuccess;
	[SerializeField]
	private GameObject objOpen;
	[SerializeField]
	private GameObject objGalleryComplete;
	[SerializeField]
	private Image imgPresent;
	[SerializeField]
	private Button buttonRetry;
	[SerializeField]
	private GameObject objRetryInfo;
	[SerializeField]
	private Script_SpriteStudio_Root animeHeartLevel;
	[SerializeField]
	private Text textChara;
	[SerializeField]
	private Text textCoin;
	[SerializeField]
	private Button buttonKeep;
	[SerializeField]
	private Button buttonTrash;
	[SerializeField]
	private Button buttonOpen;
	[SerializeField]
	private App.UI.UI_KeyStock objKeyStock;
	/// <summary>
	/// Rarity markers. OpenProc turns on the first present.rare of them, so rare 2 shows elements 0
	/// and 1 and hides the rest.
	/// </summary>
	[SerializeField]
	private GameObject[] objPresentRares;
	[SerializeField]
	private Text textPresentName;
	[SerializeField]
	private Text textPresentDescription;
	[SerializeField]
	private Text textPresentGalleryName;
	[SerializeField]
	private Button buttonPutLater;
	[SerializeField]
	private Button buttonPut;
	[SerializeField]
	private Button buttonGalleryComplete;

	/// <summary>
	/// Index into playArea. It is -1 only between the reset in Initialize and the assignment that
	/// follows it.
	/// </summary>
	int _charaIdx;
	int _presentId = 0;
	AppMain.PresentGetState _presentGetState = AppMain.PresentGetState.None;
	/// <summary>
	/// Number of paid retries so far. It is restored from currentIndex when the scene reloads, and
	/// it drives both the dia surcharge and the retry info panel.
	/// </summary>
	int _retryIndex = 0;

	// プレゼントごとのキャラクター属性
	Dictionary<int, AppMain.CharaAttr> presentCategoryList;

	// ハートの段階ごとの抽選成功率
	static readonly int[] heartRates = new int[] { 0, 5, 10, 50, 100 };

	// プレイエリアボタン
	UnityEngine.UI.Button buttonRoomKeep { get { return floorController.Current.ButtonKeep; }}
	/// <summary>
	/// These accessors read floorController.Current on every use, so they only work after Start has
	/// seen Current become non-null.
	/// </summary>
	UnityEngine.UI.Button buttonRoomTrash { get { return floorController.Current.ButtonTrash; }}

	// おへや描画UI
	RectTransform uiRoom { get { return floorController.Current.transform.GetChild(0).GetComponent<RectTransform>(); } }

	/// <summary>
	/// Polls once per frame until the floor exists, then turns off scrolling and hides the scroll
	/// cursors so swipes do nothing in this scene.
	/// </summary>
	IEnumerator Start ()
	{
		// 起動時のスワイプ制御を行わないようにする
		while (floorController.Current == null)
		{
			yield return null;
		}
		floorController.Current.ScrollView.enabled = false;
		floorController.Current.ScrollOpt.enabled = false;
		floorController.Current.ScrollOpt.nextCursor.SetActive(false);
		floorController.Current.ScrollOpt.prevCursor.SetActive(false);

		// Moves the room UI to local Y 516 for this scene.
		uiRoom.SetLocalPositionY(516);

		Initialize ();

		// Maps each present id to its character attribute flags. InitializeDirectOpen and
		// CountUpMissionPresent look presents up here.
		presentCategoryList = AppUtil.GetPresentSubMasterData().category;

		// Shows the room keep and trash buttons only when those boxes have something to show.
		UpdateRoomKeepTrashBox ();
	}

	/// <summary>
	/// Left empty; all work here is driven by coroutines and button handlers.
	/// </summary>
	void Update ()
	{

	}

	// UI表示、非表示
	public void HideUI()
	{
		// Turns off every result panel and the heart gauge. ShowUI and the animation coroutines
		// call this first so that only one panel is visible.
		objDraw.SetActive(false);
		objDrawFailue.SetActive(false);
		objFailue.SetActive(false);
		animeHeartLevel.gameObject.SetActive(false);
		objFailue1.SetActive(false);
		objFailue2.SetActive(false);
		objSuccess.SetActive(false);
		objOpen.SetActive(false);
		objGalleryComplete.SetActive(false);
	}

	/// <summary>
	/// Hides everything, then enables just the panel that matches kind.
	/// </summary>
	public void ShowUI( UIKind kind )
	{
		HideUI();
		switch(kind)
		{
		case UIKind.DrawFailue:
			objDrawFailue.SetActive(true);
			break;
		case UIKind.Failue:
			objFailue.SetActive(true);
			break;
		case UIKind.Failue1:
			objFailue1.SetActive(true);
			break;
		case UIKind.Failue2:
			objFailue2.SetActive(true);
			break;
		case UIKind.Success:
			objSuccess.SetActive(true);
			break;
		case UIKind.Open:
			objOpen.SetActive(true);
			break;
		case UIKind.GalleryComplete:
			objGalleryComplete.SetActive(true);
			break;
		}
	}

	/** 初期処理. */
	void Initialize ()
	{
		_charaIdx = -1;
		_presentId = 0;
		_retryIndex = 0;
		_presentGetState = AppMain.PresentGetState.None;

		HideUI();

		// selectedIndex names the play-area character on the draw path but a box index on the open
		// paths. _charaIdx is therefore only meaningful for drawing.
		_charaIdx = CoreApp.I.App.selectedIndex;

		// Draw path: currentIndex carries the retry count across the reload done by RetryProc. The
		// heart level picks the success rate, so level 3 gives heartRates[3] = 50.
		if ( CoreApp.I.App.appState == AppMain.AppState.DrawPresentFromHome )
		{
			_charaIdx = CoreApp.I.App.selectedIndex;
			_retryIndex = CoreApp.I.App.currentIndex;
			InitializeAnime (_charaIdx);
			DrawPresent (heartRates[CoreApp.I.App.user.room.playArea[_charaIdx].heartLevel]);
		}
		else if (CoreApp.I.App.appState == AppMain.AppState.OpenPresentFromHome || CoreApp.I.App.appState == AppMain.AppState.OpenPresentFromTrashBox)
		{
			// Open paths load animation set 0 here. InitializeDirectOpen later swaps in the set
			// that matches the present's character.
			InitializeAnime (0);
			if (CoreApp.I.App.appState == AppMain.AppState.OpenPresentFromHome)
			{
				// キープボックス
				var item = CoreApp.I.App.user.KeepBoxList [CoreApp.I.App.selectedIndex];
				// カギ消費
				CoreApp.I.App.api.UseKey ("present_open_keep", 1, item.presentId, (isSuccess) => 
				{
					// If the key request fails, nothing is opened and the scene stays with every
					// panel hidden.
					if (!isSuccess)
					{
						return;
					}
					// プレゼント開封
					InitializeDirectOpen (item.presentId);
				});
			}
			else
			{
				// ゴミ箱
				var item = CoreApp.I.App.user.TrashBoxList [CoreApp.I.App.selectedIndex];
				// ダイヤ消費
				CoreApp.I.App.api.UseDia ("present_open_trash", AppMain.TrashBoxOpenDia, item.presentId, (isSuccess) => 
				{
					if (!isSuccess) 
					{
						return;
					}
					// プレゼント開封
					InitializeDirectOpen (item.presentId);
				});
			}
		}
	}

	/** アニメセットの差し替え */
	void InitializeAnime(int charaIdx)
	{
		// Clones the four animations for this character so the scene plays its own copies, and
		// keeps them hidden until a coroutine shows them. A second call creates new clones and
		// repoints the fields at the newest ones.
		var root = presentAnimeSets[charaIdx];
		this.animeSuccess = GameObjectExtensions.Instantiate ( root.animeSuccess.gameObject ).GetComponent<Script_SpriteStudio_Root>();
		this.animeDrawFailure = GameObjectExtensions.Instantiate ( root.animeDrawFailure.gameObject ).GetComponent<Script_SpriteStudio_Root>();
		this.animeGiveup1 = GameObjectExtensions.Instantiate ( root.animeGiveup1.gameObject ).GetComponent<Script_SpriteStudio_Root>();
		this.animeGiveup2 = GameObjectExtensions.Instantiate ( root.animeGiveup2.gameObject ).GetComponent<Script_SpriteStudio_Root>();
		this.animeSuccess.InstanceManagerDraw = draw;
		this.animeDrawFailure.InstanceManagerDraw = draw;
		this.animeGiveup1.InstanceManagerDraw = draw;
		this.animeGiveup2.InstanceManagerDraw = draw;
		this.animeSuccess.gameObject.SetActive( false );
		this.animeDrawFailure.gameObject.SetActive( false );
		this.animeGiveup1.gameObject.SetActive( false );
		this.animeGiveup2.gameObject.SetActive( false );
	}

	/** プレゼント直接開封の初期化. */
	void InitializeDirectOpen (int presentId)
	{
		// Adds the present to the owned items and returns state flags such as RoomLevelUp or
		// GalleryComplete. OpenProc and the put buttons read these flags later through
		// _presentGetState.
		AppMain.PresentGetState presentGetState = CoreApp.I.App.api.AddPresentAndCheckState (presentId, 1);

		CountUpMissionPresent (presentId, presentGetState);
		// Removes the opened item from the box it came from, using the same selectedIndex that
		// Initialize used to read the item.
		if (CoreApp.I.App.selectedIndex >= 0) 
		{
			if (CoreApp.I.App.appState == AppMain.AppState.OpenPresentFromHome) 
			{
				// キープボックスからプレゼントを取得
				CoreApp.I.App.user.KeepBoxList.RemoveAt (CoreApp.I.App.selectedIndex);
			} 
			else if (CoreApp.I.App.appState == AppMain.AppState.OpenPresentFromTrashBox) 
			{
				// ゴミ箱からプレゼントを取得
				Debug.Log ("ゴミ箱前 " + CoreApp.I.App.user.TrashBoxList.Count);
				CoreApp.I.App.user.TrashBoxList.RemoveAt (CoreApp.I.App.selectedIndex);
				Debug.Log ("ゴミ箱後 " + CoreApp.I.App.user.TrashBoxList.Count);
			}
		}

		// Saves before the login request so the box removal and the new present are stored first.
		CoreApp.I.App.user.Save ();

		// ゲスト登録状態のままオモチャを入れると進行に障壁が生まれるので、ここでログインを試みる
		CoreApp.I.App.api.Login (loginCode => 
		{
			Debug.Log("プレゼント直接開封でオモチャ獲得のログイン");
		});

		UpdateRoomKeepTrashBox ();

		_presentId = presentId;
		_presentGetState = presentGetState;

		int animeType = 0;
		// Picks the animation set from the first flag found, checking Kuma, then Kokuma, then
		// Tori. A present with none of these flags keeps type 0.
		AppMain.CharaAttr attr = presentCategoryList[ presentId ];
		if( (attr & AppMain.CharaAttr.Kuma) != 0)
		{
			animeType = 0;
		}
		else if( (attr & AppMain.CharaAttr.Kokuma) != 0)
		{
			animeType = 1;
		}
		else if( (attr & AppMain.CharaAttr.Tori) != 0)
		{
			animeType = 2;
		}
		// アニメーション情報を更新
		InitializeAnime (animeType);
		// 演出
		OpenPresent ();
	}

	/** プレゼント抽選確定ボタンのクリック. */
	public void OnButtonDebugDrawClick(int rate)
	{
		// Debug entry. It makes sure a toy exists and sets present id 1, so GetRetryDiaNum and the
		// give-up and keep handlers find data. It then draws at the given rate.
		Debug.Log ("デバッグ抽選ボタンをクリック");

		_retryIndex = 0;

		if (CoreApp.I.App.user.ToyList.Count < 1) {
			CoreApp.I.App.api.AddToy(/*toyId*/1, /*isRelife*/1);
		}
		CoreApp.I.App.user.room.playArea[_charaIdx].toyListIndex = 0;
		CoreApp.I.App.user.room.playArea[_charaIdx].presentId = 1;

		DrawPresent (rate);
	}

	/** プレゼント開封ボタンのクリック. */
	public void OnButtonDebugOpenClick()
	{
		Debug.Log ("デバッグ開封ボタンをクリック");

		// プレゼントIDとステートが確実にあるお宝で...
		_presentId = 1;
		_presentGetState = AppMain.PresentGetState.None;

		// 開封演出へ
		OpenPresent ();
	}

	/** プレゼント開封ボタンのクリック. */
	public void OnButtonDebugOpenCompleteClick()
	{
		Debug.Log ("デバッグ開封（図鑑コンプリート）ボタンをクリック");

		// プレゼントIDとステートが確実にあるお宝で...
		_presentId = 1;
		// The GalleryComplete flag makes OpenProc show the gallery-complete button instead of the
		// two put buttons.
		_presentGetState = AppMain.PresentGetState.GalleryComplete;

		// 開封演出へ
		OpenPresent ();
	}

	/** プレゼント演出開始. */
	public void DrawPresent (int rate)
	{
		// With int arguments the upper bound of Range is excluded, so randomRate is 1 to 99. Rate
		// 100 always succeeds and rate 0 always fails. Rate 50 succeeds on 1 to 50, which is 50 of
		// the 99 values.
		var randomRate = UnityEngine.Random.Range (1, 100);
		if (randomRate > rate)
		{
			Debug.Log ("抽選失敗");
			StartCoroutine(DrawFailureProc ());
		}
		else
		{
			Debug.Log ("抽選成功");
			StartCoroutine (SuccessProc ());
		}
	}

	/** ハズレ演出. */
	public IEnumerator DrawFailureProc ()
	{
		// UI非表示と特殊演出の表示
		HideUI();
		// Plays animation 0 once and waits until it stops, then moves on to animation 1.
		animeDrawFailure.gameObject.SetActive(true);
		animeDrawFailure.AnimationPlay(0, 1);
		yield return 0;
		yield return 0;	// 演出調整(1frame開始ズレ補正)
		yield return new WaitWhile( () => animeDrawFailure.AnimationCheckPlay() ); 
		animeDrawFailure.AnimationPlay(1, 0);

		// リトライ表示
		if (_retryIndex < 1) {
			objRetryInfo.SetActive (false);
		} else {
			objRetryInfo.SetActive (true);
		}
		// The retry button label shows the dia cost of the next retry.
		buttonRetry.GetComponentInChildren<Text> ().text = "" + GetRetryDiaNum (_retryIndex);

		// UI表示
		ShowUI(UIKind.DrawFailue);
		objDrawFailue.SetActive(true);

		// ハートをMAXにして止める
		animeHeartLevel.FlagAnimationStopInitial = true;
		animeHeartLevel.gameObject.SetActive(true);
		yield return new WaitForSeconds(0.0f);
		animeHeartLevel.AnimationPlay (CoreApp.I.App.user.room.playArea[_charaIdx].heartLevel);
		animeHeartLevel.AnimationStop ();
	}

	/** 抽選成功演出 */
	public IEnumerator SuccessProc ()
	{
		// UI非表示と特殊演出の表示
		HideUI();
		animeSuccess.gameObject.SetActive(true);
		animeSuccess.AnimationPlay(0, 1);
		yield return 0;
		yield return new WaitWhile( () => animeSuccess.AnimationCheckPlay() ); 
		animeSuccess.AnimationPlay(1, 0);

		// プレゼント保管可能数オーバーならキープボタンを無効にする
		if (CoreApp.I.App.user.KeepBoxList.Count >= AppMain.KeepPresentMax) {
			buttonKeep.gameObject.SetActive (false);
			buttonTrash.gameObject.SetActive (true);
		} else {
			buttonKeep.gameObject.SetActive (true);
			buttonTrash.gameObject.SetActive (false);
		}
		// 鍵数を顔見せ
		objKeyStock.Key = CoreApp.I.App.user.Key;

		// UI表示
		ShowUI(UIKind.Success);
	}

	/** あきらめるボタンのクリック. */
	public void OnButtonGiveupClick ()
	{
		Debug.Log ("抽選失敗確定");
		StartCoroutine (GiveupPresent1Proc ());
	}

	/** あきらめる中間演出 */
	public IEnumerator GiveupPresent1Proc ()
	{
		// UI非表示と特殊演出の表示
		HideUI();
		// Hides the failure animation before the give-up animation plays. If animeGiveup1 is null,
		// the animation is skipped and the panel shows at once.
		animeDrawFailure.gameObject.SetActive(false);
		if (animeGiveup1 != null) {
			animeGiveup1.gameObject.SetActive (true);
			animeGiveup1.AnimationPlay (0, 1);
			yield return 0;
			yield return new WaitWhile( () => animeGiveup1.AnimationCheckPlay() ); 
			animeGiveup1.AnimationPlay( 1, 0 );
		}

		// キャラクター名称の差し替え
		switch (AppUtil.GetPlayAreaCharaAttr (_charaIdx)) 
		{
		case AppMain.CharaAttr.Kuma:
			// textChara.text serves as the format template, and the character's name fills its
			// placeholder.
			textChara.text = string.Format (textChara.text, AppMain.NAME_RIRAKKUMA);
			break;
		case AppMain.CharaAttr.Kokuma:
			textChara.text = string.Format (textChara.text, AppMain.NAME_KORIRAKKUMA);
			break;
		case AppMain.CharaAttr.Tori:
			textChara.text = string.Format (textChara.text, AppMain.NAME_KIIROITORI);
			break;
		}

		// UI表示
		ShowUI(UIKind.Failue1);
	}

	/** あきらめ。次画面へ. */
	public void OnButtonGiveupOkClick ()
	{
		StartCoroutine (GiveupPresent2Proc ());
	}

	/** あきらめる最終演出 */
	public IEnumerator GiveupPresent2Proc ()
	{
		// UI非表示と特殊演出の表示
		HideUI();
		animeGiveup1.gameObject.SetActive(false);
		if (animeGiveup2 != null) {
			animeGiveup2.gameObject.SetActive (true);
			animeGiveup2.AnimationPlay (0, 1);
			yield return 0;
			yield return new WaitWhile( () => animeGiveup2.AnimationCheckPlay() ); 
			animeGiveup2.AnimationPlay( 1, 0 );
		}

		// コインの付与処理
		if (CoreApp.I.App.user.room.playArea [_charaIdx].specialPresentId > 0) {
			_presentId = CoreApp.I.App.user.room.playArea [_charaIdx].specialPresentId;
		} else {
			_presentId = CoreApp.I.App.user.room.playArea [_charaIdx].presentId;
		}
		if (_presentId <= 0) {
			// プレゼントマスタに新規ID登録していない場合の保険
			_presentId = 1;
		}
		// The consolation is the chosen present's failuePrice, so a present with failuePrice 30
		// adds 30 coins before the save. textCoin then formats that amount into its own text.
		var present = CoreApp.I.App.master.presents[_presentId];
		CoreApp.I.App.api.AddCoin(present.failuePrice);
		CoreApp.I.App.user.Save ();

		textCoin.text = string.Format (textCoin.text, present.failuePrice);

		// UI表示
		ShowUI(UIKind.Failue2);
	}
		
	/** あきらめ。次画面へ. */
	public void OnButtonGiveupEndClick ()
	{
		// プレゼントの敗者復活権利消滅処理
		AppUtil.TakeToy (_charaIdx);
		// The toy is taken before saving, so the play area is emptied for good. A draw started
		// from Home also returns appState to Normal before going Home.
		CoreApp.I.App.user.Save ();
		if (CoreApp.I.App.appState == AppMain.AppState.DrawPresentFromHome) {
			CoreApp.I.App.appState = AppMain.AppState.Normal;
		}
		CoreApp.Instance.ChangeScene("Home");
	}

	/** リトライボタンのクリック. */
	public void OnButtonRetryClick ()
	{
		// ボタンを押させない
		buttonRetry.interactable = false;

		// リトライの消費ダイヤを計算
		int retryDia = this.GetRetryDiaNum(this._retryIndex);
		// The button was disabled first to block double taps.
		Debug.LogFormat("リトライ {0} 回目 消費ダイヤ {1} 個", _retryIndex + 1, retryDia);

		// The button is re-enabled when dia is short or the request fails. On success it stays
		// off, because RetryProc reloads the scene.
		if (CoreApp.I.App.user.Dia < retryDia) {
			// ダイヤ不足
			App.UI.UI_DialogDiaLack dialog;
			dialog = CoreApp.I.App.OpenDialog<App.UI.UI_DialogDiaLack> (DialogDiaLack);
			dialog.OnNo = () => {};
			buttonRetry.interactable = true;
		} else {
			// ダイヤを消費
			int presentId = -1;
			if ( CoreApp.I.App.user.room.playArea[_charaIdx].specialPresentId > 0 )
			{
				presentId = CoreApp.I.App.user.room.playArea[_charaIdx].specialPresentId;
			}
			else
			{
				presentId  = CoreApp.I.App.user.room.playArea[_charaIdx].presentId;
			}
			// Dia is spent under the current present id, and RetryProc starts only after the
			// request reports success.
			CoreApp.I.App.api.UseDia ("present_draw_retry", retryDia, presentId, (isSuccess) => {
				if (!isSuccess) {
					buttonRetry.interactable = true;
					return;
				}
				StartCoroutine(RetryProc());
			});
		}
	}

	/** リトライ演出 */
	public IEnumerator RetryProc ()
	{
		// ハートの更新
		bool isHeartUp = false;
		// The first retry leaves the heart as it is. Later retries raise it by one until
		// HeartLevelMax, so level 2 on the second retry becomes 3 and the next draw uses
		// heartRates[3] = 50.
		if (_retryIndex == 0) {
			// 初回ハズレ時はハートを上げない
		} else if (CoreApp.I.App.user.room.playArea [_charaIdx].heartLevel < AppMain.HeartLevelMax) {
			// 通常のリトライハートアップ
			CoreApp.I.App.user.room.playArea [_charaIdx].heartLevel++;
			isHeartUp = true;
		}

		// リトライカウンタをカウントアップ
		_retryIndex++;

		// ユーザーセーブ
		CoreApp.I.App.user.Save ();

		// 演出の表示
		if (isHeartUp) {
			// Plays the animation indexed by the previous level once, waits for it, then stops it.
			animeHeartLevel.AnimationPlay (CoreApp.I.App.user.room.playArea [_charaIdx].heartLevel - 1, 1);
			yield return new WaitWhile (() => animeHeartLevel.AnimationCheckPlay ());
			animeHeartLevel.AnimationStop ();
		}

		// シーンをリセットして抽選
		CoreApp.I.App.appState = AppMain.AppState.DrawPresentFromHome;
		CoreApp.I.App.selectedIndex = _charaIdx;
		CoreApp.I.App.currentIndex = _retryIndex;
		CoreApp.I.ChangeScene("Present");
	}

	/** キープするボタンのクリック. */
	public void OnButtonKeepClick ()
	{
		Debug.Log("プレゼントをおへやに置いておく");

		// プレゼント設定
		if ( CoreApp.I.App.user.room.playArea[_charaIdx].specialPresentId > 0 )
		{
			_presentId = CoreApp.I.App.user.room.playArea[_charaIdx].specialPresentId;
		}
		else
		{
			_presentId = CoreApp.I.App.user.room.playArea[_charaIdx].presentId;
		}
		var present = CoreApp.I.App.master.presents[_presentId];

		// キープボックスへ登録
		var keepBoxItem = new App.System.User.KeepBoxItem();
		keepBoxItem.presentId = present.id;
		keepBoxItem.keepDate = DateTime.Now;
		// The item stores the present id and the current time. The toy is then taken, the data
		// saved, and appState tells Home that a present was kept.
		CoreApp.I.App.user.KeepBoxList.Add(keepBoxItem);

		// プレイエリアの置いてたオモチャをすっと墓場に送る
		AppUtil.TakeToy (_charaIdx);

		// ユーザーセーブ
		CoreApp.I.App.user.Save ();

		CoreApp.I.App.appState = AppMain.AppState.PutKeepBoxFromPresent;
		CoreApp.Instance.ChangeScene("Home");
	}

	/** ゴミ箱ボタンのクリック. */
	public void OnButtonTrashBoxClick ()
	{
		Debug.Log("プレゼントをゴミ箱に捨てる");

		// プレゼント設定
		if ( CoreApp.I.App.user.room.playArea[_charaIdx].specialPresentId > 0 )
		{
			_presentId = CoreApp.I.App.user.room.playArea[_charaIdx].specialPresentId;
		}
		else
		{
			_presentId = CoreApp.I.App.user.room.playArea[_charaIdx].presentId;
		}
		var present = CoreApp.I.App.master.presents[_presentId];

		// ゴミ箱へ登録
		var keepBoxItem = new App.System.User.TrashBoxItem();
		keepBoxItem.presentId = present.id;
		// trashDate starts the TrashBoxDelTime window that UpdateRoomKeepTrashBox checks.
		keepBoxItem.trashDate = DateTime.Now;
		CoreApp.I.App.user.TrashBoxList.Add(keepBoxItem);

		// プレイエリアの置いてたオモチャをすっと墓場に送る
		AppUtil.TakeToy (_charaIdx);

		// ユーザーセーブ
		CoreApp.I.App.user.Save ();

		CoreApp.I.App.appState = AppMain.AppState.PutTrashBoxFromPresent;
		CoreApp.Instance.ChangeScene("Home");
	}

	/** 開封するボタンのクリック. */
	public void OnButtonOpenClick ()
	{
		// With no keys, a dialog opens and the button keeps its listener, so the player can tap
		// again later.
		if (CoreApp.I.App.user.Key <= 0) {
			Debug.Log("プレゼント開封、カギ不足");
			App.UI.UI_DialogKeyLack dialog;
			dialog = CoreApp.I.App.OpenDialog<App.UI.UI_DialogKeyLack> (DialogKeyLack);
			dialog.OnOk = ()=>{};
		}
		else
		{
			Debug.Log("プレゼント開封");

			// 二回以上押さないように
			buttonOpen.onClick.RemoveAllListeners (); 

			// プレゼント設定
			if ( CoreApp.I.App.user.room.playArea[_charaIdx].specialPresentId > 0 )
			{
				_presentId = CoreApp.I.App.user.room.playArea[_charaIdx].specialPresentId;
			}
			else
			{
				_presentId = CoreApp.I.App.user.room.playArea[_charaIdx].presentId;
			}
			var present = CoreApp.I.App.master.presents[_presentId];


			// カギの減少、通信成功すれば開封済プレゼントを登録
			CoreApp.I.App.api.UseKey("present_open", 1, present.id, (isSuccess) => {
				if ( !isSuccess ) 
				{
					return;
				}

				// プレゼントを獲得
				int presentListIndex = AppUtil.FindPresentListIndex (present.id);
				// If the present is already held at PresentItemMax, it is turned into sellPrice
				// coins and flagged CoinExchange instead of being added. Missions are counted only
				// when the present is actually added.
				if ( presentListIndex  >= 0 && CoreApp.I.App.user.PresentList[presentListIndex].num >= AppMain.PresentItemMax) 
				{
					// プレゼント所持数オーバー処理（コイン変換）
					CoreApp.I.App.api.AddCoin(present.sellPrice);
					_presentGetState = AppMain.PresentGetState.CoinExchange;
				}
				else
				{
					// プレゼントを獲得
					AppMain.PresentGetState presentGetState = CoreApp.I.App.api.AddPresentAndCheckState (present.id, 1);
					_presentGetState = presentGetState;
					CountUpMissionPresent (present.id, _presentGetState);
				}

				// プレイエリアの置いてたオモチャをすっと墓場に送る
				AppUtil.TakeToy (_charaIdx);

				// ユーザーセーブ
				CoreApp.I.App.user.Save ();

				// ゲスト登録状態のままプレゼント開封するとオモチャがなくて進行に障壁が生まれるので、ここでログインを試みる
				CoreApp.I.App.api.Login (loginCode => {
					Debug.Log("プレゼント開封でオモチャ獲得のログイン");
				});

				// プレゼント開封演出へ
				OpenPresent ();
			});

		}
	}

	/** プレゼントのミッションカウントアップ */
	void CountUpMissionPresent(int presentId, AppMain.PresentGetState presentGetState )
	{
		// Each flag is tested on its own, so a present with several character flags counts toward
		// each matching mission. PresentAny counts once on every call.
		AppMain.CharaAttr attr = presentCategoryList[ presentId ];

		if( (attr & AppMain.CharaAttr.Kuma) != 0)
		{
			CoreApp.I.App.api.AddMissionCount( AppMain.MissionType.PresentKuma, 1 );
		}
		if( (attr & AppMain.CharaAttr.Kokuma) != 0)
		{
			CoreApp.I.App.api.AddMissionCount( AppMain.MissionType.PresentKokuma, 1 );
		}
		if( (attr & AppMain.CharaAttr.Tori) != 0)
		{
			CoreApp.I.App.api.AddMissionCount( AppMain.MissionType.PresentTori, 1 );
		}
		CoreApp.I.App.api.AddMissionCount( AppMain.MissionType.PresentAny, 1 );
	}

	/** プレゼント開封演出開始. */
	public void OpenPresent ()
	{
		// UI非表示と特殊演出の表示
		animeSuccess.gameObject.SetActive(false);

		// animeSuccess is used without a null check, so InitializeAnime must have run before this.
		Debug.Log ("プレゼント開封");
		StartCoroutine(OpenProc() );
	}

	/** プレゼント開封. */
	public IEnumerator OpenProc ()
	{
		HideUI();

		var present = CoreApp.I.App.master.presents[_presentId];
		var gallery = CoreApp.I.App.master.gallerys[present.galleryId];

		for (int i = 0; i < objPresentRares.Length; i++) 
		{
			// Shows one rarity marker per rare level; see the objPresentRares field.
			objPresentRares [i].SetActive (i < (int)present.rare);
		}

		textPresentName.text = present.name;
		textPresentDescription.text = present.desc;
		textPresentGalleryName.text = gallery.name;

		// The image stays hidden while its sprite loads. OpenSubProc shows it under a white fade
		// when the animation reaches its fade marker.
		imgPresent.gameObject.SetActive (false);
		CoreApp.I.App.assetBundleController.LoadPresentDetail (_presentId, sp => 
		{
			imgPresent.sprite = sp;
		});

		// Opens from places other than the trash box use animeOpen starting at animation 0.
		// Trash-box opens use animeOpenDia starting at animation 2. Both react to the same fade
		// user data.
		if( CoreApp.I.App.appState != AppMain.AppState.OpenPresentFromTrashBox )
		{
			Debug.Log ("ゴミ箱以外から開封の場合は、カギ使用");
			// ゴミ箱以外から開封の場合は、カギ使用
			if (animeOpen != null) 
			{
				animeOpen.gameObject.SetActive (true);
				animeOpen.AnimationPlay (0, 1);
				animeOpen.FunctionUserData = (
					Script_SpriteStudio_Root InstanceRoot,	// ユーザーデータを所有しているSS5インスタンス
					string PartsName,	// ユーザーデータの報告があったパーツ名
					int PartsID,	// ユーザーデータの報告があったパーツのID
					int AnimationNo,	// 再生アニメのNo
					int FrameNoDecode,	// ユーザーデータが記録されているフレーム番号(デコード済)
					int FrameNoKeyData,	// ユーザーデータが記録されているフレーム番号(未デコード)
					Library_SpriteStudio.Data.AttributeUserData Data,	// ユーザーデータ
					bool FlagWayBack	// 逆再生中か
				) => {
					// ユーザーデータのチェック
					if( Data.IsText == true )
					{
						// A text user data value of "fade" starts OpenSubProc, which runs
						// alongside the rest of the open animation.
						switch( Data.Text )
						{
						// フェード開始
						case "fade":
							StartCoroutine(OpenSubProc());
							break;
						}
					}
				};
				yield return 0;
				yield return new WaitWhile( () => animeOpen.AnimationCheckPlay() ); 
				animeOpen.AnimationPlay( 1, 0 );
			}
		} 
		else 
		{
			Debug.Log ("ゴミ箱から開封の場合は、ダイヤ使用");
			// ゴミ箱から開封の場合は、ダイヤ使用
			if (animeOpenDia != null)
			{
				animeOpenDia.gameObject.SetActive (true);
				animeOpenDia.AnimationPlay (2, 1);
				animeOpenDia.FunctionUserData = (
					Script_SpriteStudio_Root InstanceRoot,	// ユーザーデータを所有しているSS5インスタンス
					string PartsName,	// ユーザーデータの報告があったパーツ名
					int PartsID,	// ユーザーデータの報告があったパーツのID
					int AnimationNo,	// 再生アニメのNo
					int FrameNoDecode,	// ユーザーデータが記録されているフレーム番号(デコード済)
					int FrameNoKeyData,	// ユーザーデータが記録されているフレーム番号(未デコード)
					Library_SpriteStudio.Data.AttributeUserData Data,	// ユーザーデータ
					bool FlagWayBack	// 逆再生中か
				) => {
					// ユーザーデータのチェック
					if( Data.IsText == true )
					{
						switch( Data.Text )
						{
						// フェード開始
						case "fade":
							StartCoroutine(OpenSubProc());
							break;
						}
					}
				};
				yield return 0;
				yield return new WaitWhile( () => animeOpenDia.AnimationCheckPlay() ); 
				animeOpenDia.AnimationPlay( 1, 0 );
			}
		}
				
		Debug.Log ("_presentGetState=" + _presentGetState);
		// GalleryComplete is checked before CoinExchange. CoinExchange hides all three buttons and
		// leaves only the dialog, whose OK goes to the trash box view if items remain and to
		// Normal otherwise.
		if ((_presentGetState & AppMain.PresentGetState.GalleryComplete) != 0) {
			// コンプリート時は専用文言のみ
			Debug.Log("図鑑コンプリート");
			// 左下二つの表示非表示
			buttonPutLater.gameObject.SetActive(false);
			buttonPut.gameObject.SetActive(false);
			buttonGalleryComplete.gameObject.SetActive(true);
		} else {
			// 通常文言
			Debug.Log("図鑑未コンプリート");
			if ((_presentGetState & AppMain.PresentGetState.CoinExchange) != 0) {
				// 左下二つの表示非表示
				buttonPutLater.gameObject.SetActive(false);
				buttonPut.gameObject.SetActive(false);
				buttonGalleryComplete.gameObject.SetActive(false);
				// 所持数オーバーの場合は、コイン変換ダイアログを表示
				App.UI.UI_DialogPresentToCoin dialog;
				dialog = CoreApp.I.App.OpenDialog<App.UI.UI_DialogPresentToCoin> (DialogPresentToCoin);
				dialog.Name = present.name;
				dialog.Coin = present.sellPrice;
				dialog.OnOk = () => {
					if (CoreApp.I.App.appState == AppMain.AppState.OpenPresentFromTrashBox && CoreApp.I.App.user.TrashBoxList.Count > 0) {
						CoreApp.I.App.appState = AppMain.AppState.TrashBoxFromPresent;
					} else {
						CoreApp.I.App.appState = AppMain.AppState.Normal;
					}
					CoreApp.Instance.ChangeScene("Home");
				};
			} else {
				// 左下二つの表示非表示
				buttonPutLater.gameObject.SetActive(true);
				buttonPut.gameObject.SetActive(true);
				buttonGalleryComplete.gameObject.SetActive(false);
			}
		}

		// UI表示
		ShowUI(UIKind.Open);
	}

	public IEnumerator OpenSubProc ()
	{
		// 画面切り替えを行い、差し替えられるプレゼントテクスチャを隠す
		yield return StartCoroutine( CoreApp.I.Transition.transitionClose( 0.2f, Color.white ) );
		imgPresent.gameObject.SetActive (true);

		yield return 0;

		yield return StartCoroutine( CoreApp.I.Transition.transitionOpen( 0.4f, Color.white ) );
	}

	/** 図鑑コンプリートボタンのクリック. */
	public void OnButtonGalleryCompleteClick ()
	{
		// Hides the present image so it does not show behind the gallery-complete animation.
		imgPresent.gameObject.SetActive (false);

		StartCoroutine (GalleryCompleteProc ());
	}

	/** ギャラリーコンプリート演出開始. */
	public IEnumerator GalleryCompleteProc()
	{
		// UI非表示と特殊演出の表示
		HideUI();
		if (animeGalleryComplete != null) {
			int completeGalleryId = CoreApp.I.App.master.presents [_presentId].galleryId;
			// The gallery texture arrives through a callback and goes into material slot 1. The
			// animation starts without waiting for it.
			CoreApp.I.App.assetBundleController.LoadGalleryTexture(completeGalleryId, t2d => {
				animeGalleryComplete.TextureChangeTableMaterial (1, t2d);	// 図鑑縦
			});

			// 最初のモーションが挟まる理由は、中間でボタンを押せるようにしています
			animeGalleryComplete.gameObject.SetActive(true);
			animeGalleryComplete.AnimationPlay(0, 1);
			yield return 0;
			yield return new WaitWhile( () => animeGalleryComplete.AnimationCheckPlay() );
			animeGalleryComplete.AnimationPlay( 1, 0 );
		}

		// 左下二つの表示非表示
		buttonPutLater.gameObject.SetActive(true);
		buttonPut.gameObject.SetActive(true);
		buttonGalleryComplete.gameObject.SetActive(false);

		// UI表示
		ShowUI(UIKind.GalleryComplete);
	}

	/** おいておくボタンクリック. */
	public void OnButtonPutLaterClick ()
	{
		// RoomLevelUp sends Home to a level-up state. In both branches, the trash-box variant is
		// used only while the trash box still has items; otherwise Home gets the plain state.
		if ((_presentGetState & AppMain.PresentGetState.RoomLevelUp) != 0) 
		{
			if (CoreApp.I.App.appState == AppMain.AppState.OpenPresentFromTrashBox && CoreApp.I.App.user.TrashBoxList.Count > 0) {
				CoreApp.I.App.appState = AppMain.AppState.RoomLevelupFromPresentFromTrashBox;
			} else {
				CoreApp.I.App.appState = AppMain.AppState.RoomLevelupFromPresent;
			}
		}
		else
		{
			if (CoreApp.I.App.appState == AppMain.AppState.OpenPresentFromTrashBox && CoreApp.I.App.user.TrashBoxList.Count > 0) {
				CoreApp.I.App.appState = AppMain.AppState.TrashBoxFromPresent;
			} else {
				CoreApp.I.App.appState = AppMain.AppState.Normal;
			}
		}

		CoreApp.Instance.ChangeScene("Home");
	}

	/** おきにいりにいれるボタンクリック. */
	public void OnButtonPutClick ()
	{
		// プレゼントリストの位置
		int indexPresent = AppUtil.FindPresentListIndex (_presentId);

		if ((_presentGetState & AppMain.PresentGetState.RoomLevelUp) != 0) 
		{
			// おへやレベルUP演出へ
			if (CoreApp.I.App.appState == AppMain.AppState.OpenPresentFromTrashBox && CoreApp.I.App.user.TrashBoxList.Count > 0) {
				CoreApp.I.App.appState = AppMain.AppState.RoomLevelupAndPutPresentFromPresent;
			} else {
				CoreApp.I.App.appState = AppMain.AppState.RoomLevelupAndPutPresentFromPresent;
			}
		} else if (CoreApp.I.App.appState == AppMain.AppState.OpenPresentFromTrashBox && CoreApp.I.App.user.TrashBoxList.Count > 0) {
			CoreApp.I.App.appState = AppMain.AppState.PutPresentFromPresent;
		} else {
			CoreApp.I.App.appState = AppMain.AppState.PutPresentFromPresent;
		}

		// selectedIndex now holds the present's index in the owned-present list for Home to use.
		// Elsewhere a negative index is treated as not found.
		CoreApp.I.App.selectedIndex = indexPresent;
		CoreApp.Instance.ChangeScene ("Home");
	}

	//
	// ハートと同じで、ある意味リトライ抽選用関数
	//
	public int GetRetryDiaNum(int num)
	{
		// Reads the toy in the character's play area. The base cost comes from its total stroke
		// time, passed as minutes. A surcharge follows by retry number: 0 adds nothing, 1 adds 5,
		// 2 adds 10, 3 adds 15, and 4 or more adds 20. For example, a base of 10 with num 2 gives
		// 20.
		App.Entity.Toy toy = CoreApp.I.App.master.toys[ CoreApp.I.App.user.ToyList[CoreApp.I.App.user.room.playArea[this._charaIdx].toyListIndex].toyId ];
		int totalTime = AppUtil.GetPlayAreaStrokeTimeTotal(this._charaIdx, toy, true);
		int diaNum = AppUtil.GetPresentRetryDiaCost(new TimeSpan(0, totalTime, 0));

		if (num == 1) {
			diaNum += 5;
		} else if (num == 2) {
			diaNum += 10;
		} else if (num == 3) {
			diaNum += 15;
		}  else if (num >= 4) {
			diaNum += 20;
		}

		return diaNum;
	}

	public void UpdateRoomKeepTrashBox()
	{
		// The keep button shows whenever the keep box has any item.
		if (CoreApp.I.App.user.KeepBoxList.Count > 0) {
			buttonRoomKeep.gameObject.SetActive (true);
		} else {
			buttonRoomKeep.gameObject.SetActive (false);
		}
		List<App.System.User.TrashBoxItem> trashBox = CoreApp.I.App.user.TrashBoxList;
		// A trash item counts while trashDate + TrashBoxDelTime has not yet passed. The trash
		// button shows only if at least one such item exists.
		List<App.System.User.TrashBoxItem> trashBoxListWithinDays = trashBox.FindAll (x => x.trashDate + AppMain.TrashBoxDelTime >= DateTime.Now);
		if (trashBoxListWithinDays.Count > 0) {
			buttonRoomTrash.gameObject.SetActive (true);
		} else {
			buttonRoomTrash.gameObject.SetActive (false);
		}
	}

}
