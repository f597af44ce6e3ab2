/*
 * Extends the OK dialog for placing a toy. It shows a character portrait chosen from attribute
 * flags, a thumbnail image reference and a message text.
 */
using UnityEngine;
using UnityEngine.UI;
using Cymemex;

namespace App.UI
{
    public class UI_DialogPutToy : UI_DialogOk
    {
        [Header("Private Reference")]
        [SerializeField] private Image imageChara;
        [SerializeField] private Image imageTumb;
        [SerializeField] private Text textMsg;
        [SerializeField] private Sprite[] spritesChara;

        public AppMain.CharaAttr CharaAttr
        {
            set
            {
                // Flags are tested in the order Kuma, Kokuma, Tori, and the first match wins, so
                // Kuma|Tori picks index 0. With no matching flag, or an index past the sprite
                // array, the portrait stays unchanged.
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

        public Image Thumb
        {
            get { return imageTumb; }
            // Replaces only the stored reference; it does not change what the existing image
            // shows.
            set { imageTumb = value; }
        }

        public string Name
        {
            get { return textMsg.text; }
            // Reads and writes the message label directly.
            set { textMsg.text = value; }
        }
    }
}
