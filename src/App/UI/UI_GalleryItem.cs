/*
 * One gallery entry in a list, with a normal layout and an event layout that show the same name
 * and completion count. The Event flag switches between the two layouts. While Event is on, Update
 * rewrites the remaining-time text every frame from the end date given to SetTerm. ToggleName
 * swaps between showing the name and showing the completion count.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace App.UI
{
    /// <summary>
    /// ギャラリーアイテム UIロジック.
    /// </summary>
    public class UI_GalleryItem : MonoBehaviour
    {
        #region Exposed to the editor.

        [Header("Private Reference")]
        [SerializeField]
        private Image imageTumb;

        [SerializeField]
        private Image imageComplete;

        [SerializeField]
        private GameObject objNormalItem;

        [SerializeField]
        private GameObject objName;

        [SerializeField]
        private Text textName;

        [SerializeField]
        private Text textCompNum;

        [SerializeField]
        private GameObject objEventItem;

        [SerializeField]
        private Text textNameEvent;

        [SerializeField]
        private Text textCompNumEvent;

        [SerializeField]
        private GameObject objCompNum;

        [SerializeField]
        private GameObject objEvent;

        [SerializeField]
        private Text textTerm;

        /// <summary>
        /// Format strings for the remaining time, each given one number as {0}.
        /// </summary>
        [SerializeField]
        private string strFmtRemainDay;

        [SerializeField]
        private string strFmtRemainHour;

        [SerializeField]
        private string strFmtRemainMinute;

        [SerializeField]
        private Button buttonEvent;
        #endregion Exposed to the editor

        public int galleryId { get; set; }

        public int eventId { get; set; }

        public Image Thumb
        {
            get { return imageTumb; }
            private set { imageTumb = value; }
        }

        public string Name
        {
            get
            {
                return textName.text;
            }
            set
            {
                textName.text = value;
                textNameEvent.text = value;
            }
        }

        /// <summary>
        /// Reads objEvent's active state, which the setter keeps equal to the event layout's.
        /// </summary>
        public bool Event
        {
            get
            {
                return objEvent.activeSelf;
            }
            set
            {
                objEvent.SetActive(value);
                objNormalItem.SetActive(!value);
                objEventItem.SetActive(value);
            }
        }

        private DateTime _openEventDate = DateTime.MinValue;
        public DateTime OpenEventDate
        {
            get
            {
                return _openEventDate;
            }
        }

        private DateTime _endEventDate = DateTime.MinValue;
        public DateTime EndEventDate
        {
            get
            {
                return _endEventDate;
            }
        }

        private void Update()
        {
            // Skipped for normal items, so their term text is not refreshed.
            if (Event)
            {
                textTerm.text = GetRemainTimeStr();
            }
        }

        #region public Method

        public void SetButtonActive(bool value)
        {
            // The Button is looked up on this item's own GameObject on each call, and the event
            // button is hidden together with disabling it.
            var button = this.gameObject.GetComponent<Button>();
            button.interactable = value;
            buttonEvent.gameObject.SetActive(value);
        }

        public void SetCompleteNum(int num, int numMax)
        {
            textCompNum.text = string.Format("{0}/{1}", num, numMax);
            textCompNumEvent.text = string.Format("{0}/{1}", num, numMax);
            // The completion mark shows only when every piece is collected, for example 5 of 5.
            // The same count is written to both layouts.
            imageComplete.gameObject.SetActive(num == numMax);
        }

        public void SetTerm(DateTime openEventDate, DateTime endEventDate)
        {
            _openEventDate = openEventDate;
            _endEventDate = endEventDate;
        }

        private string GetRemainTimeStr()
        {
            // An end date that was never set (still DateTime.MinValue) shows zero minutes.
            if (EndEventDate == DateTime.MinValue)
            {
                return string.Format(strFmtRemainMinute, 0);
            }
            // The difference is split, as milliseconds, into whole days, hours within the day and
            // minutes within the hour. For example, 7,500,000 gives 0 days, 2 hours and 5 minutes,
            // and shows the hour format with 2.
            int term = AppUtil.DateTimeToTime(EndEventDate) - AppUtil.DateTimeToTime(DateTime.Now);
            int day = term / 86400000;
            int hour = (term % 86400000) / 3600000;
            int minute = (term % 3600000) / 60000;

            // Only the largest nonzero unit is shown. A term under one minute, or one already
            // past, falls through to zero minutes.
            if (day > 0)
            {
                return string.Format(strFmtRemainDay, day);
            }
            else if (hour > 0)
            {
                return string.Format(strFmtRemainHour, hour);
            }
            else if (minute > 0)
            {
                return string.Format(strFmtRemainMinute, minute);
            }

            return string.Format(strFmtRemainMinute, 0);
        }
        #endregion public Method

        public void ToggleName(bool show)
        {
            // Does nothing when either object is not assigned.
            if (objCompNum == null || objName == null)
            {
                return;
            }
            if (show)
            {
                objName.gameObject.SetActive(true);
                objCompNum.SetActive(false);
            }
            else
            {
                objName.gameObject.SetActive(false);
                objCompNum.SetActive(true);
            }
        }
    }
}
