using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace App.UI
{
    /// <summary>
    /// Asks whether to buy the chosen puzzle with gems. The puzzle screens give the price with
    /// Initialize, subscribe to YesAsObservable/NoAsObservable, and close it themselves.
    /// </summary>
    public class UI_DialogPuzzleFromDia : UI_Dialog
    {
        [SerializeField] private Text textDia;
        private readonly Subject<Unit> yes = new Subject<Unit>();
        private readonly Subject<Unit> no = new Subject<Unit>();

        public void Initialize(int price)
        {
            textDia.text = price.ToString("#,0") + "個";
        }

        public void OnButtonYesClick() { yes.OnNext(Unit.Default); }
        public void OnButtonNoClick() { no.OnNext(Unit.Default); }

        public IObservable<Unit> YesAsObservable() { return yes; }
        public IObservable<Unit> NoAsObservable() { return no; }
    }
}
