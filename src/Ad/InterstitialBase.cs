/*
 * An abstract MonoBehaviour that tracks interstitial ad state and republishes lifecycle events as
 * UniRx streams. Subclasses call OnReady, OnShow, OnFailed and OnClose from their ad callbacks;
 * these update the ready and reserve flags and push to subjects. A Show requested before loading
 * can be reserved, and OnReady performs it once the ad arrives. Static helpers combine one event
 * across several ads through AdUtility.Merge.
 */
using UnityEngine;

using UniRx;
using System;
using UniRx.Diagnostics;

namespace Ad
{
	public abstract class InterstitialBase : MonoBehaviour, IInterstitial
	{

		Subject<Unit> readySubject;
		Subject<Unit> showSubject;
		Subject<Unit> failedSubject;
		Subject<Unit> closeSubject;

		bool reserve = false;
		public bool IsReserve{ get{ return reserve; } }
		bool ready = false;
		public bool IsReady{ get{ return ready; } }

		public void Reserve()
		{
			reserve = true;
		}

		/// <summary>
		/// Ready to show
		/// </summary>
		protected void OnReady()
		{
			// Ready is set before the reserved Show, so an override that checks IsReady shows the
			// ad instead of reserving again.
			ready = true;

			// reserve show.
			if (reserve)
			{
				Show();
				reserve = false;
			}

			// With no subscriber yet the subject is null, so the event is dropped and not replayed
			// later.
			if (readySubject != null)
				readySubject.OnNext(Unit.Default);

		}

		/// <summary>
		/// When showed.
		/// </summary>
		protected void OnShow()
		{
			// A shown ad is consumed; the next one must load before it is ready.
			ready = false;
			if (showSubject != null)
				showSubject.OnNext(Unit.Default);
		}

		/// <summary>
		/// when Failed
		/// </summary>
		protected void OnFailed()
		{
			if (failedSubject != null)
				failedSubject.OnNext(Unit.Default);
		}

		/// <summary>
		/// When closed.
		/// Showing failed or user close.
		/// </summary>
		protected void OnClose()
		{
			if (closeSubject != null)
				closeSubject.OnNext(Unit.Default);
		}


		public IObservable<Unit> ReadyAsObservable()
		{
			// The subject is created on the first call and reused, so every subscriber shares one
			// stream.
			return readySubject ?? (readySubject = new Subject<Unit>());
		}

		public IObservable<Unit> ShowAsObservable()
		{
			return showSubject ?? (showSubject = new Subject<Unit>());
		}

		public IObservable<Unit> FailedAsObservable()
		{
			return failedSubject ?? (failedSubject = new Subject<Unit>());
		}

		public IObservable<Unit> CloseAsObservable()
		{
			return closeSubject ?? (closeSubject = new Subject<Unit>());
		}

		public static IObservable<Unit> ReadyMergeAsObservable(params InterstitialBase[] interstitials)
		{
			return AdUtility.Merge(interstitial => interstitial.ReadyAsObservable(), interstitials);
		}

		public static IObservable<Unit> ShowMergeAsObservable(params InterstitialBase[] interstitials)
		{
			return AdUtility.Merge(interstitial => interstitial.ShowAsObservable(), interstitials);
		}

		public static IObservable<Unit> FailedMergeAsObservable(params InterstitialBase[] interstitials)
		{
			return AdUtility.Merge(interstitial => interstitial.FailedAsObservable(), interstitials);
		}

		public static IObservable<Unit> CloseMergeAsObservable(params InterstitialBase[] interstitials)
		{
			return AdUtility.Merge(interstitial => interstitial.CloseAsObservable(), interstitials);
		}

		/// <summary>
		/// Reserved Cancel
		/// </summary>
		public virtual void Cancel()
		{
			// Only the pending request is cleared; the ready flag is left as it is.
			reserve = false;
		}

		public abstract void Show();

		public abstract void Hide();

	}
}
