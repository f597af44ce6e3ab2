/*
 * One row of the gift-received dialog. Name writes the same text to two labels. SetNum picks a
 * count format by reward category and then shows either the name-only label or the name-with-count
 * layout, depending only on whether the count is above 1.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Cymemex.Framework.UI;
using App.Entity;

namespace App.UI
{
    /// <summary>
    /// ギフト獲得確認ダイアログ
    /// </summary>
    public class UI_GiftCompleteItem : MonoBehaviour
    {
        [Header("Private Reference")]
        [SerializeField]
        private Image imageTumb;
        [SerializeField]
        private Text textNameOnly;
        [SerializeField]
        private Text textName;
        [SerializeField]
        private UI_AttrIcon objIcon;
        [SerializeField]
        private Text textNum;
        [SerializeField]
        private string strFmtCoinUnit;
        [SerializeField]
        private string strFmtDiaUnit;
        [SerializeField]
        private string strFmtKeyUnit;
        [SerializeField]
        private string strFmtOtherUnit;

        /// <summary>
        /// Stored by SetNum. Nothing else here reads them.
        /// </summary>
        private AppMain.RewardCategory _rewardCategory;
        private int _num;

        public Image Thumb
        {
            // The setter is private, so callers change the image's sprite through Thumb instead of
            // swapping the Image.
            private set
            {
                imageTumb = value;
            }
            get
            {
                return imageTumb;
            }
        }

        public string Name
        {
            set
            {
                // Both labels get the name, so it shows whichever one SetNum leaves visible.
                textNameOnly.text = value;
                textName.text = value;
            }
            get
            {
                return textName.text;
            }
        }

        public AppMain.CharaAttr CharaAttr
        {
            set
            {
                // Passed straight to the attribute icon, which draws it.
                objIcon.CharaAttr = value;
            }
            get
            {
                return objIcon.CharaAttr;
            }
        }

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }

        /// <summary>
        /// 個数表示
        /// </summary>
        /// <param name="num"></param>
        public void SetNum(AppMain.RewardCategory rewardCategory, int num)
        {
            _rewardCategory = rewardCategory;
            _num = num;

            // Coin, dia and key always show a count, even 1. For other rewards, Toy with 3 gives
            // strFmtOtherUnit with 3, and Toy with 1 gives a blank count.
            if (_rewardCategory == AppMain.RewardCategory.Coin)
            {
                textNum.text = string.Format(strFmtCoinUnit, _num);
            }
            else if (_rewardCategory == AppMain.RewardCategory.Dia || _rewardCategory == AppMain.RewardCategory.PaidDia)
            {
                textNum.text = string.Format(strFmtDiaUnit, _num);
            }
            else if (_rewardCategory == AppMain.RewardCategory.Key)
            {
                textNum.text = string.Format(strFmtKeyUnit, _num);
            }
            else if (_num > 1)
            {
                textNum.text = string.Format(strFmtOtherUnit, _num);
            }
            else
            {
                textNum.text = string.Empty;
            }
            // Visibility depends only on num: 3 coins show textName, while 1 coin shows
            // textNameOnly even though its count text is filled.
            if (_num > 1)
            {
                textNameOnly.gameObject.SetActive(false);
                textName.gameObject.SetActive(true);
            }
            else
            {
                textNameOnly.gameObject.SetActive(true);
                textName.gameObject.SetActive(false);
            }
        }
    }
}
