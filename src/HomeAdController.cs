/*
 * Decides once per scene start whether to show an interstitial ad. After five frames it waits for
 * the footer, then stops for score rooms, VIP owners or a pending review prompt. When
 * user.Tutorial and pref.Gacha are set, it shows an ad once the wait time has passed since the
 * last one, or from the second eligible start on. The first ad ever comes from nendInterstitial
 * and is recorded in PlayerPrefs. Later ads try both interstitials in a randomly chosen order.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using LSLibrary.AttributeLoader;
using Ad;
using Cymemex.Framework;
using UniRx.Diagnostics;

public class HomeAdController : AttributeLoaderBaseBehaviour
{
	[TagComponent("NendInterstitial")]
	NendInterstitial nendInterstitial;

	[TagComponent("AdmobInterstitial")]
	AdmobInterstitial admobInterstitial;

	/// <summary>
	/// Seconds, compared with the time since lastShow. A nonzero debugWaitTime replaces it.
	/// </summary>
	const float WAIT_TIME = 210;

	static UniRx.Diagnostics.Logger logger = new UniRx.Diagnostics.Logger("HomeAdController");

	const string SHOWN_INTERSTITIAL_KEY = "shown_interstitial";

	/// <summary>
	/// Static, so the counter and the last-show time persist across scene loads for the whole run.
	/// lastShow starts at class load.
	/// </summary>
	static int count = 0;
	static DateTime lastShow = DateTime.Now;

	public static float debugWaitTime = 0;

	void SetShown()
	{
		PlayerPrefs.SetInt(SHOWN_INTERSTITIAL_KEY, 1);
		PlayerPrefs.Save();
	}

	bool GetShown()
	{
		// Checks only that the key exists; the stored value is not read.
		return PlayerPrefs.HasKey(SHOWN_INTERSTITIAL_KEY);
	}

	IEnumerator Start()
	{
		logger.Log("５フレーム待つ");
		for (int i = 0; i < 5; i++)
		{
			yield return null;
		}
		logger.Log("フッター出現待ち");

		if (Core.I.App.userTemporary.scoreRoom) {
			yield break;
		}

		while(!Core.I.App.uiFooter.gameObject.activeSelf)
		{
			yield return null;
		}

		if(!Core.I.App.uiFooter.gameObject.activeSelf)
		{
			logger.Log("プレゼント配置中");
			yield break;
		}

		if(Core.I.App.iAPController.hasVip.Value)
		{
			logger.Log("Vipシステムを持っている");
			yield break;
		}

		// レビューを優先
		if (Review.IsCanShow) {
			logger.Log("レビュー優先");
			Review.Show();
			yield break;
		}

		var waitTime = debugWaitTime == 0 ? WAIT_TIME : debugWaitTime;

		if (Core.I.App.user.Tutorial)
		{
			if (count >= 0)
			{
				// After an ad is shown, count is -1 and no longer increments, so only elapsed time
				// can trigger later ads.
				count++;
			}

			if (Core.I.App.pref.Gacha)
			{
				var span = DateTime.Now - lastShow;

				if (span.TotalSeconds > waitTime || count >= 2)
				{
					if (GetShown())
					{
						IInterstitial[] list1 = new IInterstitial[2] { nendInterstitial, admobInterstitial };
						IInterstitial[] list2 = new IInterstitial[2] { admobInterstitial, nendInterstitial };

						// 一旦ランダム
						IInterstitial[] list = (UnityEngine.Random.Range(100, 0) <= 50) ? list2 : list1;

						// The first ready interstitial in the chosen order is shown. If neither is
						// ready, nothing is shown and lastShow keeps its old value.
						foreach(var v in list)
						{
							if (v.IsReady)
							{
								lastShow = DateTime.Now;
								logger.Log("インタースティシャルの表示");
								count = -1;
								v.Show();
								yield break;
							}
						}
						logger.Log("広告が準備できていない");
					}
					else
					{
						// はじめてのプレゼント直後
						if (nendInterstitial.IsReady)
						{
							lastShow = DateTime.Now;
							logger.Log("初回インタースティシャルの表示");
							count = -1;
							nendInterstitial.Show();
							// 表示フラグ
							SetShown();
							yield break;
						}
						logger.Log("広告が準備できていない");
					}
				}
				else
				{
					logger.Log("経過時間 " + (DateTime.Now - lastShow).TotalSeconds + "カウンタ " + count);
				}
			}
			else
			{
				logger.Log("はじめてのガチャに入っていない");
			}
		}
		else
		{
			logger.Log("チュートリアル中");
		}
	}
}
