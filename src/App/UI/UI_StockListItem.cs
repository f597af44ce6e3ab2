/*
 * One selectable stock slot showing a thumbnail, background, attribute icon, selection highlight
 * and remaining count; setNum keeps both counts readable while only their difference is displayed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App.UI
{
    public class UI_StockListItem : MonoBehaviour
    {
        public Image imageTumb;

        [Header("Private Reference")]
        [SerializeField]
        protected Image imageBg;

        [SerializeField]
        protected Image imageBgSelected;

        public int listIdx { get; set; }

        public int num { get; private set; }

        public int usedNum { get; private set; }

        public Image Bg
        {
            get { return imageBg; }
            protected set { imageBg = value; }
        }

        [SerializeField]
        private UI_AttrIcon objIcon;

        public AppMain.CharaAttr CharaAttr
        {
            get { return objIcon.CharaAttr; }
            set { objIcon.CharaAttr = value; }
        }

        [SerializeField]
        protected Text textNum;

        [SerializeField]
        private GameObject objSelected;

        /// <summary>
        /// Selection drives two objects together, but the getter reads only objSelected, so both
        /// stay in step only when changed through this setter.
        /// </summary>
        public bool Selected
        {
            get { return objSelected.activeSelf; }
            set { objSelected.SetActive(value); imageBgSelected.gameObject.SetActive(value); }
        }

        [SerializeField]
        private string strFmtStock;

        [SerializeField]
        private string strFmtStockWithUsed;

        /// <summary>
        /// Only objSelected starts hidden, and only when assigned; imageBgSelected keeps its placed
        /// state.
        /// </summary>
        protected virtual void Awake()
        {
            if (objSelected != null)
                objSelected.SetActive(false);
        }

        public void setNum(int num, int usedNum = 0)
        {
            this.num = num;
            this.usedNum = usedNum;
            // Shows the remaining count through strFmtStock's first placeholder: num 5 with
            // usedNum 2 shows 3.
            textNum.text = string.Format(strFmtStock, num - usedNum);
        }

    }
}
