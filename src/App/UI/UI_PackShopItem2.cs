/*
 * Pack shop row holding thumbnail, date and buy button references; Initialize has an empty body,
 * so calling it changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App.UI
{
	public class UI_PackShopItem2 : MonoBehaviour
	{
		[Header("Private Reference")]
		[SerializeField]
		Image imageThumb;

		[SerializeField]
		Text textDate;

		[SerializeField]
		Button buttonBuy;

		public void Initialize(Entity.PackProduct pack)
		{
		}

		Entity.PackProductItem item;

	}
}
