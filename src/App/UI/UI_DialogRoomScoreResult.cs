/*
 * Shows a room's score result and lets the player share it. SetScore caches the score and writes
 * its totals into the text fields. The LINE and Twitter handlers hide the scoring animation, take
 * a room screenshot through homeController, and post a message built from the total score; on
 * success they call FinishSnsPost. FinishSnsPost restores the animation and, when this category
 * has not been posted yet, reports the post and opens the gift-arrival dialog, which chains to the
 * gift dialog. OnClose restores the header, footer and home music, destroys scoringAnimation and
 * calls OnOk.
 */
using Cymemex.Framework;
using Cymemex.Library;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace App.UI
{
	public class UI_DialogRoomScoreResult : UI_Dialog
	{
		[Header("Private Reference")]
		[SerializeField]
		private Text cuteScoreText;
		[SerializeField]
		private Text busyScoreText;
		[SerializeField]
		private Text beautyScoreText;
		[SerializeField]
		private Text totalScoreText;
		[SerializeField]
		private Text eventScoreText;
		[SerializeField]
		private UI_DialogGiftArrival DialogGiftArrival;
		[SerializeField]
		private UI_DialogGift DialogGift;
		/// <summary>
		/// Set by SetScore. The share handlers read totalScore from it, so SetScore must run before
		/// either share button is pressed.
		/// </summary>
		private RoomScoringController.Room score;
		/// <summary>
		/// Assigned by whoever opens the dialog; OnClose destroys it.
		/// </summary>
		public GameObject scoringAnimation
		{
			get;
			set;
		}
		/// <summary>
		/// Optional callback that OnClose invokes after Close.
		/// </summary>
		public Action OnOk
		{
			get;
			set;
		}
		/// <summary>
		/// Must be assigned before the share buttons or FinishSnsPost run, because they call it
		/// without a null check.
		/// </summary>
		public HomeController homeController
		{
			get;
			set;
		}
		private void Start()
		{
			base.gameObject.SetActive(false);
			this.GetComponent<UI_WindowCustomController>();
			base.gameObject.SetActive(true);
		}

		public void SetScore(RoomScoringController.Room roomScore)
		{
			this.score = roomScore;
			int totalAppeal = this.score.totalAppeal;
			int totalLiveliness = this.score.totalLiveliness;
			int totalOrderliness = this.score.totalOrderliness;
			int totalScore = this.score.totalScore;
			// The "#,###" format inserts group separators, so 12345 is shown as 12,345 followed by
			// the points suffix.
			this.cuteScoreText.text = totalAppeal.ToString("#,###") + "点";
			this.busyScoreText.text = totalLiveliness.ToString("#,###") + "点";
			this.beautyScoreText.text = totalOrderliness.ToString("#,###") + "点";
			this.totalScoreText.text = totalScore.ToString("#,###") + "点";
			//エベントスコアがある場合は設定してUIをアクティブに
			if (this.score.eventId >= 11)
			{
				int totalEventPoints = this.score.totalEventPoints;
				this.eventScoreText.gameObject.SetActive(true);
				// "N0" also groups digits and drops decimals, so 1500 is shown as 1,500.
				this.eventScoreText.text = totalEventPoints.ToString("N0") + "点";
			}
		}

		public void OnButtonLineClick()
		{
			Debug.Log("LINEボタンをクリック");
			// Hides the scoring animation so it is not in the screenshot. FinishSnsPost, which
			// runs after a successful post, turns it back on.
			this.homeController.ActivateScoringAnimation(false);
			homeController.GetRoomScreenShot(path => 
			{
				string filema = path;
				App.Entity.Sns sns = AppUtil.GetSns(AppMain.SnsCategory.RankingTwitter);
				// sns.message is a format string whose first placeholder receives the total score.
				string msg = string.Format(sns.message, score.totalScore);

				Core.I.App.api.PostSnsLine(msg, filema, delegate (int errCode, string errMsg)
				{
					// Any nonzero code is a failure. Code 102 shows the returned message in red
					// and closes the dialog on OK; other codes show only the generic failure text.
					if (errCode != 0)
					{
						if (errCode == 102)
						{
							Core.I.App.dialogManager.OpenOkDialog("投稿に失敗しました\n<color=#ff0000ff>" + errMsg + "</color>", delegate (UI_Dialog uidlg)
							{
								uidlg.Close();
							});
						}
						else
						{
							Core.I.App.dialogManager.OpenOkDialog("投稿に失敗しました", null);
						}
					}
					else
					{
						this.FinishSnsPost(AppMain.SnsCategory.Line);
					}
				});
			});
		}

		public void OnButtonTwitterClick()
		{
			Debug.Log("Twitterボタンをクリック");
			this.homeController.ActivateScoringAnimation(false);
			App.Entity.Sns sns = AppUtil.GetSns(AppMain.SnsCategory.RankingTwitter);
			// The message is built before the screenshot is requested, and the callback captures
			// it.
			string msg = string.Format(sns.message, score.totalScore);
			homeController.GetRoomScreenShot(path => {
				Core.I.App.api.PostSnsTwitter(msg, path, delegate (int errCode, string errMsg)
				{
					if (errCode != 0)
					{
						if (errCode == 102)
						{
							Core.I.App.dialogManager.OpenOkDialog("投稿に失敗しました\n<color=#ff0000ff>" + errMsg + "</color>", delegate (UI_Dialog uidlg)
							{
								uidlg.Close();
							});
						}
						else
						{
							Core.I.App.dialogManager.OpenOkDialog("投稿に失敗しました", null);
						}
					}
					else
					{
						this.FinishSnsPost(AppMain.SnsCategory.Twitter);
					}
				});
			});
		}

		/// <summary>
		/// Runs only after a successful post. If IsSnsPosted reports no post for this category, the
		/// post is reported through the API. When that report succeeds, the gift-arrival dialog
		/// opens, and its OnGift opens the gift dialog. If the category was already posted, it only
		/// logs.
		/// </summary>
		public void FinishSnsPost(AppMain.SnsCategory category)
		{
			this.homeController.ActivateScoringAnimation(true);
			if (!AppUtil.IsSnsPosted(category))
			{
				Debug.Log("今日はSNS未投稿");
				Core.I.App.api.FinishSnsPost(category, delegate (bool isSuccess)
				{
					if (!isSuccess)
					{
						// A failed report opens no dialog.
						return;
					}
					UI_DialogGiftArrival ui_DialogGiftArrival = base.OpenDialog<UI_DialogGiftArrival>(DialogGiftArrival);
					ui_DialogGiftArrival.OnGift = delegate ()
					{
						base.OpenDialog<UI_DialogGift>(DialogGift);
					};
				});
			}
			else
			{
				Debug.Log("今日はSNS投稿済み");
			}
		}

		public void OnClose()
		{
			Core.I.App.ShowHeader(true);
			Core.I.App.ShowFooter(true);
			//カメラ上のスコアUIを削除
			UnityEngine.GameObject.Destroy(this.scoringAnimation);
			Core.I.App.PlayBgm(AppMain.Bgm.Home, true);
			// OnOk is invoked after Close, and only if it was assigned.
			this.Close();
			if (null != this.OnOk)
			{
				this.OnOk();
			}
		}
	}
}
