/*
 * Runs a room screen. Start waits until floorController.Current is set, places toy animations on
 * the characters from the visited room's or the user's own play-area data, and restores the saved
 * scroll position. A tap opens the command balloon. Its callbacks spend diamonds, put a toy away,
 * give a snack or open the present scene, and each one changes user data and saves it. Strokes
 * raise heart levels and add mission counts. Scroll changes keep the character layer lined up with
 * the UI content. The screenshot coroutine renders two cameras into one temporary texture and
 * writes a JPEG.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cymemex.Framework;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;
using TouchScript.Gestures;
using App.SpriteStudioUtil;

namespace App.UI {
	public class RoomController : MonoBehaviour {
		[Header("Private Reference")]
		[SerializeField]
		private CharacterManager			characterManager = null;
		[SerializeField]
		private PutToyController            putToyController = null;
        [SerializeField]
		private Button                 		buttonBack = null;
		[SerializeField]
		private Script_SpriteStudio_ManagerDraw      ssView = null;
		[SerializeField]
		private UI_CharaCommand     uiCharaCommand = null;
		[SerializeField]
		private FloorController floorController = null;
		[SerializeField]
		private Camera uiCamera = null;
		[SerializeField]
		private Camera spriteStudioCamera = null;

        /// <summary>
        /// Reads through floorController.Current on every access, so this and the properties like
        /// it work only once Current is set, which Start waits for.
        /// </summary>
        private ScrollRect scrollView
        {
            get
            {
                return floorController.Current.ScrollView;
            }
        }

		private Transform mainButtons
		{
			get
			{
				return floorController.Current.MainButtons;
			}
		}

        private GameObject mainBanners
        {
			get
			{
				return floorController.Current.MainBanners;
			}
        }

		/// <summary>
		/// App, User and Api all chain from Core.I.App, so they always show that object's current
		/// user and API.
		/// </summary>
		private AppMain App {
			get {
				return Core.I.App;
			}
		}
		private App.System.User User {
			get {
				return App.user;
			}
		}
		private AppMain.Api Api {
			get {
				return App.api;
			}
		}


		/// <summary>
		/// These prefabs are copied for one-shot effects. The heart and snack coroutines set them
		/// up, and OnDia passes the time-reduce one to App.PlayEffect.
		/// </summary>
		[SerializeField, Tooltip("ハートレベルアップ時のアニメーション")]
		public Script_SpriteStudio_ControlPrefab	AnimeHeartLevelup = null;
		[Tooltip("おやつ食べる時のアニメーション")]
		public Script_SpriteStudio_ControlPrefab 	AnimeEatSnack = null;
		[Tooltip("時間短縮時のアニメーション")]
		public Script_SpriteStudio_ControlPrefab	AnimeTimeReduce = null;


        private Transform[]	toyPlaces
		{
			get
			{
				return floorController.Current.ToyPlaces;
			}
		}


		/// <summary>
		/// Invoked after a stroke that raised the heart level and added mission counts.
		/// </summary>
		public Action OnMission { get; set; }


        /// <summary>
        /// The balloon has to start hidden because the tap and stroke handlers treat its active
        /// flag as meaning "balloon open" and ignore input while it is set.
        /// </summary>
        void Awake()
        {
        	Debug.Log ("RoomController Awake");

        	if (buttonBack) {
				buttonBack.gameObject.SetActive (false);
			}

			if (uiCharaCommand) {
				uiCharaCommand.gameObject.SetActive (false);
			}
		}

		/// <summary>
		/// Waits one frame at a time until the floor exists, then one more frame before Initialize.
		/// </summary>
		IEnumerator Start()
		{
			Debug.Log ("RoomController Start");
			while (floorController.Current == null) {
				yield return null;
			}
			yield return null;
			Initialize();
            // The saved scroll position, which OnScrollValueChanged writes into App.roomPos, is
            // restored only when the state is none of the present, toy or interior placement
            // states listed here.
            if (App.appState != AppMain.AppState.PutPresentFromPresent && App.appState != AppMain.AppState.PutPresentFromStock && App.appState != AppMain.AppState.PutPresentFromShop && App.appState != AppMain.AppState.PutPresentFromPresentFromTrashBox && App.appState != AppMain.AppState.PutPuzzlePresentFromStock && App.appState != AppMain.AppState.RoomLevelupAndPutPresentFromPresent && App.appState != AppMain.AppState.RoomLevelupAndPutPresentFromPresentFromTrashBox && App.appState != AppMain.AppState.PutToyFromStock && App.appState != AppMain.AppState.PutToyFromShop && App.appState != AppMain.AppState.PutInteriorFromStock && App.appState != AppMain.AppState.PutInteriorFromShop) {
				scrollView.normalizedPosition = App.roomPos;
			}
		}

        /// <summary>
        /// GetComponentsInChildren without its boolean argument returns only active buttons, so
        /// inactive ones keep their interactable flag.
        /// </summary>
        public void EnableMainButton(bool fg)
        {
            foreach (Button button in mainButtons.GetComponentsInChildren<Button>())
            {
				button.interactable = fg;
            }

			mainBanners.SetActive(fg);
        }

		void Initialize()
		{
            // In TutorialFinish no toy animation is built. The putToyController is set up only in
            // that state and the two PutToy states.
            if (App.appState != AppMain.AppState.TutorialFinish)
            {
				InitializeToyAnimation();
			}

			//チュートリアル最終画面
			if (App.appState == AppMain.AppState.TutorialFinish || App.appState == AppMain.AppState.PutToyFromStock || App.appState == AppMain.AppState.PutToyFromShop)
            {
				putToyController.Initialize();
			}
		}

		// Toy表示初期化
		void InitializeToyAnimation()
		{
			// Indices of play areas that hold a special present, handled after the loop so that
			// only one of them is shown.
			List<int> specialIdxList = new List<int>();


            // A visited room's play areas replace the user's own. The loop below assumes
            // Characters and toyPlaces have at least this many entries.
            App.System.User.PlayArea[] playAreaList = App.userTemporary.isVisiting ? App.userTemporary.visitingData.Room.playArea : User.room.playArea;
			foreach (App.System.User.PlayArea p in playAreaList) {
				Debug.Log ("playarea: " + p);
			}

            for (int idx = 0; idx < playAreaList.Length; ++idx)
            {
				int presentId = playAreaList[idx].presentId;
				int specialPresentId = playAreaList[idx].specialPresentId;
                Debug.LogFormat("{0}: {1}", idx, specialPresentId);
				characterManager.Characters[idx].gameObject.SetActive(true);

                // A special present takes precedence over a normal one at the same index.
                if (specialPresentId > 0)
                {
					specialIdxList.Add (idx);
				}
                else if (presentId > 0)
                {
					Debug.Log ("Room chara [" + idx + "] presentId " + presentId);
					ShowPresentAnimation(idx, presentId, toyPlaces[idx].position);
				}
			}

			// スペシャルプレゼントが重なった時の処理。
			bool isFast = true;
			for (int i = 0; i < specialIdxList.Count; ++i) {
				int idx = specialIdxList [i];
				int specialPresentId = playAreaList [idx].specialPresentId;
				if (isFast) {
					ShowPresentAnimation (idx, specialPresentId, toyPlaces [idx].position);
					isFast = false;
				} else {
					characterManager.Characters [idx].gameObject.SetActive (false);
				}
			}
		}

        // Update is called once per frame
        void Update()
		{
		}

        public void OnCharacterClick(Character character)
		{
			Debug.Log("RoomController::Click! : " + character.name);
			// Ignores the tap while the balloon is already open, so the handlers below are never
			// bound twice at once.
			if (uiCharaCommand.gameObject.activeSelf)
			{
				return;
			}

			int idx = this.characterManager.GetCharacterIndex(character);
			
			// 表示しているキャラに変更
			Character chara = characterManager.Characters[idx];
            uiCharaCommand.SetPlayAreaState(chara.state);

			uiCharaCommand.CharaAttr = AppUtil.GetPlayAreaCharaAttrMix(idx);
			uiCharaCommand.HeartLevel = User.room.playArea[idx].heartLevel;
			// A negative index means no snack applies, and the balloon then shows 0. These values
			// come from User.room even while visiting.
			int snackIdx = AppUtil.GetPlayAreaSnackIndex(idx, User.room.playArea[idx].specialPresentId);
			uiCharaCommand.SnackNum = snackIdx >= 0 ? User.SnackList[snackIdx].num : 0;
			uiCharaCommand.RemainNum = uiCharaCommand.GetRemainNum();

			// Refreshes the shown heart level when a stroke or present timer runs out. OnClose
			// removes it, so each opening leaves no handler on the character state after the
			// balloon closes.
			Action<AppMain.PlayAreaState, AppMain.PlayAreaState> tmpHandleState = (prevState, newState) =>
			{
				if (newState == AppMain.PlayAreaState.StrokeTimeUp || newState == AppMain.PlayAreaState.PresentTimeUp)
				{
					uiCharaCommand.HeartLevel = User.room.playArea[idx].heartLevel;
				}
			};
			chara.state.OnChangeState += tmpHandleState;
			
			uiCharaCommand.OnClose = () =>
			{
				chara.state.OnChangeState -= tmpHandleState;
			};
			
			// ダイヤボタンが選択された
			uiCharaCommand.OnDia = (cost, time) =>
			{
				Debug.Log("ホームバルーン 撫で時間短縮");

                // Nothing changes unless the diamond spend succeeds. Control and scrolling stay
                // disabled until the time-reduce effect reports PlayEnd.
                this.Api.UseDia("stroke_time_crunch", cost, -1, isSuccess =>
                {
					if (!isSuccess) return;

					chara.enableControl = false;
					AppUtil.CrunchTimeToy(idx, time);
					User.Save();
					scrollView.enabled = false;

					uiCharaCommand.Close();
	                App.PlayEffect(AnimeTimeReduce, chara.transform.position, 0).PlayEnd = () =>
                    {
						chara.enableControl = true;
						scrollView.enabled = true;
					};
				});
			};
			
			// おもちゃかたづけるボタンが選択された
			uiCharaCommand.OnToy = () =>
			{
				Debug.Log("ホームバルーン オモチャをしまう");

				// Removes the toy and saves. The scene is rebuilt at once by
				// InitializeToyAnimation, while the smoke callback only re-enables scrolling and
				// plays the wait animation.
				AppUtil.TakeToy(idx);
				User.Save();
				scrollView.enabled = false;

				uiCharaCommand.Close();
				putToyController.ShowSmokeEffect(chara.transform.position, () =>
                {
					scrollView.enabled = true;
					chara.PlayWaitAnimation();
				}, null);
				InitializeToyAnimation();
			};
			
			// おやつをあげるボタンが選択された
			uiCharaCommand.OnSnack = () =>
			{
				Debug.Log("ホームバルーン おやつをあげる");
                // The heart level is read before GiveSnackToy, so the level-up effect plays the
                // pre-snack level. StartCoroutine runs synchronously up to the coroutine's first
                // yield.
                this.StartCoroutine(EatSnackProc(idx, User.room.playArea [idx].heartLevel));
                User.SnackList[snackIdx].num -= 1;
				AppUtil.GiveSnackToy(idx);
				User.Save();
				uiCharaCommand.HeartLevel = User.room.playArea[idx].heartLevel;
				uiCharaCommand.SnackNum = snackIdx >= 0 ? User.SnackList [snackIdx].num : 0;

				uiCharaCommand.Close();
			};
			
			// プレゼントをもらうボタンが選択された
			uiCharaCommand.OnPresent = () =>
			{
				Debug.Log("ホームバルーン プレゼント抽選");

				Debug.Log("プレゼントシーンへ");
                // The present scene reads selectedIndex to know which character's present to draw.
                App.appState = AppMain.AppState.DrawPresentFromHome;
				App.selectedIndex = idx;
				App.currentIndex = 0;
				Core.I.ChangeScene("Present");
			};

			uiCharaCommand.Open(chara.GetCircumferencePoint(155));
		}

		/// <summary>
		/// Runs the snack effect and then the heart effect in sequence. Scrolling stays off across
		/// both, and ShowHeartLevelUpEffect also toggles it itself.
		/// </summary>
		private IEnumerator EatSnackProc(int idx, int heartLevel)
        {
            scrollView.enabled = false;
            yield return StartCoroutine(this.ShowEatSnackEffect(idx));
			yield return StartCoroutine(this.ShowHeartLevelUpEffect(idx, heartLevel));
			scrollView.enabled = true;
		}
		
        public void OnCharacterStroke(Character character)
        {
			if (uiCharaCommand.gameObject.activeSelf)
			{
				return;
			}

			int idx = this.characterManager.GetCharacterIndex(character);
			uiCharaCommand.SetPlayAreaState(characterManager.Characters[idx].state);
			Debug.Log("撫でて愛情度アップ");
			// ダイヤが0個の場合は増えない
			if (uiCharaCommand.IsStrokable())
			{
				AppUtil.StrokeCharaToy(idx);
				uiCharaCommand.RemainNum = uiCharaCommand.GetRemainNum();
			}
				
			// Below the maximum, the effect starts with the old level before AddHeartToy raises
			// it. A mixed attribute can add several mission counts at once.
			if (User.room.playArea[idx].heartLevel < AppMain.HeartLevelMax)
            {
				StartCoroutine(this.ShowHeartLevelUpEffect(idx, User.room.playArea[idx].heartLevel));
                AppUtil.AddHeartToy(idx);
				uiCharaCommand.HeartLevel = User.room.playArea[idx].heartLevel;

				AppMain.CharaAttr charaAttr = AppUtil.GetPlayAreaCharaAttrMix(idx);
				if (charaAttr.HasKuma())
				{
					Api.AddMissionCount(AppMain.MissionType.StrokeKuma, 1);
				}
				if (charaAttr.HasKokuma())
				{
					Api.AddMissionCount(AppMain.MissionType.StrokeKokuma, 1);
				}
				if (charaAttr.HasTori())
				{
					Api.AddMissionCount(AppMain.MissionType.StrokeTori, 1);
				}
					
				if (OnMission != null)
				{
					OnMission();
				}
			}
				
			// Saves after every stroke that reaches this point, including strokes that changed
			// nothing.
			User.Save();
		}

		public void OnScrollValueChanged(Vector2 v) {
			// The two try blocks are independent, so a failure while storing roomPos does not stop
			// the character layer from realigning.
			try
			{
				this.App.roomPos = v;
			}
			catch (Exception e)
			{
				Debug.LogWarning(e.Message);
			}
			
			try
			{
				// zoom is the ratio of the sprite camera's size to the UI camera's. For example,
				// sizes 10 and 5 give 2, and content at x 100 moves the characters to x 200.
				float zoom = spriteStudioCamera.orthographicSize / uiCamera.orthographicSize;
				characterManager.transform.SetPositionX(scrollView.content.position.x * zoom);
			}
			catch (Exception e)
			{
				Debug.LogWarning(e.Message);
			}
		}
		


        //
        //	OnButtonクリック
        //

		public void OnButtonBackClick() {
			// Returns to the screen the placement came from. Any other state does nothing.
			if (App.appState == AppMain.AppState.PutToyFromStock || App.appState == AppMain.AppState.PutInteriorFromStock) {
                App.appState = AppMain.AppState.Normal;
				Core.I.ChangeScene("StockList");
			}
            else if (App.appState == AppMain.AppState.PutToyFromShop || App.appState == AppMain.AppState.PutInteriorFromShop) {
                App.appState = AppMain.AppState.Normal;
				Core.I.ChangeScene("Shop");
			}
		}









        //
        //	プレゼント演出
        //

        public void ShowPresentAnimation(int idx, int presentId, Vector3 pos, Action<int, bool> complete = null)
        {
			// Converts a UI position into sprite-space: scale by zoom, then offset by the camera
			// target. For example, (100,0) with zoom 2 and target (1000,0) becomes (1200,0).
			float zoom = spriteStudioCamera.orthographicSize / uiCamera.orthographicSize;

			pos *= zoom;
			pos += ssView.CameraTarget.transform.position;
			
            this.App.assetBundleController.LoadPresentAnimation(presentId, (ssPrefab) =>
            {
                // The load completes later. Unity's overloaded null check skips the work if this
                // controller was destroyed meanwhile.
                if (this != null)
                {
                    Character character = characterManager.Characters[idx];
                    character.PlayToyAnimation(ssPrefab);
					character.transform.position = pos;
					// Stroking stays disabled in None, BeforePlay and StrokeWait, and is enabled
					// in every other state.
					if (character.state.State != AppMain.PlayAreaState.None && character.state.State != AppMain.PlayAreaState.BeforePlay && character.state.State != AppMain.PlayAreaState.StrokeWait)
                    {
						character.StrokeController.enabled = true;
					}
                    else {
						character.StrokeController.enabled = false;
					}
					if (complete != null)
                    {
						complete(idx, true);
					}
				}
			});
		}


        IEnumerator ShowHeartLevelUpEffect(int idx, int heartLevel)
		{
            scrollView.enabled = false;

			// SE再生
			App.PlaySe(AppMain.Se.HeartLevelUp);

            Character selectChar = characterManager.Characters[idx];

            // The effect is placed 100 units above the character centre and 500 toward the camera,
            // and it uses heartLevel as its animation index.
            Script_SpriteStudio_ControlPrefab SpriteStudioPrefab = Instantiate<Script_SpriteStudio_ControlPrefab>(AnimeHeartLevelup);
            SpriteStudioPrefab.InstanceManagerDraw = ssView;
            SpriteStudioPrefab.transform.position = selectChar.Center;
            SpriteStudioPrefab.transform.AddPositionY(100);
            SpriteStudioPrefab.transform.AddPositionZ(-500);
			SpriteStudioPrefab.gameObject.AddComponent<SSOneShot>();

			// The Root is looked up only after one frame.
			yield return 0;
            Script_SpriteStudio_Root anime = SpriteStudioPrefab.GetComponentInChildren<Script_SpriteStudio_Root>();
            anime.AnimationPlay(heartLevel, -1, -1, 0.0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE, string.Empty, int.MinValue, string.Empty, int.MaxValue);
			yield return new WaitWhile(() =>
            {
                return anime.AnimationCheckPlay();
            });

            scrollView.enabled = true;
			
			// Select画面へ移行し、再生を終了させる
			selectChar.StrokeController.Reset();
			OnCharacterClick(selectChar);
		}

		IEnumerator ShowEatSnackEffect(int idx)
		{
			// SE再生
			App.PlaySe(AppMain.Se.EatSnack);

            Script_SpriteStudio_ControlPrefab SpriteStudioPrefab = Instantiate<Script_SpriteStudio_ControlPrefab> (AnimeEatSnack);
            SpriteStudioPrefab.InstanceManagerDraw = ssView;
            SpriteStudioPrefab.transform.position = characterManager.Characters [idx].Center;
			SpriteStudioPrefab.transform.AddPositionZ(-500);
			SpriteStudioPrefab.gameObject.AddComponent<SSOneShot>();

			yield return 0;
			Script_SpriteStudio_Root anime = SpriteStudioPrefab.GetComponentInChildren<Script_SpriteStudio_Root> ();
            // Both branches play the character index as the animation.
            if (User.room.playArea[idx].specialPresentId > 0)
            {
				anime.AnimationPlay (idx, 1, -1, 0, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE, string.Empty, int.MinValue, string.Empty, int.MaxValue);
			}
            else {
				anime.AnimationPlay (idx, 1, -1, 0, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE, string.Empty, int.MinValue, string.Empty, int.MaxValue);
			}
			yield return new WaitWhile(() => {
				return anime.AnimationCheckPlay();
			});

			yield break;
		}


        public void CreateRoomScreenShot(Action<string> onComplete)
        {
            StartCoroutine(CreateRoomImage(onComplete));
        }

		public IEnumerator CreateRoomImage(Action<string> onComplete)
        {
            Debug.Log("CreateRoomImage");
            // The image is RoomLevel*640 wide and 1024 high; level 2 gives 1280. ReadPixels copies
            // image.width columns from this 2048-wide target, so the width fits while
            // RoomLevel*640 is 2048 or less (level 3 gives 1920).
            RenderTexture rt = RenderTexture.GetTemporary(2048, 1024, 16);
			Texture2D image = new Texture2D(User.RoomLevel * 640, rt.height);
            {
				GameObject obj = GameObject.Find ("RoomCamera");
				Camera cam = obj.GetComponent<Camera>();
				UI_Room room = GameObject.FindObjectOfType<UI_Room>();
				CanvasScaler cs = room.GetComponent<CanvasScaler>();
				// Constant pixel size and a horizontal position of 0 make the UI render unscaled
				// from its left edge. Both settings are restored after the read.
				cs.uiScaleMode = CanvasScaler.ScaleMode.ConstantPixelSize;
				yield return new WaitForEndOfFrame ();
				scrollView.enabled = false;
				float p = scrollView.horizontalNormalizedPosition;
				scrollView.horizontalNormalizedPosition = 0.0f;
				yield return RenderTextureImage (rt, image, cam);
				scrollView.horizontalNormalizedPosition = p;
				scrollView.enabled = true;
				cs.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
			}
			{
				GameObject obj = GameObject.Find ("SSCamera(Obj)");
				Camera cam = obj.GetComponent<Camera>();
                // An orthographic size of 512 shows 1024 units vertically, matching the texture
                // height. The character layer is shifted to -1024 for the shot, and the size
                // returns to 568 afterwards.
                cam.orthographicSize = 512.0f;
				characterManager.transform.SetPositionX(-1024.0f);
				scrollView.enabled = false;
				yield return RenderTextureImage (rt, image, cam);
                cam.orthographicSize = 568.0f;
			}
			scrollView.enabled = true;
			// Realigns the characters with the content x unscaled, unlike OnScrollValueChanged,
			// which multiplies by zoom.
			characterManager.transform.SetPositionX(scrollView.content.position.x);

			RenderTexture.ReleaseTemporary (rt);
			yield return new WaitForEndOfFrame ();

			// JPEG quality 90. The texture is destroyed once the bytes are saved, and onComplete
			// receives the temporary file path.
			byte[] data = image.EncodeToJPG(90);
			string path = Core.I.file.SaveTemporary("room.jpg", data);
			Destroy(image);

			onComplete(path);
		}

        public IEnumerator RenderTextureImage(RenderTexture rt, Texture2D image, Camera cam)
        {
			// ReadPixels reads from RenderTexture.active, so active is switched to the camera
			// target before rendering. The previous active texture and the camera's target are
			// restored afterwards.
			cam.targetTexture = rt;
			RenderTexture currentRT = RenderTexture.active;
			yield return new WaitForEndOfFrame ();
			RenderTexture.active = cam.targetTexture;
			cam.Render();
			image.ReadPixels(new Rect(0, 0, image.width, image.height), 0, 0);
			image.Apply();
			RenderTexture.active = currentRT;
			cam.targetTexture = null;
		}
    }
}
