/*
 * News list dialog. On start it asks the API for news. On success it builds one row per entry that
 * is within its open–end window and passes the Android platform check. The read list is loaded
 * from AppUtil and marks unread news from the last seven days as new. Clicking a row opens a
 * detail dialog, adds the entry to the read list, saves it, and clears the row's new mark. A
 * toggle stores whether the news list is turned off in the app preferences.
 */
using System;
using System.Collections.Generic;
using Cymemex.Framework;
using App.Entity;
using UnityEngine.UI;
using UnityEngine;

namespace App.UI
{
    public class UI_DialogInfo : UI_Dialog
    {
        [Header("Private Reference")]
        [SerializeField] private UI_InfoItem itemOriginal;
        [SerializeField] private UI_DialogInfoDetail DialogInfoDetail;  // 詳細ダイアログ
        //表示する日付の書式を設定するstring型。Inspector上から設定すること。
        [SerializeField, Multiline]
        private string strFmtTime = "";
        [SerializeField] private Toggle toggleNoInfoList;

        public Action OnOk {get; set;}

        /// <summary>
        /// With no toggle assigned, the getter falls back to the stored preference and the setter
        /// does nothing.
        /// </summary>
        public bool NoInfoList {
            get {
                if (toggleNoInfoList != null) {
                    return toggleNoInfoList.isOn;
                } else {
                    return SingletonMonoBehaviour<Core>.I.App.pref.NoInfoList;
                }
            }
            set {
                if (toggleNoInfoList != null) {
                    toggleNoInfoList.isOn = value;
                }
            }
        }

        List<int> readInfoList = null; // 既読のお知らせリスト

        static Action atn = null;

        /// <summary>
        /// The category numbers from the master data are cast straight to this enum, so the order
        /// of the values has to match them. UI_DialogInfoDetail also maps each value to sprite
        /// index value minus 1.
        /// </summary>
        public enum InfoCategory
        {
            None, Maintenance, Campaign,
            Event, Infomation, ImportantInfomation, Update
        }

        // Use this for initialization
        void Start()
        {
            // The template stays hidden until the API call succeeds, so a failed fetch leaves the
            // list empty.
            itemOriginal.gameObject.SetActive(false);

            // A result code of 0 means success; any other value only logs a message.
            SingletonMonoBehaviour<Core>.I.App.api.GetInfoData(isSuccess => {
                if (isSuccess == 0) {
                    Debug.Log("お知らせ取得成功");
                    InitializeList();
                } else {
                    Debug.Log("お知らせ取得失敗");
                }
            });
            // This runs right after the request is sent, not in its callback, so the toggle shows
            // the saved preference before the list arrives.
            NoInfoList = SingletonMonoBehaviour<Core>.I.App.pref.NoInfoList;
        }

        // Update is called once per frame
        void Update()
        {
        }

        // お知らせ一覧を作成
        public void InitializeList()
        {
            DateTime now = DateTime.Now;
            // The read list is reloaded on every rebuild, and OnInfoItemClick later adds to this
            // same list.
            readInfoList = AppUtil.GetReadInfoList();

            // 子アイテムを作成

            itemOriginal.gameObject.SetActive(true);

            for (int i = 0; i < SingletonMonoBehaviour<Core>.I.App.master.infos.Count; i++) {

                Info entity = SingletonMonoBehaviour<Core>.I.App.master.infos.GetByIndex(i);

                // OpenとEndで表示時間を確認
                DateTime open;
                // An entry is shown only if both dates are non-empty and open ≤ now ≤ end. For
                // example, open yesterday and end tomorrow is shown. A future open date, a past
                // end date or an empty endDate is skipped.
                if (entity.openDate.Length >= 1) {
                    open = DateTime.Parse(entity.openDate);
                    if (open.CompareTo(now) <= 0) {
                        DateTime end;
                        if (entity.endDate.Length >= 1) {
                            end = DateTime.Parse(entity.endDate);
                            if (end.CompareTo(now) >= 0) {
                            } else {
                                continue;
                            }
                        } else {
                            continue;
                        }
                    } else {
                        continue;
                    }
                } else {
                    continue;
                }

                // Entries whose platform value fails the Android check are skipped.
                if (PlatformExtensions.IsAndroid((Platform)entity.platform) == false) {
                    continue;
                }

                UI_InfoItem item = GameObjectExtensions.Instantiate(itemOriginal.gameObject).GetComponent<UI_InfoItem>();
                item.transform.SetParent(itemOriginal.transform.parent, false);
                // The name uses the master index i, so skipped entries leave gaps such as
                // InfoItem0 and InfoItem3.
                item.gameObject.name = "InfoItem" + i;

                item.infoId = entity.id;
                item.Category = (UI_DialogInfo.InfoCategory)entity.category;
                item.Date = GetFormatedDate(DateTime.Parse(entity.openDate));
                // The New flag below needs the id to be unread and the open date to be under seven
                // days old. Opened three days ago and unread gives New; opened eight days ago does
                // not.
                item.Title = entity.title;

                // 未読かつ1週間以内の情報はNewマークを表示する
                item.New = readInfoList.IndexOf(entity.id) == -1 &&
                    (now - DateTime.Parse(entity.openDate)) < new TimeSpan(7,0,0,0);
            }

            // The template is hidden again after cloning, while the clones stay active.
            itemOriginal.gameObject.SetActive(false);
        }

        // 個別のお知らせがクリックされた時に呼ばれる
        public void OnInfoItemClick(UI_InfoItem item)
        {
            Debug.Log("お知らせ詳細" + item.name);
            // The entity is looked up by the row's infoId. The detail page URL passes that id as
            // the query string.
            Info entity = SingletonMonoBehaviour<Core>.I.App.master.infos[item.infoId];

            UI_DialogInfoDetail dlg = OpenDialog(DialogInfoDetail);
            dlg.infoId = item.infoId;
            dlg.Date = GetFormatedDate(DateTime.Parse(entity.openDate));
            dlg.Category = (UI_DialogInfo.InfoCategory)entity.category;
            dlg.Title = entity.title;
            dlg.url = SingletonMonoBehaviour<Core>.I.App.api.BaseUrl + "page/info.html?" + item.infoId;

            // 詳細を見たら既読リストに追加
            if (readInfoList.IndexOf(entity.id) == -1) {
                // Each id is added to the read list only once, and the list is saved right away so
                // it persists.
                readInfoList.Add(entity.id);
                AppUtil.PutReadInfoList(readInfoList);
            }

            // New表示を消す
            item.New = false;

            // The detail dialog's OnOk is set to an empty action, so closing it does nothing
            // further here.
            dlg.OnOk = () => {
            };
        }

        public void OnButtonOkClick()
        {
            Close();
            if (OnOk != null) {
                OnOk();
            }
        }

        public void OnButtonNoInfoListClick(Toggle toggle)
        {
            // お知らせを取得するかどうかの処理
            SingletonMonoBehaviour<Core>.I.App.pref.NoInfoList = toggle.isOn;
        }

        /// <summary>
        /// strFmtTime is a .NET DateTime format string set in the Inspector. It formats dates both
        /// in the list and in the detail dialog.
        /// </summary>
        public string GetFormatedDate(DateTime dt){

            //表示する日付を返す
            return dt.ToString(strFmtTime);
        }
    }
}
