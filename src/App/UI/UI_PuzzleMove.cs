/*
 * Holds the pieces of one puzzle board and tracks which are still unplaced. items starts as every
 * child UI_PuzzleMoveItem and shrinks as each piece reports completion. Each removal raises fit,
 * and the last one also raises clear; both are merged by UI_PuzzleGame. Start lets the
 * GridLayoutGroup lay out the pieces for one second, then disables it and scatters the pieces
 * around the board edges with Shuffle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LSLibrary.AttributeLoader;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UniRx;
using UniRx.Diagnostics;

namespace App.UI
{
    /// <summary>
    /// パズルの画像移動処理を行うUIクラス
    /// </summary>
    public class UI_PuzzleMove : AttributeLoaderBaseBehaviour
    {
        [ChildComponents(false)]
        private List<UI_PuzzleMoveItem> items;
        [CurrentComponent]
        private GridLayoutGroup grid;
        private Subject<Unit> clear;
        private Subject<Unit> fit;
        private static UniRx.Diagnostics.Logger logger = new UniRx.Diagnostics.Logger("UI_PuzzleMove");

        /// <summary>
        /// パズルに配置していた駒数
        /// </summary>
        public int MaxPiece { get; private set; }
        /// <summary>
        /// 移動対象として残っている駒数
        /// </summary>
        public int RemainPiece {
            get { return items.Count; }
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <returns>シーケンス</returns>
        IEnumerator Start()
        {
            // MaxPiece is fixed from the full list before any removal and gives the denominator of
            // the remaining-piece text; the first OnFit publishes the starting count.
            MaxPiece = items.Count;

            OnFit();

            foreach (var item in items)
            {
                item.CompleteAsObservable()
                    .Subscribe(completeItem => 
                    {
                        // Removing the completed piece keeps it out of later shuffles and hints,
                        // and RemainPiece drops by one.
                        items.Remove(completeItem);

                        OnFit();

                        if (items.Count == 0)
                        {
                            OnClear();
                        }
                    })
                    .AddTo(this);
            }

            // For one second the grid keeps positioning the pieces, and during that time each item
            // records its solved position. Disabling the grid afterwards lets pieces be moved
            // freely.
            yield return new WaitForSeconds(1.0f);
            grid.enabled = false;

            Shuffle();
        }

        /// <summary>
        /// 盤面をシャッフル
        /// </summary>
        public void Shuffle()
        {
            // パズルの駒をシャッフルして盤面に再配置
            var temporary = new List<UI_PuzzleMoveItem>(items);
            // Pieces are split evenly over the four sides, and the remainder goes to Bottom. For
            // example, 18 pieces give 4 each to Left, Top and Right and 6 to Bottom. Each pick is
            // taken at random from a shrinking copy of the list, so no piece is moved twice.
            int num = items.Count / 4;
            int surplus = items.Count % 4;
            for (int i = 0; i < 4; ++i)
            {
                int n = num;
                if (i == (int)UI_PuzzleMoveItem.RandomPosition.Bottom)
                {
                    n += surplus;
                }
                for (int j = 0; j < n; ++j)
                {
                    var r = UnityEngine.Random.Range(0, temporary.Count);
                    temporary[r].SetRandomPosition((UI_PuzzleMoveItem.RandomPosition)i);
                    temporary.RemoveAt(r);
                }
            }
        }

        /// <summary>
        /// クリア時のイベントを発生させる
        /// </summary>
        public void Clear()
        {
            OnClear();
        }

        /// <summary>
        /// パズルにヒントを利用する
        /// </summary>
        public void UseHint()
        {
            // ランダムでパズルを選ぶ
            var r = UnityEngine.Random.Range(0, items.Count);
            items[r].UseHint();
        }

        /// <summary>
        /// クリア時のイベントを呼び出す
        /// </summary>
        void OnClear()
        {
            logger.Log("OnClear");

            if (clear != null)
            {
                clear.OnNext(Unit.Default);
            }
        }

        /// <summary>
        /// はまった時のイベントを呼び出す
        /// </summary>
        void OnFit()
        {
            logger.Log("OnFit");

            if (fit != null)
            {
                fit.OnNext(Unit.Default);
            }
        }

        /// <summary>
        /// 完了時のイベントを登録
        /// </summary>
        /// <returns>イベント登録状態</returns>
        public IObservable<Unit> ClearAsObservable()
        {
            // Created lazily; OnClear and OnFit publish only once their subject exists.
            return clear ?? (clear = new Subject<Unit>());
        }

        /// <summary>
        /// はめた時のイベントを登録
        /// </summary>
        /// <returns>イベント登録状態</returns>
        public IObservable<Unit> FitAsObservable()
        {
            return fit ?? (fit = new Subject<Unit>());
        }
    }
}
