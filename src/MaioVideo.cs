/*
 * Wraps the Maio video ad SDK behind IVideo. Start registers SDK callbacks, re-dispatches each
 * onto the main thread through Observable.Return and SubscribeOnMainThread, then sets test mode
 * and starts the SDK. Play shows an ad only when the SDK reports one ready. Starting an ad mutes
 * BGM and SE, and closing it restores them from preferences and emits true, while a failure emits
 * false. Results reach callers only after FinishedAsObservable has created the subject; earlier
 * ones are not emitted.
 */
using UniRx;
using System;
using UnityEngine;
using Cymemex.Framework;
using UniRx.Diagnostics;

public class MaioVideo : MonoBehaviour, IVideo
{
    [SerializeField]
    bool isTest = false;

    static UniRx.Diagnostics.Logger logger = new UniRx.Diagnostics.Logger("MaioVideo");

    private string MediaId
    {
        get { return "YOUR_MAIO_MEDIA_ID"; }
    }

    public bool IsValid
    {
        get { return Maio.CanShow(); }
    }

    void Start()
    {
        // In the editor no callbacks are registered and the SDK is never started.
        if (Application.isEditor)
        {
            return;
        }

        // One SerialDisposable per event means a repeated event disposes the previous dispatch
        // before replacing it, and AddTo ties all four to this component's lifetime.
        var initializedDisposable = new SerialDisposable();
        var startAdDisposable = new SerialDisposable();
        var closedAdDisposable = new SerialDisposable();
        var failedAdDisposable = new SerialDisposable();

        initializedDisposable.AddTo(this);
        startAdDisposable.AddTo(this);
        closedAdDisposable.AddTo(this);
        failedAdDisposable.AddTo(this);

        Maio.OnInitialized += () =>
        {
            initializedDisposable.Disposable =
                Observable.Return(1)
                .SubscribeOnMainThread()
                .Subscribe(_ => logger.Log("Initialized"));
        };
        Maio.OnStartAd += (zoneId) =>
        {
            startAdDisposable.Disposable =
                Observable.Return(1)
                .SubscribeOnMainThread()
                .Subscribe(_ => 
                {
                    logger.Log("OnStartAd " + zoneId); ;
                    Core.I.Bgm.Mute(true);
                    Core.I.Se.Mute(true);
                });
        };
        Maio.OnClosedAd += (zoneId) =>
        {
            closedAdDisposable.Disposable =
                Observable.Return(1)
                .SubscribeOnMainThread()
                .Subscribe(_ =>
                {
                    logger.Log("OnClosedAd " + zoneId);
                    // Restores each channel from saved preferences rather than simply unmuting, so
                    // pref.Bgm false keeps music muted.
                    Core.I.Bgm.Mute(!Core.I.App.pref.Bgm);
                    Core.I.Se.Mute(!Core.I.App.pref.Se);
                    OnFinished(true);
                });
        };
        Maio.OnFailed += (zoneId,reason) =>
        {
            failedAdDisposable.Disposable =
                Observable.Return(1)
                .SubscribeOnMainThread()
                .Subscribe(_ => 
                {
                    logger.LogFormat("OnFailed zoneId: {0} reason: {1}", zoneId, reason);
                    OnFinished(false);
                });
        };

        Maio.SetAdTestMode(isTest);
        Maio.Start(MediaId);
    }

    public void Play()
    {
        if (IsValid)
        {
            Maio.Show();
        }
    }

    private void OnFinished(bool result)
    {
        logger.Log("OnFinished " + (finished != null ? "not null" : "null"));
        if (finished != null)
        {
            finished.OnNext(result);
        }
    }

    Subject<bool> finished;
    public IObservable<bool> FinishedAsObservable()
    {
        // Created on first call; later calls share the same subject.
        return finished ?? (finished = new Subject<bool>());
    }
}
