using System;
using UniRx;

namespace Ad
{
    /// <summary>
    /// A full-screen ad of any network, as the home and cleaning screens use them: show the first
    /// ready one and wait until it fails or is closed.
    /// </summary>
    public interface IInterstitial
    {
        bool IsReady { get; }
        void Show();
        IObservable<Unit> FailedAsObservable();
        IObservable<Unit> CloseAsObservable();
    }
}
