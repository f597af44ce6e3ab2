using System;
using System.Collections;
using UnityEngine;
using UniRx;
using Cymemex.Framework;
using PuzzleLevel = App.UI.UI_PuzzleGame.PuzzleLevel;

namespace App.UI
{
    /// <summary>
    /// The puzzle scene's root. It fetches the user's puzzles, then runs its panels: choosing a
    /// puzzle and a level, the loading page, the game and the in-game menu. A solved level is
    /// reported to the server and, once no dialog is open, the scene is loaded again, paged to the puzzle last chosen.
    /// </summary>
    public class UI_Puzzle : MonoBehaviour
    {
        [SerializeField] private UI_PuzzleSelect select;
        [SerializeField] private UI_PuzzleLoading loading;
        [SerializeField] private UI_PuzzleGame game;
        [SerializeField] private UI_PuzzleMenu menu;

        private readonly ReplaySubject<Unit> puzzle = new ReplaySubject<Unit>(1);
        private PuzzleLevel level;

        private AppMain App { get { return Core.I.App; } }

        void Start()
        {
            Show(select);
            App.api.GetPuzzle(ok => puzzle.OnNext(Unit.Default));

            // Trying a puzzle that is not bought yet plays its easy level.
            select.TryAsObservable().Subscribe(_ => Choose(PuzzleLevel.Easy)).AddTo(this);
            select.EasyAsObservable().Subscribe(_ => Choose(PuzzleLevel.Easy)).AddTo(this);
            select.NormalAsObservable().Subscribe(_ => Choose(PuzzleLevel.Normal)).AddTo(this);
            select.HardAsObservable().Subscribe(_ => Choose(PuzzleLevel.Hard)).AddTo(this);
            loading.StartAsObservable().Subscribe(_ => Play()).AddTo(this);
            loading.SelectAsObservable().Subscribe(_ => Show(select)).AddTo(this);
            game.MenuAsObservable().Subscribe(_ => { Show(menu); menu.Initialize(select.SelectSprite); }).AddTo(this);
            menu.GameAsObservable().Subscribe(_ => Show(game)).AddTo(this);
            game.ClearAsObservable().Subscribe(_ => Cleared()).AddTo(this);
        }

        void Choose(PuzzleLevel level)
        {
            this.level = level;
            App.userTemporary.puzzleLastSelect = select.Index.Value;
            Show(loading);
        }

        void Play()
        {
            App.assetBundleController.LoadPuzzlePiecesImage(select.SelectId, level, sprite =>
            {
                game.Initialize(level, sprite);
                Show(game);
            });
        }

        void Cleared()
        {
            App.api.PuzzleClear(select.SelectId, level == PuzzleLevel.Easy, level == PuzzleLevel.Normal, level == PuzzleLevel.Hard,
                ok => StartCoroutine(ReloadWhenNoDialog()));
        }

        /// <summary>Loads the scene again once no dialog is open: buying a puzzle from the menu clears it
        /// and opens the buy-complete dialog, which the buyer closes first.</summary>
        IEnumerator ReloadWhenNoDialog()
        {
            while (App.dialogManager.GetTopDialog() != null) yield return null;
            Core.I.ChangeScene("Puzzle");
        }

        /// <summary>Shows one panel. It is switched on before the others are switched off: the menu, at its first
        /// waking, finds the game's piece mover by type.</summary>
        void Show(MonoBehaviour panel)
        {
            panel.gameObject.SetActive(true);
            foreach (var one in new MonoBehaviour[] { select, loading, game, menu })
                if (one != panel) one.gameObject.SetActive(false);
        }

        /// <summary>Tells, also to late subscribers, that the user's puzzles have been fetched.</summary>
        public IObservable<Unit> GetPuzzleAsObservable() { return puzzle; }
    }
}
