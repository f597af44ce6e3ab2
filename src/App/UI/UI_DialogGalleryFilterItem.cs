/*
 * One theme row in the gallery filter dialog. Initialize binds a gallery to the row, shows its
 * name and sets the toggle, and each later toggle change is passed on to subscribers of
 * ValueChangedAsObservable.
 */
using App.Entity;
using ObdeNex.AttributeLoader;
using UniRx;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace App.UI
{
    /// <summary>
    /// ギャラリーテーマフィルタアイテム UI ロジック.
    /// </summary>
    public class UI_DialogGalleryFilterItem : MonoBehaviour
    {
        #region Exposed to the editor.

        [ChildComponent("ThemeToggle", true)]
        private Toggle themeToggle;

        [ChildComponent("ThemeName", true)]
        private Text themeName;
        #endregion Exposed to the editor

        public Gallery Json { get; private set; }

        public bool IsOn { get; private set; }
        #region public Method
        public Toggle GetToggle()
        {
            return themeToggle;
        }

        public void Initialize(Gallery json, bool isOn = true)
        {
            // Runs before themeToggle and themeName are touched, since those fields are marked for
            // AttributeLoader rather than serialized.
            AttributeLoader.Load(this, false);

            IsOn = isOn;
            themeToggle.isOn = isOn;
            Json = json;
            themeName.text = json.name;

            // The subscription is tied to this component's lifetime through AddTo.
            themeToggle.OnValueChangedAsObservable().Subscribe(_ =>
            {
                OnValueChanged();
            }).AddTo(this);
        }

        public void ValueChanged(bool v)
        {
            IsOn = v;
        }

        private void OnValueChanged()
        {
            // The subject is created lazily, so changes made before anyone calls
            // ValueChangedAsObservable are not sent.
            if (toggleSubject != null)
            {
                toggleSubject.OnNext(this);
            }
        }
        #endregion public Method
        #region Subject
        private Subject<UI_DialogGalleryFilterItem> toggleSubject;
        public IObservable<UI_DialogGalleryFilterItem> ValueChangedAsObservable()
        {
            return toggleSubject ?? (toggleSubject = new Subject<UI_DialogGalleryFilterItem>());
        }
        #endregion Subject
    }
}
