/*
 * Plays a rewarded video through the first of four ad networks that can start, trying them in the
 * order listed by DataStore.videoOrder. Initialize must run before the other methods: it finds the
 * two video components and the DataStore in the scene and starts the two static managers. Show
 * wraps each network in a function that returns true once playback has begun and its completion is
 * hooked, and stops at the first true. The caller's success or failure action runs later from that
 * network's callback, or right away when no network could start.
 */
using System.Collections.Generic;
using App.UI;
using UniRx;
using UniRx.Diagnostics;
using UnityEngine;
using Logger = UniRx.Diagnostics.Logger;


namespace App.System
{
    /// <summary>
    /// 動画リワード広告管理マネージャー
    /// </summary>
    public class VideoAdManager : MonoBehaviour
    {
        /// <summary>
        /// Found by FindObjectOfType in Initialize, so these are null if no such component exists
        /// in the scene at that time.
        /// </summary>
        ApplovinVideo applovin;
        MaioVideo maio;

        DataStore dataStore;

        static Logger logger = new Logger("VideoAdManager");

        public void Initialize()
        {
            dataStore = FindObjectOfType<DataStore>();
            applovin = FindObjectOfType<ApplovinVideo>();
            maio = FindObjectOfType<MaioVideo>();

            AdColonyManager.Initialize();

            UnityAdsManager.isTestMode = true;
            UnityAdsManager.isTestMode = false;
            UnityAdsManager.Initialize();
        }

        //動画出せるか
        public bool IsAvalilable()
        {
            // True if any of the four networks is ready; videoOrder is not consulted here.
            return
                applovin.IsValid ||
                maio.IsValid ||
                AdColonyManager.IsAvalilable ||
                UnityAdsManager.CanPlay();
        }

        public void Show(global::System.Action OnFinished = null, global::System.Action OnFailed = null)
        {
            // Missing callbacks get defaults so the code below can invoke them without null
            // checks. The default failure opens an OK dialog saying the reward could not be
            // obtained.
            if (OnFinished == null)
                OnFinished = () => logger.Log($"OnFinished Set Dummy");

            if (OnFailed == null)
                OnFailed = () => SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.dialogManager.OpenOkDialog("報酬は獲得出来ませんでした", null );

            global::System.Func<bool> maifunc = () =>
            {
                if (maio.IsValid)
                {
                    logger.Log($"Maio");
                    maio.Play();

                    // The variable is declared before Subscribe so the handler can dispose its own
                    // subscription, making the result handler run at most once per Play.
                    global::System.IDisposable hoge = null;
                    hoge = maio.FinishedAsObservable().Subscribe( (bool success) =>
                    {
                        logger.Log($"Maio FinishedAsObservable {success}");
                        hoge.Dispose();
                        if (success) OnFinished();
                        else         OnFailed();
                    });
                    return true;
                }
                return false;
            };

            global::System.Func<bool> aplfunc = () =>
            {
                if (applovin.IsValid)
                {
                    logger.Log($"Applovin");
                    applovin.Play();

                    global::System.IDisposable hoge = null;
                    hoge = applovin.FinishedAsObservable().Subscribe( (bool success) =>
                    {
                        logger.Log($"Applovin FinishedAsObservable {success}");
                        hoge.Dispose();

                        if (success) OnFinished();
                        else         OnFailed();
                    });
                    return true;
                }
                return false;
            };

            global::System.Func<bool> adcolFunc = () =>
            {
                if (AdColonyManager.IsAvalilable)
                {
                    logger.Log($"AdColony");

                    AdColonyManager.ShowAd(false, false);

                    // Assigning the static callback replaces any earlier one, so only the most
                    // recent Show call's actions receive the AdColony result.
                    AdColonyManager.CallbackV4VCResult = (success, name, amount) =>
                    {
                        logger.Log($"AdColony FinishedAsObservable {success}");

                        if (success) OnFinished();
                        else         OnFailed();
                    };
                    return true;
                }
                return false;
            };

            global::System.Func<bool> unityAdsFunc = () =>
            {
                if (UnityAdsManager.CanPlay())
                {
                    logger.Log($"UnityAds");
                    // OnFailed is passed for both of the last two handler parameters.
                    UnityAdsManager.Play(OnFinished, OnFailed, OnFailed);
                    return true;
                }
                return false;
            };

            // Keys must match the strings in videoOrder; a name not in this map makes the indexer
            // below throw KeyNotFoundException.
            var map = new Dictionary<string, global::System.Func<bool>>(){
                {"maio",      maifunc},
                {"applovin",  aplfunc},
                {"adcolony",  adcolFunc},
                {"unityads",  unityAdsFunc}
            };

            // Example: with videoOrder ["applovin", "maio"] and only maio ready, aplfunc returns
            // false, maifunc starts maio and Show returns.
            foreach (var adName in dataStore.videoOrder)
            {

                if (map[adName]())
                {
                    return;
                }
            }
            // Reached only when every listed network returned false, including when videoOrder is
            // empty.
            OnFailed();
        }
    }
}
