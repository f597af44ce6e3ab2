/*
 * List entry for one gallery present, holding its ids, thumbnail, name and attribute icon. Exist
 * darkens the thumbnail to black when the present is not owned. Preparation shows the not-ready
 * markers and makes the entry unclickable.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App.UI
{
    /// <summary>
    /// ギャラリープレゼントアイテム UIロジック.
    /// </summary>
    public class UI_GalleryPresentItem : MonoBehaviour
    {
        #region Exposed to the editor.

        [Header("Private Reference")]
        [SerializeField]
        private Image imageTumb;

        [SerializeField]
        private UI_AttrIcon objIcon;

        [SerializeField]
        private Text textName;

        [SerializeField]
        private GameObject objPreparation;

        [SerializeField]
        private GameObject objInactive;
        #endregion Exposed to the editor

        public int presentId { get; set; }

        public int presentIdx { get; set; }

        public Image Thumb
        {
            get { return imageTumb; }
            private set { imageTumb = value; }
        }

        public AppMain.CharaAttr CharaAttr
        {
            // There is no local copy; the value lives in the attribute icon component.
            get { return objIcon.CharaAttr; }
            set { objIcon.CharaAttr = value; }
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

        public bool Exist
        {
            // True only while the thumbnail tint is exactly opaque white.
            get { return imageTumb.color == new Color(1f, 1f, 1f, 1f); }
            set
            {
                if (value)
                {
                    imageTumb.color = new Color(1f, 1f, 1f, 1f);
                }
                else
                {
                    imageTumb.color = new Color(0f, 0f, 0f, 1f);
                }
            }
        }

        public bool Preparation
        {
            // Reads only objPreparation; objInactive is set alongside it but not checked.
            get { return objPreparation.activeSelf; }
            set
            {
                objPreparation.SetActive(value);
                objInactive.SetActive(value);

                // The Button is fetched from this GameObject each time and made non-interactable
                // while in preparation.
                var button = this.gameObject.GetComponent<Button>();
                button.interactable = !value;
            }
        }
    }
}
