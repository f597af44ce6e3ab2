/*
 * Plays rewarded videos through ApplovinCommon. Once initialization is reported, it preloads an ad
 * and sets initialized, which IsValid and Play both depend on. After each finish, it reloads only
 * on success and forwards the result to its own finished stream.
 */
using UnityEngine;
using UniRx;
using System;

public class ApplovinVideo : MonoBehaviour, IVideo {
	static UniRx.Diagnostics.Logger logger = new UniRx.Diagnostics.Logger("ApplovinVideo");
	[SerializeField]
	ApplovinCommon common;

	Subject<bool> finished;
	bool initialized = false;

	public bool IsValid
	{
		get {
			if (!initialized)
			{
				return false;
			}
			return AppLovin.IsIncentInterstitialReady ();
		}
	}

	void Start()
	{
		// ReplaySubjectをつかってコードの実行順に気を遣わなくてすむようにする
		common.InitializedAsObservable().Subscribe((u) => {
			logger.Log("initialized");
			AppLovin.LoadRewardedInterstitial();
			initialized = true;
		}).AddTo(this);

		common.VideoFinishedAsObservable().Subscribe((result) => {
			logger.Log("finished " + result);
			if (result) {
				// After a failed load no new load is requested here, so IsValid stays false.
				AppLovin.LoadRewardedInterstitial();
			}
			OnFinished(result);
		}).AddTo(this);
	}

	public void Play()
	{
		if (IsValid)
		{
			AppLovin.ShowRewardedInterstitial();
		} else {
			logger.Warning("not prepared");
		}
	}

	void OnFinished(bool result)
	{
		logger.Log("OnFinished " + (finished != null ? "not null" : "null"));
		if (finished != null) 
		{
			finished.OnNext(result);
		}
	}

	public IObservable<bool> FinishedAsObservable()
	{
		// Created lazily, so results before the first call are discarded.
		return finished ?? (finished = new Subject<bool>());
	}
}
