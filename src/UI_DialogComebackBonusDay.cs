/*
 * Shows one day cell of the comeback bonus calendar. Initialize sets the icon, the day label, the
 * amount and the stamp state, and the Start coroutine animates the stamp only for the current day.
 * Initialize must run before this component's Start, as it does when called from the dialog's
 * Awake; otherwise the play flag it sets is read too early.
 */
using System.Collections;
using System.Collections.Generic;
using Cymemex.Framework;
using Cymemex.Library;
using UnityEngine;
using UnityEngine.UI;

using Entity = App.Entity;

public class UI_DialogComebackBonusDay : MonoBehaviour
{
	[SerializeField]
	private Sprite coinSprite;
	[SerializeField]
	private Sprite diaSprite;

	[SerializeField]
	private Text no;
	[SerializeField]
	private Image image;
	[SerializeField]
	private Text amount;

	[SerializeField]
	private DoTweenController tween;

	bool play = false;

	public void Initialize(Entity.ComebackBonusItem item, int today) {
		// Only categories 1, 2 and 6 change the sprite; any other category keeps the scene's
		// image.
		switch(item.category) {
			case 1:
				image.sprite = coinSprite;
				break;
			case 2:
				image.sprite = diaSprite;
				break;
			case 6:
				SingletonMonoBehaviour<Core>.I.App.assetBundleController.LoadSnackThumb(item.itemId, (Sprite s) =>
				{
					image.sprite = s;
				});
				break;
		}

		no.text = item.day.ToString() + "日目";
		amount.text = "x" + item.num.ToString();

		// Past days show the stamp at once at normal scale. Today's stamp is hidden here and
		// revealed by Start, and future days stay unstamped.
		if(item.day < today) {
			tween.gameObject.SetActive(true);
			tween.transform.localScale = Vector3.one;
		} else if(item.day == today) {
			play = true;
			tween.gameObject.SetActive(false);
		} else {
			tween.gameObject.SetActive(false);
		}
	}

	IEnumerator Start()
	{
		if(play) {
			// Waits ten frames before the stamp appears.
			for(int i = 0; i < 10; i++) {
				yield return null;
			}
			tween.gameObject.SetActive(true);
			var rt = tween.GetComponent<RectTransform>();
			// The stamp is enlarged 50 times before the tween plays. SetParent with
			// worldPositionStays true moves it four levels up but keeps its place on screen, so it
			// is no longer confined to the cell.
			rt.localScale = new Vector3(50, 50, 50);
			rt.SetParent(transform.parent.parent.parent.parent, true);
			tween.Play ();

			yield break;
		}
	}

	public void OnCompleteTween()
	{
		SingletonMonoBehaviour<Core>.I.App.PlaySe(AppMain.Se.Hanko);
	}
}
