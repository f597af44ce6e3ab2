/*
 * Ranking-event tutorial dialog: Awake binds the TutorialSprite child through the attribute
 * loader, and the OK handler closes the dialog before invoking the OnOk callback, which is skipped
 * when no callback is assigned.
 */
using System;
using DG.Tweening;
using Cymemex;
using UniRx;
using UniRx.Triggers;
using UniRx.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using LSLibrary.AttributeLoader;

namespace App.UI
{
    public class UI_DialogRankingEventTutorial : UI_Dialog
    {
        public Action OnOk { get; set; }
        public Action OnShop { get; set; }

        [ChildComponent("TutorialSprite", true)]
        private Image tutorialSprite;

        void Awake()
        {
            AttributeLoader.Load(this, false);
        }

        void Start()
        {
        }

        public void OnButtonOkClick()
        {
            this.Close();
            if (this.OnOk != null)
            {
                this.OnOk();
            }
        }
    }
}
