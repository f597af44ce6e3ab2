/*
 * One row of a gift list that shows a message, a name, a thumbnail and a count, and carries its
 * gift id for the caller. SetNum chooses the count text by reward category, using the same rules
 * as the gift-received row but without switching the name layout.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Cymemex.Framework.UI;
using App.Entity;

namespace App.UI
{
    /// <summary>
    /// 運営からのギフトダイアログ
    /// </summary>
    public class UI_GiftItem : MonoBehaviour
    {
        [Header("Private Reference")]
        [SerializeField]
        private Image imageTumb;
        [SerializeField]
        private Text textMsg;
        [SerializeField]
        private Text textName;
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

        private AppMain.RewardCategory _rewardCategory;
        private int _num;
        

        /// <summary>
        /// Only stored here, for whoever handles this row to identify the gift.
        /// </summary>
        public int giftId { get; set; }

        public string Msg
        {
            set
            {
                textMsg.text = value;
            }
            get
            {
                return textMsg.text;
            }
        }

        public string Name
        {
            set
            {
                textName.text = value;
            }
            get
            {
                return textName.text;
            }
        }

        public Image Thumb
        {
            set
            {
                // Replaces which Image the row refers to. It does not change the sprite on screen.
                imageTumb = value;
            }
            get
            {
                return imageTumb;
            }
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

            // Coin, dia (free or paid) and key always show a count with their own unit format, so
            // 1 coin still shows strFmtCoinUnit with 1.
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
        }
    }
}
