/*
 * Page indicator dot. isOn stores the flag and shows sprites[0] when it is on, sprites[1] when it
 * is off.
 */
namespace App.UI
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// ページングアイテム
    /// </summary>
    public class UI_PagingItem : MonoBehaviour
    {
        [Header("Private Reference")]
        [SerializeField]
        private Image image = null;
        [SerializeField]
        private Sprite[] sprites;
		private bool _onoff;
		public bool isOn
		{
			get { return this._onoff; }
			set
			{
				this._onoff = value;
				int i = value ? 0 : 1;

				// If the array lacks the needed entry, for example only one sprite while off, the
				// image is hidden instead.
				if (0 <= i && i < this.sprites.Length)
				{
					this.image.sprite = this.sprites[i];
					this.image.gameObject.SetActive(true);
				}
				else
				{
					this.image.gameObject.SetActive(false);
				}
			}
		}
    }
}
