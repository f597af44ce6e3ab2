// Stand-in for the social-sharing plugin (SWorker.SocialWorker): nothing is posted anywhere; a post
// is logged and reported as sent, at the end of the frame, as the share sheet's answer would be.
using System;
using UnityEngine;

namespace SWorker
{
    public enum SocialWorkerResult { Success, NotAvailable, Error }

    public static class SocialWorker
    {
        public static void PostTwitter(string message, string imagePath, Action<SocialWorkerResult> onResult) { Post("Twitter", message, imagePath, onResult); }
        public static void PostLine(string message, string imagePath, Action<SocialWorkerResult> onResult) { Post("LINE", message, imagePath, onResult); }
        public static void LogoutTwitter() { }

        static void Post(string where, string message, string imagePath, Action<SocialWorkerResult> onResult)
        {
            Debug.Log("SocialWorker: " + where + " post (not sent): " + message + " " + imagePath);
            EngineLoop.EndOfFrame.Enqueue(() => onResult?.Invoke(SocialWorkerResult.Success));
        }
    }
}
