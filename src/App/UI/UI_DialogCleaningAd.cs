/*
 * Dialog that offers a reward for watching an ad, labelled with the reward name and amount. Yes
 * and No each close the dialog and then run the caller's OnYes or OnNo action.
 */
using UnityEngine;
using UnityEngine.UI;
using LSLibrary.AttributeLoader;
using UI = UnityEngine.UI.Image;


namespace App.UI
{
    /// <summary>
    /// お手伝いシーン 広告ダイアログ
    /// </summary>
    public class UI_DialogCleaningAd : UI_Dialog
    {
        [Header("Private Reference")]
        [SerializeField] Text textName;
        [SerializeField] string strFmtCoinUnit;
        [SerializeField] string strFmtDiaUnit;
        [SerializeField] string strFmtOtherUnit;

        public global::System.Action OnYes { get; set; }
        public global::System.Action OnNo { get; set; }


        /// <summary>
        /// Set by the Yes path and never cleared in this class, so OnYes runs at most once per
        /// dialog even on repeated taps.
        /// </summary>
        bool isDone = false;


        void Start()
        {
        }

        void Update()
        {
        }


        public void SetNum(string name, AppMain.RewardCategory rewardCategory, int num)
        {
            // Coin and Dia always append their unit format; other categories append
            // strFmtOtherUnit only for amounts above 1. Example: num 1 shows just the name, num 3
            // shows the name plus the format filled with 3.
            if (rewardCategory == AppMain.RewardCategory.Coin)
            {
                textName.text = name + string.Format(strFmtCoinUnit, num);
            }
            else if (rewardCategory == AppMain.RewardCategory.Dia)
            {
                textName.text = name + string.Format(strFmtDiaUnit, num);
            }
            else
            {
                if (num > 1)
                {
                    textName.text = name + string.Format(strFmtOtherUnit, num);
                }
                else
                {
                    textName.text = name;
                }
            }
        }


        //ダイアログYesボタンを押したときの操作を記述します。
        public void OnButtonYesClick()
        {
            if (isDone)
            {
                return;
            }
            isDone = true;
            // Close runs before OnYes, so the action can open another dialog once this one is
            // closing.
            Close();

            if (OnYes != null) OnYes();//呼び出したダイアログがYesボタンを押したときの操作を行います。
        }

        //ダイアログNoボタンを押したときの操作を記述します。
        public void OnButtonNoClick()
        {
            // The No path has no isDone guard, so each tap closes the dialog and runs OnNo again.
            Close();

            if (OnNo != null) OnNo();//呼び出したダイアログがNoボタンを押したときの操作を行います。
        }
    }
}
