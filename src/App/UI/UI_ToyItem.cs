/*
 * A stock list row for a toy. Write-only properties format the time and set the name. Get/set
 * properties choose one of two info panels, toggle a preparation state, and show or hide a "new"
 * marker, all by switching child objects on or off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App.UI
{
	public class UI_ToyItem : UI_StockListItem
    {
        [Header("Private Reference")]
        [SerializeField] Text textTime;
        [SerializeField] Text textName;
        [SerializeField] protected GameObject objInfoFirst;
        [SerializeField] protected GameObject objInfoSecond;
        [SerializeField] GameObject objPreparation;
        [SerializeField] protected GameObject objNew;
        [SerializeField] protected GameObject objInactive;

        [SerializeField] string strFmtTime;
        /// <summary>
        /// strFmtTime is set in the inspector and uses {0}. For example, "{0}min" with 30 gives
        /// "30min".
        /// </summary>
        public int Time { set { textTime.text = string.Format(strFmtTime, value); } }
        public string Name { set { textName.text = value; } }
        /// <summary>
        /// A value of 1 shows the first panel and any other value shows the second. The getter
        /// returns only 1 or -1, so setting 0 reads back as -1.
        /// </summary>
        public int Info
        {
            get { return objInfoFirst.gameObject.activeSelf ? 1 : -1; }
            set
            {
                if (value == 1)
                {
                    objInfoFirst.SetActive(true);
                    objInfoSecond.SetActive(false);
                }
                else
                {
                    objInfoFirst.SetActive(false);
                    objInfoSecond.SetActive(true);
                }
            }
        }
        public bool Preparation
        {
            get { return objPreparation.activeSelf; }
            // true shows both the preparation and inactive overlays and makes the row's own Button
            // non-interactable. This needs a Button on the same object.
            set { objPreparation.SetActive(value); objInactive.SetActive(value); gameObject.GetComponent<Button>().interactable = !value; }
        }
        public bool New
        {
            get { return objNew.activeSelf; }
            set { objNew.SetActive(value); }
        }

        protected override void Awake()
        {
            base.Awake();
        }

        void Start()
        {
        }

        void Update()
        {
        }
    }
}
