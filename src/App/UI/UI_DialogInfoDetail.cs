/*
 * Shows one news item. It has a date, a category icon and a title, plus a web view of the item's
 * page that opens once the window finishes opening. A toggle adds or removes the item's id in the
 * stored "don't show" list. The web view is closed both from the OK button and when the object is
 * destroyed.
 */
using System;
using System.Collections.Generic;
using Cymemex.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace App.UI
{
    public class UI_DialogInfoDetail : UI_Dialog
    {
        [Header("Private Reference")]
        [SerializeField] private RectTransform viewRectTransform;
        [SerializeField] private Canvas canvas;
        [SerializeField] private Text textDate;
        [SerializeField] private Image imageCategory;
        [SerializeField] private Text textTitle;
        [SerializeField] private Sprite[] spritesCategory;
        [SerializeField] private Toggle toggleNoInfoDetail;

        public Action OnOk {get; set;}
        public int infoId { get; set; }

        public string Date
        {
            set { textDate.text = value; }
        }

        private UI_DialogInfo.InfoCategory _category;
        public UI_DialogInfo.InfoCategory Category
        {
            get { return _category; }
            set {
                _category = value;
                // The sprite index is the category value minus 1. None (0) gives −1 and hides the
                // icon, and Maintenance (1) uses sprite 0. Any value past the array's end also
                // hides the icon.
                int i = (int)value - 1;
                if (i < 0 || i >= spritesCategory.Length) {
                    imageCategory.gameObject.SetActive(false);
                } else {
                    imageCategory.sprite = spritesCategory[i];
                    imageCategory.gameObject.SetActive(true);
                }
            }
        }

        public string Title
        {
            set { textTitle.text = value; }
        }

        public bool NoInfoDetail
        {
            get {
                if (toggleNoInfoDetail != null) {
                    return toggleNoInfoDetail.isOn;
                } else {
                    // With no toggle assigned, the answer comes from whether infoId is in the
                    // stored list.
                    return AppUtil.GetNoInfoDetailList().IndexOf(infoId) != -1;
                }
            }
            set {
                if (toggleNoInfoDetail != null) {
                    toggleNoInfoDetail.isOn = value;
                }
            }
        }

        public string url { get; set; }

        // Use this for initialization
        void Start()
        {
            // WindowController
            GetComponent<UI_WindowController>().onOpened = () => {
                // The margins are fitted to viewRectTransform before the page opens, and only
                // after the window reports it has opened. This requires a UI_WindowController on
                // the same object.
                SingletonMonoBehaviour<Core>.I.App.webViewController.SetMarginsInCanvas(viewRectTransform, canvas);
                SingletonMonoBehaviour<Core>.I.App.webViewController.Open(url);
            };
            // infoId must be set before Start runs, as UI_DialogInfo does right after opening, or
            // the toggle reflects the wrong entry.
            NoInfoDetail = AppUtil.GetNoInfoDetailList().IndexOf(infoId) != -1;
        }

        public void OnButtonOkClick()
        {
            // The web view is closed before the dialog closes. OnDestroy closes it again in case
            // the dialog goes away another way.
            SingletonMonoBehaviour<Core>.I.App.webViewController.Close();
            Close();
            if (OnOk != null) {
                OnOk();
            }
        }

        void OnDestroy()
        {
            SingletonMonoBehaviour<Core>.I.App.webViewController.Close();
        }

        public void OnButtonNoInfoDetailClick(Toggle toggle)
        {
            /// 非表示リストに追加
            var noInfoDetailList = AppUtil.GetNoInfoDetailList();
            // The id is added only when the toggle is on and the id is missing, and removed only
            // when the toggle is off and the id is present. The list is saved either way.
            if (toggle.isOn && noInfoDetailList.IndexOf(infoId) == -1) {
                noInfoDetailList.Add(infoId);
            }
            if (toggle.isOn == false && noInfoDetailList.IndexOf(infoId) != -1) {
                noInfoDetailList.Remove(infoId);
            }
            AppUtil.PutNoInfoDetailList(noInfoDetailList);
        }
    }
}
