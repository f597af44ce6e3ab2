/*
 * Purchase-complete dialog for a snack. Thumb and Name map directly to serialized UI references.
 * The write-only CharaAttr shows at most one of three character subtitles, chosen from the flags
 * of the value.
 */
using Cymemex.Framework;
using Cymemex.Library;
using UnityEngine;
using UnityEngine.UI;

namespace App.UI
{
	public class UI_DialogShopSnackComplete : UI_Dialog
	{
		[Header("Private Reference")]
		[SerializeField]
		private Image imageThumb;
		[SerializeField]
		private Text textSubNameKuma;
		[SerializeField]
		private Text textSubNameKokuma;
		[SerializeField]
		private Text textSubNameTori;
		[SerializeField]
		private Text textName;
		public Image Thumb
		{
			get
			{
				return this.imageThumb;
			}
			set
			{
				this.imageThumb = value;
			}
		}
		public string Name
		{
			get
			{
				return this.textName.text;
			}
			set
			{
				this.textName.text = value;
			}
		}
		/// <summary>
		/// Hides all three subtitles, then shows the first one whose flag is set, checked in the
		/// order Kuma, Kokuma, Tori. A value with several flags shows only the first match, and a
		/// value with none of these flags leaves all three hidden.
		/// </summary>
		public AppMain.CharaAttr CharaAttr
		{
			set
			{
				this.textSubNameKuma.gameObject.SetActive(false);
				this.textSubNameKokuma.gameObject.SetActive(false);
				this.textSubNameTori.gameObject.SetActive(false);
				if ((value & AppMain.CharaAttr.Kuma) != (AppMain.CharaAttr)0)
				{
					this.textSubNameKuma.gameObject.SetActive(true);
					return;
				}
				if ((value & AppMain.CharaAttr.Kokuma) != (AppMain.CharaAttr)0)
				{
					this.textSubNameKokuma.gameObject.SetActive(true);
					return;
				}
				if ((value & AppMain.CharaAttr.Tori) != (AppMain.CharaAttr)0)
				{
					this.textSubNameTori.gameObject.SetActive(true);
					return;
				}
			}
		}
	}
}
