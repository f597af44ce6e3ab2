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
    }

    public static class Advertisement
    {
        public static bool isSupported { get { return true; } }
        public static bool isInitialized { get; private set; }
        public static void Initialize(string gameId, bool testMode) { isInitialized = true; }
        public static bool IsReady() { return isInitialized; }
        public static void Show(string placementId, ShowOptions showOptions)
        {
            var result = IsReady() ? ShowResult.Finished : ShowResult.Failed;
            EngineLoop.EndOfFrame.Enqueue(() => showOptions?.resultCallback?.Invoke(result));
        }
    }
}
