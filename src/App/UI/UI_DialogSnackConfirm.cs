/*
 * Asks the user to confirm a snack. The dialog shows a character image chosen from a combination
 * of attribute flags, a name and a stock count formatted into a text template. Yes closes the
 * dialog and then runs OnOk; No only closes it.
 */
using UnityEngine;
using UnityEngine.UI;
using Cymemex.Framework;
using CharaAttr = AppMain.CharaAttr;

namespace App.UI
{
    public class UI_DialogSnackConfirm : UI_Dialog
    {
        // 押してほしいボタン
        public global::System.Action OnOk { get; set; }

        public CharaAttr CharaAttr
        {
            set
            {
                // Combinations are tested before single flags, so the most specific match wins.
                // For example, Kuma plus Tori gives index 5 and Tori alone gives index 2.
                var index = -1;
                if ((value & CharaAttr.Kuma) > 0 && (value & CharaAttr.Kokuma) > 0 && (value & CharaAttr.Tori) > 0) index = 3;
                else if ((value & CharaAttr.Kuma) > 0 && (value & CharaAttr.Kokuma) > 0) index = 4;
                else if ((value & CharaAttr.Kuma) > 0 && (value & CharaAttr.Tori) > 0) index = 5;
                else if ((value & CharaAttr.Kokuma) > 0 && (value & CharaAttr.Tori) > 0) index = 6;
                else if ((value & CharaAttr.Kuma) > 0) index = 0;
                else if ((value & CharaAttr.Kokuma) > 0) index = 1;
                else if ((value & CharaAttr.Tori) > 0) index = 2;

                // With no flags set the index stays at -1, and an index beyond the sprite array is
                // skipped; in both cases the previous sprite is kept.
                if (index >= 0 && index < spritesChara.Length) imageChara.sprite = spritesChara[index];
            }
        }

        [UnityEngine.HeaderAttribute("Private Reference")]
        [SerializeField]
        private Image imageChara = null;

        [SerializeField]
        private Image imageTumb = null;

        [SerializeField]
        private Text textName = null;

        [SerializeField]
        private Text textStock = null;

        [SerializeField]
        private Sprite[] spritesChara = null;

        // MEMO: プロパティを作ると何故か迷子になる

        public Image Thumb
        {
            get { return imageTumb; }
            set { imageTumb = value; }
        }

        /// <summary>名前</summary>
        public string Name
        {
            get { return textName.text; }
            set { textName.text = value; }
        }

        /// <summary>所持数</summary>
        public int Stock
        {
            set
            {
                // The existing text is the template, so "{0}" becomes the stock number on the
                // first set. Later sets change nothing unless a placeholder is still present.
                textStock.text = string.Format(textStock.text, value);
            }
        }

        public void OnNoClick()
        {
            Close();
        }

        public void OnYesClick()
        {
            Close();
            if (OnOk != null) OnOk();
        }
    }
}
