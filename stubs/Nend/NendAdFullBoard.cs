// Stand-in for the nend ad SDK's full-board ad (NendUnityPlugin.AD.FullBoard.NendAdFullBoard):
// a load succeeds at the end of the frame (it never fails: AdFailedToLoad and AdClicked stay
// silent); a shown ad reports shown, then dismissed by the user.
using System;
using UnityEngine;

namespace NendUnityPlugin.AD.FullBoard
{
    public class NendAdFullBoard
    {
        public enum FullBoardAdErrorType { FailedAdRequest, FailedDownloadImage, InvalidAdSpaces }

        public event Action<NendAdFullBoard> AdLoaded;
        public event Action<NendAdFullBoard> AdShown;
        public event Action<NendAdFullBoard> AdClicked;
        public event Action<NendAdFullBoard> AdDismissed;
        public event Action<NendAdFullBoard, FullBoardAdErrorType> AdFailedToLoad;

        bool loaded, disposed;

        public static NendAdFullBoard NewFullBoardAd(string spotId, string apiKey) { return new NendAdFullBoard(); }

        public void Load()
        {
            EngineLoop.EndOfFrame.Enqueue(() =>
            {
                if (disposed) return;
                loaded = true;
                AdLoaded?.Invoke(this);
            });
        }

        public void Show()
        {
            if (disposed || !loaded) return;
            loaded = false;
            AdShown?.Invoke(this);
            EngineLoop.EndOfFrame.Enqueue(() => AdDismissed?.Invoke(this));
        }

        public void Dispose() { disposed = true; loaded = false; }
    }
}
