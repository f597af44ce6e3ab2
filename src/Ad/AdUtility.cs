/*
 * Applies one selector to every given ad object and merges the resulting observables into one
 * stream.
 */
using System;
using System.Linq;
using UniRx;

namespace Ad
{
	public class AdUtility
	{
		public static IObservable<Unit> Merge<T>(Func<T, IObservable<Unit>> methodSelector, params T[] adInterface)
		{
			return Observable.Merge(adInterface.Select(one => methodSelector(one)).ToArray());
		}
	}
}
