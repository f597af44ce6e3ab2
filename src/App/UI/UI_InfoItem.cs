/*
 * Holds one entry of an info list, with properties for its thumbnail, category badge, date, title
 * and new mark that read and write the referenced UI elements directly.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App.UI
{
	public class UI_InfoItem : MonoBehaviour
	{
		[Header("Private Reference")]
		[SerializeField]
		Image imageTumb;

		[SerializeField]
		Image imageCategory;

		[SerializeField]
		Text textDate;

		[SerializeField]
		Text textTitle;

		[SerializeField]
		GameObject objNew;

		[SerializeField]
		Sprite[] spritesCategory;

		UI_DialogInfo.InfoCategory _category;

		public int infoId
		{
			get;
			set;
		}

		public Image Thumb
		{
			get
			{
				return this.imageTumb;
			}
			set
			{
				this.imageTumb = value;
			}
		}

		public UI_DialogInfo.InfoCategory Category
		{
			get
			{
				return this._category;
			}
			set
			{
				this._category = value;
				// Category values are offset by one into spritesCategory. Value 1 picks sprite 0
				// and value 2 picks sprite 1. Value 0 gives -1, and so does any value past the
				// array; both hide the badge.
				int i = (int)(value - 1);
				if (i >= 0 && i < this.spritesCategory.Length)
				{
					this.imageCategory.sprite = this.spritesCategory[i];
					this.imageCategory.gameObject.SetActive(true);
				}
				else
				{
					this.imageCategory.gameObject.SetActive(false);
				}
			}
		}

		public string Date
		{
			get
			{
				return this.textDate.text;
			}
			set
			{
				this.textDate.text = value;
			}
		}

		public string Title
		{
			get
			{
				return this.textTitle.text;
			}
			set
			{
				this.textTitle.text = value;
			}
		}

		public bool New
		{
			get
			{
				// Reads activeSelf, so it reports the mark's own flag even when a parent is
				// inactive.
				return this.objNew.activeSelf;
			}
			set
			{
				this.objNew.SetActive(value);
			}
		}

		// Update is called once per frame
		void Update()
		{
		}
	}
}
