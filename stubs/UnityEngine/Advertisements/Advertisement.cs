// Stand-in for the engine's video-ad service (UnityEngine.Advertisements): after Initialize an ad is
// ready, and showing one reports it watched to the end (ShowResult.Finished) at the end of the
// frame, so the reward path runs. Before Initialize, Show reports Failed.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
        public string gamerSid { get; set; }
    }

    public static class Advertisement
    {
        public static bool isSupported { get { return true; } }
        public static bool isInitialized { get; private set; }
        public static bool isShowing { get; private set; }
        public static bool testMode { get; private set; }
        public static void Initialize(string gameId, bool testMode) { isInitialized = true; Advertisement.testMode = testMode; }
        public static bool IsReady() { return isInitialized && !isShowing; }
        public static bool IsReady(string placementId) { return IsReady(); }
        public static void Show() { Show(null, null); }
        public static void Show(string placementId) { Show(placementId, null); }
        public static void Show(string placementId, ShowOptions showOptions)
        {
            var result = IsReady() ? ShowResult.Finished : ShowResult.Failed;
            if (result == ShowResult.Finished) isShowing = true;
            EngineLoop.EndOfFrame.Enqueue(() =>
            {
                if (result == ShowResult.Finished) isShowing = false;
                showOptions?.resultCallback?.Invoke(result);
            });
        }
    }
}
