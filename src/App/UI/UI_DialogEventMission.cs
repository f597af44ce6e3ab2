/*
 * Shows one event mission row: Initialize finds the master event mission matching a type and level
 * whose open window contains the current time, then picks background, gauge and button to show
 * whether the reward can be claimed. Pressing the get button sends a clear request; on success
 * ReceiveMissionReward opens a reward dialog, saves the user and raises the receive-reward stream,
 * and Initialize runs again for the next level. The row destroys itself when no matching mission
 * is open. Each incomplete mission adds one to the parent dialog's eventMissionsRemaining counter.
 */
namespace App.UI
{
	
	using global::System.Collections;
	using global::System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	using Cymemex.Framework;
	using Cymemex.Library;
	using App.Entity;
	using static AppMain;
	using LSLibrary.AttributeLoader;
	using global::System;
	using Cymemex.Framework.UI;
	using UniRx;


	public class UI_DialogEventMission : MonoBehaviour
    {
		private UniRx.Diagnostics.Logger logger = new UniRx.Diagnostics.Logger("UI_DialogMissionEvent");

		/// <summary>
		/// Filled by AttributeLoader in Awake, as are the child and parent component fields below.
		/// </summary>
		[ResourcesObject("Prefabs/UI_DialogMissionRewardItem")]
		private UI_DialogMissionRewardItem DialogMissionRewardItem;

		[ChildComponent("Bgs/Blue", false)]
		private GameObject blueBg;
		[ChildComponent("Bgs/Yellow", false)]
		private GameObject yellowBg;
		[ChildComponent("Bgs/Gray", false)]
		private GameObject grayBg;
		[ChildComponent("Bgs/Pink", false)]
		private GameObject pinkBg;

		[ChildComponent("Bgs/Text", false)]
		private Text titleText;

		[ChildComponent("Gauge/Base", false)]
		private Image baseGauge;
		[ChildComponent("Gauge/Orange", false)]
		private Image orangeGauge;
		[ChildComponent("Gauge/Pink", false)]
		private Image pinkGauge;
		[ChildComponent("Gauge/Text", false)]
		private Text progressText;

		[ChildComponent("Tori", false)]
		private GameObject tori;

		[ChildComponent("Buttons/Get", false)]
		private GameObject getButton;
		[ChildComponent("Buttons/Already", false)]
		private GameObject alreadyGetButton;

		[ChildComponent("TimeRemaining", false)]
		private Text remainingCount;

		[ChildComponent(false)]
		private UI_DialogMissionThumb thumb;
		public UI_DialogMissionThumb Thumb { get { return thumb; } }

		[ParentComponent(false)]
		private UI_Dialog dialog;

		/// <summary>
		/// Supplies the score used for progress and holds the shared count of unfinished event
		/// missions.
		/// </summary>
		[SerializeField] private UI_DialogMission2 dialogMission;

		private int missionType;
		private int missionIndex;
		private int missionProgression;
		private int missionLevel;
		private int eventId;

		private App.System.User.MissionItem userMission;
		private EventMission masterMission;

		private Subject<Unit> receiveReward;
		private Subject<Unit> showNewShopItem;

		private void Awake()
		{
			AttributeLoader.Load(this, false);
		}

		private void Start()
		{
			getButton.GetComponent<Button>().OnClickAsObservable()
				.Subscribe(_ =>
				{
					// Disabled for the length of the request so repeated taps cannot send a second
					// clear; it is re-enabled whether or not the request succeeds.
					getButton.GetComponent<Button>().interactable = false;

					SingletonMonoBehaviour<Core>.I.App.api.ClearMission(masterMission.id, masterMission.type, masterMission.level, eventId, (bool result) =>
					{
						if (result)
						{
							ReceiveMissionReward();

							// After a success the row re-initializes for the next level with
							// updated set, which either shows that level or destroys the row if
							// none is open.
							Initialize(missionType, 0, missionLevel + 1, true);
						}

						getButton.GetComponent<Button>().interactable = true;
					});
				}).AddTo(this);
		}

		// Initializes the mission UI with the type and level
		public void Initialize(int missionIndex, int progression, int missionLevel, bool updated = false)
		{
			// The first parameter carries the mission type, stored in missionType; the
			// missionIndex field is reused for the id of the found mission.
			Debug.Log("event mission type: " + missionIndex);
			Debug.Log("event mission level: " + missionLevel);
			this.missionLevel = missionLevel;

			// Find the mission that's going to be displayed using the index
			this.missionIndex = 0;
			missionType = missionIndex;

			foreach (EventMission mission in SingletonMonoBehaviour<Core>.I.App.master.eventMission)
			{
				if (mission.type == missionType && mission.level == missionLevel)
				{
					// Dates are parsed with DateTime.Parse and compared against local time, with
					// both bounds inclusive.
					DateTime start = DateTime.Parse(mission.openDate);
					DateTime end = DateTime.Parse(mission.endDate);
					DateTime now = DateTime.Now;

					if (now >= start && now <= end)
					{
						Debug.Log("levelcheck: type " + mission.type);
						Debug.Log("levelcheck: level " + mission.level);
						TimeSpan remaining = end.Subtract(now);
						// A full day or more shows whole days; below that it shows whole hours
						// with a floor of one, so 2 days 5 hours shows 2 days and 40 minutes shows
						// 1 hour.
						if (remaining.Days >= 1)
						{
							remainingCount.text = String.Format("{0}日", remaining.Days);
						}
						else
						{
							remainingCount.text = String.Format("{0}時間", Mathf.Max(remaining.Hours, 1));
						}

						// The id of the first open match is kept; 0 stays the not-found marker
						// checked below.
						this.missionIndex = mission.id;

						eventId = mission.eventId;
						// This found the mission we're looking for.
						break;
					}
				}
			}
			// Couldn't find a mission that matches this type and level so it doesn't get to showup.
			if (this.missionIndex == 0)
			{
				Destroy(gameObject);
				return;
			}

			// Get the progression of the mission type to see how far along it is.
			missionProgression = GetMissionProgress(missionType);
			// Set the UI stuff according to the progression.
			masterMission = SingletonMonoBehaviour<Core>.I.App.master.eventMission[this.missionIndex];
			// Progress at or above the target num means the reward is claimable: yellow
			// background, no gauge, get button shown.
			if (missionProgression >= masterMission.num)
			{
				// Mission is done, reward can be received. Mission gets to show a yellow bg.
				EnableBg(yellowBg);
				EnableGauge(null);
				EnableButton(getButton);
			}
			else
			{
				// Mission is not done yet.
				EnableBg(blueBg);
				EnableGauge(orangeGauge);
				// Only incomplete missions add to the counter; the board is refreshed here only
				// when updated is set, which happens after a claim.
				dialogMission.eventMissionsRemaining++;
				if (updated)
				{
					dialogMission.SetMissionsLeftBoard(dialogMission.eventMissionsRemaining);
				}
				EnableButton(null);
				// Example: 3 points toward a target of 10 fills the gauge to 0.3 and reads 3/10.
				SetProgress(missionProgression, masterMission.num);
			}

			// Sets the mission title.
			SetTitle();
			thumb.Initialize(masterMission);
		}

		private void SetTitle()
		{
			// A desc containing a brace is treated as a format string with num as argument {0}, so
			// a desc with {0} and num 50 shows 50 in its place.
			if (masterMission.desc.Contains("{"))
			{
				titleText.text = string.Format(masterMission.desc, masterMission.num);
			}
			else
			{
				titleText.text = masterMission.desc;
			}
		}

		/// <summary>
		/// Enable / disable handling functions
		/// </summary>

		// En/Disables the background according to the param
		private void EnableBg(GameObject enable)
		{
			// Only the background equal to the argument is shown; null hides all four.
			blueBg.SetActive(blueBg == enable);
			yellowBg.SetActive(yellowBg == enable);
			grayBg.SetActive(grayBg == enable);
			pinkBg.SetActive(pinkBg == enable);
		}

		// En/Disables the gauge according to the param
		private void EnableGauge(Image enable)
		{
			// Null hides the base bar, both fills, the progress text and tori together.
			baseGauge.gameObject.SetActive(enable != null);
			orangeGauge.gameObject.SetActive(orangeGauge == enable);
			pinkGauge.gameObject.SetActive(pinkGauge == enable);
			progressText.gameObject.SetActive(enable != null);
			tori.SetActive(enable != null);
		}

		// Sets the amount of progress on the progress bar.
		private void SetProgress(int current, int max)
		{
			// Progress is cast before dividing so the fill is fractional rather than truncated to
			// 0.
			orangeGauge.fillAmount = (float)current / max;
			pinkGauge.fillAmount = (float)current / max;
			progressText.text = String.Format("{0}/{1}", current, max);
		}

		// En/Disables the active button
		private void EnableButton(GameObject enable)
		{
			// Null hides both buttons, which is the in-progress look.
			getButton.SetActive(getButton == enable);
			alreadyGetButton.SetActive(alreadyGetButton == enable);
		}

		// Handles receiving the mission reward.
		private void ReceiveMissionReward()
		{
			logger.Log("ミッション報酬アイテム");
			logger.LogFormat("ミッション報酬アイテム {0} {1}", thumb.RewardName, thumb.RewardNum);

			// The parent dialog is looked up again here so the reward dialog opens from it.
			dialog = this.gameObject.GetComponentInParent<UI_Dialog>();
			UI_DialogMissionRewardItem dlg = dialog.OpenDialog(DialogMissionRewardItem);
			dlg.Name = thumb.RewardName;
			// Only toy rewards replace None with the toy's own attribute.
			dlg.CharaAttr = CharaAttr.None;
			dlg.SetNum(thumb.RewardCategory, thumb.RewardNum);

			var id = masterMission.rewardId;

			// Thumbnails load asynchronously per category; any other category leaves the dialog
			// without a thumbnail.
			switch (thumb.RewardCategory)
			{
				case RewardCategory.Toy:
					dlg.CharaAttr = AppUtil.GetCharaAttr(SingletonMonoBehaviour<Core>.I.App.master.toys[id]);
					SingletonMonoBehaviour<Core>.I.App.assetBundleController.LoadToyThumb(id, (Sprite s) =>
					{
						dlg.Thumb.sprite = s;
					});
					break;
				case RewardCategory.Snack:
					SingletonMonoBehaviour<Core>.I.App.assetBundleController.LoadSnackThumb(id, (Sprite s) =>
					{
						dlg.Thumb.sprite = s;
					});
					break;
				case RewardCategory.Present:
					SingletonMonoBehaviour<Core>.I.App.assetBundleController.LoadPresentThumb(id, (Sprite s) =>
					{
						dlg.Thumb.sprite = s;
					});
					break;
				case RewardCategory.Key:
					SingletonMonoBehaviour<Core>.I.App.assetBundleController.LoadCommonKeyThumb((Sprite s) =>
					{
						dlg.Thumb.sprite = s;
					});
					break;
				case RewardCategory.Coin:
					SingletonMonoBehaviour<Core>.I.App.assetBundleController.LoadCommonCoinThumb((Sprite s) =>
					{
						dlg.Thumb.sprite = s;
					});
					break;
				case RewardCategory.Dia:
					SingletonMonoBehaviour<Core>.I.App.assetBundleController.LoadCommonDiaThumb((Sprite s) =>
					{
						dlg.Thumb.sprite = s;
					});
					break;
			}

			// User data is saved before the row switches to the claimed look; the Initialize call
			// that follows a claim then redraws or destroys the row.
			SingletonMonoBehaviour<Core>.I.App.user.Save();
			EnableBg(grayBg);
			EnableButton(alreadyGetButton);
			OnReceiveReward();
		}

		/// <summary>
		/// On tutorial, make the mission insta-complete.
		/// </summary>
		public void TutorialClear()
		{
			// Sets progress to the target only when the user's Tutorial flag is false.
			if (!SingletonMonoBehaviour<Core>.I.App.user.Tutorial)
			{
				missionProgression = masterMission.num;
			}
		}

		private void OnShowNewShopItem()
		{
			if (showNewShopItem != null)
			{
				showNewShopItem.OnNext(Unit.Default);
			}
		}

		private void OnReceiveReward()
		{
			// Emits only if a caller has already asked for the stream, since the subject is
			// created lazily.
			if (receiveReward != null)
			{
				receiveReward.OnNext(Unit.Default);
			}
		}

		public IObservable<Unit> ShowNewShopItemAsObservable()
		{
			// Creates the subject on first request and returns the same one afterwards.
			return showNewShopItem ?? (showNewShopItem = new Subject<Unit>());
		}

		public IObservable<Unit> ReceiveRewardAsObservable()
		{
			return receiveReward ?? (receiveReward = new Subject<Unit>());
		}

		private int GetMissionProgress(int missionType)
		{
			switch (missionType)
			{
				case 1:
					return dialogMission.RoomHighscore.eventPoint;
			}
			return 0;
		}
	}

}
