/*
 * List entry for one VIP description. It shows the description's name and reports each click as
 * that VipDescription through a subject that is created on first request.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;
using LSLibrary.AttributeLoader;
using App.Entity;

namespace App.UI
{
    public class UI_DialogVipDescriptionItem : AttributeLoaderBaseBehaviour
    {
        [SerializeField]
        private UI_DialogVipDescriptionDetail detailPrefab;
        [CurrentComponent] private Button button;
        [ChildComponent("Title/Text", false)] private Text text;
        private VipDescription json;
        /// <summary>
        /// Stays null until ClickAsObservable is first called, so clicks before then are dropped.
        /// </summary>
        private Subject<VipDescription> click;

        public void Initialize(VipDescription json)
        {
            this.json = json;
        }

        // Use this for initialization
        void Start()
        {
            button.OnClickAsObservable().Subscribe(_ =>
            {
                OnClick();
            }).AddTo(this);
            // Initialize must run before Start, because json is read here.
            text.text = json.name;
        }

        void OnClick()
        {
            if (click != null)
                click.OnNext(json);
        }

        public IObservable<VipDescription> ClickAsObservable()
        {
            // Creates the subject once and returns the same one on every later call.
            return click ?? (click = new Subject<VipDescription>());
        }
    }
}
