/*
 * Runs this tutorial scene as a chain of coroutines. Start seeds play area 0 and the on-screen
 * panels. Tutorial9 through Tutorial12 then each start the next one as their last step. The player
 * strokes the character twice, with a diamond time reduction shown between the two strokes.
 * Tutorial11 shows a summary dialog, records tutorial step 11 and saves the user. Tutorial12 opens
 * the present command and switches to the Tutorial3 scene. The guide cursors take the input: their
 * click callbacks only replay button press animations on the real buttons.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Cymemex.Framework;
using DG.Tweening;
using Library_SpriteStudio.Utility;
using App.UI;

public class Tutorial2Controller : TutorialBaseController
{
	/////////////////////////////////////////////////////////////////////////////////////////
	/// Private Member
	/////////////////////////////////////////////////////////////////////////////////////////
    #region Private Member
	[Header("Private Reference")]
	[SerializeField] private AnimationCharacter animeKuma;
	[SerializeField] private CharacterState characterState;
	[SerializeField] private UI_CharaCommand uiCharaCommand;
	[SerializeField] private Button buttonTimeCrunch;
	[SerializeField] private Text textRemain;
	[SerializeField] private Text textTime;
	[SerializeField] private Text textDia;
	[SerializeField] private Button buttonToyTake;
	[SerializeField] private Button buttonPresentGet;
	[SerializeField] private UI_DialogTutorialSummary DialogTutorialSummary;
	[SerializeField] private Script_SpriteStudio_ControlPrefab animeStrokePrefab;
	[SerializeField] private Script_SpriteStudio_ControlPrefab animeHeartLevelUpPrefab;
	[SerializeField] private Script_SpriteStudio_ControlPrefab animeHeartIcon;
	[SerializeField] private Script_SpriteStudio_ControlPrefab animeTimeReducePrefab;
	/// <summary>
	/// Every play area and command lookup here uses this index, so the whole scene works on play
	/// area 0.
	/// </summary>
	private int charaIdx = 0;
	[SerializeField] private UI_TutorialCursor cursorStroke;
	/// <summary>
	/// The toy position is read from the current floor's first toy place each time, so it follows
	/// whichever floor is current.
	/// </summary>
	private GameObject objToyPlace{ get { return floorController.Current.ToyPlaces[0].gameObject; } }
    #endregion

    #region Unity Event.
    private void Start()
	{
		Initialize();

		uiCharaCommand.gameObject.SetActive(false);
		cursorStroke.gameObject.SetActive(false);
		cursorStroke.StrokeController.enabled = true;
		// Both timestamps are set to now, so the play area starts a fresh timing cycle.
		User.room.playArea[charaIdx].putTime = System.DateTime.Now;
		User.room.playArea[charaIdx].baseTime = System.DateTime.Now;
		// The level starts two below the maximum. Tutorial9 and Tutorial10 each add one, so it
		// reaches AppMain.HeartLevelMax right before the present step.
		User.room.playArea[charaIdx].heartLevel = AppMain.HeartLevelMax - 2;
		// This local shadows the serialized characterState field. Only the local is used below, to
		// format the time and price shown in the panel.
		var characterState = new App.UI.CharacterState(User.room.playArea[charaIdx], charaIdx);

		// Concatenating with an empty string turns the number into the text "1". Tutorial12 later
		// sets it to "0".
		textRemain.text = string.Empty + 1;
		// The panel shows a fixed ten-minute wait, and the diamond cost comes from that same span.
		System.TimeSpan time = new System.TimeSpan(0, 10, 0);
		textTime.text = characterState.TimeToStr(time);
		textDia.text = characterState.GetDiaCost(time).ToString();

		InitializeMissionBoard(false);
		InitializePresentRack();

		this.message.gameObject.SetActive(true);

		// Start only launches the first coroutine; each coroutine then starts its successor.
		StartCoroutine(Tutorial9());
	}

	public IEnumerator Tutorial9()
	{
		// Waits one frame so Initialize and the panel setup in Start have taken effect before the
		// tutorial begins.
		yield return 0;

		ABCtrl.LoadPresentAnimation(User.room.playArea[charaIdx].presentId, (Script_SpriteStudio_Root ssPrefab) =>
		{
			// The load completes through a callback. Unity's overloaded null check skips the work
			// if this controller was destroyed before the callback arrived.
			if(this != null)
			{
				animeKuma.PlayToyAnimation(ssPrefab);
				animeKuma.transform.position = objToyPlace.transform.position;
			}
		});

		// アニメーション再生開始
		var anime = Parts.RootGetChild(animeHeartIcon.gameObject);
		anime.AnimationPlay();

		yield return StartCoroutine(message.MessageProc("ハートの吹き出しが出ています"));
		yield return StartCoroutine(message.MessageProc("ハートはリラックマとのなかよし度です"));
		yield return StartCoroutine(message.MessageProc("ハートの吹き出しが出ている時に リラックマをなでると ハートがふえるようです"));
		yield return StartCoroutine(message.MessageProc("ハートを ふやしましょう"));
		yield return StartCoroutine(message.MessageProc("リラックマを なでてください"));

		cursorStroke.gameObject.SetActive(true);
		// The stroke cursor starts up and to the left of the character. Its tween then swings it
		// back and forth to world x 180 every half second, looping forever.
		cursorStroke.transform.position = animeKuma.transform.position + new Vector3(-70.0f, 70.0f);
		cursorStroke.transform.SetPositionZ(0.0f);
		var cursorTween = cursorStroke.GetComponent<RectTransform>().DOMoveX(180.0f, 0.5f).SetLoops(-1, LoopType.Yoyo).Play();
		cursorStroke.OnStroking = () =>
		{
			SingletonMonoBehaviour<Core>.I.App.PlayEffect(animeStrokePrefab, animeKuma.transform.position);
		};

		// Each stroke reported while waiting spawns a stroke effect through OnStroking.
		yield return StartCoroutine(cursorStroke.WaitClick());
		// The callback is cleared and the endless tween killed before the cursor is hidden.
		// Otherwise later strokes would keep spawning effects and the loop would keep running.
		cursorStroke.OnStroking = null;
		cursorTween.Kill();
		cursorStroke.gameObject.SetActive(false);

		animeHeartIcon.gameObject.SetActive(false);

		SingletonMonoBehaviour<Core>.I.App.PlayEffect(animeStrokePrefab, animeKuma.transform.position);

		yield return new WaitForSeconds(2f);

		// The level-up effect receives the current heartLevel, so it is passed before the
		// increment below.
		SingletonMonoBehaviour<Core>.I.App.PlayEffect(animeHeartLevelUpPrefab, animeKuma.transform.position + new Vector3(0f, 100.0f, 0f),
		                                              User.room.playArea[charaIdx].heartLevel);

		yield return new WaitForSeconds(3f);
		// The level only rises after the three-second effect wait, so the data change follows the
		// visual.
		++User.room.playArea[charaIdx].heartLevel;

		yield return StartCoroutine(message.MessageProc("喜んでいます"));
		yield return StartCoroutine(message.MessageProc("よかったですね"));
		yield return StartCoroutine(message.MessageProc("少し待つと またなでられるようになります"));
		yield return StartCoroutine(message.MessageProc("リラックマを タップしてください"));

		cursor.gameObject.SetActive(true);
		cursor.transform.position = animeKuma.transform.position;
		cursor.transform.SetPositionZ(0.0f);
		yield return StartCoroutine(cursor.WaitClick());
		cursor.gameObject.SetActive(false);
		// Tutorial10 is started rather than yielded on, so this coroutine ends here.
		StartCoroutine(Tutorial10());
	}

	public IEnumerator Tutorial10()
	{
		SetGeneralButtonActive(true);

		uiCharaCommand.CharaAttr = AppUtil.GetPlayAreaCharaAttr(charaIdx);
		uiCharaCommand.HeartLevel = User.room.playArea[charaIdx].heartLevel;
		// A negative snack index means no matching snack entry was found; the count shown is then
		// 0.
		var snackIdx = AppUtil.GetPlayAreaSnackIndex(charaIdx, User.room.playArea[charaIdx].specialPresentId);
		uiCharaCommand.SnackNum = (snackIdx >= 0) ? User.SnackList[snackIdx].num : 0;
		uiCharaCommand.State = AppMain.PlayAreaState.StrokeWait;
		// The toy-take button stays disabled so the player can only follow the guided steps.
		buttonToyTake.interactable = false;
		uiCharaCommand.Open(new Vector2(-80.0f, -253.0f));

		yield return new WaitForSeconds(1f);

		cursor.gameObject.SetActive(true);
		cursor.transform.position = textTime.gameObject.transform.position + new Vector3(30f, 0f);
		cursor.transform.SetPositionZ(0.0f);
		yield return StartCoroutine(message.MessageProc("これは次にハートがふやせるまでの時間です"));
		cursor.gameObject.SetActive(true);
		cursor.transform.position = buttonTimeCrunch.gameObject.transform.position + new Vector3(30f, 0f);
		cursor.transform.SetPositionZ(0.0f);
		yield return StartCoroutine(message.MessageProc("ダイヤを使うと 次になでられるまでの 時間を短縮できます"));
		yield return StartCoroutine(message.MessageProc("ダイヤを使って すぐなでられるように してみましょう"));
		cursor.gameObject.SetActive(true);
		cursor.transform.position = buttonTimeCrunch.gameObject.transform.position;
		cursor.transform.SetPositionZ(0.0f);
		// The cursor click stands in for the button press. Only the button's tween is replayed;
		// its real handler is not invoked.
		cursor.OnClick = () =>
		{
			AppUtil.EmulateButtonTweenAnime(buttonTimeCrunch);
		};
		yield return StartCoroutine(cursor.WaitClick());
		cursor.OnClick = null;
		yield return new WaitForSeconds(.5f);
		cursor.gameObject.SetActive(false);
		// This effect is the visible result of the simulated diamond use; no diamonds are spent
		// here.
		SingletonMonoBehaviour<Core>.I.App.PlayEffect(animeTimeReducePrefab, animeKuma.transform.position);

		yield return new WaitForSeconds(5f);

		// Switching the command panel to Stroke shows that the wait has been skipped.
		uiCharaCommand.State = AppMain.PlayAreaState.Stroke;
		buttonToyTake.interactable = false;

		yield return StartCoroutine(message.MessageProc("ダイヤは おみせ や そうじ で入手できます"));

		// アニメーション再生開始
		animeHeartIcon.gameObject.SetActive(true);
		var anime = Parts.RootGetChild(animeHeartIcon.gameObject);
		anime.AnimationPlay();

		yield return StartCoroutine(message.MessageProc("ハートの吹き出しが 出てきました"));
		yield return StartCoroutine(message.MessageProc("また なでられますね"));
		yield return StartCoroutine(message.MessageProc("リラックマを なでてみましょう"));

		// なでる
		uiCharaCommand.gameObject.SetActive(false);
		cursorStroke.gameObject.SetActive(true);
		cursorStroke.transform.position = animeKuma.transform.position + new Vector3(-70.0f, 70.0f);
		cursorStroke.transform.SetPositionZ(0.0f);
		var cursorTween = cursorStroke.GetComponent<RectTransform>().DOMoveX(180.0f, 0.5f).SetLoops(-1, LoopType.Yoyo).Play();
		cursorStroke.OnStroking = () =>
		{
			SingletonMonoBehaviour<Core>.I.App.PlayEffect(animeStrokePrefab, animeKuma.transform.position);
		};

		yield return StartCoroutine(cursorStroke.WaitClick());
		cursorStroke.OnStroking = null;
		cursorTween.Kill();
		cursorStroke.gameObject.SetActive(false);

		animeHeartIcon.gameObject.SetActive(false);

		SingletonMonoBehaviour<Core>.I.App.PlayEffect(animeStrokePrefab, animeKuma.transform.position);

		yield return new WaitForSeconds(2f);

		// ハートレベルアップ
		SingletonMonoBehaviour<Core>.I.App.PlayEffect(animeHeartLevelUpPrefab, animeKuma.transform.position,
		                                              User.room.playArea[charaIdx].heartLevel);

		yield return new WaitForSeconds(3f);
		// Together with the increment in Tutorial9, this brings heartLevel to the maximum.
		++User.room.playArea[charaIdx].heartLevel;

		yield return StartCoroutine(message.MessageProc("ハートが 全部たまりました"));
		yield return StartCoroutine(message.MessageProc("よかったですね"));
		yield return StartCoroutine(message.MessageProc("吹き出しがでているのに 長い時間リラックマをなでないと ハートがへってしまいます"));
		yield return StartCoroutine(message.MessageProc("こまめに おへやに戻ってきて くださいね"));

		StartCoroutine(Tutorial11());
	}

	public IEnumerator Tutorial11()
	{
		yield return new WaitForSeconds(1f);

		// isOk1 flips when the dialog reports it has opened, and isOk2 when OK is pressed. The
		// captured locals let the lambdas signal this coroutine.
		bool isOk1 = false;
		bool isOk2 = false;

		// Waits for the end of the frame before opening the dialog.
		yield return new WaitForEndOfFrame();

		var dlg = SingletonMonoBehaviour<Core>.I.App.OpenDialog<UI_DialogTutorialSummary>(DialogTutorialSummary);

		dlg.TutorialNo = TutorialNo.PopUp2;
    	dlg.onOpened = () => isOk1 = true;
		dlg.onOk = () =>
	    {
		    dlg.Close();
			isOk2 = true;
		};

		while(isOk1 == false)
		{
			yield return new WaitForEndOfFrame();
		}

		yield return new WaitForSeconds(2f);
		// The dialog's button is enabled only two seconds after it finishes opening, so the
		// summary stays on screen for a while.
		dlg.Button = true;

		while(isOk2 == false)
		{
			yield return new WaitForEndOfFrame();
		}

		// The step is set and the KPI event sent before the save, so the saved data records this
		// tutorial as passed.
		User.TutorialStep = 11;
		App.System.KPIManager.SendEvent(App.System.KPIManager.Tutorial.Tutorial3);

		User.Save();
    	StartCoroutine(Tutorial12());
    }

	public IEnumerator Tutorial12()
	{
		message.gameObject.SetActive(true);

		// ハートレベルmaxアニメーション再生開始
		animeHeartIcon.gameObject.SetActive(true);
		var anime = Parts.RootGetChild(animeHeartIcon.gameObject);
		anime.AnimationPlay(5);

		yield return StartCoroutine(message.MessageProc("おや…？"));
		yield return StartCoroutine(message.MessageProc("リラックマが 何か 渡そうとしていますよ"));
		cursor.gameObject.SetActive(true);
		cursor.transform.position = animeKuma.transform.position;
		cursor.transform.SetPositionZ(0.0f);
		yield return StartCoroutine(cursor.WaitClick());
		cursor.gameObject.SetActive(false);

		// Uses the heart level raised twice earlier in this scene.
		uiCharaCommand.HeartLevel = User.room.playArea[charaIdx].heartLevel;
		uiCharaCommand.State = AppMain.PlayAreaState.Present;
		uiCharaCommand.Open(new Vector2(-80.0f, -253.0f));

		textRemain.text = string.Empty + 0;

		yield return StartCoroutine(message.MessageProc("受け取ってみましょう"));

		SetGeneralButtonActive(true);
		cursor.gameObject.SetActive(true);
		cursor.transform.position = buttonPresentGet.gameObject.transform.position;
		cursor.transform.SetPositionZ(0.0f);
		cursor.OnClick = () =>
		{
			AppUtil.EmulateButtonTweenAnime(buttonPresentGet);
		};
		yield return StartCoroutine(cursor.WaitClick());
		cursor.OnClick = null;
		yield return new WaitForSeconds(.5f);
		cursor.gameObject.SetActive(false);

		// The present itself is opened in the next scene, which reads presentId from the same play
		// area.
		SingletonMonoBehaviour<Core>.I.ChangeScene("Tutorial3");
	}
    #endregion
}
