/*
 * Confirms a special version involving several characters. Setting CharaAttr builds the joined
 * character names, writes them into the text template and picks the matching combined image. The
 * yes/no handling comes from the UI_DialogYesNo base class.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using CharaAttr = AppMain.CharaAttr;

namespace App.UI
{
    public class UI_DialogSpecialVersionConfirm : UI_DialogYesNo
    {
        [UnityEngine.HeaderAttribute("Private Reference")]
        [SerializeField]
        private Text textChara = null;

        [SerializeField]
        private Image imageChara = null;

        [SerializeField]
        private Sprite[] spritesChara = null;

        /// <summary>
        /// The separator placed between character names, set in the inspector.
        /// </summary>
        [SerializeField]
        private string stringAnd = null;

        // MEMO: プロパティを作ると何故か迷子になる

        private CharaAttr _charaAttr;

        public CharaAttr CharaAttr
        {
            get { return _charaAttr; }
            set
            {
                _charaAttr = value;

                // Names are collected in a fixed order, Kuma, Kokuma and then Tori, whatever order
                // the flags were combined in.
                List<string> charaNames = new List<string>();
                if ((value & CharaAttr.Kuma) > 0) charaNames.Add(AppMain.NAME_RIRAKKUMA);
                if ((value & CharaAttr.Kokuma) > 0) charaNames.Add(AppMain.NAME_KORIRAKKUMA);
                if ((value & CharaAttr.Tori) > 0) charaNames.Add(AppMain.NAME_KIIROITORI);

                // Only combinations of two or three flags get an index; all three give 0, and
                // Kokuma plus Tori gives 3.
                var index = -1;
                if ((value & CharaAttr.Kuma) > 0 && (value & CharaAttr.Kokuma) > 0 && (value & CharaAttr.Tori) > 0) index = 0;
                else if ((value & CharaAttr.Kuma) > 0 && (value & CharaAttr.Kokuma) > 0) index = 1;
                else if ((value & CharaAttr.Kuma) > 0 && (value & CharaAttr.Tori) > 0) index = 2;
                else if ((value & CharaAttr.Kokuma) > 0 && (value & CharaAttr.Tori) > 0) index = 3;

                // With a single flag or none, both the text and the image are left untouched, even
                // though _charaAttr is stored.
                if (index >= 0 && index < spritesChara.Length)
                {
                    string strCharaName = string.Empty;
                    for(var i = 0; i < charaNames.Count; i++)
                    {
                        // The separator goes before every name except the first; for example, Kuma
                        // and Tori give NAME_RIRAKKUMA, then stringAnd, then NAME_KIIROITORI.
                        if (strCharaName != string.Empty) strCharaName += stringAnd;
                        strCharaName += charaNames[i];
                    }

                    // The text's current content is the template, so the names are filled in only
                    // while a placeholder remains.
                    textChara.text = string.Format(textChara.text, strCharaName);
                    imageChara.sprite = spritesChara[index];
                }
            }
        }
    }
}
