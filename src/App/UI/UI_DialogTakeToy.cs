/*
 * Toy-taking dialog that shows one character portrait picked from attribute flags.
 */
using UnityEngine;
using UnityEngine.UI;
using Cymemex;


namespace App.UI
{
    public class UI_DialogTakeToy : UI_Dialog
    {
        [Header("Private Reference")]
        [SerializeField] private Image imageChara;
        [SerializeField] private Sprite[] spritesChara;

        public AppMain.CharaAttr CharaAttr
        {
            set
            {
                // Checks Kuma, then Kokuma, then Tori, and the first set flag decides. If no flag
                // matches or the index is beyond spritesChara, the portrait is left as it was.
                int idx = -1;
                if ((value & AppMain.CharaAttr.Kuma) != 0)
                {
                    idx = 0;
                }
                else if ((value & AppMain.CharaAttr.Kokuma) != 0)
                {
                    idx = 1;
                }
                else if ((value & AppMain.CharaAttr.Tori) != 0)
                {
                    idx = 2;
                }
                if (idx >= 0 && idx < spritesChara.Length)
                {
                    imageChara.sprite = spritesChara[idx];
                }
            }
        }
    }
}
