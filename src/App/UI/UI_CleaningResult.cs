/*
 * Shows the coin and dia rewards of a cleaning result, and lets the caller toggle the finish
 * button and the tap prompt.
 */
using UnityEngine;
using UnityEngine.UI;
using UI = UnityEngine.UI.Image;


namespace App.UI
{
    /// <summary>
    /// お手伝いシステム 結果
    /// </summary>
    public class UI_CleaningResult : UI_Dialog
    {
        [Header("Private Reference")]
        //お手伝いアイテム最初はオフに
        [SerializeField] GameObject itemWindow;
        //獲得報酬 金額
        [SerializeField] Text textCoin;
        //獲得報酬 ダイヤ数
        [SerializeField] Text textDia;
        //終了ボタンオンオフ
        [SerializeField] Button finishButton;
        //プロンプトオンオフ
        [SerializeField] GameObject objPromptTap;


        // 結果
        public void SetValue(int coin, int dia)
        {
            // Interpolating with an empty string just turns the int into text, so a coin value of
            // 150 shows "150".
            textCoin.text = $"{ string.Empty }{ coin}";
            textDia.text = $"{ string.Empty}{ dia}";
            // Filling in the rewards also hides the item window.
            itemWindow.SetActive(false);
        }

        public void SetFinishButtonEnabled(bool enabled)
        {
            // This sets the component's enabled flag, not interactable, so a disabled button stops
            // taking clicks.
            finishButton.enabled = enabled;
        }

        public void ShowPromptTap(bool value)
        {
            objPromptTap.SetActive(value);
        }
    }
}
