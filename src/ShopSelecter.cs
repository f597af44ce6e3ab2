/*
 * Positions a shop scroll view using the app state read in Awake. After a frame, a DataStore with
 * interior false turns off scrolling and both cursors. Unless the saved state is
 * ChangeInteriorShop, the view starts at the left end (0). Otherwise it starts at the right end
 * (1), with snap and scroll options off for 1.1 seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Cymemex.Framework;

public class ShopSelecter : MonoBehaviour
{
	[SerializeField]
	private ScrollRect		scroll;
	[SerializeField]
	private UI_ScrollOpt	scrollOpt;
	[SerializeField]
	private UI_ScrollPageSnap	scrollSnap;
	private AppMain.AppState saveState;

	private void Awake()
	{
		saveState = Core.I.App.appState;
	}

	private IEnumerator Start()
	{
		yield return null;

		var ds = FindObjectOfType<DataStore>();
		if(ds && !ds.interior)
		{
			GetComponentInChildren<ScrollRect>().enabled	= false;
			transform.Find("NextCursor").gameObject.SetActive(false);
			transform.Find("PrevCursor").gameObject.SetActive(false);
			GetComponentInChildren<UI_ScrollOpt>().enabled	= false;
		}

		yield return null;

		if (saveState != AppMain.AppState.ChangeInteriorShop)
		{
			scroll.horizontalNormalizedPosition	= 0f;
			yield break;
		}

		scrollOpt.enabled		= false;
		scrollSnap.enabled		= false;
		scroll.horizontalNormalizedPosition	= 1f;

		yield return StartCoroutine(waitTime());

		scrollOpt.enabled	= true;
		scrollSnap.enabled	= true;
	}

	private IEnumerator waitTime()
	{
		yield return new WaitForSeconds(1.1f);
		// Only the previous cursor shows, since the view sits at its right end.
		scrollOpt.nextCursor.SetActive(false);
		scrollOpt.prevCursor.SetActive(true);
	}
}
