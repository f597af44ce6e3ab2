/*
 * One entry in a dress dialog, holding a dressId and a thumbnail Image. Selected reads and writes
 * the active state of the objSelected marker, so no separate flag is kept.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App.UI
{
	public class UI_DressItemBase : MonoBehaviour
	{
		public int dressId { get; set; }

		[Header("Private Reference")]
		[SerializeField]
		protected Image imageTumb = null;
		[SerializeField]
		protected GameObject objSelected = null;

		public Image Thumb
		{
			get
			{
				return imageTumb;
			}
			protected set
			{
				imageTumb = value;
			}
		}

		public virtual bool Selected
		{
			get
			{
				return objSelected.activeSelf;
			}
			set
			{
				objSelected.SetActive(value);
			}
		}
	}
}
