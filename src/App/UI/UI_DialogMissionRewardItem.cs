/*
 * Popup that shows a claimed mission reward: its thumbnail, name, optional character attribute
 * icon and a count formatted by reward type. OK closes it and then runs the OnOk callback.
 */
using static AppMain;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace App.UI
{
    public class UI_DialogMissionRewardItem : UI_Dialog
    {
        [Header("Private Reference")]
        [SerializeField]
        private Image imageThumb;

        [SerializeField]
        private UI_AttrIcon objIcon;

        [SerializeField]
        private Text textName;

        [SerializeField]
        private Text textNum;

        [SerializeField]
        private string strFmtCoinUnit;

        [SerializeField]
        private string strFmtDiaUnit;

        [SerializeField]
        private string strFmtOtherUnit;

        /// <summary>
        /// Invoked after Close when OK is pressed. The mission card sets it only when the reward
        /// opens a new shop item.
        /// </summary>
        public Action OnOk { get; set; }
        
        public Image Thumb
        {
            get { return imageThumb; }
            set { imageThumb = value; }
        }

        public CharaAttr CharaAttr
        {
            get { return objIcon.CharaAttr; }
            // None hides the attribute icon. Any other value shows it.
            set
            {
                objIcon.CharaAttr = value;
                if (value == CharaAttr.None)
                {
                    objIcon.gameObject.SetActive(false);
                }
                else
                {
                    objIcon.gameObject.SetActive(true);
                }
            }
        }

        public string Name
        {
            get { return textName.text; }
            set { textName.text = value; }
        }

        public int Num
        {
            get
            {
                return _num;
            }
        }
        private RewardCategory _rewardCategory;
        private int _num;

        #region MonoBehaviour

        private void Start()
        {

        }

        private void Update()
        {

        }

        #endregion

        #region Public method

        /// <summary>
        /// Chooses one of three serialized format strings, each of which must contain {0}. Coin and
        /// dia have their own, and every other category uses strFmtOtherUnit.
        /// </summary>
        public void SetNum(RewardCategory rewardCategory, int num)
        {
            _rewardCategory = rewardCategory;
            _num = num;

            if (_rewardCategory == RewardCategory.Coin)
            {
                textNum.text = string.Format(strFmtCoinUnit, _num);
            }
            else if (_rewardCategory == RewardCategory.Dia)
            {
                textNum.text = string.Format(strFmtDiaUnit, _num);
            }
            else
            {
                textNum.text = string.Format(strFmtOtherUnit, _num);
            }
        }

        #endregion

        #region Button

        public void OnButtonOkClick()
        {
            Debug.Log("ミッション報酬受取完了のOK");
            // The popup closes before OnOk runs, so a dialog opened by the callback is not closed
            // along with this one.
            Close();
            
            if (OnOk != null) OnOk();
        }

        #endregion
    }
}
