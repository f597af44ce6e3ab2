/*
 * Three character icons in a fixed order: index 0 Kuma, 1 Kokuma, 2 Tori. InitializeIcon records
 * in each Image's enabled flag which characters apply.
 */
namespace App.UI
{
	using UnityEngine;
	using UnityEngine.UI;

	public class UI_PutToyNaviArrow : MonoBehaviour 
	{
		[Header("Private Reference")]
		[SerializeField] Image[] icon;

		void Start() {}
		void Update() {}

		public void InitializeIcon(AppMain.CharaAttr attr)
		{
			icon[0].enabled = ((attr & AppMain.CharaAttr.Kuma) != 0) ? true : false;
			icon[1].enabled = ((attr & AppMain.CharaAttr.Kokuma) != 0) ? true : false;
			icon[2].enabled = ((attr & AppMain.CharaAttr.Tori) != 0) ? true : false;
		}

		public void UpdateIcon(AppMain.CharaAttr attr)
		{
			// An icon is shown only when both the attr given to InitializeIcon and the current
			// attr contain its flag, so InitializeIcon must come first.
			icon[0].gameObject.SetActive((attr & AppMain.CharaAttr.Kuma) != 0 && icon[0].enabled);
			icon[1].gameObject.SetActive((attr & AppMain.CharaAttr.Kokuma) != 0 && icon[1].enabled);
			icon[2].gameObject.SetActive((attr & AppMain.CharaAttr.Tori) != 0 && icon[2].enabled);
		}
	}
}
