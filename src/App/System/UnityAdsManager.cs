/*
 * Plays Unity Ads videos. Initialize passes the game ID and isTestMode only on supported
 * platforms. CanPlay requires both support and readiness. Play mutes BGM and SE and shows the
 * default placement. Its result callback restores the mute state and then runs the callback that
 * matches the result.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System;
using Cymemex.Framework;

namespace App.System
{
	/// <summary>
	/// 広告動画対応。再生完了後に報酬処理系を書くなど
	/// </summary>
	public class UnityAdsManager : MonoBehaviour
	{
		/// <summary>
		/// 開発中に広告のテスト機能を使用したい場合にtrueにしておく
		/// 本番upはさすがにfalseにしましょうね
		/// テスト動画には料金発生しないそうです
		/// </summary>
		public static bool isTestMode = false;

		const string _unityAdsAndroidID = "YOUR_UNITY_ADS_GAME_ID"; //androidのみ


		// 動画再生処理の初期化を行う
		public static void Initialize() {
			// サポートされているか
			if (Advertisement.isSupported) {
				// 初期化処理
				Advertisement.Initialize(_unityAdsAndroidID, isTestMode);
			} else {
				Debug.Log("プラットフォームがUnityAdsに対応していません");
			}
		}


		// 再生可能かチェック
		public static bool CanPlay() {
			return (Advertisement.isSupported && Advertisement.IsReady());
		}


		// 動画プレイ
		public static void Play(Action OnFinished = null, Action OnFailed = null, Action OnSkipped = null) {
			Core.I.Bgm.Mute (true);
			Core.I.Se.Mute (true);
			ShowOptions options = new ShowOptions();
			options.resultCallback = result => {
				// Mute is restored from the saved Bgm and Se preferences rather than from the
				// state before playback. A sound the user turned off therefore stays muted.
				Core.I.Bgm.Mute (!Core.I.App.pref.Bgm);
				Core.I.Se.Mute (!Core.I.App.pref.Se);
				if (result == ShowResult.Finished && OnFinished != null) { // Success
					OnFinished();
				} else if (result == ShowResult.Failed && OnFailed != null) { // Failed
					OnFailed();
				} else if (result == ShowResult.Skipped && OnSkipped != null) { // Cancel
					OnSkipped();
				}
			};
			Advertisement.Show(null, options);
		}
	}
}
