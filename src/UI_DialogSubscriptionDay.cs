/*
 * One day cell of the subscription calendar. Initialize sets the cell's icon, day number and
 * amount, and sets its stamp by comparing the day with "today": stamped if past, marked to play if
 * today, hidden if later. For today's cell, Start waits ten frames, then enlarges the stamp, moves
 * it up the hierarchy and plays its tween.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using App.Entity;

public class UI_DialogSubscriptionDay : MonoBehaviour
{
    [SerializeField] Sprite coinSprite;
    [SerializeField] Sprite diaSprite;

    [SerializeField] Text no;
    [SerializeField] Image image;
    [SerializeField] Text amount;

    [SerializeField] App.UI.UI_Tween tween;

    private bool play;

    /// <summary>
    /// Category 1 shows the coin sprite, and every other category shows the diamond sprite.
    /// </summary>
    public void Initialize(SubscriptionItem item, int today)
    {
        if (item.category == 1)
            image.sprite = coinSprite;
        else
            image.sprite = diaSprite;

        no.text = item.no.ToString();
        amount.text = "x" + item.num.ToString();

        // For example, with today = 3, cells 1 and 2 show the stamp at scale 1, cell 3 sets play,
        // and cells 4 and later stay hidden.
        if (item.no < today)
        {
            tween.gameObject.SetActive(true);
            tween.transform.localScale = Vector3.one;
        }
        else if(item.no == today)
        {
            play = true;
            tween.gameObject.SetActive(false);
        }
        else
        {
            tween.gameObject.SetActive(false);
        }

        // The first tween setting's value is set to (1, 1, 1) on every cell, not only on the one
        // that plays.
        tween.tweenSettings[0].value = new Vector3(1f, 1f, 1f);
    }

    IEnumerator Start()
    {
        // play is set by Initialize. The dialog calls Initialize from its Awake, which runs before
        // this Start.
        if(play)
        {
            for(int i = 0; i < 10; ++i)
            {
                yield return null;
            }

            tween.gameObject.SetActive(true);

            RectTransform rt = tween.GetComponent<RectTransform>();
            // The stamp starts at 50 times its scale. It is reparented four levels up with its
            // world position kept before the tween plays.
            rt.localScale = new Vector3(50f, 50f, 50f);
            rt.SetParent(this.transform.parent.parent.parent.parent, true);

            tween.Play(null);
        }
    }
}
