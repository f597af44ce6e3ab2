/*
 * Builds a tabbed mission dialog with daily, event and permanent lists. Awake fills the
 * attribute-tagged fields through AttributeLoader. Start then initializes the three daily slots
 * and the total, seeds one level-1 entry per mission type into eventProgress and permProgress, and
 * chains GetLikes, GetRoomHighscore and GetMissionProgress. That chain lets server levels
 * overwrite the seeds and sets RoomHighscore before InitEventMissions and InitPermanentMissions
 * clone one row per entry. Daily and permanent rows can raise a new-shop-item signal, which opens
 * a dialog listing the products currently on sale at the user's level.
 */
using App.Entity;
using App.System;
using App.System.Event;
using static App.System.User;
using static App.System.UserTemporary;
using ObdeNex.AttributeLoader;
using Cymemex.Framework;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace App.UI
{
    public class UI_DialogMission2 : UI_Dialog
    {
        /// <summary>
        /// Values match the int passed to OnCategoryTab: Daily is 1, Event is 2 and Permanent is 3.
        /// </summary>
        private enum MissionCategory
        {
            Daily = 1,
            Event,
            Permanent
        }

        [ResourcesObject("Prefabs/UI_DialogMissionRewardLevel")]
        private UI_DialogMissionRewardLevel DialogMissionRewardLevel;

        /// <summary>
        /// The regex matches the children Mission0 to Mission2. Initialize indexes them as 0 to 2
        /// and assumes all three exist.
        /// </summary>
        [RegexFind]
        [ChildComponents("Mission[0-2]", true)]
        private UI_DialogMissionOne[] missions;

        [ChildComponent("Mission3", true)]
        private UI_DialogMissionOne total;

        [ChildComponent("DailyMissions", true)]
        private GameObject dailyMissionsTab;

        [ChildComponent("EventMissions", true)]
        private GameObject eventMissionsTab;

        [ChildComponent("PermanentMissions", true)]
        private GameObject permanentMissionsTab;

        [ChildComponent("EventMission", true)]
        private GameObject eventMissionPrefab;

        [ChildComponent("PermMission", true)]
        private GameObject permMissionPrefab;

        [ChildComponent("RemainingText", true)]
        private Text remainingMissionText;


        /// <summary>
        /// Shown on the remaining-missions label when their tab is selected. This class never
        /// assigns them, so they hold whatever value was set elsewhere, or 0.
        /// </summary>
        public int dailyMissionsRemaining;
        public int eventMissionsRemaining;
        public int permMissionsRemaining;

        /// <summary>
        /// Map from mission type to level. Start seeds each with level 1, and the server response
        /// overwrites the entries.
        /// </summary>
        private Dictionary<int, int> eventProgress = new Dictionary<int, int>();
        private Dictionary<int, int> permProgress = new Dictionary<int, int>();

        /// <summary>
        /// Set inside the Start callback chain. GetMissionProgress reads it, so the rows are built
        /// only after it has arrived.
        /// </summary>
        public UserRoomHighscore RoomHighscore;

        public Action OnOk { get; set; }
        public Action OnShop { get; set; }

        /// <summary>
        /// AttributeLoader fills the tagged fields here in Awake, which runs before Start, so
        /// Initialize can use missions, total and the tab objects.
        /// </summary>
        private void Awake()
        {
            AttributeLoader.Load(this, false);
        }

        void Start()
        {
            Initialize();

            // Stays 0 when no event is running. That 0 is still sent to GetMissionProgress.
            int eventId = 0;

            Entity.EventInfo curEvent = Core.I.App.api.GetCurrentEvent();
            if(curEvent != null)
            {
                eventId = curEvent.id;
            }

            foreach(EventMission mis in Core.I.App.master.eventMission)
            {
                if(mis.level == 1)
                {
                    Debug.Log("Adding event mission " + mis.id);
                    
                    // Each type may appear at most once at level 1, because Dictionary.Add throws
                    // on a repeated key.
                    eventProgress.Add(mis.type, 1);
                }
            }

            // Type 1 is the must mission. Its level comes from the user's level instead of the
            // server.
            var mustMissionType = 1;
            foreach(PermanentMission mis in Core.I.App.master.permanentMission)
            {
                if(mis.level == 1)
                {
                    Debug.Log("Adding permanent mission " + mis.id);

                    // A user at level 3 gets an entry of 4 for the must type. At level 0 or below,
                    // the must type gets no entry and no row.
                    if (Core.I.App.user.Level > 0 && mis.type == mustMissionType)
                    {
                        permProgress.Add(mis.type, Core.I.App.user.Level + 1);
                    }
                    else if (mis.type != mustMissionType)
                    {
                        permProgress.Add(mis.type, 1);
                    }
                }
            }

            foreach(KeyValuePair<int, int> el in eventProgress)
            {
                Debug.Log("eventProgression: " + el.Key +" "+ el.Value);
            }

            // The calls are nested so each runs after the previous one replies. The likes are
            // cached in userTemporary, and the highscore must be set before the rows read it.
            Core.I.App.api.GetLikes(Core.I.App.user.id, likes =>
            {
                Core.I.App.userTemporary.likeData = likes;

                Core.I.App.api.GetRoomHighscore(Core.I.App.user.id, highscore =>
                {
                    RoomHighscore = highscore;

                    Core.I.App.api.GetMissionProgress(Core.I.App.user.id, eventId, data =>
                    {
                        foreach (MissionProgressItem item in data.eventProgress)
                        {
                            // Server levels replace the seeds. A type the server sends that has no
                            // level-1 master entry is added as a new key.
                            eventProgress[item.missionType] = item.level;
                        }

                        foreach (MissionProgressItem item in data.permProgress)
                        {
                            // The must type keeps the level derived from the user's level,
                            // whatever the server reports.
                            if (item.missionType != mustMissionType)
                            {
                                permProgress[item.missionType] = item.level;
                            }
                        }

                        this.InitEventMissions();
                        this.InitPermanentMissions();
                    });

                });

            });
        }

        public void Initialize()
        {
            if (AppUtil.isExpireMission())
            {
                Core.I.App.api.InitializeMission();
            }
            // Each daily slot gets its index. Its shop-item signal is disposed through AddTo when
            // this component's GameObject is destroyed.
            for (int i = 0; i < 3; ++i)
            {
                missions[i].Initialize(i);
                missions[i].ShowNewShopItemAsObservable()
                    .Subscribe(_ =>
                    {
                        ShowNewShopItemDialog();
                    })

                    .AddTo(this);
            }
            total.Initialize();
            // The daily tab is the starting view, so the label starts from the daily count.
            SetMissionsLeftBoard(dailyMissionsRemaining);
        }

        private void InitEventMissions()
        {
            Entity.EventInfo curEvent = Core.I.App.api.GetCurrentEvent();
            if (curEvent != null)
            {
                // An event id of 0 means there is no event to show, so no rows are built. A null
                // current event still builds rows.
                if (curEvent.id == 0)
                {
                    return;
                }
            }

            var missions = eventProgress;
            var num = missions.Count;

            // The template is activated so the clones start active, and deactivated afterwards so
            // only the clones show.
            eventMissionPrefab.SetActive(true);
            foreach (var kv in missions)
            {
                Debug.Log("InitEventWith: " + kv.Key + " " + kv.Value);
                
                GameObject eventObj = GameObjectExtensions.Instantiate(eventMissionPrefab.gameObject);
                UI_DialogEventMission m = eventObj.GetComponent<UI_DialogEventMission>();

                // Passing false keeps each clone's local layout values under the template's
                // parent.
                m.transform.SetParent(eventMissionPrefab.transform.parent, false);
                int eventType = kv.Key;

                // The type drives the progress value and the dictionary value gives the level.
                m.Initialize(eventType, GetMissionProgress(eventType), kv.Value, false);
                Debug.Log("Progression " + GetMissionProgress(eventType));
            }

            eventMissionPrefab.SetActive(false);
        }

        private void InitPermanentMissions()
        {
            var missions = permProgress;
            var num = missions.Count;

            permMissionPrefab.SetActive(true);
            foreach (var kv in missions)
            {
                Debug.Log("missin " + kv.Key);
                GameObject eventObj = GameObjectExtensions.Instantiate(permMissionPrefab.gameObject);
                UI_DialogPermanentMission m = eventObj.GetComponent<UI_DialogPermanentMission>();

                m.transform.SetParent(permMissionPrefab.transform.parent, false);
                int eventType = kv.Key;

                m.Initialize(eventType, GetMissionProgress(eventType), kv.Value, false);
                Debug.Log("Progression " + GetMissionProgress(eventType));
                // Only permanent rows subscribe to the shop signal here. The daily slots subscribe
                // in Initialize, and event rows do not subscribe.
                m.ShowNewShopItemAsObservable()
                   .Subscribe(_ =>
                   {
                       ShowNewShopItemDialog();
                   })
                   
                   .AddTo(this);
            }

            permMissionPrefab.SetActive(false);
        }

        private void ShowNewShopItemDialog()
        {
            // Uses the same filter as the claim flow in UI_DialogMission: the level must match
            // exactly, and both dates must be present with now inside them. Listed names alternate
            // between two color tags.
            string product = string.Empty;
            DateTime nowTime = DateTime.Now;
            int colorIndex = 0;
            for (int i = 0; i < Core.I.App.master.products.Count; i++)
            {
                Product p = Core.I.App.master.products.GetByIndex(i);
                if (Core.I.App.user.Level != p.openLevel)
                {
                    continue;
                }
                if (p.openDate.Length > 0)
                {
                    DateTime openDate = DateTime.Parse(p.openDate);
                    if (openDate.CompareTo(nowTime) > 0)
                    {
                        continue;
                    }
                    if (p.endDate.Length > 0)
                    {
                        DateTime endDate = DateTime.Parse(p.endDate);
                        if (endDate.CompareTo(nowTime) < 0)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
                else
                {
                    continue;
                }
                if (!product.Equals(string.Empty))
                {
                    product += "\n";
                }
                if (colorIndex % 2 == 0)
                {
                    product += "<color=#E50012>";
                }
                else
                {
                    product += "<color=#FE5A5A>";
                }
                ++colorIndex;

                ShopController.ShopCategory cat = (ShopController.ShopCategory)p.category;
                switch (cat)
                {
                    case ShopController.ShopCategory.Toy:
                        product += Core.I.App.master.toys[p.itemId].name;
                        break;
                    case ShopController.ShopCategory.Snack:
                        product += Core.I.App.master.snacks[p.itemId].name;
                        break;
                    case ShopController.ShopCategory.Present:
                        product += Core.I.App.master.presents[p.itemId].name;
                        break;
                }
                product += "</color>";
            }

            // Opened from this dialog. OnShop is read only when the shop button is pressed, so
            // assigning it later still takes effect.
            UI_DialogMissionRewardLevel dlg2 = this.OpenDialog<UI_DialogMissionRewardLevel>(DialogMissionRewardLevel);
            dlg2.Product = product;
            dlg2.GetComponent<UI_WindowController>().onOpened = () =>
            {
                dlg2.Product += " ";
            };
            dlg2.OnShop = () =>
            {
                if (OnShop != null)
                {
                    OnShop();
                }
            };
        }

        public void OnCategoryTab(int c)
        {
            // Any value other than 1, 2 or 3 leaves the tabs and the label unchanged.
            var cat = (MissionCategory)c;

            if (cat == MissionCategory.Daily)
            {
                dailyMissionsTab.SetActive(true);
                eventMissionsTab.SetActive(false);
                permanentMissionsTab.SetActive(false);
                SetMissionsLeftBoard(dailyMissionsRemaining);
            }
            else if (cat == MissionCategory.Event)
            {
                dailyMissionsTab.SetActive(false);
                eventMissionsTab.SetActive(true);
                permanentMissionsTab.SetActive(false);
                SetMissionsLeftBoard(eventMissionsRemaining);
            }
            else if (cat == MissionCategory.Permanent)
            {
                dailyMissionsTab.SetActive(false);
                eventMissionsTab.SetActive(false);
                permanentMissionsTab.SetActive(true);
                SetMissionsLeftBoard(permMissionsRemaining);
            }
        }

        public void OnButtonOkClick()
        {
            Close();
            if (OnOk != null)
            {
                OnOk();
            }
        }

        private int GetMissionProgress(int missionType)
        {
            // Only type 1 has a progress source, the room highscore's event points. Every other
            // type reports 0.
            if(missionType == 1) // eventポイント獲得数
            {
                return RoomHighscore.eventPoint;
            }
            return 0;
        }

        public void SetMissionsLeftBoard(int count)
        {
            // A positive count fills the count into the format string. Zero or less shows a fixed
            // message instead.
            if (count > 0)
            {
                remainingMissionText.text = string.Format("あと{0}個", count);
            }
            else
            {
                remainingMissionText.text = "次回のイベントをお楽しみに！";
            }
        }

    }
}
