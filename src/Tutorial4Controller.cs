/*
 * Runs a scripted tutorial in which the user places a present on a shelf, reads a summary popup,
 * and then starts cleaning with a key. Start picks the entry point from User.TutorialStep: below
 * 15 it runs Tutorial14, which chains to Tutorial15 and then Tutorial16; at 15 or more it starts
 * at Tutorial15. Tutorial14, Update and OnPresentControllerSubmit coordinate through the isOk1 and
 * isOk2 fields and currentPresent. Update toggles the submit button and its cursor while the
 * present is over a shelf. OnPresentControllerSubmit records the placement and releases
 * Tutorial14. Tutorial16 ends by loading the cleaning scene.
 */
using UnityEngine;
using System.Collections;
using Cymemex.Framework;
using App.UI;
using App.System;
using static App.System.User;
using System.Collections.Generic;
using DG.Tweening;
using System;
using UnityEngine.UI;
using App.Entity;
using static AppMain;

public class Tutorial4Controller : TutorialBaseController {

	[Header("Private Reference")]
	[SerializeField] AnimationCharacter animeKuma;
	[SerializeField] AnimationCharacter animeTori;

	[SerializeField] Transform posToriStart;

	[SerializeField] GameObject presentNaviPrefab;

	UI_TutorialCursor cursor2;
	bool isOk1;
	bool isOk2;

	[SerializeField] UI_DialogTutorialSummary	DialogTutorialSummary;
	[SerializeField] UI_DialogTutorialUseKeyCleaning	DialogTutorialUseKeyCleaning;


	/// <summary>
	/// Read through floorController.Current on every access, so it always refers to the clean
	/// button of the current floor.
	/// </summary>
	Button buttonClean
	{
		get { return floorController.Current.ButtonClean; }
	}

	#region Unity Messege

	/// <summary>
	/// The present being placed. Update only acts while this is non-null, and
	/// OnPresentControllerSubmit sets it back to null.
	/// </summary>
	UI_Present currentPresent { get; set; }

	void Start () 
	{
		this.Initialize();

		// Set Component
		this.animeKuma.PlayWaitAnimation();
		this.animeTori.gameObject.SetActive(false);
		this.presentSubmitButton.gameObject.SetActive(false);
		this.buttonClean.interactable = false;

		// Set State
		this.InitializeMissionBoard(false);
		this.InitializePresentRack();

		// Only these three racks lose their colliders, so the shelves left enabled are the only
		// drop targets in this tutorial.
		this.disableCollider("Rack2");
		this.disableCollider("Rack3");
		this.disableCollider("Rack4");

		// A saved step of 15 or more means placement and the summary step were already reached, so
		// the replay starts at the summary dialog.
		if (User.TutorialStep < 15)
			this.StartCoroutine(this.Tutorial14());
		else
			this.StartCoroutine(this.Tutorial15());
	}

	/// <summary>
	/// Finds a direct child of presentArea by name and disables every BoxCollider2D in its
	/// hierarchy. If no child has that name, Find returns null and the next line throws.
	/// </summary>
	private void disableCollider(string name)
	{
		var tf = this.presentArea.transform.Find(name);
		var cols = tf.GetComponentsInChildren<BoxCollider2D>();
		foreach (var shelfCol in cols)
		{
			shelfCol.enabled = false;
		}
	}


	public IEnumerator Tutorial14()
	{
		this.SetGeneralButtonActive(true);

		// presentOriginal is switched on before it is cloned so the copy starts active, and it is
		// switched off again once the copy is placed.
		this.presentOriginal.gameObject.SetActive(true);

		var userPresentList = User.PresentList;
		UI_Present objPresent = this.presentOriginal.gameObject.Instantiate().GetComponent<UI_Present>();
		var parent = this.presentArea.transform;
		// -1 marks a present that is not yet in User.room.displayPresents, so
		// OnPresentControllerSubmit appends a new entry instead of updating one.
		objPresent.displayPresentIndex = -1;
		objPresent.transform.SetParent(parent, false);
		ABCtrl.LoadPresentImage(userPresentList[SingletonMonoBehaviour<Core>.I.App.selectedIndex].presentId, (s) =>
		{
			objPresent.image.sprite = s;
		});
		objPresent.image.SetNativeSize();
		objPresent.transform.localPosition = new Vector3(-400f, -100f, 0f);
		objPresent.transform.SetParent(this.presentArea.transform);

		this.presentOriginal.gameObject.SetActive(false);

		this.message.gameObject.SetActive(true);

		yield return this.StartCoroutine(this.message.MessageProc("プレゼントを移動させて好きなところに飾ってみましょう"));

		currentPresent = objPresent;
		currentPresent.Select();
		this.presentControlPanel.SetActive(true);

		if (this.presentNaviPrefab != null)
		{
			// The hint is named so cursor2's click handler can find and destroy it later. Its
			// width is the present image width plus 32.
			var navi = GameObjectExtensions.InstantiateAsChild(this.currentPresent.gameObject, this.presentNaviPrefab);
			navi.name = "UI_PresentNavi";
			var rt = navi.GetComponent<RectTransform>();
			rt.sizeDelta = new Vector2(this.currentPresent.image.GetComponent<RectTransform>().sizeDelta.x + 32f, rt.sizeDelta.y);
		}

		cursor.gameObject.SetActive(true);
		cursor.transform.position = objPresent.transform.position;
		cursor.transform.SetPositionZ(0f);
		// SetLoops(-1) repeats the tween forever, so it has to be killed explicitly after the
		// two-second wait.
		var cursorTween = cursor.GetComponent<RectTransform>().DOMoveY(120f, 3f).SetLoops(-1).Play();
		yield return new WaitForSeconds(2f);
		cursorTween.Kill();
		cursor.gameObject.SetActive(false);

		this.presentSubmitButton.gameObject.SetActive(true);
		// cursor2 is a copy placed beside the submit button and starts hidden. Update shows it
		// only while the present is over a shelf.
		cursor2 = UI_TutorialCursor.Instantiate(cursor);
		cursor2.transform.SetParent (this.presentSubmitButton.gameObject.transform.parent, false);
		cursor2.gameObject.SetActive(false);
		cursor2.transform.position = this.presentSubmitButton.transform.position;
		cursor2.OnClick = () =>
		{
			AppUtil.EmulateButtonTweenPush(this.presentSubmitButton);
			cursor2.gameObject.SetActive(false);
			var navi = currentPresent.transform.Find("UI_PresentNavi");
			if (navi != null)
			{
				GameObject.Destroy(navi.gameObject);
			}
		};
		// isOk1 is set only after cursor2 exists, which keeps Update from touching cursor2 before
		// it is created.
		this.isOk1 = true;
		this.SetGeneralButtonActive(false);
		// Polls once per frame until OnPresentControllerSubmit sets isOk2.
		while (!this.isOk2)
		{
			yield return new WaitForEndOfFrame();
		}
		yield return this.StartCoroutine(this.message.MessageProc("上手に飾れました"));
		yield return this.StartCoroutine(this.message.MessageProc("よかったですね"));

		this.message.gameObject.SetActive(false);

		this.StartCoroutine(this.Tutorial15());
	}

	/// <summary>
	/// Changes the button only when its state disagrees with inEnterShelf, so it does not rewrite
	/// it every frame.
	/// </summary>
	void Update()
	{
		if (currentPresent != null)
		{
			if (!currentPresent.inEnterShelf && presentSubmitButton.interactable)
			{
				presentSubmitButton.interactable = false;
				if (isOk1)
					cursor2.gameObject.SetActive(false);
			}
			else if (currentPresent.inEnterShelf && !presentSubmitButton.interactable)
			{
				presentSubmitButton.interactable = true;
				if (isOk1)
					cursor2.gameObject.SetActive(true);
			}
		}
	}

	public void OnPresentControllerSubmit()
	{
		if (this.currentPresent.enterShelf == null)
		{
			Debug.LogError("Exception!");
		}

		// Reparents the present to its shelf and sets its local y to minus the collider offset.
		// This puts the collider's centre on the shelf origin.
		this.currentPresent.transform.SetParent (this.currentPresent.enterShelf.transform);
		var col = this.currentPresent.GetComponent<BoxCollider2D>();
		this.currentPresent.transform.SetLocalPositionY(-col.offset.y);


		// An existing entry is updated in place. A new one is appended, and its index is Count -
		// 1; with two entries already present it gets index 2.
		if (this.currentPresent.displayPresentIndex >= 0)
		{
			var meta = User.room.displayPresents[this.currentPresent.displayPresentIndex];
			meta.position = this.currentPresent.transform.localPosition;
			meta.place = this.currentPresent.getPlace();
		}
		else
		{
			User.room.displayPresents.Add(new DisplayPresent
				{
					presentListIndex = SingletonMonoBehaviour<Core>.I.App.selectedIndex,
					position = this.currentPresent.transform.localPosition,
					place = this.currentPresent.getPlace()
				}
			);
			this.currentPresent.displayPresentIndex = User.room.displayPresents.Count - 1;
		}


		this.currentPresent.Deselect();
		this.presentControlPanel.SetActive(false);

		// Clearing the present stops Update from driving the submit button after placement.
		this.currentPresent = null;

		this.isOk2 = true;
	}

	/// <summary>
	/// Opens the summary dialog and waits for it to open. It enables the dialog's button two
	/// seconds later, then waits for OK before saving progress and moving on.
	/// </summary>
	public IEnumerator Tutorial15()
	{
		yield return new WaitForSeconds(1f);

		// Locals captured by the dialog callbacks; the loops below poll them once per frame.
		bool isOk3 = false;
		bool isOk4 = false;
		yield return new WaitForEndOfFrame();
		var dlg = SingletonMonoBehaviour<Core>.I.App.OpenDialog (DialogTutorialSummary, true);
		dlg.TutorialNo = TutorialBaseController.TutorialNo.PopUp3;
		dlg.onOpened = () =>
		{
			isOk3 = true;
		};
		dlg.onOk = () =>
		{
			dlg.Close();
			isOk4 = true;
		};
		while (!isOk3)
		{
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForSeconds(2f);
		dlg.Button = true;

		while (!isOk4)
		{
			yield return new WaitForEndOfFrame();
		}

		// Saving step 15 here makes a restart enter at Tutorial15 again.
		User.TutorialStep = 15;
		KPIManager.SendEvent(KPIManager.Tutorial.Tutorial4);
		User.Save();

		this.StartCoroutine(this.Tutorial16());
	}

	public IEnumerator Tutorial16()
	{
		this.SetGeneralButtonActive(true);

		this.animeTori.gameObject.SetActive(true);

		this.animeTori.transform.position = new Vector3(posToriStart.position.x, posToriStart.position.y, posToriStart.position.y);
		yield return null;
		// The bird walks to the clean button's x position at a fixed y.
		yield return this.StartCoroutine(this.animeTori.PlayWalkAnimation(new Vector3(this.buttonClean.transform.position.x, -258f), 10f));

		this.message.gameObject.SetActive(true);

		yield return this.StartCoroutine(this.message.MessageProc("キイロイトリですね"));
		yield return this.StartCoroutine(this.message.MessageProc("おや…？"));
		yield return this.StartCoroutine(this.message.MessageProc("そうじを するようです"));
		yield return this.StartCoroutine(this.message.MessageProc("手伝ってあげましょう"));
		this.buttonClean.interactable = true;

		cursor.gameObject.SetActive(true);
		cursor.transform.position = buttonClean.transform.position;
		cursor.transform.SetPositionZ(0f);
		// WaitClick returns once the cursor is clicked, and the handler plays the button's press
		// animation.
		cursor.OnClick = () =>
		{
			AppUtil.EmulateButtonTweenAnime(this.buttonClean);
		};
		yield return StartCoroutine(cursor.WaitClick());
		cursor.OnClick = null;
		cursor.gameObject.SetActive (false);


		bool isOk5 = false;
		bool isOk6 = false;
		yield return new WaitForEndOfFrame();
		var dlg = SingletonMonoBehaviour<Core>.I.App.OpenDialog (DialogTutorialUseKeyCleaning, true);
		dlg.onOpened = () =>
		{
			isOk5 = true;
		};
		// The dialog shows the user's current key count.
		dlg.Key = User.Key;
		dlg.OnYes = () =>
		{
			isOk6 = true;
		};
		while (!isOk5)
		{
			yield return new WaitForEndOfFrame();
		}

		yield return this.StartCoroutine(this.message.MessageProc("そうじは カギが１個必要です"));
		yield return this.StartCoroutine(this.message.MessageProc("今回は 最初なので キイロイトリの カギを使うようです"));
		yield return this.StartCoroutine(this.message.MessageProc("よかったですね"));

		// The cursor is handed to the dialog only after the messages. The general buttons stay off
		// until OnYes sets isOk6.
		dlg.Cursor = cursor;
		SetGeneralButtonActive(false);

		while (!isOk6)
		{
			yield return new WaitForEndOfFrame();
		}

		SingletonMonoBehaviour<Core>.I.ChangeScene("TutorialCleaning");
	}

	#endregion Unity Messege
}
