using System;
using UniRx;

namespace App.UI
{
    /// <summary>
    /// Shown when the roulette hits a prize. Retry closes it and tells the roulette, which starts
    /// a new round.
    /// </summary>
    public class UI_DialogRouletteWin : UI_Dialog
    {
        private readonly Subject<Unit> retry = new Subject<Unit>();

        public void OnButtonRetryClick()
        {
            Close();
            retry.OnNext(Unit.Default);
        }

        public IObservable<Unit> OnRetryButtonObsv() { return retry; }
    }
}
