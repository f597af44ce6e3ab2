/*
 * Outside the editor, waits until the network is reachable, then starts the AppLovin SDK and turns
 * its event strings into observable streams. onAppLovinEventReceived matches event names by
 * substring and pushes results into subjects for interstitial load, interstitial finish and
 * rewarded video finish. Each of those subjects exists only after its AsObservable method has been
 * called, so events arriving earlier are dropped. Initialization goes through a ReplaySubject
 * instead, so subscribers that attach late still see it.
 */
using UnityEngine;
using System.Collections;
using UniRx;
using System;

/// <summary>
/// 多重初期化を防ぐために必ずこのクラスを使うこと
/// </summary>
public class ApplovinCommon : MonoBehaviour
{
	static UniRx.Diagnostics.Logger logger = new UniRx.Diagnostics.Logger("ApplovinCommon");
	Subject<Unit> interstitialLoaded;
	Subject<bool> insterstitialFinished;
	Subject<bool> videoFinished;

	/// <summary>
	/// A buffer of one replays the single initialization signal to subscribers that attach after
	/// Start has already finished.
	/// </summary>
	ReplaySubject<Unit> initialized = new ReplaySubject<Unit>(1);

	IEnumerator Start()
	{
		// In the editor the SDK is never started, so initialized never emits.
		if(Application.isEditor){
			yield break;
		}
		// Polls once per frame until some connection exists.
		while (Application.internetReachability == NetworkReachability.NotReachable) {
			yield return null;
		}
		logger.Log("Reachability: " + Application.internetReachability);
		try{
			AppLovin.SetSdkKey("YOUR_APPLOVIN_SDK_KEY");
			AppLovin.InitializeSdk();
			AppLovin.SetUnityAdListener(this.gameObject.name);
			OnInitialized();
		} catch {
			logger.Error("Initialize Failed");
		}
	}

	/// <summary>
	/// The two if-chains are independent, so one string can trigger one interstitial branch and one
	/// rewarded branch. Within a chain, the first Contains match wins.
	/// </summary>
	void onAppLovinEventReceived(string ev)
	{
		//Interstitial Ad Events
		if (ev.Contains("DISPLAYEDINTER")) {
			logger.Log("DISPLAYEDINTER");
		} else if (ev.Contains("LOADEDINTER")) {
			logger.Log("LOADEDINTER");
			OnInterstitialLoaded();
		} else if (ev.Contains("HIDDENINTER")) {
			logger.Log("HIDDENINTER");
			OnInterstitialFinished(true);
		} else if (ev.Contains("LOADINTERFAILED")) {
			logger.Log("LOADINTERFAILED");
			OnInterstitialFinished(false);
		} else if (ev.Contains("VIDEOBEGAN")) {
			logger.Log("VIDEOBEGAN");
			// サウンドがうるさいので一時的に止める
			Cymemex.Framework.Core.I.Bgm.Mute(true);
			Cymemex.Framework.Core.I.Se.Mute(true);
		} else if (ev.Contains("VIDEOSTOPPED")) {
			logger.Log("VIDEOSTOPPED");
		}

		//Rewarded Video Ad Events
		if (ev.Contains("REWARDAPPROVEDINFO")) {
			// The string is expected as keyword|amount|currency. double.Parse throws if the amount
			// field is missing or not numeric.
			string[] separated = ev.Split(new char[]{'|'});
			double amount = double.Parse(separated[1]);
			string currencyName = separated[2];
			logger.LogFormat("REWARDAPPROVEDINFO amount:{0} currencyName:{1}", amount, currencyName);
		} else if (ev.Contains("LOADEDREWARDED")) {
			logger.Log("LOADEDREWARDED");
		} else if (ev.Contains("LOADREWARDEDFAILED")) {
			logger.Log("LOADREWARDEDFAILED");
			OnVideoFinished(false);
		} else if (ev.Contains("HIDDENREWARDED")) {
			logger.Log("HIDDENREWARDED");
			// サウンドを元に戻す
			Cymemex.Framework.Core.I.Bgm.Mute (!Cymemex.Framework.Core.I.App.pref.Bgm);
			Cymemex.Framework.Core.I.Se.Mute (!Cymemex.Framework.Core.I.App.pref.Se);
			OnVideoFinished(true);
		}
	}
	void OnInitialized()
	{
		if (initialized != null) {
			initialized.OnNext(Unit.Default);
		}
	}
	void OnInterstitialLoaded()
	{
		if (interstitialLoaded != null) {
			interstitialLoaded.OnNext(Unit.Default);
		}
	}
	void OnInterstitialFinished(bool result)
	{
		if (insterstitialFinished != null) {
			insterstitialFinished.OnNext(result);
		}
	}

	void OnVideoFinished(bool result)
	{
		if (videoFinished != null) {
			videoFinished.OnNext(result);
		}
	}
	public IObservable<Unit> InitializedAsObservable()
	{
		return initialized;
	}
	public IObservable<Unit> InterstitialLoadAsObservable()
	{
		return interstitialLoaded ?? (interstitialLoaded = new Subject<Unit>());
	}

	public IObservable<bool> InterstitialFinishedAsObservable()
	{
		return insterstitialFinished ?? (insterstitialFinished = new Subject<bool>());
	}

	public IObservable<bool> VideoFinishedAsObservable()
	{
		return videoFinished ?? (videoFinished = new Subject<bool>());
	}
}
