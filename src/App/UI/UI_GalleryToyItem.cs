/*
 * Display slot for one toy on a gallery detail page: a present id kept for the caller, a
 * thumbnail, a name text and an attribute icon.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App.UI
{
    /// <summary>
    /// ギャラリーおもちゃアイテム UIロジック.
    /// </summary>
    public class UI_GalleryToyItem : MonoBehaviour
    {
        #region Exposed to the editor.

        [Header("Private Reference")]
        [SerializeField]
        private Image imageTumb;

        [SerializeField]
        private Text textName;

        [SerializeField]
        private UI_AttrIcon objIcon;
        #endregion Exposed to the editor

        public int presentId { get; set; }

        public Image Thumb
        {
            get { return imageTumb; }
            private set { imageTumb = value; }
        }

        public string Name
        {
            get
            {
                return textName.text;
            }
            set
            {
                textName.text = value;
            }
        }

        public AppMain.CharaAttr CharaAttr
        {
            // The attribute is stored in the UI_AttrIcon component rather than in this class.
            get { return objIcon.CharaAttr; }
            set { objIcon.CharaAttr = value; }
        }
    }
}
