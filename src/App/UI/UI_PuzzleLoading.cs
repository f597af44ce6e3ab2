/*
 * Controls the cut-in shown between puzzles. Its start and return buttons raise the start and
 * select subjects, which other code reaches through StartAsObservable and SelectAsObservable.
 * While the cut-in is enabled it shows one rectangle ad, AdMob or Nend, picked by a 0–99 roll
 * against dataStore.admobRectangle, and it hides both ads on disable. The device back key is
 * checked every frame and acts like the return button when no dialog is on top.
 */
using App.Entity;
using Cymemex.Framework;
using App.System.Utility;
using LSLibrary.AttributeLoader;
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Ad;

namespace App.UI
{
    /// <summary>
    /// パズル切り替えカットインのUIクラス
    /// </summary>
    public class UI_PuzzleLoading : AttributeLoaderBaseBehaviour
    {
        [ChildComponent("start", false)]
        private Button startButton = null;
        [ChildComponent("return", false)]
        private Button returnButton = null;
        [TypeComponent("Ad/Puzzle/Admob/Rectangle")]
        private AdmobBanner admobRectangle = null;
        [TypeComponent("Ad/Puzzle/Nend/Rectangle")]
        private NendBanner nendRectangle = null;
        [TypeComponent("")]
        private DataStore dataStore;

        private Subject<Unit> start;
        private Subject<Unit> select;

        void Start()
        {
            startButton
                .OnClickAsObservable()
                .Subscribe(_ => OnStart())
                .AddTo(this);

            returnButton
                .OnClickAsObservable()
                .Subscribe(_ => OnSelect())
                .AddTo(this);
        }

        void OnEnable()
        {
            int rand = UnityEngine.Random.Range(0, 100);
            // rand runs from 0 to 99, so admobRectangle is how many of 100 rolls pick AdMob. A
            // value of 0 always picks Nend, and 100 or more always picks AdMob.
            if (rand < dataStore.admobRectangle)
            {
                admobRectangle.Show();
            }
            else
            {
                nendRectangle.Show();
            }
        }

        void OnDisable()
        {
            nendRectangle.Hide();
            admobRectangle.Hide();
        }

        void Update()
        {
            if (App.System.BackButtonController.BackButtonDown())
            {
                var dlg = SingletonMonoBehaviour<Core>.I.App.dialogManager.GetTopDialog();
                // The back key is ignored here while any dialog is on top.
                if(dlg == null)
                {
                    OnTerminalBackButtonClick();
                }
            }
        }

        public void OnTerminalBackButtonClick()
        {
            // The back key is fed through the return button by way of
            // AppUtil.EmulateButtonTweenPush.
            AppUtil.EmulateButtonTweenPush(returnButton);
        }

        /// <summary>
        /// スタートボタンイベント
        /// </summary>
        void OnStart()
        {
            // The subject is null until StartAsObservable is called, so earlier clicks are
            // dropped; the same holds for select.
            if (start != null)
            {
                start.OnNext(Unit.Default);
            }   
        }

        /// <summary>
        /// セレクトボタンイベント
        /// </summary>
        void OnSelect()
        {
            if (select != null)
            {
                select.OnNext(Unit.Default);
            }
        }

        /// <summary>
        /// スタート時のイベントを登録
        /// </summary>
        /// <returns>イベント登録状態</returns>
        public IObservable<Unit> StartAsObservable()
        {
            return start ?? (start = new Subject<Unit>());
        }

        /// <summary>
        /// セレクト時のイベントを登録
        /// </summary>
        /// <returns>イベント登録状態</returns>
        public IObservable<Unit> SelectAsObservable()
        {
            return select ?? (select = new Subject<Unit>());
        }
    }
}
