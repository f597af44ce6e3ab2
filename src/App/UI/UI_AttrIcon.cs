/*
 * Shows one icon per flag set in a character attribute value: the CharaAttr setter stores the
 * value, turns each of the four icon objects on or off by its own flag bit, and then hides the
 * whole object when the value is None.
 */
using UnityEngine;

namespace App.UI
{
	public class UI_AttrIcon : MonoBehaviour
	{
		[Header("Private Reference")]
		[SerializeField]
		GameObject objIconKuma;

		[SerializeField]
		GameObject objIconKoKuma;

		[SerializeField]
		GameObject objIconTori;

		[SerializeField]
		GameObject objIconUnknown;

		AppMain.CharaAttr _charaAttr;

		public AppMain.CharaAttr CharaAttr
		{
			get
			{
				return this._charaAttr;
			}
			set
			{
				this._charaAttr = value;

				// Each flag is tested on its own, so a combined value such as Kuma with Tori shows
				// both icons at once.
				if ((value & AppMain.CharaAttr.Kuma) != 0)
				{
					this.objIconKuma.SetActive(true);
				}
				else
				{
					this.objIconKuma.SetActive(false);
				}

				if ((value & AppMain.CharaAttr.Kokuma) != 0)
				{
					this.objIconKoKuma.SetActive(true);
				}
				else
				{
					this.objIconKoKuma.SetActive(false);
				}

				if ((value & AppMain.CharaAttr.Tori) != 0)
				{
					this.objIconTori.SetActive(true);
				}
				else
				{
					this.objIconTori.SetActive(false);
				}

				if ((value & AppMain.CharaAttr.Unknown) != 0)
				{
					this.objIconUnknown.SetActive(true);
				}
				else
				{
					this.objIconUnknown.SetActive(false);
				}

				// This runs after the icons are set, so the icons already hold the right states
				// when a hidden object is shown again.
				this.gameObject.SetActive(value != AppMain.CharaAttr.None);
			}
		}
	}
}
