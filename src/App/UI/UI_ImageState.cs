/*
 * Switches an Image between preset looks. Setting State stores the index and applies the sprite
 * and the color at that index from their arrays. An index past the end of either array leaves that
 * part of the look unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App.UI
{
	[RequireComponent(typeof(Image))]
	public class UI_ImageState : MonoBehaviour
	{
		[Header("Private Reference")]
		[SerializeField]
		private Image image;
		[SerializeField]
		private int _state;
		[SerializeField]
		private Sprite[] sprites;
		[SerializeField]
		private Color[] colors;
		public int State
		{
			get
			{
				return this._state;
			}
			set
			{
				this._state = value;
				if (value < this.sprites.Length)
				{
					this.image.sprite = this.sprites[value];
				}
				if (value < this.colors.Length)
				{
					this.image.color = this.colors[value];
				}
			}
		}
	}
}
