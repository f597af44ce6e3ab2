/*
 * Wraps a Text so callers can set its string through text and switch its color by index through
 * State. An index past the end of colors is stored but leaves the color unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App.UI
{
	[RequireComponent(typeof(Text))]
	public class UI_TextState : MonoBehaviour
	{
		[Header("Private Reference")]
		[SerializeField]
		private Text _text;
		[SerializeField]
		private Color[] colors;
		[SerializeField]
		private int _state;
		public string text
		{
			get
			{
				return this._text.text;
			}
			set
			{
				this._text.text = value;
			}
		}
		public int State
		{
			get
			{
				return this._state;
			}
			set
			{
				this._state = value;
				if (value < this.colors.Length)
				{
					this._text.color = this.colors[value];
				}
			}
		}
	}
}
