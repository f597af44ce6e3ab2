/*
 * Runs the present-opening tutorial scene. It plays a success animation and guides the player to
 * press the open button, then grants the present and clears it from play area 0. An opening
 * animation fades to the present's picture, and the player is then led to the put button before
 * the scene moves on to Tutorial4. Awake prepares the room position and the success animation
 * instance before Start runs. Start then launches Tutorial13, which chains into Tutorial14.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Cymemex.Framework;
using Library_SpriteStudio.Utility;

public class Tutorial3Controller : TutorialBaseController
{
	/////////////////////////////////////////////////////////////////////////////////////////
	/// Private Member
	/////////////////////////////////////////////////////////////////////////////////////////
    #region Private Member
	[Header("Private Reference")]
	[SerializeField] Script_SpriteStudio_ManagerDraw draw;
	[SerializeField] Script_SpriteStudio_Root animeOpen;
	[SerializeField] GameObject objSuccess;
	[SerializeField] GameObject objOpen;
	[SerializeField] Image imgPresent;
	Script_SpriteStudio_Root animeSuccess;
	[SerializeField] Button buttonOpen;
	[SerializeField] Button buttonPut;
	/// <summary>
	/// The whole scene works on play area 0.
	/// </summary>
	private int charaIdx = 0;
	/// <summary>
	/// The present id is kept here because Tutorial13 sets the play area's presentId to 0 but still
	/// needs the id afterwards.
	/// </summary>
	private int _presentId;

	[SerializeField] private PresentAnimeSet[] presentAnimeSets = new PresentAnimeSet[3];

    /// <summary>
    /// Finds the room UI as the first child of the current floor, looked up on each access.
    /// </summary>
    private RectTransform uiRoom{ get{ return floorController.Current.transform.GetChild(0).GetComponent<RectTransform>();} }
    #endregion

    #region Unity Event.
    private void Awake()
    {
		uiRoom.SetLocalPositionY(516.0f);
   		// The success animation always comes from the first present anime set. Binding it to this
   		// scene's draw manager lets the copy render.
   		animeSuccess = GameObjectExtensions.Instantiate(presentAnimeSets[0].animeSuccess.gameObject).GetComponent<Script_SpriteStudio_Root>();
		animeSuccess.InstanceManagerDraw = draw;
    }

    private void Start()
    {
		Initialize();

		animeSuccess.gameObject.SetActive(false);
		objSuccess.SetActive(false);
		objOpen.SetActive(false);
		_presentId = User.room.playArea[charaIdx].presentId;

		StartCoroutine(Tutorial13());
    }

	public IEnumerator Tutorial13()
	{
		// プレゼントが正常に開けた時の処理
		animeSuccess.gameObject.SetActive(true);
		animeSuccess.AnimationPlay(0, 1, -1);

		yield return 0;
		// Waits a frame, then polls each frame until the success animation reports it has stopped
		// playing.
		yield return new WaitWhile(() =>
		{
			return animeSuccess.AnimationCheckPlay();
		});

		animeSuccess.AnimationPlay(1, 0, -1);
		objSuccess.SetActive(true);

		message.gameObject.SetActive(true);

		SetGeneralButtonActive(true);
		yield return StartCoroutine(message.MessageProc("プレゼント箱を開けるには カギを１個使います"));
		SetGeneralButtonActive(false);

		cursor.gameObject.SetActive(true);
		cursor.transform.position = buttonOpen.transform.position;
		cursor.OnClick = () =>
		{
			AppUtil.EmulateButtonTweenAnime(buttonOpen);
		};
		yield return StartCoroutine(cursor.WaitClick());
		cursor.OnClick = null;
		yield return new WaitForSeconds(.5f);
		cursor.gameObject.SetActive(false);
		message.gameObject.SetActive(false);

		// The present and a mission count are granted only after the cursor click.
		Api.AddPresent(_presentId, 1);
		Api.AddMissionCount(AppMain.MissionType.PresentKuma, 1);

		// The play area is emptied here; the present id is still available from _presentId for the
		// rest of the scene.
		User.room.playArea[charaIdx].toyListIndex = -1;
		User.room.playArea[charaIdx].presentId = 0;

		animeSuccess.gameObject.SetActive(false);
		objSuccess.SetActive(false);
		imgPresent.gameObject.SetActive(false);

		// 画像差し替え
		ABCtrl.LoadPresentDetail(_presentId, (Sprite sp) =>
		{
			imgPresent.sprite = sp;
		});

		// プレゼントを開くアニメーション
		if(animeOpen != null)
		{
			animeOpen.gameObject.SetActive(true);
			animeOpen.AnimationPlay(0, 1, -1);
			// Animation user data drives the reveal: a text key of "fade" starts OpenSubProc
			// alongside the wait below. Other keys are ignored.
			animeOpen.FunctionUserData = (InstanceRoot, PartsName, PartsID, AnimationNo, FrameNoDecode, FrameNoKeyData, Data, FlagWayBack) =>
			{
				if(Data.IsText == true)
				{
					switch(Data.Text)
					{
					case "fade":
						StartCoroutine(OpenSubProc());
						break;
					}
				}
			};

			yield return 0;
			yield return new WaitWhile(() =>
			{
				return animeOpen.AnimationCheckPlay();
			});

			animeOpen.AnimationPlay(1, 0, -1);
		}

		// Reached after the opening animation finishes, or straight away when animeOpen is not
		// assigned.
		objOpen.SetActive(true);

    	StartCoroutine(Tutorial14());
	}

	public IEnumerator OpenSubProc()
	{
		// Fades to white in 0.2 seconds, shows the present image while covered, waits a frame,
		// then fades back in over 0.4 seconds.
		yield return StartCoroutine(SingletonMonoBehaviour<Core>.I.Transition.transitionClose(0.2f, Color.white));
		imgPresent.gameObject.SetActive(true);
		yield return 0;
		yield return StartCoroutine(SingletonMonoBehaviour<Core>.I.Transition.transitionOpen(0.4f, Color.white));
	}

	public IEnumerator Tutorial14()
	{
		message.gameObject.SetActive(true);
		SetGeneralButtonActive(true);
		yield return StartCoroutine(message.MessageProc("リラックマからのプレゼントです！"));
		yield return StartCoroutine(message.MessageProc("リラックマたちから もらったプレゼントは おへやの棚に 飾ることができます"));
		yield return StartCoroutine(message.MessageProc("さっそく飾ってみましょう！"));
		SetGeneralButtonActive(false);

		cursor.gameObject.SetActive(true);
		cursor.transform.position = buttonPut.transform.position;
		cursor.OnClick = () =>
		{
			AppUtil.EmulateButtonTweenAnime(buttonPut);
		};
		yield return StartCoroutine(cursor.WaitClick());
		cursor.OnClick = null;
		yield return new WaitForSeconds(.5f);
		cursor.gameObject.SetActive(false);

		// The selected index is set from the kept present id before the scene switch, so it is
		// already set when Tutorial4 loads.
		SingletonMonoBehaviour<Core>.I.App.selectedIndex = AppUtil.FindPresentListIndex(_presentId);
		SingletonMonoBehaviour<Core>.I.ChangeScene("Tutorial4");
	}
    #endregion
}
