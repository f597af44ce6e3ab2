/*
 * Coin effect for the cleaning scene: Start plays a sound and launches a Jump with random power,
 * and once the bounce has settled Update plays the back tween once.
 */
using Cymemex.Framework;
using UnityEngine;

public class CleaningCoin : MonoBehaviour
{
    #region Private Reference
    [Header("Private Reference")]
    [SerializeField]
    private Script_SpriteStudio_Root ssAnime;

    [SerializeField]
    private Jump jump;

    [SerializeField]
    private Cymemex.Library.DoTweenController backTween;
    #endregion

    private void Awake()
    {
    }

    private void Start()
    {
        Core.I.App.PlaySe(AppMain.Se.GetCoinInCleaning);

        // The int range gives 40 to 59; power 50, for example, gives pwrMove 10 and a sideways
        // speed between -10 and 10.
        var power = Random.Range(40, 60);
        var pwrMove = power * 0.2f;
        this.jump.Action(power, 8, Random.Range(-pwrMove, pwrMove));     
    }

    private void Update()
    {
        // Disabling the Jump stops its Update and also makes this branch run only once.
        if (!this.jump.IsMove && this.jump.enabled)
        {
            this.backTween.Play();
            this.jump.enabled = false;
        }
    }
}
