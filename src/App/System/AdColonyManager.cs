/*
 * Wraps AdColony rewarded video through static members. Initialize registers two handlers and
 * configures the SDK with one zone. ShowAd mutes BGM and SE and starts a video, with or without a
 * pre-popup. OnV4VCResult stores the reward in the shared static field, and OnVideoFinished
 * restores sound from user prefs and passes that stored reward to CallbackV4VCResult. ShowAd
 * resets the reward, so a finished video with no result reported gives the callback false, an
 * empty name and 0.
 */
using UnityEngine;
using UnityEngine.UI;

using Cymemex.Framework;

namespace App.System
{
    public class AdColonyManager : MonoBehaviour
    {
        /// <summary>
        /// Receives success, reward name and amount after each finished video, not at the moment
        /// the result arrives.
        /// </summary>
        public static global::System.Action<bool, string, int> CallbackV4VCResult{ get; set; }

        const string AppVer = "1.0";
        const string AppId = "YOUR_ADCOLONY_APP_ID";
        const string ZoneId = "YOUR_ADCOLONY_ZONE_ID";
        /// <summary>
        /// Shared between ShowAd, which resets it, OnV4VCResult, which fills it, and
        /// OnVideoFinished, which reads it.
        /// </summary>
        static AdReward reward;

        struct AdReward
        {
            public AdReward(bool success, string name, int amount)
            {
                this.success = success;
                this.name = name;
                this.amount = amount;
            }
            public bool success { get; set; }
            public string name { get; set; }
            public int amount { get; set; }
        }

        public static bool IsAvalilable
        {
            get
            {
                return AdColony.IsV4VCAvailable(ZoneId);
            }
        }

        /// <summary>
        /// Cached so that repeated calls to Initialize reuse the same delegate instances instead of
        /// creating new ones.
        /// </summary>
        static AdColony.VideoFinishedDelegate videoFinishedCallback;
        static AdColony.V4VCResultDelegate V4VCResultCallback;

        public static void Initialize()
        {
            // コールバック登録
            if (videoFinishedCallback == null)
            {
                videoFinishedCallback = new AdColony.VideoFinishedDelegate(OnVideoFinished);
            }
            // This is an assignment, not +=, so any handler previously set on
            // AdColony.OnVideoFinished is replaced.
            AdColony.OnVideoFinished = videoFinishedCallback;

            if (V4VCResultCallback == null)
            {
                V4VCResultCallback = new AdColony.V4VCResultDelegate(OnV4VCResult);
            }
            AdColony.OnV4VCResult = V4VCResultCallback;

            // AdColony 初期化
            AdColony.Configure(AppVer, AppId, new string[] { ZoneId });
        }

        public static void ShowAd(bool prePopup, bool postPopup)
        {
            // When no video is available, nothing is muted and only a log is written, so
            // CallbackV4VCResult is not invoked for this call.
            if (IsAvalilable == true)
            {
                // BGM,SE 強制再生停止
                Cymemex.Framework.Core.I.Bgm.Mute(true);
                Cymemex.Framework.Core.I.Se.Mute(true);
                // Clears any reward left from an earlier video, so a stale result can't reach the
                // callback.
                reward = new AdReward(false, string.Empty, 0);

                if (prePopup == true)
                {
                    // 広告再生前のポップアップ有り
                    AdColony.OfferV4VC(postPopup, ZoneId);
                }
                else
                {
                    // 広告再生前のポップアップ無し
                    AdColony.ShowV4VC(postPopup, ZoneId);
                }
            }
            else
            {
                Debug.Log("広告再生失敗");
            }
        }

        // 広告再生毎の結果
        static void OnV4VCResult(bool success, string name, int amount)
        {
            reward = new AdReward(success, name, amount);
            if (success == true)
            {
                Debug.Log("動画再生成功");
                Debug.Log("報酬名 = " + name + " , 報酬数 = " + amount);
            }
            else
            {
                Debug.Log("動画再生失敗");
            }
        }

        // 動画終了後のコールバック
        static void OnVideoFinished(bool adShown)
        {
            Debug.Log("ビデオ終了");

            // Sound is restored from the saved preferences, not from the state before ShowAd: a
            // pref of true gives Mute(false).
            Cymemex.Framework.Core.I.Bgm.Mute(!Cymemex.Framework.Core.I.App.pref.Bgm);
            Cymemex.Framework.Core.I.Se.Mute(!Cymemex.Framework.Core.I.App.pref.Se);
            // Reports whatever OnV4VCResult stored after the last ShowAd, or the reset values if
            // it did not run.
            CallbackV4VCResult?.Invoke(reward.success, reward.name, reward.amount);
            
        }
    }
}
