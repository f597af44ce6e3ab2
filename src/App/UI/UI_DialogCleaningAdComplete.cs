/*
 * Dialog shown after an ad reward is granted, with a thumbnail, an optional attribute icon and a
 * label of the reward name and amount. OK closes it and then runs OnOk. The label rule is the same
 * as in the ad offer dialog: units for coins and dia, and a count for other rewards only above
 * one.
 */
using UnityEngine;
using UnityEngine.UI;
using LSLibrary.AttributeLoader;
using UI = UnityEngine.UI.Image;


namespace App.UI
{
    /// <summary>
    /// お手伝いシーン 完了ダイアログ
    /// </summary>
    public class UI_DialogCleaningAdComplete : UI_Dialog
    {
        [Header("Private Reference")]
        [SerializeField] Image imageThumb;
        [SerializeField] UI_AttrIcon objIcon;
        [SerializeField] Text textName;
        [SerializeField] string strFmtCoinUnit;
        [SerializeField] string strFmtDiaUnit;
        [SerializeField] string strFmtOtherUnit;

        /// <summary>
        /// The setter swaps which Image this dialog points at; it does not change the sprite of the
        /// Image already on screen.
        /// </summary>
        public Image Thumb
        {
            get
            {
                return imageThumb;
            }
            set
            {
                imageThumb = value;
            }
        }

        public AppMain.CharaAttr CharaAttr
        {
            get
            {
                return objIcon.CharaAttr;
            }
            set
            {
                // The icon is hidden when the value equals the enum's default, the member whose
                // value is 0, and shown for any other value.
                objIcon.CharaAttr = value;
                if(objIcon.CharaAttr == default(AppMain.CharaAttr))
                {
                    objIcon.gameObject.SetActive(false);
                }
                else
                {
                    objIcon.gameObject.SetActive(true);
                }
            }
        }

        public global::System.Action OnOk { get; set; }

        void Start()
        {
        }

        void Update()
        {
        }


        public void SetNum(string name, AppMain.RewardCategory rewardCategory, int num)
        {
            // Example: Dia with 5 appends strFmtDiaUnit filled with 5; a non-coin, non-dia reward
            // with num 1 shows only the name.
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


        public void OnButtonOkClick()
        {
            // Closing happens before OnOk, so the caller's action runs with this dialog already
            // closing.
            this.Close();

            if (OnOk != null) OnOk();
        }
    }
}
