/*
 * Shows one gacha item. Each property reads and writes the referenced UI objects directly: rarity
 * markers, toy and present names and thumbnails, the attribute icon, a new marker, and overlays
 * that dim the item. The only value stored on the component itself is gachaItemId.
 */
namespace App.UI
{
	using global::System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;

    /// <summary>
    /// ガチャの一つのアイテム
    /// </summary>
    public class UI_GachaItem : MonoBehaviour
    {
		[Header("Private Reference")]
		[SerializeField]
		private List<GameObject> ObjRarity;
		[SerializeField]
		private Image imageTumbToy;
		[SerializeField]
		private Text textNameToy;
		[SerializeField]
		private UI_AttrIcon objIcon;
		[SerializeField]
		private Image imageTumbPresent;
		[SerializeField]
		private Text textNamePresent;
		[SerializeField]
		protected GameObject objNew;
		[SerializeField]
		private GameObject[] objInactives;
		
        public int gachaItemId { get; set; }

        /// <summary>
        /// Rarity is expressed as how many ObjRarity objects are active.
        /// </summary>
        public int Rarity
        {
            get
            {
                int i = 0;

                // The getter counts every active object, not just a leading run.
                for (int cnt = 0; cnt < this.ObjRarity.Count; cnt++)
                {
                    if (this.ObjRarity[cnt].activeSelf)
                    {
                        i++;
                    }
                }
                return i;
            }
            set
            {
                // The first value objects are switched on and the rest off. With five objects and
                // value 3, objects 0 to 2 are on and 3 to 4 are off, and the getter returns 3. A
                // value above the count turns all of them on, and zero or a negative value turns
                // all off.
                for (int cnt = 0; cnt < this.ObjRarity.Count; cnt++)
                {
                    if (cnt < value)
                    {
                        this.ObjRarity[cnt].SetActive(true);
                    }
                    else
                    {
                        this.ObjRarity[cnt].SetActive(false);
                    }
                }
            }
        }

        public Image ThumbToy
        {
            get { return this.imageTumbToy; }
            set { this.imageTumbToy = value; }
        }

		public Image ThumbPresent
        {
            get { return this.imageTumbPresent; }
            set { this.imageTumbPresent = value; }
        }

		public AppMain.CharaAttr CharaAttr
		{
			get { return this.objIcon.CharaAttr; }
			set
			{
				this.objIcon.CharaAttr = value;
			}
		}

		public string NameToy
		{
			get { return this.textNameToy.text; }
			set
			{
				this.textNameToy.text = value;
			}
		}

		public string NamePresent
		{
			get { return this.textNamePresent.text; }
			set
			{
				this.textNamePresent.text = value;
			}
		}

		public bool New
		{
			get { return this.objNew.activeSelf; }
			set
			{
				this.objNew.SetActive(value);
			}
		}

		/// <summary>
		/// Reading this returns the state of the first inactive object, so it
		/// reflects what was set.
		/// </summary>
		public bool Inactive
		{
			get { return this.objInactives.Length > 0 && this.objInactives[0].activeSelf; }
			set
			{
				// Every overlay receives the same state.
				for (int cnt = 0; cnt < this.objInactives.Length; cnt++)
				{
					this.objInactives[cnt].SetActive(value);
				}
			}
		}
	}
}
