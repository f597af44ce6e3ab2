/*
 * Shows gacha rates for rarities 5 down to 1 as percentages by formatting the label's text. Its OK
 * button fires OnOk and then closes the dialog.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using LSLibrary.AttributeLoader;

namespace App.UI
{
    public class UI_DialogGachaRate : UI_Dialog
    {
        [ChildComponent("Right")] private Text text;
        [ChildComponent("ButtonOk")] private Button okButton;

        public Action OnOk {get; set;}
        public Dictionary<int, float> rates;

        // Use this for initialization
        void Start()
        {
            AttributeLoader.Load(this);

            // rates must hold keys 1 to 5, or the lookup throws. A value of 0.03 shows as 3.
            // Argument {0} is rarity 5 and {4} is rarity 1.
            text.text = string.Format(text.text
                , rates[5] * 100f, rates[4] * 100f, rates[3] * 100f, rates[2] * 100f, rates[1] * 100f);

            // Here OnOk runs before Close, the reverse of most dialogs in this folder.
            okButton.OnClickAsObservable().Subscribe(_ => {
                if (OnOk != null) {
                    OnOk();
                }
                Close();
            }).AddTo(this);
        }
    }
}
