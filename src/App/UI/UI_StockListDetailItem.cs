/*
 * Displays one stock entry's detail view: thumbnail, rarity objects, attribute icons, name,
 * description and page counter. Setters write straight into the serialized UI references; only
 * CharaAttr keeps a field, while Rarity is read back from which rarity objects are active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace App.UI
{
    public class UI_StockListDetailItem : MonoBehaviour
    {
        [Header("Private Reference")]
        [SerializeField]
        private Image imageTumb;

        public Image Thumb
        {
            get { return imageTumb; }
            private set { imageTumb = value; }
        }

        [SerializeField]
        private List<GameObject> ObjRarity;

        /// <summary>
        /// Rarity exists only as the active state of ObjRarity; the getter counts every active
        /// object, not just a leading run.
        /// </summary>
        public int Rarity
        {
            get
            {
                var rarity = 0;
                for (var i = 0; i < ObjRarity.Count; ++i)
                {
                    if (ObjRarity[i].activeSelf)
                        ++rarity;
                }
                return rarity;
            }
            set
            {
                // Activates the first value objects and deactivates the rest: with five objects, 3
                // turns on indexes 0 to 2; zero or less clears all, and a value above Count turns
                // all on.
                for (var i = 0; i < ObjRarity.Count; ++i)
                {
                    if (i < value)
                        ObjRarity[i].SetActive(true);
                    else
                        ObjRarity[i].SetActive(false);
                }
            }
        }

        [SerializeField]
        private GameObject objIconKuma;

        [SerializeField]
        private GameObject objIconKoKuma;

        [SerializeField]
        private GameObject objIconTori;

        private AppMain.CharaAttr _charaAttr;

        public AppMain.CharaAttr CharaAttr
        {
            get
            {
                return _charaAttr;
            }
            set
            {
                // Each flag is tested on its own, so a combined value shows several icons at once.
                _charaAttr = value;
                if ((value & AppMain.CharaAttr.Kuma) != 0)
                    objIconKuma.SetActive(true);
                else
                    objIconKuma.SetActive(false);

                if ((value & AppMain.CharaAttr.Kokuma) != 0)
                    objIconKoKuma.SetActive(true);
                else
                    objIconKoKuma.SetActive(false);

                if ((value & AppMain.CharaAttr.Tori) != 0)
                    objIconTori.SetActive(true);
                else
                    objIconTori.SetActive(false);
            }
        }

        [SerializeField]
        private Text textName;

        public string Name { set { this.textName.text = value; } }

        [SerializeField]
        private Text textDescription;

        public string Description { set { this.textDescription.text = value; } }

        [SerializeField]
        private Text textPageNo;

        public void SetPageNo(int num, int max)
        {
            // Writes the two numbers as given, e.g. 2 and 5 give 2/5, with no range check.
            this.textPageNo.text = num + "/" + max;
        }
    }
}
