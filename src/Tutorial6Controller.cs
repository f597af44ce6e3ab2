/*
 * Runs the daily-mission tutorial. It opens the mission board, applies the current mission's
 * reward, shows an item-reward dialog and a level-reward dialog that lists products now in the
 * shop, then shows a summary and loads the Tutorial7 scene. Start runs Tutorial20, then 21, then
 * 22 while TutorialStep is below 22, and otherwise runs only Tutorial22. Tutorial20 stores the
 * mission dialog in dialogTutorialMission. Tutorial21 opens its dialogs through it and reads the
 * reward details from it, so it only works after Tutorial20 in the same run. Every wait polls
 * local flags that dialog callbacks set.
 */
using UnityEngine;
using System.Collections;
using Cymemex.Framework;
using App.UI;
using App.System;
using static App.System.User;
using App.Entity;
using System;
using DG.Tweening;
using UnityEngine.UI;
using UniRx;
using static AppMain;

public class Tutorial6Controller : TutorialBaseController {

	[Header("Private Reference")]
	[SerializeField] UI_DialogTutorialMission2	DialogTutorialMission;
	[SerializeField] UI_DialogTutorialMissionRewardItem	DialogTutorialMissionRewardItem;
	[SerializeField] UI_DialogTutorialMissionRewardLevel	DialogTutorialMissionRewardLevel;
	[SerializeField] UI_DialogTutorialSummary	DialogTutorialSummary;


	#region Reference

	/// <summary>
	/// Resolved through floorController.Current on every access.
	/// </summary>
	Button buttonMission
	{
		get { return floorController.Current.ButtonMission; }
	}

	/// <summary>
	/// Assigned only in Tutorial20. Tutorial21 dereferences it without a check.
	/// </summary>
	UI_DialogTutorialMission2 dialogTutorialMission;

	#endregion Reference

	void Start () {

		this.Initialize();

		// set state
		this.InitializeMissionBoard(true);
		this.InitializePresentRack();

		if (User.TutorialStep < 22)
			this.StartCoroutine(this.Tutorial20());
		else
			this.StartCoroutine(this.Tutorial22());

	}

	public IEnumerator Tutorial20()
	{
		this.SetGeneralButtonActive(true);

		this.message.gameObject.SetActive(true);

		yield return this.StartCoroutine(this.message.MessageProc("そうじの上に やること と書かれたボードがあります"));

		cursor.gameObject.SetActive(true);
		cursor.transform.position = buttonMission.transform.position;
		cursor.transform.SetPositionZ(0f);
		yield return new WaitForSeconds(1f);
		cursor.gameObject.SetActive(false);
		yield return this.StartCoroutine(this.message.MessageProc("さっそく 見てみましょう"));

		cursor.OnClick = () =>
		{
			AppUtil.EmulateButtonTweenAnime(this.buttonMission);
		};
		cursor.gameObject.SetActive(true);
		yield return StartCoroutine(cursor.WaitClick());
		cursor.OnClick = null;
		cursor.gameObject.SetActive (false);
		this.message.gameObject.SetActive(false);

		bool isOk1 = false;
		bool isOk2 = false;
		yield return new WaitForEndOfFrame();
		var dlg = SingletonMonoBehaviour<Core>.I.App.OpenDialog (DialogTutorialMission, true);
		// AddTo(dlg) ties the subscription to the dialog's GameObject, so it is disposed when the
		// dialog is destroyed.
		dlg.OpenedAsObservable().Subscribe (_ => 
			{
				isOk1 = true;
			}).AddTo (dlg);
		// Receiving the reward hides the dialog's cursor and releases the wait below.
		dlg.ReceiveAsObservable().Subscribe (_ =>
			{
				dlg.Cursor.gameObject.SetActive(false);
				isOk2 = true;
			}).AddTo (dlg);
		dialogTutorialMission = dlg;

		while (!isOk1)
		{
			yield return new WaitForEndOfFrame();
		}

		yield return new WaitForSeconds(1f);

		this.message.gameObject.SetActive(true);

		yield return this.StartCoroutine(this.message.MessageProc("ココには その日にやることが書いてあります"));
		yield return this.StartCoroutine(this.message.MessageProc("毎日3つのやることがあり すべて終わらせると ダイヤがもらえます"));
		yield return this.StartCoroutine(this.message.MessageProc("内容は その日によって ちがいます 毎日チェックしましょう"));
		yield return this.StartCoroutine(this.message.MessageProc("クリアしたやることが あるみたいですね"));
		yield return this.StartCoroutine(this.message.MessageProc("ごほうびを 受け取ってみましょう"));

		dlg.Cursor = cursor;
		SetGeneralButtonActive(false);

		while (!isOk2)
		{
			yield return new WaitForEndOfFrame();
		}

		SetGeneralButtonActive(true);


		// クリア記録を保存し、新しいやることを表示する．
		var mission = User.dailyMission.mission[User.dailyMission.index];
		// Applies the current mission's reward locally: category 1 adds coins, 2 adds dia and 3
		// adds keys, and any other value adds nothing. A positive rewardOpenLevel also raises the
		// level. The clear is then recorded and the next mission is selected.
		var missionData = Master.dailyMissions[mission.missionId];
		// ごほうび増加、レベルアップ
		switch (missionData.rewardCategory)
		{
		case 1:
			User.Coin += missionData.rewardNum;
			break;
		case 2:
			User.Dia += missionData.rewardNum;
			break;
		case 3:
			User.Key += missionData.rewardNum;
			break;
		}
		// レベルアップ
		if (missionData.rewardOpenLevel > 0)
		{
			Api.AddLevel(missionData.rewardOpenLevel);
		}
		// 報酬をもらった記録
		Api.AddMissionCleared(missionData.id);

		Api.NextMission();

		this.StartCoroutine(this.Tutorial21());
	}

	public IEnumerator Tutorial21()
	{
		bool isOk1 = false;
		bool isOk2 = false;
		bool isOk3 = false;
		bool isOk4 = false;
		yield return new WaitForEndOfFrame();
		// The reward dialogs open as children of the mission dialog kept from Tutorial20.
		var dlg = dialogTutorialMission.OpenDialog<UI_DialogTutorialMissionRewardItem>(DialogTutorialMissionRewardItem);
		dlg.Name = dialogTutorialMission.RewardName;
		dlg.CharaAttr = CharaAttr.None;
		dlg.SetNum (dialogTutorialMission.RewardItemCategory, dialogTutorialMission.RewardNum);
		// Chooses the thumbnail loader by reward category. Any category not listed leaves the
		// thumbnail unset.
		if (dialogTutorialMission.RewardItemCategory == RewardCategory.Toy)
		{
			dlg.CharaAttr = AppUtil.GetCharaAttr(Master.toys[dialogTutorialMission.rewardId]);
			ABCtrl.LoadToyThumb(dialogTutorialMission.rewardId, (s) =>
			{
				dlg.Thumb.sprite = s;
			});
		}
		else if (dialogTutorialMission.RewardItemCategory == RewardCategory.Snack)
		{
			ABCtrl.LoadSnackThumb(dialogTutorialMission.rewardId, (s) =>
			{
				dlg.Thumb.sprite = s;
			});
		}
		else if (dialogTutorialMission.RewardItemCategory == RewardCategory.Present)
		{
			ABCtrl.LoadPresentThumb(dialogTutorialMission.rewardId, (s) =>
			{
				dlg.Thumb.sprite = s;
			});
		}
		else if (dialogTutorialMission.RewardItemCategory == RewardCategory.Coin)
		{
			ABCtrl.LoadCommonCoinThumb((s) =>
			{
				dlg.Thumb.sprite = s;
			});
		}
		else if (dialogTutorialMission.RewardItemCategory == RewardCategory.Dia)
		{
			ABCtrl.LoadCommonDiaThumb((s) =>
			{
				dlg.Thumb.sprite = s;
			});
		}
		dlg.onOpened = () =>
		{
			isOk1 = true;
		};
		dlg.OnOk = () =>
		{
			isOk2 = true;
		};
		while (!isOk1)
		{
			yield return new WaitForEndOfFrame();
		}

		yield return this.StartCoroutine(this.message.MessageProc("ダイヤがもらえました"));

		dlg.Cursor = cursor;
		SetGeneralButtonActive(false);

		while (!isOk2)
		{
			yield return new WaitForEndOfFrame();
		}

		SetGeneralButtonActive(true);

		yield return this.StartCoroutine(this.message.MessageProc("おや…"));

		this.message.gameObject.SetActive(false);

		// Collects products whose openLevel equals User.Level exactly and that have not expired
		// now, one per line. Colour tags alternate by j, which counts only the products kept, so
		// with three matches the first and third share a colour. A category other than toy, snack
		// or present adds an empty coloured span.
		string tmpStr = string.Empty;
		var currentDate = DateTime.Now;
		var j = 0;
		for (int i = 0; i < Master.products.Count; i++) 
		{
			var prod = Master.products.GetByIndex(i);
			if (User.Level != prod.openLevel)
				continue;
			if (prod.IsExpired (currentDate))
				continue;
			if (tmpStr != string.Empty)
				tmpStr += "\n";
			if (j % 2 == 0) {
				tmpStr += "<color=#E50012>";
			} else {
				tmpStr += "<color=#FE5A5A>";
			}
			j++;
			var category = (ShopController.ShopCategory)prod.category;
			switch (category) {
			case ShopController.ShopCategory.Toy:
				tmpStr += Master.toys [prod.itemId].name;
				break;
			case ShopController.ShopCategory.Snack:
				tmpStr += Master.snacks [prod.itemId].name;
				break;
			case ShopController.ShopCategory.Present:
				tmpStr += Master.presents [prod.itemId].name;
				break;
			}
			tmpStr += "</color>";
		}
		yield return new WaitForEndOfFrame();

		var dlg2 = dialogTutorialMission.OpenDialog<UI_DialogTutorialMissionRewardLevel>(DialogTutorialMissionRewardLevel);
		dlg2.Product = tmpStr;
		dlg2.onOpened = () =>
		{
			isOk3 = true;
		};
		// OnShop may fire more than once. Only the first call re-enables the general buttons.
		dlg2.OnShop = () =>
		{
			if (!isOk4)
				SetGeneralButtonActive(true);
			isOk4 = true;
		};
		yield return new WaitForSeconds (0f);
		dlg2.Product += " ";

		while (!isOk3)
		{
			yield return new WaitForEndOfFrame();
		}
		// Waits two seconds after the dialog opens before the messages begin.
		yield return new WaitForSeconds (2f);


		this.message.gameObject.SetActive(true);

		yield return this.StartCoroutine(this.message.MessageProc("おみせで買える商品が ふえました！"));
		yield return this.StartCoroutine(this.message.MessageProc("よかったですね"));
		yield return this.StartCoroutine(this.message.MessageProc("おさらいを見たら おみせに いってみましょう"));

		dlg2.Cursor = cursor;
		SetGeneralButtonActive(false);

		while (!isOk4)
		{
			yield return new WaitForEndOfFrame();
		}

		this.message.gameObject.SetActive(false);

		this.StartCoroutine(this.Tutorial22());

	}

	/// <summary>
	/// Shows summary PopUp5 and enables its button two seconds after it opens. After OK it saves
	/// step 22, sends the event, reinitialises missions with index 0 and loads Tutorial7.
	/// </summary>
	public IEnumerator Tutorial22()
	{
		SetGeneralButtonActive(false);

		bool isOk1 = false;
		bool isOk2 = false;
		yield return new WaitForEndOfFrame();
		var dlg = SingletonMonoBehaviour<Core>.I.App.OpenDialog (DialogTutorialSummary, true);
		dlg.TutorialNo = TutorialBaseController.TutorialNo.PopUp5;
		dlg.onOpened = () =>
		{
			isOk1 = true;
		};
		dlg.onOk = () =>
		{
			dlg.Close();
			isOk2 = true;
		};
		while (!isOk1)
		{
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForSeconds(2f);
		dlg.Button = true;

		while (!isOk2)
		{
			yield return new WaitForEndOfFrame();
		}

		User.TutorialStep = 22;
		App.System.KPIManager.SendEvent(KPIManager.Tutorial.Tutorial6);
		Api.InitializeMission();
		// Resets the mission index after InitializeMission so the board starts from its first
		// mission.
		User.dailyMission.index = 0;
		SingletonMonoBehaviour<Core>.I.ChangeScene ("Tutorial7");
	}
}
