/*
 * A row in the gacha contents list. Each property reads and writes one referenced UI element
 * directly: a title text, the toy and present names, two thumbnail images and the character
 * attribute icon.
 */
namespace App.UI
{
	using UnityEngine;
	using UnityEngine.UI;

    /// <summary>
    /// ガチャ
    /// </summary>
    public class UI_GachaListItem : MonoBehaviour
    {
		[Header("Private Reference")]
		[SerializeField]
		private Text textName;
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

        /// <summary>
        /// This setter replaces the Image reference itself. Callers that only want a new picture
        /// set ThumbToy.sprite instead.
        /// </summary>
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

		public string Name
		{
			get { return this.textName.text; }
			set
			{
				this.textName.text = value;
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
    }
}
