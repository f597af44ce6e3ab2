using UnityEngine;

using UniRx;
using System;
using UniRx.Triggers;

namespace Ad
{
	/// <summary>
	/// Shared event streams for video ads; subclasses call the protected On methods to raise them.
	/// </summary>
	public abstract class VideoBase : MonoBehaviour, IVideo
	{

		/// <summary>
		/// Each subject is created on first request, and an event raised before any subscription is
		/// lost.
		/// </summary>
		Subject<Unit> show;
		Subject<Unit> failed;
		Subject<Unit> close;
		Subject<Unit> completed;

		#region Utility

		/// <summary>
		/// when Show
		/// </summary>
		protected void OnShow()
		{
			if (show != null)
				show.OnNext(Unit.Default);
		}

		/// <summary>
		/// when Failed
		/// </summary>
		protected void OnFailed()
		{
			if (failed != null)
				failed.OnNext(Unit.Default);
		}

		/// <summary>
		/// When closed.
		/// Viewing end or failed or user cancel
		/// </summary>
		protected void OnClose()
		{
			// Fires for end of viewing, failure and user cancel alike, so a listener that must
			// tell them apart also needs Completed or Failed.
			if (close != null)
				close.OnNext(Unit.Default);
		}

		/// <summary>
		/// When completed.
		/// Viewing completed
		/// </summary>
		protected void OnCompleted()
		{
			// Only a completed viewing raises this, not an early close.
			if (completed != null)
				completed.OnNext(Unit.Default);
		}

		#endregion


		#region Observable

		public IObservable<Unit> ShowAsObservable()
		{
			return show ?? (show = new Subject<Unit>());
		}

		public IObservable<Unit> FailedAsObservable()
		{
			return failed ?? (failed = new Subject<Unit>());
		}

		public IObservable<Unit> CloseAsObservable()
		{
			return close ?? (close = new Subject<Unit>());
		}

		public IObservable<Unit> CompletedAsObservable()
		{
			return completed ?? (completed = new Subject<Unit>());
		}

		#endregion


		/// <summary>
		/// Merges one stream from several videos so a caller can watch them as one.
		/// </summary>
		public static IObservable<Unit> ShowMergeAsObservable(params VideoBase[] videos)
		{
			return AdUtility.Merge(video => video.ShowAsObservable(), videos);
		}

		public static IObservable<Unit> FailedMergeAsObservable(params VideoBase[] videos)
		{
			return AdUtility.Merge(video => video.FailedAsObservable(), videos);
		}

		public static IObservable<Unit> CloseMergeAsObservable(params VideoBase[] videos)
		{
			return AdUtility.Merge(video => video.CloseAsObservable(), videos);
		}

		public static IObservable<Unit> CompletedMergeAsObservable(params VideoBase[] videos)
		{
			return AdUtility.Merge(video => video.CompletedAsObservable(), videos);
		}

		/// <summary>
		/// Returns whether showing was started; failure is also reported through FailedAsObservable
		/// when a subclass calls OnFailed.
		/// </summary>
		public abstract bool Show();

		/// <summary>
		/// Gets a value indicating whether this <see cref="Ad.VideoBase"/> is valid.
		/// </summary>
		/// <value><c>true</c> if is valid; otherwise, <c>false</c>.</value>
		public abstract bool IsValid { get; }
	}

}

public class VideoAbortException : System.Exception{
	
}
