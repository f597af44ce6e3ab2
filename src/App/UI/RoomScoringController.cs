/*
 * Scores the room on the current floor from the items placed in the scene's UI_Room present area
 * and sends the result through the Api. GetFinalScore sets the order of work: it keeps only the
 * shelf master rows for this floor, fills the room parameters and total shelf width, and builds
 * one ScorePresent per placed item from visibility sampling, shelf ratio, duplicate counts and
 * theme counts. It then sums appeal, liveliness, orderliness and event points per item, divides
 * each sum by the shelf width, adds floor bonuses and combines three of the totals into one score.
 * The fields RoomData, shelfs and scorePresents carry state from step to step, so each helper
 * works only after the steps before it have run. The remaining public methods are debugging aids
 * that log the same numbers or per-item visibility, or append shelf collider paths to a text file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using App.Entity;
using Cymemex.Framework;
using UnityEngine;

namespace App.UI
{
    /// <summary>
    /// Needs a UI_Room in the scene, because width and item gathering find it with
    /// FindObjectOfType; without one, the access to PresentArea throws a NullReferenceException.
    /// </summary>
    public class RoomScoringController: MonoBehaviour
    {
        /// <summary>
        /// Working record for one placed item. GetAllRoomPresents fills ids, visibility, width,
        /// shelf ratio and bases. GetSameThemePresentCount sets sameThemeCount and orderlinessBase,
        /// and GetSamePresentCount sets sameCount. The Get score methods write the ratios and
        /// scores and overwrite them on every call.
        /// </summary>
        public class ScorePresent
        {
            public int pId;
            public int themeId;
            public float viewableRatio;
            /// <summary>
            /// Number of entries with the same pId, this one included, so it is at least 1 once
            /// counted.
            /// </summary>
            public int sameCount;
            public int sameThemeCount;
            /// <summary>
            /// Pixel width of the item's sprite rect, used as a multiplier in appeal, liveliness
            /// and orderliness.
            /// </summary>
            public float width;
            public float shelfEvalRatio;
            public float samePresentEval;
            public float appealBase;
            public float appealRatio;
            public int appeal;
            public float livelinessBase;
            public float livelinessRatio;
            public int liveliness;
            public float orderlinessBase;
            /// <summary>
            /// orderlinessBase stays at its default 0 for entries with themeId 0, which makes their
            /// orderliness 0.
            /// </summary>
            public float orderlinessRatio;
            public int orderliness;
            public int eventPoint;
        }

        /// <summary>
        /// Floor parameters copied from master data, followed by integer totals that GetRoomScore
        /// accumulates and then integer-divides by totalWidth.
        /// </summary>
        public class Room
        {
            /// <summary>
            /// Stores Pref.CurrentFloor without the +1 used for master lookups; the debug output
            /// adds 1 back.
            /// </summary>
            public int floorId;
            public int eventId;
            public int themeGroup;
            public float themeAppealRatio;
            public float themeLivelinessRatio;
            public float themeOrderlinessRatio;
            public float eventPointRatio;
            public int appealBonus;
            public int livelinessBonus;
            public int orderlinessBonus;
            public int eventPointBonus;
            /// <summary>
            /// Rounded sum of Front/Back collider widths, and the divisor for all four totals.
            /// </summary>
            public int totalWidth;
            public int totalAppeal;
            public int totalLiveliness;
            public int totalOrderliness;
            public int totalEventPoints;
            public int totalScore;
        }

        /// <summary>
        /// Prefab placed at each visibility sample point when showDebug is set.
        /// </summary>
        [SerializeField] private GameObject testMarkRemove;
        public bool showDebug;

        /// <summary>
        /// Scale multipliers for the per-item appeal, liveliness and orderliness formulas.
        /// </summary>
        private const float APPEAL_CONST = 100;
        private const float LIVELINESS_CONST = 100;
        private const float ORDERLINESS_CONST = 100;

        /// <summary>
        /// Rebuilt on every scoring pass and read by the count and score helpers.
        /// </summary>
        private List<ScorePresent> scorePresents;
        private Room RoomData;
        /// <summary>
        /// Master shelf rows for the current floor only; GetShelfEvaluateRatio searches just this
        /// list.
        /// </summary>
        private List<Shelf> shelfs;

        /// <summary>
        /// Each accessor goes through Core.I.App on every use, with nothing cached.
        /// </summary>
        private AppMain App { get { return Core.I.App; } }
        private App.System.User User { get { return this.App.user; } }
        private AppMain.Api Api { get { return this.App.api; } }
        protected App.System.Master Master { get { return Core.I.App.master; } }
        private App.System.Preferences Pref { get { return this.App.pref; } }
        private App.System.UserTemporary UserTemporary { get { return this.App.userTemporary; } }


        /// <summary>
        /// Runs a full pass and saves it. The order matters: GetRoomData zeroes the totals and sets
        /// the width, item building needs the floor-filtered shelfs, and GetRoomScore needs both.
        /// </summary>
        public Room GetFinalScore()
        {
            RoomData = new Room();
            shelfs = new List<Shelf>();
            foreach (Shelf s in Master.shelfs)
            {
                // Shelf rows use floorId = CurrentFloor+1, the same offset as the Master.floors
                // lookup in GetRoomData.
                if(s.floorId == Pref.CurrentFloor+1)
                    shelfs.Add(s);
            }

            GetRoomData();
            GetAllRoomPresents();
            GetRoomScore();
            SaveRoom();

            // This replaces RoomData, shelfs and scorePresents with a second full computation that
            // is not saved, so the Room returned is that new object, not the one passed to
            // SaveRoom.
            DebugGetAllPresentScores();
            
            return RoomData;
        }

        public void GetRoomData()
        {
            // Master.floors is indexed with the +1 offset, while RoomData.floorId below keeps the
            // raw value.
            var floor = Master.floors[Pref.CurrentFloor+1];
            
            RoomData.floorId = Pref.CurrentFloor;
            // With no current event, eventId is 0.
            var ev = Api.GetCurrentEvent();
            if (ev != null)
                RoomData.eventId = ev.id;
            else
                RoomData.eventId = 0;
                
            // Width comes from live scene colliders, not master data, so it reflects what is
            // currently laid out.
            RoomData.totalWidth = GetTotalShelfSizeMod();
           
            RoomData.themeGroup = floor.themeGroup;
            RoomData.themeAppealRatio = floor.themeAppealRatio;
            RoomData.themeLivelinessRatio = floor.themeLivelinessRatio;
            RoomData.themeOrderlinessRatio = floor.themeOrderlinessRatio;
            // The event ratio comes from the theme group entry, while the other three theme ratios
            // come from the floor row.
            RoomData.eventPointRatio = Master.themeGroups[floor.themeGroup].eventPointRatio;
                
            RoomData.appealBonus = floor.appealBonus;
            RoomData.livelinessBonus = floor.livelinessBonus;
            RoomData.orderlinessBonus = floor.orderlinessBonus;
            RoomData.eventPointBonus = floor.eventPointBonus;

            // Zeroed because GetRoomScore adds to these with +=.
            RoomData.totalAppeal = 0;
            RoomData.totalLiveliness = 0;
            RoomData.totalOrderliness = 0;
            RoomData.totalEventPoints = 0;
        }

        /// <summary>
        /// Needs scorePresents from GetAllRoomPresents and the zeroed totals and width from
        /// GetRoomData.
        /// </summary>
        public void GetRoomScore()
        {
            foreach (var sp in scorePresents)
            {
                // The order inside one iteration matters: GetEventPoints reads sp.appeal,
                // sp.liveliness and sp.orderliness, which the three calls before it have just
                // written.
                RoomData.totalAppeal += GetAppeal(sp);
                RoomData.totalLiveliness += Mathf.FloorToInt(GetLiveliness(sp));
                RoomData.totalOrderliness += Mathf.FloorToInt(GetOrderliness(sp));
                RoomData.totalEventPoints += Mathf.FloorToInt(GetEventPoints(sp));
            }

            // Integer division truncates. For example, a sum of 12345 over width 600 gives 20, and
            // a bonus of 5 makes it 25. A width of 0 throws DivideByZeroException.
            RoomData.totalAppeal /= RoomData.totalWidth;
            RoomData.totalAppeal += RoomData.appealBonus;
            RoomData.totalLiveliness /= RoomData.totalWidth;
            RoomData.totalLiveliness += RoomData.livelinessBonus;
            RoomData.totalOrderliness /= RoomData.totalWidth;
            RoomData.totalOrderliness += RoomData.orderlinessBonus;
            RoomData.totalEventPoints /= RoomData.totalWidth;
            RoomData.totalEventPoints += RoomData.eventPointBonus;
            

            // The product of cube roots is the geometric mean of the three totals, and event
            // points take no part. For example, A=8, L=27, O=1 gives 2*3*1 = 6, and any zero total
            // makes the score 0.
            RoomData.totalScore = Mathf.RoundToInt(Mathf.Pow(RoomData.totalAppeal, 1/3f) * Mathf.Pow(RoomData.totalLiveliness, 1/3f) * Mathf.Pow(RoomData.totalOrderliness, 1/3f));
            
            Debug.Log("RoomScore total A: " + RoomData.totalAppeal);
            Debug.Log("RoomScore total L: " + RoomData.totalLiveliness);
            Debug.Log("RoomScore total O: " + RoomData.totalOrderliness);
            Debug.Log("RoomScore total E: " + RoomData.totalEventPoints);
            Debug.Log("RoomScore total S: " + RoomData.totalScore);
        }

        private void SaveRoom()
        {
            Debug.Log("RoomScore trying to save..");
            bool finished = false;
            // The callback only logs the outcome. Nothing here waits for it, so SaveRoom returns
            // right after issuing the call.
            Api.SaveRoomScore(RoomData, isSuccess =>
            {
                if (!isSuccess)
                {
                    Debug.Log("RoomScore save fail");
                    return;
                }

                finished = true;
               Debug.Log("RoomScore saved");
            });
        }

        /// <summary>
        /// Sums the local x-size of every BoxCollider2D named Front or Back under PresentArea and
        /// rounds it. For example, 300 + 250.4 = 550.4 gives 550. Present colliders under the same
        /// area are left out by the name check.
        /// </summary>
        private int GetTotalShelfSizeMod()
        {
            Debug.Log("RoomScore getting collider score");
            UI_Room iroom = FindObjectOfType<UI_Room>();
            
            
            BoxCollider2D[] shelfs = iroom.PresentArea.GetComponentsInChildren<BoxCollider2D>();
            int totalShelfCount = 0;
            float totalShelfWidth = 0;
            
            foreach (var shelf in shelfs)
            {
                if (shelf.name == "Front" || shelf.name == "Back")
                {
                    totalShelfCount++;
                    // The path log reads two ancestor levels, so each Front/Back collider needs a
                    // parent and a grandparent.
                    Debug.Log("RoomScore: " + shelf.transform.parent.parent.name + "/" + shelf.transform.parent.name + "/" + shelf.name);
                    // BoxCollider2D.size is in the collider's local space, so transform scale does
                    // not affect the width.
                    totalShelfWidth += shelf.size.x;
                }
            }
            
            Debug.Log("RoomScore: -------------------------");
            Debug.Log("RoomScore: Shelfs: " + totalShelfCount);
            Debug.Log("RoomScore: Total Shelf Width: " + totalShelfWidth);
            
            return Mathf.RoundToInt(totalShelfWidth);
        }

        /// <summary>
        /// Builds scorePresents from every UI_Present found under PresentArea.
        /// GetComponentsInChildren without arguments skips inactive objects.
        /// </summary>
        public void GetAllRoomPresents()
        {
            Debug.Log("RoomScore getting presents");
            scorePresents = new List<ScorePresent>();
            UI_Room iroom = FindObjectOfType<UI_Room>();
            UI_Present[] presents = iroom.PresentArea.GetComponentsInChildren<UI_Present>();
            List<App.System.User.PresentItem> userPresents = User.PresentList;

            foreach (var present in presents)
            {
                ScorePresent sp = new ScorePresent();
                
                // Regular item: master data comes from Master.presents, and the theme comes from
                // the item's gallery.
                if (!present.isInterior)
                {
                    int presentId = present.presentId;
                    Entity.Present masterPresent = Master.presents[presentId];
                    int galleryID = masterPresent.galleryId;
                    
                    
                    
                    sp.pId = presentId;
                    sp.themeId = GetPresentThemeId(galleryID);
                    sp.viewableRatio = CalcShowingRatio(present);
                    // Width is the sprite's pixel rect width, regardless of how the image is
                    // scaled on screen.
                    sp.width = present.image.sprite.rect.size.x;
                    // getPlace returns a shelf name; a name with no matching shelf row gives ratio
                    // 0 and zeroes all three per-item scores.
                    sp.shelfEvalRatio = GetShelfEvaluateRatio(present.getPlace());
                    sp.appealBase = masterPresent.appealBase;
                    sp.livelinessBase = masterPresent.livelinessBase;
                    scorePresents.Add(sp);
                    
                    Debug.Log("RoomScore: " + present.gameObject.GetComponent<UI_Present>().image.sprite + " id  " + presentId);
                    Debug.Log("RoomScore: " + present.gameObject.GetComponent<UI_Present>().image.sprite + " gallery id  " + galleryID);
                    Debug.Log("RoomScore: " + present.gameObject.GetComponent<UI_Present>().image.sprite + " viewable " + sp.viewableRatio);
                }else if (present.isInterior)
                {
                    // Interior item: themeId 0 keeps it out of room theme ratios and theme
                    // counting, so its orderlinessBase stays 0.
                    int interiorId = present.presentId;
                    Entity.InteriorItem masterInterior = Master.interiorItem[interiorId];
                    // The interior gallery id is only used in the log lines.
                    int galleryID = masterInterior.galleryId;
                    
                    
                    
                    sp.pId = interiorId;
                    sp.themeId = 0;
                    sp.viewableRatio = CalcShowingRatio(present);
                    sp.width = present.image.sprite.rect.size.x;
                    sp.shelfEvalRatio = GetShelfEvaluateRatio(present.getPlace());
                    sp.appealBase = masterInterior.appealBase;
                    sp.livelinessBase = masterInterior.livelinessBase;
                    scorePresents.Add(sp);
                    
                    Debug.Log("RoomScore: " + present.gameObject.GetComponent<UI_Present>().image.sprite + " id  " + interiorId);
                    Debug.Log("RoomScore: " + present.gameObject.GetComponent<UI_Present>().image.sprite + " gallery id  " + galleryID);
                    Debug.Log("RoomScore: " + present.gameObject.GetComponent<UI_Present>().image.sprite + " viewable " + sp.viewableRatio);
                }
            }
            
            // Theme counting sets orderlinessBase. Same-item counting must come before GetAppeal,
            // because samePresentEval divides by sameCount and a count of 0 gives 0/0, NaN.
            GetSameThemePresentCount();
            GetSamePresentCount();

            foreach (var sp in scorePresents)
            {
                // GetRoomScore computes these values again, giving the same numbers for the same
                // inputs.
                sp.appeal = GetAppeal(sp);
            }
        }

        /// <summary>
        /// Quadratic pairwise scan. Entries match on pId alone, so regular and interior entries
        /// with the same number count together. For example, three entries with pId 7 each get
        /// sameCount 3.
        /// </summary>
        private void GetSamePresentCount()
        {
            foreach (var sp in scorePresents)
            {
                List<ScorePresent> q = new List<ScorePresent>();
                foreach (var p in scorePresents)
                {
                    if (sp.pId == p.pId)
                    {
                        q.Add(p);
                    }
                }
                foreach (var item in q)
                {
                    item.sameCount = q.Count;
                }
                
                // The sort only reorders the local list q, for the log; q always holds sp itself,
                // so q[0] exists.
                q.Sort(delegate(ScorePresent a, ScorePresent b) { return b.viewableRatio.CompareTo(a.viewableRatio); });
                Debug.Log("RoomScore max view of id: " + q[0].pId + ": " + q[0].viewableRatio);
                
                Debug.Log("RoomScore same for id " + sp.pId + ": " + q.Count);
            }
        }

        /// <summary>
        /// For each distinct non-zero theme, gives every entry of that theme the count of distinct
        /// pIds in it and the orderliness base derived from that count.
        /// </summary>
        private void GetSameThemePresentCount()
        {
            List<int> adddedThemes = new List<int>();
            foreach (var p in scorePresents)
            {
                // Theme 0 and themes already handled are skipped, so each theme is processed once.
                if (adddedThemes.Contains(p.themeId) || p.themeId == 0)
                    continue;
                adddedThemes.Add(p.themeId);
                
                
                List<ScorePresent> list = scorePresents.FindAll(s =>s.themeId == p.themeId);
                List<int> adddedPresents = new List<int>();
                foreach (var pp in list)
                {
                    // ppList holds only entries with pp's pId, so maxId always ends as pp.pId, and
                    // adddedPresents collects each distinct pId of the theme once.
                    List<ScorePresent> ppList = list.FindAll(s => s.pId == pp.pId);
                    int maxId = pp.pId;
                    if (adddedPresents.Contains(pp.pId))
                        continue;
                    foreach (var s in ppList)
                    {
                            
                        if (pp.viewableRatio < s.viewableRatio)
                        {
                            maxId = s.pId;
                        }
                    }
                    adddedPresents.Add(maxId);
                }
                // For example, ids 10, 10 and 11 in one theme give count 2 and base 1*2+20 = 22.
                int bonus = GetOrderlinessBase(adddedPresents.Count);
                
                // Duplicates get the same count and base as the first entry of their id.
                foreach (var item in list)
                {
                    item.sameThemeCount = adddedPresents.Count;
                    item.orderlinessBase = bonus;
                }
            }
        }

        /// <summary>
        /// Visibility is sampled at 20 points along the diagonal of the item's collider, from min +
        /// size/20 up to bounds.max. A point counts as visible when no collider on the "Present"
        /// layer that comes later in hierarchy order lies under it. Example: 15 clear points give
        /// 0.75.
        /// </summary>
        private float CalcShowingRatio(UI_Present present)
        {
            // The item must carry a BoxCollider2D, which supplies both the sample bounds and the
            // transform used for draw-order checks.
            BoxCollider2D presentCollider = present.GetComponent<BoxCollider2D>();
            int rays = 20;
            int hitPoint = 0;
            Debug.Log("rays: " + rays);
            for (int i = 1; i <= rays; i++)
            {
                Vector2 raySpot = (Vector2)presentCollider.bounds.min + ((Vector2)presentCollider.bounds.size / rays) * i;
                // A zero direction makes RaycastAll return the colliders that contain the point,
                // and the item's own collider is among them.
                RaycastHit2D[] hits = Physics2D.RaycastAll(raySpot, Vector2.zero, 999999, LayerMask.GetMask("Present"));
                GameObject marker = null;
                if(showDebug)
                {
                    // Markers are parented to the item's collider and remain in the scene after
                    // this method returns.
                    marker = Instantiate(testMarkRemove, raySpot, Quaternion.identity);
                    marker.transform.SetParent(presentCollider.transform);
                }
                int covered = 0;
                foreach (var hit in hits)
                {
                    // Later in hierarchy order means drawn later, so on top. The item's own hit is
                    // not counted.
                    if (IsDrawnAfter(presentCollider.transform, hit.collider.transform))
                    {
                        covered++;
                    }
                }
                
                if(covered == 0)
                    hitPoint++;
            }

            float showingRatio = (float)hitPoint / rays;
            return showingRatio;
        }

        /// <summary>
        /// Builds each transform's sibling-index path from the root down and compares the paths
        /// element by element, and the first difference decides. For example, self [0,2,1] against
        /// other [0,3,0] returns true because 3 &gt; 2.
        /// </summary>
        private static bool IsDrawnAfter(Transform self, Transform other)
        {
            List<int> a = new List<int>();
            List<int> b = new List<int>();
            for (Transform t = self; t != null; t = t.parent) a.Insert(0, t.GetSiblingIndex());
            for (Transform t = other; t != null; t = t.parent) b.Insert(0, t.GetSiblingIndex());
            for (int i = 0; i < a.Count && i < b.Count; i++)
            {
                if (a[i] != b[i])
                    return b[i] > a[i];
            }
            // Equal paths, as when the item hits itself, return false. When self's path is a
            // prefix, other is its descendant, so [0,2] against [0,2,0] returns true.
            return b.Count > a.Count;
        }

        /// <summary>
        /// Looks up the shelf by name in the floor-filtered list and turns its evaluateRatio
        /// percentage into a factor: 80 becomes 0.8. An unknown name gives 0.
        /// </summary>
        private float GetShelfEvaluateRatio(string s)
        {
            Shelf shelf = shelfs.Find(i => i.shelfName == s);
            if (shelf == null)
                return 0;
            Debug.Log("RoomScore: " + s + "  " + shelf.shelfName);
            float ratio = shelf.evaluateRatio/100f;
            return ratio;
        }

        /// <summary>
        /// Harmonic number over count: 1 gives 1, 2 gives 1.5/2 = 0.75, and 3 gives about 1.833/3 ≈
        /// 0.611, so each added copy lowers every copy's factor.
        /// </summary>
        private float GetSamePresentEvaluateRatio(int count)
        {
            float ratio = 0;
            for (int i = 1; i <= count; i++)
            {
                ratio += 1f / i;
            }

            return ratio / count;
        }

        /// <summary>
        /// The theme group comes from the gallery row indexed by gallery id.
        /// </summary>
        private int GetPresentThemeId(int galleryId)
        {
            return Master.gallerys[galleryId].themeGroupId;
        }

        /// <summary>
        /// Items whose non-zero theme matches the room's theme get themeAppealRatio as a
        /// percentage, so 150 becomes 1.5; all other items get 1.
        /// </summary>
        private float GetRoomAppealRatio(ScorePresent sp)
        {
            if(sp.themeId != 0 && sp.themeId == RoomData.themeGroup)
                return (float)RoomData.themeAppealRatio/100;
            return 1;
        }
        /// <summary>
        /// Multiplies all the factors and rounds the result. For example, base 0.5, view 0.75,
        /// shelf 0.8, same-factor 1, ratio 1 and width 200 give 100*0.5*0.75*0.8*200 = 6000. The
        /// intermediate factors are stored on sp for the debug output.
        /// </summary>
        public int GetAppeal(ScorePresent sp)
        {
            sp.samePresentEval = GetSamePresentEvaluateRatio(sp.sameCount);
            sp.appealRatio = GetRoomAppealRatio(sp);
            int score = Mathf.RoundToInt(APPEAL_CONST * sp.appealBase * sp.viewableRatio * 
                                         sp.shelfEvalRatio * sp.samePresentEval *sp.appealRatio * sp.width);
            sp.appeal = score;
            return score;
        }

        private float GetRoomLivelinessRatio(ScorePresent sp)
        {
            if(sp.themeId != 0 && sp.themeId == RoomData.themeGroup)
                return (float)RoomData.themeLivelinessRatio/100;
            return 1;
        }
        /// <summary>
        /// Same formula shape as appeal but without the same-item factor, so duplicates do not
        /// reduce liveliness.
        /// </summary>
        public int GetLiveliness(ScorePresent sp)
        {
            sp.livelinessRatio = GetRoomLivelinessRatio(sp);
            int score = Mathf.RoundToInt(LIVELINESS_CONST * sp.livelinessBase * 
                                         sp.viewableRatio * sp.shelfEvalRatio * 
                                         sp.livelinessRatio * sp.width);
            sp.liveliness = score;
            return score;
        }

        /// <summary>
        /// Returns count + 20, capped at 50, so a count of 30 or more gives 50.
        /// </summary>
        private int GetOrderlinessBase(int count)
        {
            int base_orderliness = 1;
            int same_orderliness = 20;
            int max_orderliness = 50;

            int calc = base_orderliness * count + same_orderliness;
            
            if(calc < max_orderliness)
                return calc;
            return max_orderliness;
        }
        private float GetRoomOrderlinessRatio(ScorePresent sp)
        {
            if(sp.themeId != 0 && sp.themeId == RoomData.themeGroup)
                return (float)RoomData.themeOrderlinessRatio/100;
            return 1;
        }
        /// <summary>
        /// orderlinessBase comes from the theme count, so entries with themeId 0 score 0 here. The
        /// same-item factor applies as it does for appeal.
        /// </summary>
        private int GetOrderliness(ScorePresent sp)
        {
            sp.samePresentEval = GetSamePresentEvaluateRatio(sp.sameCount);
            sp.orderlinessRatio = GetRoomOrderlinessRatio(sp);
            int score = Mathf.RoundToInt(ORDERLINESS_CONST * sp.orderlinessBase * sp.viewableRatio * 
                                         sp.shelfEvalRatio * sp.samePresentEval * sp.orderlinessRatio * sp.width);
            sp.orderliness = score;
            return score;
        }

        /// <summary>
        /// Uses the theme group's eventPointRatio as a percentage for matching themes, and 1
        /// otherwise.
        /// </summary>
        private float GetEventPointRatio(ScorePresent sp)
        {
            if(sp.themeId != 0 && sp.themeId == RoomData.themeGroup)
                return (float)RoomData.eventPointRatio/100;
            return 1;
        }
        /// <summary>
        /// Cube root of the product of the stored appeal, liveliness and orderliness, scaled by the
        /// event ratio. For example, 1000 each with ratio 1.2 gives about 1200, and a zero
        /// orderliness gives 0.
        /// </summary>
        private int GetEventPoints(ScorePresent sp)
        {
            float eventRatio = GetEventPointRatio(sp);
            int score = Mathf.RoundToInt(Mathf.Pow((float)sp.appeal * (float)sp.liveliness * sp.orderliness, 1/3f) * eventRatio);
            sp.eventPoint = score;
            return score;
        }

       
        
        /// <summary>
        /// Logs each item's visibility as a percentage using 10 samples. Coverage here compares
        /// only the two colliders' own sibling indices, not their full hierarchy paths as
        /// CalcShowingRatio does.
        /// </summary>
        public void DebugGetAllShowingRatio()
        {
            Debug.Log("RoomScore getting presents");
            UI_Room iroom = FindObjectOfType<UI_Room>();
            UI_Present[] presents = iroom.PresentArea.GetComponentsInChildren<UI_Present>();
            foreach (var present in presents)
            {
                BoxCollider2D presentCollider = present.GetComponent<BoxCollider2D>();
                int rays = 10;
                int hitPoint = 0;
                for (int i = 1; i <= rays; i++)
                {
                    Vector2 raySpot = (Vector2)presentCollider.bounds.min + ((Vector2)presentCollider.bounds.size / rays) * i;
                    RaycastHit2D[] hits = Physics2D.RaycastAll(raySpot, Vector2.zero, 999999, LayerMask.GetMask("Present"));
                    
                    int covered = 0;
                    foreach (var hit in hits)
                    {
                        if (presentCollider.transform.GetSiblingIndex() < hit.collider.transform.GetSiblingIndex())
                        {
                            covered++;
                        }
                    }
                
                    if(covered == 0)
                        hitPoint++;
                }
                
                Debug.Log("RoomScore " + present.gameObject.GetComponent<UI_Present>().image.sprite + "showing % " + ((float)hitPoint / rays) * 100);

            }
        }
        /// <summary>
        /// Appends, never overwrites, a block to a text file at a relative path: a "Room N" header
        /// with N = CurrentFloor+1, one path per Front/Back collider, and two blank lines.
        /// </summary>
        public void WriteFloorFile()
        {
            Debug.Log("Writing floor file");
            UI_Room iroom = FindObjectOfType<UI_Room>();
            BoxCollider2D[] shelfs = iroom.PresentArea.GetComponentsInChildren<BoxCollider2D>();
            string path = "Assets/Resources/roomShelfs.txt";

            // The true argument opens the file in append mode, so repeated calls add more blocks.
            StreamWriter writer = new StreamWriter(path, true);
            writer.WriteLine("Room " + (Pref.CurrentFloor + 1));
            foreach (var shelf in shelfs)
            {
                if (shelf.name == "Front" || shelf.name == "Back")
                {
                    writer.WriteLine(shelf.transform.parent.parent.name + "/" + shelf.transform.parent.name + "/" + shelf.name);
                }
            }
            
            writer.WriteLine(string.Empty);
            writer.WriteLine(string.Empty);
            writer.Close();
        }

        /// <summary>
        /// Repeats the scoring steps without saving, replacing RoomData, shelfs and scorePresents,
        /// and then logs the room and each item.
        /// </summary>
        public void DebugGetAllPresentScores()
        {
            Debug.Log("RoomScore getting all scores -------------- ");
            RoomData = new Room();
            shelfs = new List<Shelf>();
            foreach (Shelf s in Master.shelfs)
            {
                if(s.floorId == Pref.CurrentFloor+1)
                    shelfs.Add(s);
            }
            
            GetRoomData();
            GetAllRoomPresents();
            GetRoomScore();
            Debug.Log("   ");
            Debug.Log("RoomScore Room parameters -----------");
            // The floor is shown with +1 because floorId is stored without the master offset.
            Debug.Log("RoomScore floorId: " + (RoomData.floorId + 1));
            Debug.Log("RoomScore eventId: " + RoomData.eventId);
            Debug.Log("RoomScore totalWidth: " + RoomData.totalWidth);
            Debug.Log("RoomScore themeGroup: " + RoomData.themeGroup);
            // Ratios are logged as fractions, the same division by 100 the score methods apply.
            Debug.Log("RoomScore themeAppealRatio: " + (RoomData.themeAppealRatio/100));
            Debug.Log("RoomScore themeLivelinessRatio: " + (RoomData.themeLivelinessRatio/100));
            Debug.Log("RoomScore themeOrderlinessRatio: " + (RoomData.themeOrderlinessRatio/100));
            Debug.Log("RoomScore eventPointRatio: " + (RoomData.eventPointRatio/100));
            Debug.Log("RoomScore appealBonus: " + RoomData.appealBonus);
            Debug.Log("RoomScore livelinessBonus: " + RoomData.livelinessBonus);
            Debug.Log("RoomScore orderlinessBonus: " + RoomData.orderlinessBonus);
            Debug.Log("RoomScore eventPointBonus: " + RoomData.eventPointBonus);
            Debug.Log("RoomScore totalAppeal: " + RoomData.totalAppeal);
            Debug.Log("RoomScore totalLiveliness  " + RoomData.totalLiveliness);
            Debug.Log("RoomScore totalOrderliness: " + RoomData.totalOrderliness);
            Debug.Log("RoomScore totalEventPoints: " + RoomData.totalEventPoints);
            Debug.Log("RoomScore totalScore: " + RoomData.totalScore);
            
            
            Debug.Log("RoomScore presents ---------------------");
            // The per-item values shown are the ones written by the GetRoomScore pass just above.
            foreach (var sp in scorePresents)
            {
                Debug.Log("RoomScore id: " + sp.pId);
                Debug.Log("RoomScore themeId: " + sp.themeId);
                Debug.Log("RoomScore viewableRatio: " + sp.viewableRatio);
                Debug.Log("RoomScore sameCount: " + sp.sameCount);
                Debug.Log("RoomScore sameThemeCount: " + sp.sameThemeCount);
                Debug.Log("RoomScore width: " + sp.width);
                Debug.Log("RoomScore shelfEvalRatio: " + sp.shelfEvalRatio);
                Debug.Log("RoomScore samePresentEval: " + sp.samePresentEval);
                Debug.Log("RoomScore appealBase: " + sp.appealBase);
                Debug.Log("RoomScore appealRatio: " + sp.appealRatio);
                Debug.Log("RoomScore appeal: " + sp.appeal);
                Debug.Log("RoomScore livelinessBase: " + sp.livelinessBase);
                Debug.Log("RoomScore livelinessRatio: " + sp.livelinessRatio);
                Debug.Log("RoomScore liveliness: " + sp.liveliness);
                Debug.Log("RoomScore orderlinessBase: " + sp.orderlinessBase);
                Debug.Log("RoomScore orderlinessRatio: " + sp.orderlinessRatio);
                Debug.Log("RoomScore orderliness: " + sp.orderliness);
                Debug.Log("RoomScore eventPoint: " + sp.eventPoint);
                Debug.Log("# Appeal Calc --------");
                Debug.Log(" APPEAL_CONSTANT: " + APPEAL_CONST);
                Debug.Log(" appealBase: " + sp.appealBase);
                Debug.Log(" viewableRatio: " + sp.viewableRatio);
                Debug.Log(" shelfEvaluateRatio: " + sp.shelfEvalRatio);
                Debug.Log(" samePresentEvaluateRatio: " + sp.samePresentEval);
                Debug.Log(" roomAppealRatio: " + sp.appealRatio);
                Debug.Log(" width: " + sp.width);
                Debug.Log(" = " + sp.appeal);
                
                Debug.Log("# Liveliness Calc --------");
                Debug.Log(" LIVELINESS_CONSTANT: " + LIVELINESS_CONST);
                Debug.Log(" livelinessBase: " + sp.livelinessBase);
                Debug.Log(" viewableRatio: " + sp.viewableRatio);
                Debug.Log(" shelfEvaluateRatio: " + sp.shelfEvalRatio);
                Debug.Log(" roomLivelinessRatio: " + sp.livelinessRatio);
                Debug.Log(" width: " + sp.width);
                Debug.Log(" = " + sp.liveliness);
                
                Debug.Log("# Orderliness Calc --------");
                Debug.Log(" ORDERLINESS_CONSTANT: " + ORDERLINESS_CONST);
                Debug.Log(" orderlinessBase: " + sp.orderlinessBase);
                Debug.Log(" viewableRatio: " + sp.viewableRatio);
                Debug.Log(" shelfEvaluateRatio: " + sp.shelfEvalRatio);
                Debug.Log(" samePresentEvaluateRatio: " + sp.samePresentEval);
                Debug.Log(" roomOrderlinessRatio: " + sp.orderlinessRatio);
                Debug.Log(" width: " + sp.width);
                Debug.Log(" = " + sp.orderliness);
                
                Debug.Log(" ------------------------------");
            }
        }

    }
}
