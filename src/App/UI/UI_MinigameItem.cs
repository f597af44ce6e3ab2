using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using App.Entity;

namespace App.UI
{
    /// <summary>
    /// One page of the minigame carousel: shows the game's banner and reports the game when
    /// tapped.
    /// </summary>
    public class UI_MinigameItem : MonoBehaviour
    {
        [SerializeField] private Image banner;
        private Minigame json;
        private readonly Subject<Minigame> click = new Subject<Minigame>();

        public void Initialize(Minigame json)
        {
            this.json = json;
            banner.sprite = json.GetBanner();
        }

        public void OnClick() { click.OnNext(json); }

        public IObservable<Minigame> ClickAsObservable() { return click; }
    }
}
