/*
 * Detail panel for one gallery present, showing a thumbnail, rarity marks, character attribute
 * icons, a name and a description. Exist switches between an owned look and an unowned look. The
 * owned look has a white-tinted thumbnail and the normal texts; the unowned look has a black
 * thumbnail and the inactive texts. Rarity is read back from the visible marks, and the attribute
 * from the stored flags.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace App.UI
{
    /// <summary>
    /// ギャラリープレゼント説明 UIロジック.
    /// </summary>
    public class UI_GalleryPresentDetail : MonoBehaviour
    {
        #region Exposed to the editor.

        [Header("Private Reference")]
        [SerializeField]
        private Image imageTumb;

        [SerializeField]
        private List<GameObject> ObjRarity;

        [SerializeField]
        private GameObject objIconKuma;

        [SerializeField]
        private GameObject objIconKoKuma;

        [SerializeField]
        private GameObject objIconTori;

        [SerializeField]
        private Text textName;

        [SerializeField]
        private Text textDescription;

        [SerializeField]
        private Text textNameInactive;

        [SerializeField]
        private Text textDescriptionInactive;
        #endregion Exposed to the editor

        public bool Exist
        {
            // Ownership is read back from the thumbnail colour, so it is true only while the tint
            // is exactly opaque white.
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
                // This setter leaves the active and inactive texts in opposite states.
                textName.gameObject.SetActive(value);
                textDescription.gameObject.SetActive(value);
                textNameInactive.gameObject.SetActive(!value);
                textDescriptionInactive.gameObject.SetActive(!value);
            }
        }

        public Image Thumb
        {
            get { return imageTumb; }
            private set { imageTumb = value; }
        }

        public int Rarity
        {
            get
            {
                // Rarity is the count of active marks, whatever positions they are in.
                int n = 0;

                for (int i = 0; i < ObjRarity.Count; i++)
                {
                    if (ObjRarity[i].activeSelf)
                    {
                        n++;
                    }
                }
                return n;
            }
            set
            {
                // The first value marks are shown and the rest hidden; for example, 2 with five
                // marks shows indices 0 and 1. A value of zero or less hides all marks, and one
                // above the count shows all of them.
                for (int i = 0; i < ObjRarity.Count; i++)
                {
                    if (i < value)
                    {
                        ObjRarity[i].SetActive(true);
                    }
                    else
                    {
                        ObjRarity[i].SetActive(false);
                    }
                }
            }
        }

        private AppMain.CharaAttr _charaAttr;
        public AppMain.CharaAttr CharaAttr
        {
            get
            {
                return _charaAttr;
            }
            set
            {
                _charaAttr = value;

                // Only Kuma, Kokuma and Tori have icons here; other bits are stored but not shown.
                if ((value & AppMain.CharaAttr.Kuma) == AppMain.CharaAttr.Kuma)
                {
                    objIconKuma.SetActive(true);
                }
                else
                {
                    objIconKuma.SetActive(false);
                }

                if ((value & AppMain.CharaAttr.Kokuma) == AppMain.CharaAttr.Kokuma)
                {
                    objIconKoKuma.SetActive(true);
                }
                else
                {
                    objIconKoKuma.SetActive(false);
                }

                if ((value & AppMain.CharaAttr.Tori) == AppMain.CharaAttr.Tori)
                {
                    objIconTori.SetActive(true);
                }
                else
                {
                    objIconTori.SetActive(false);
                }
            }
        }

        public string Name
        {
            // Writes only the normal name text, not the inactive one.
            set
            {
                textName.text = value;
            }
        }

        public string Description
        {
            // Writes only the normal description text, not the inactive one.
            set
            {
                textDescription.text = value;
            }
        }
    }
}
