/*
 * Shows one day of a start-dash bonus with its reward image, day label, amount and stamp.
 * Initialize sets these from the item and today; Start animates today's stamp.
 */
using App.Entity;
using App.UI;
using DG.Tweening;
using Cymemex.Framework;
using Cymemex.Library;
using UnityEngine;
using UnityEngine.UI;

public class UI_DialogStartDashBonusDay : MonoBehaviour
{
    [SerializeField]
    private Sprite coinSprite, diaSprite;
    [SerializeField] private Text no;
    [SerializeField] private Image image;
    [SerializeField] private Text amount;
    [SerializeField] private DoTweenController tween;
    private bool play;

    public void Initialize(StartDashBonusItem item, int today)
    {
        // Other categories leave the sprite unchanged; category 6 sets it only once the asset
        // callback runs.
        if (item.category == 1)
            image.sprite = coinSprite;
        else if (item.category == 2)
            image.sprite = diaSprite;
        else if (item.category == 6)
        {
            SingletonMonoBehaviour<Core>.I.App.assetBundleController.LoadSnackThumb(item.itemId, sprite =>
            {
                image.sprite = sprite;
            });
        }

        no.text = item.day + "日目";
        amount.text = "x" + item.num;
        // Earlier days show the stamp at normal size; today's waits for Start; later days show
        // none.
        if (item.day < today)
        {
            tween.gameObject.SetActive(true);
            tween.transform.localScale = Vector3.one;
        }
        else if (item.day == today)
        {
            play = true;
            tween.gameObject.SetActive(false);
        }
        else
        {
            tween.gameObject.SetActive(false);
        }
    }

    System.Collections.IEnumerator Start()
    {
        // play is read only here, once, so Initialize must run before Unity calls Start.
        if (play)
        {
            // アニメーション再生安定化のため念の為待つ
            for (var i = 0; i < 10; ++i)
                yield return null;

            tween.gameObject.SetActive(true);
            var rt = tween.GetComponent<RectTransform>();
            rt.localScale = new Vector3(50, 50, 50);
            // With worldPositionStays true, the 50x size and position are kept in world space
            // during the move.
            rt.SetParent(transform.parent.parent.parent.parent, true);
            tween.Play();
        }
    }

    public void OnCompleteTween()
    {
        SingletonMonoBehaviour<Core>.I.App.PlaySe(AppMain.Se.Hanko);
    }
}
