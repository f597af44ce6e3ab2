/*
 * Puzzle selection screen that builds one scrollable page per unexpired master puzzle and keeps
 * the selected page in a wrapping Index. Every in-range Index value refreshes rarity, rewards,
 * price, ownership and cleared marks for that puzzle. Start loads page images into the parallel
 * images and puzzleIdList lists and wires every button. It then waits for the parent UI_Puzzle's
 * puzzle observable before installing the Index handlers and restoring the last selected page. The
 * buy flow confirms in a dialog, calls the buy API and, on success, reloads the puzzle list before
 * refreshing the page, while Try and difficulty clicks are only forwarded through subjects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Cymemex;
using Cymemex.Framework;
using App.Entity;
using App.System;
using UniRx;
using UniRx.Triggers;
using UniRx.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using LSLibrary.AttributeLoader;

namespace App.UI
{
    public class UI_PuzzleSelect : AttributeLoaderBaseBehaviour
    {
        [SerializeField]
        private UI_DialogPuzzleFromDia buyDialogPrefab;
        [SerializeField]
        private UI_Dialog buyCompleteDialogPrefab;
        [SerializeField]
        private UI_DialogDiaLack diaLackDialogPrefab;

        [RegexFind]
            [ChildComponents("rares/rare[1-3]", false)]
        private GameObject[] rares;
        [ChildComponent("Contents/frame", true)]
        private GameObject frame;
        [ChildComponent("first", true)]
        private GameObject first;
        [ChildComponent("second", true)]
        private GameObject second;
        [ChildComponent("try", true)]
        private Button tryButton;
        [ChildComponent("buy", true)]
        private Button buyButton;
        [ChildComponent("price", true)]
        private Text priceText;
        [ChildComponent("room", true)]
        private Button roomButton;
        [ChildComponent("return", true)]
        private Button returnButton;
        [ChildComponent("easy", true)]
        private Button easyButton;
        [ChildComponent("normal", true)]
        private Button normalButton;
        [ChildComponent("hard", true)]
        private Button hardButton;
        [ChildComponent("arrows/left", true)]
        private Button leftArrow;
        [ChildComponent("arrows/right", true)]
        private Button rightArrow;
        [ChildComponent("reward", true)]
        private GameObject reward;
        [ChildComponent("reward/normal", true)]
        private UI_PuzzleSelectReward normalReward;
        [ChildComponent("reward/hard", true)]
        private UI_PuzzleSelectReward hardReward;
        [ChildComponent("easy/already", true)]
        private GameObject easyAlready;
        [ChildComponent("normal/already", true)]
        private GameObject normalAlready;
        [ChildComponent("hard/already", true)]
        private GameObject hardAlready;

        [ChildComponent(true)]
        private UI_ScrollPageSnap snap;
        [ChildComponent(true)]
        private ScrollRect scroll;
        [ParentComponent(false)]
        private UI_Puzzle puzzle;

        /// <summary>
        /// Content x of the first page and the width of one page; Start places the content at
        /// START_SCROLL_X - UNIT_SCROLL * index.
        /// </summary>
        const float START_SCROLL_X = -256.8234f;
        const float UNIT_SCROLL = 614f;

        /// <summary>
        /// Button clicks are pushed into these subjects, which the AsObservable methods hand out to
        /// outside subscribers.
        /// </summary>
        private Subject<Unit> trySubject = new Subject<Unit>();
        private Subject<Unit> easySubject = new Subject<Unit>();
        private Subject<Unit> normalSubject = new Subject<Unit>();
        private Subject<Unit> hardSubject = new Subject<Unit>();
        
        public IReadOnlyReactiveProperty<int> Index { get { return this.index; } }
        /// <summary>
        /// Starts at -1, meaning no page selected; the handlers in Start turn out-of-range values
        /// into valid positions.
        /// </summary>
        private IntReactiveProperty index = new IntReactiveProperty(-1);

        /// <summary>
        /// The List indexer throws if Index is outside images, for example the initial -1 before
        /// the puzzle observable fires.
        /// </summary>
        public Sprite SelectSprite { get { return images[Index.Value].sprite; } }
        public PuzzleItem SelectJson
        {
            get
            {
                // Indexes master.puzzleItems by the puzzle id itself, so the ids must match their
                // positions in that list.
                var items = SingletonMonoBehaviour<Core>.I.App.master.puzzleItems;
                return items[SelectId];
            }
        }

        /// <summary>
        /// puzzleIdList and images are filled together, so one position gives the id and the sprite
        /// of the same page.
        /// </summary>
        public int SelectId { get { return this.puzzleIdList[Index.Value]; } }
        /// <summary>
        /// Set by Initialize from the item's rarity and passed to the buy dialog.
        /// </summary>
        public int Price { get; private set; }
        private Master Master { get { return SingletonMonoBehaviour<Core>.I.App.master; } }
        private User User { get { return SingletonMonoBehaviour<Core>.I.App.user; } }

        List<int> puzzleIdList = new List<int>();
        List<Image> images = new List<Image>();

        UniRx.Diagnostics.Logger logger = new UniRx.Diagnostics.Logger("UI_PuzzleSelect");

        void Start()
        {
            var items = SingletonMonoBehaviour<Core>.I.App.master.puzzleItems;
            var now = DateTime.Now;

            foreach (var one in items)
            {
                // Expiry is checked against device local time, taken once before the loop.
                if (one.IsExpired(now)) { continue; }

                // The template is switched on around the load request and back off afterwards; the
                // clones are made from it in the callback.
                frame.gameObject.SetActive(true);
                SingletonMonoBehaviour<Core>.I.App.assetBundleController.LoadPuzzleImage(one.id, (sprite) =>
                {
                    // Each loaded sprite gets its own clone of the frame, parented beside the
                    // template with its local transform kept; the sprite goes on the clone's first
                    // child.
                    GameObject prefab = Instantiate(frame.gameObject, Vector3.zero, Quaternion.identity);
                    Image image = prefab.transform.GetChild(0).GetComponent<Image>();
                    prefab.transform.SetParent(frame.transform.parent, false);
                    image.sprite = sprite;
                    // Adding to both lists in one callback keeps them aligned by position.
                    images.Add(image);
                    puzzleIdList.Add(one.id);
                });
                frame.gameObject.SetActive(false);
            }

            // Two frames later, paging is enabled when the master has more than one puzzle item,
            // otherwise scrolling is turned off; this count includes expired items.
            Observable.Return(1).DelayFrame(2).Subscribe(_ =>
            {
                if (items.Count > 1)
                {
                    snap.enabled = true;
                }
                else
                {
                    scroll.enabled = false;
                }
            }).AddTo(this);

            tryButton.OnClickAsObservable().Subscribe(_ =>
            {
                trySubject.OnNext(Unit.Default);
            }).AddTo(this);

            buyButton.OnClickAsObservable().Subscribe(_ =>
            {
                var dlg = SingletonMonoBehaviour<Core>.I.App.dialogManager.OpenDialog(buyDialogPrefab, true);
                // The price is applied two frames after opening; tying the subscription to the
                // dialog drops it if the dialog is destroyed first.
                Observable.Return(1).DelayFrame(2).Subscribe(__ =>
                {
                    dlg.Initialize(Price);
                }).AddTo(dlg);
                dlg.YesAsObservable().Subscribe(__ =>
                {
                    // The purchase targets whichever page is selected when Yes is pressed.
                    SingletonMonoBehaviour<Core>.I.App.api.BuyPuzzle(SelectId, delegate(bool result)
                     {
                        if (result)
                        {
                            // On success the puzzle list is fetched again, and only after it
                            // arrives is the page refreshed, so it shows as owned, and the buy
                            // dialog closed; the completion dialog opens at once without waiting.
                            SingletonMonoBehaviour<Core>.I.App.api.GetPuzzle(result2 =>
                            {
                                Initialize(SelectJson);
                                dlg.Close();
                            });
                            SingletonMonoBehaviour<Core>.I.App.dialogManager.OpenDialog(buyCompleteDialogPrefab, true);

                        }
                        else
                        {
                            // On failure the dia-shortage dialog opens and the buy dialog stays
                            // open.
                            SingletonMonoBehaviour<Core>.I.App.dialogManager.OpenDialog(diaLackDialogPrefab, true);
                        }
                     });
                }).AddTo(dlg);
                dlg.NoAsObservable().Subscribe(__ =>
                {
                    dlg.Close();
                }).AddTo(dlg);
            }).AddTo(this);

            roomButton.OnClickAsObservable().Subscribe(_ =>
            {
                SingletonMonoBehaviour<Core>.I.ChangeScene("Home");
            }).AddTo(this);

            returnButton.OnClickAsObservable().Subscribe(_ =>
            {
                SingletonMonoBehaviour<Core>.I.ChangeScene("Minigames");
            }).AddTo(this);

            easyButton.OnClickAsObservable().Subscribe(_ =>
            {
                easySubject.OnNext(Unit.Default);
            }).AddTo(this);

            normalButton.OnClickAsObservable().Subscribe(_ =>
            {
                normalSubject.OnNext(Unit.Default);
            }).AddTo(this);

            hardButton.OnClickAsObservable().Subscribe(_ =>
            {
                hardSubject.OnNext(Unit.Default);
            }).AddTo(this);
            
            // Only the end of a drag updates Index; the snapped page index then drives the refresh
            // through the Index handlers.
            snap.OnEndDragAsObsv().Subscribe(_ =>
            {
                this.index.Value = snap.GetIndex();
            }).AddTo(this);

            // Detail panels stay hidden until Initialize runs for a selected puzzle.
            this.first.SetActive(false);
            this.second.SetActive(false);
            this.reward.SetActive(false);

            puzzle.GetPuzzleAsObservable().Subscribe(_ =>
            {
                // Wrap-around: with 3 pages, Index 3 becomes 0 and -1 becomes 2. A
                // ReactiveProperty hands its current value to each new subscriber, so the initial
                // -1 is wrapped to the last page as soon as the second handler subscribes.
                this.index.Where(value => value >= this.puzzleIdList.Count).Subscribe(__ =>
                {
                    this.index.Value = 0;
                }).AddTo(this);

                this.index.Where(value => value < 0).Subscribe(__ =>
                {
                    this.index.Value = this.puzzleIdList.Count - 1;
                }).AddTo(this);

                // Every valid Index, including one set by a wrap, refreshes the detail panels for
                // that puzzle.
                this.index.Where(value => value < this.puzzleIdList.Count && value >= 0).Subscribe(current =>
                {
                    this.Initialize(SelectJson);
                }).AddTo(this);

                // Snapping is off while the content is placed directly on the last selected page,
                // then turned back on.
                snap.enabled = false;
                RectTransform content = scroll.content.GetComponent<RectTransform>();
                int index = SingletonMonoBehaviour<Core>.I.App.userTemporary.puzzleLastSelect;

                // With puzzleLastSelect 2 the x position is -256.8234 - 614 * 2 = -1484.8234.
                content.anchoredPosition = new Vector2(START_SCROLL_X - (UNIT_SCROLL * index), 0);
                // A stored value outside the current page count is wrapped by the handlers above.
                this.index.Value = index;

                snap.enabled = true;

            }).AddTo(this);
        }

        private void Initialize(PuzzleItem item)
        {
            // Rarity 0 lights no marker, 1 lights only rares[2], 2 lights rares[1] and rares[2], 3
            // or more lights all three.
            this.rares[0].SetActive(item.rarity > 2);
            this.rares[1].SetActive(item.rarity > 1);
            this.rares[2].SetActive(item.rarity > 0);

            this.normalReward.Initialize(item.NormalKindToEnum(), item.normalReward);
            this.hardReward.Initialize(item.HardKindToEnum(), item.hardReward);

            this.Price = item.GetPriceByRarity();
            priceText.text = this.Price.ToString();

            // Ownership is the user's puzzle record whose productId equals the master id; null
            // means not bought.
            var one = User.PuzzleList.Find(p => p.productId == item.id);
            bool notHave = one == null;

            // first is shown for unowned puzzles and second for owned ones.
            this.first.SetActive(notHave);
            this.second.SetActive(!notHave);

            this.reward.SetActive(true);

            // Cleared marks come from the owned record's easy, normal and hard flags; unowned
            // puzzles show none.
            if (one != null)
            {
                this.easyAlready.SetActive(one.easy);
                this.normalAlready.SetActive(one.normal);
                this.hardAlready.SetActive(one.hard);
            }
            else
            {
                this.easyAlready.SetActive(false);
                this.normalAlready.SetActive(false);
                this.hardAlready.SetActive(false);
            }
        }

        #region 終端キー
        /// <summary>
        /// The device back key acts only when no dialog is open, so it does not leave the screen
        /// from under a dialog.
        /// </summary>
        private void Update()
        {
            if (BackButtonController.BackButtonDown())
            {
                UI_Dialog topDialog = SingletonMonoBehaviour<Core>.I.App.dialogManager.GetTopDialog();
                if (topDialog == null)
                {
                    OnTerminalBackButtonClick();
                }
            }
        }

        public void OnTerminalBackButtonClick()
        {
            // Routes the back key through the return button, whose click changes to the Minigames
            // scene.
            AppUtil.EmulateButtonTweenPush(returnButton);
        }
        /// <summary>
        /// These private helpers push into the same subjects as the button clicks.
        /// </summary>
        private void OnTry()
        {
            if (this.trySubject != null)
            {
                trySubject.OnNext(Unit.Default);
            }
        }

        private void OnEasy()
        {
            if (this.easySubject != null)
            {
                easySubject.OnNext(Unit.Default);
            }
        }

        private void OnNormal()
        {
            if (this.normalSubject != null)
            {
                normalSubject.OnNext(Unit.Default);
            }
        }

        private void OnHard()
        {
            if (this.hardSubject != null)
            {
                hardSubject.OnNext(Unit.Default);
            }
        }
        #endregion

        #region UniRx
        /// <summary>
        /// Each returns the subject itself, creating it if the field is null; a Subject does not
        /// replay, so subscribers only get clicks made after they subscribe.
        /// </summary>
        public IObservable<Unit> TryAsObservable()
        {
            return this.trySubject ?? (this.trySubject = new Subject<Unit>());
        }

        public IObservable<Unit> EasyAsObservable()
        {
            return this.easySubject ?? (this.easySubject = new Subject<Unit>());
        }

        public IObservable<Unit> NormalAsObservable()
        {
            return this.normalSubject ?? (this.normalSubject = new Subject<Unit>());
        }

        public IObservable<Unit> HardAsObservable()
        {
            return this.hardSubject ?? (this.hardSubject = new Subject<Unit>());
        }
        #endregion
    }
}
