/*
 * Drives the page where the toy selected from the user's toy list is placed into one of the room's
 * three play areas, indexed 0, 1 and 2 for Kuma, Kokuma and Tori. Awake and Start hide the UI and
 * toy places, and the externally called Initialize then shows what the room level and the toy's
 * present ids allow. A play-area click may first confirm swapping out a toy already there, then
 * PutToy confirms placement, checks for a special combination and starts PlayItemProc.
 * PlayItemProc scrolls to the area, plays the exclamation, walk, smoke and present animations,
 * then changes to the Home scene. The isSkip flag, set by OnButtonSkipClick, cuts every wait in
 * that coroutine short.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Cymemex.Framework;
using MainController = AppMain;

namespace App.UI
{
    /// <summary>
    /// おもちゃを置くページのロジック
    /// </summary>
    public class PutToyController : MonoBehaviour
    {

        #region Parameter
        /// <summary>
        /// Smoke prefab; ShowSmokeEffect instantiates a new copy of it on each call.
        /// </summary>
        [SerializeField]
        [Tooltip("おもちゃしまう時のアニメーション")]
        public Script_SpriteStudio_ControlPrefab AnimeTakeToy;

        /// <summary>
        /// Played above the character in PlayItemProc, which waits for its end before continuing.
        /// </summary>
        [Tooltip("おもちゃ見つけてびっくりするアニメーション")]
        public Script_SpriteStudio_ControlPrefab AnimeExclamation;

        [Header("Private Reference")]
        [SerializeField] CharacterManager characterManager;
        [SerializeField] Image imageCaption;
        [SerializeField] Image imageCaptionExplain;
        [SerializeField] UI_ToyItem toyItemInfo;
        /// <summary>
        /// Indexed by play-area index like toyPlaces and characterManager.Characters; PlayItemProc
        /// shows the placed toy's image here until the smoke change point.
        /// </summary>
        [SerializeField] Image[] toys;
        [SerializeField] UI_PutToyNaviArrow objToyArrowL;
        [SerializeField] UI_PutToyNaviArrow objToyArrowR;
        [SerializeField] Button buttonBack;
        /// <summary>
        /// Added to the scroll view in Initialize, so it is null before that; JumpToIndex and
        /// SetScrollToIndex check for null.
        /// </summary>
        private UI_RoomScrollSnap scrollSnap;
        /// <summary>
        /// Re-read from floorController.Current on every access, so Current must be set; if it is
        /// null, the member access throws a NullReferenceException.
        /// </summary>
        private Transform[] toyPlaces { get { return floorController.Current.ToyPlaces; } }
        private ScrollRect scrollView { get { return floorController.Current.ScrollView; } }

        [SerializeField]
        private UI_DialogSpecialVersionConfirm dialogSpecialConfirm;

        [SerializeField]
        private UI_DialogPutToy dialogPutToy;

        [SerializeField]
        private UI_DialogTakeToyConfirm dialogTakeToySwapConfirm;

        [SerializeField]
        private Script_SpriteStudio_ManagerDraw ssView;

        [SerializeField]
        private RectTransform uiToyRoot;

        [SerializeField]
        private GameObject buttonSkip;

        [SerializeField]
        private FloorController floorController;

        /// <summary>
        /// Cleared at the start of PlayItemProc and set by OnButtonSkipClick; every wait in that
        /// coroutine also ends when it is true.
        /// </summary>
        private bool isSkip;

        #endregion

        #region Euler
        /// <summary>
        /// Hides captions, the back button and all toy images so nothing shows before Initialize.
        /// Only the captions are null-checked; buttonBack and every entry in toys must be assigned.
        /// </summary>
        void Awake()
        {
            Debug.Log("PutToyController Awake");
            if (imageCaption != null)
            {
                imageCaption.gameObject.SetActive(false);
            }
            if (imageCaptionExplain != null)
            {
                imageCaptionExplain.gameObject.SetActive(false);
            }
            buttonBack.gameObject.SetActive(false);
            for (int i = 0; i < toys.Length; ++i)
            {
                toys[i].gameObject.SetActive(false);
            }

        }


        /// <summary>
        /// スタート関数
        /// </summary>
        /// <returns></returns>
        IEnumerator Start()
        {
            Debug.Log("PutToyController Start");
            // Polls once per frame until the floor exists, because toyPlaces reads
            // floorController.Current.
            while (floorController.Current == null)
            {
                yield return null;
            }
            for (int i = 0; i < toyPlaces.Length; ++i)
            {
                toyPlaces[i].gameObject.SetActive(false);
            }
        }
        #endregion

        #region Initialize
        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            // In the tutorial-finish state the captions, back button and toy info stay hidden, and
            // the method ends by playing area 0 directly.
            if (Core.I.App.appState != AppMain.AppState.TutorialFinish)
            {
                if (imageCaption != null)
                {
                    imageCaption.gameObject.SetActive(true);
                }
                if (imageCaptionExplain != null)
                {
                    imageCaptionExplain.gameObject.SetActive(true);
                }
                buttonBack.gameObject.SetActive(true);
                toyItemInfo.gameObject.SetActive(true);
            }
            Core.I.App.ShowHeader(false);
            Core.I.App.ShowFooter(false);

            // Initialize adds a new snap component each time it is called.
            scrollSnap = scrollView.gameObject.AddComponent<UI_RoomScrollSnap>();
            var toyItem = Core.I.App.user.ToyList[Core.I.App.selectedIndex];
            var toy = Core.I.App.master.toys[toyItem.toyId];

            // Hides the scroll view's own cursors and hands the cursor role to this page's two
            // arrows.
            var scrollOpt = scrollView.GetComponent<UI_ScrollOpt>();
            scrollOpt.nextCursor.SetActive(false);
            scrollOpt.prevCursor.SetActive(false);
            scrollOpt.nextCursor = objToyArrowR.gameObject;
            scrollOpt.prevCursor = objToyArrowL.gameObject;

            objToyArrowL.InitializeIcon(toy.GetCharaAttr());
            objToyArrowR.InitializeIcon(toy.GetCharaAttr());
            UpdateNaviIcon();
            toyItemInfo.Name = toy.name;
            toyItemInfo.CharaAttr = toy.GetCharaAttr();
            toyItemInfo.Time = toy.GetPlayAreaStrokeTimeTotal();
            toyItemInfo.setNum(Core.I.App.user.ToyList[Core.I.App.selectedIndex].num);

            Core.I.App.assetBundleController.LoadToyThumb(toy.id, s =>
            {
                toyItemInfo.imageTumb.sprite = s;
            });

            if (Core.I.App.appState == AppMain.AppState.PutToyFromStock ||
                Core.I.App.appState == AppMain.AppState.PutToyFromShop)
            {
                // Picks the area matching the toy's attribute: Kuma 0, Kokuma 1, Tori 2. A room
                // level of 0, or any other attribute value including a combined flag, leaves -1,
                // and the saved roomPos is restored instead.
                var tmpIdx = -1;
                if (Core.I.App.user.RoomLevel > 0)
                {
                    switch(toy.GetCharaAttr())
                    {
                        case AppMain.CharaAttr.Kuma:
                            tmpIdx = 0;
                            break;
                        case AppMain.CharaAttr.Kokuma:
                            tmpIdx = 1;
                            break;
                        case AppMain.CharaAttr.Tori:
                            tmpIdx = 2;
                            break;
                    }
                }
                if (tmpIdx > -1)
                {
                    // The jump is deferred through the Invoke extension with argument 1, not
                    // applied at once.
                    this.Invoke(1, () =>
                    {
                        JumpToIndex(tmpIdx);
                    });
                }
                else
                {
                    this.Invoke(1, () =>
                    {
                        scrollView.normalizedPosition = Core.I.App.roomPos;
                    });
                }
            }

            // Shifts the Kuma character 200 local units left on this page; the swap OnYes
            // reapplies the shift for area 0, and the special OnYes undoes it with +200.
            characterManager.Characters[0].transform.AddLocalPositionX(-200);

            // Characters are gated by room level: level 1 shows only Kuma, level 2 adds Kokuma at
            // its ExPutToyPosition, and level 3 adds Tori.
            if (Core.I.App.user.RoomLevel < 2)
            {
                characterManager.Characters[1].gameObject.SetActive(false);
            }
            else
            {
                var chara = characterManager.Characters[1];
                chara.transform.position = chara.ExPutToyPosition.position;
            }

            if (Core.I.App.user.RoomLevel < 3)
            {
                characterManager.Characters[2].gameObject.SetActive(false);
            }

            // A place is shown only if the toy has a present for that character and the room level
            // reaches index+1. Example: level 2 with presentIdKuma 5, presentIdKokuma 0 and
            // presentIdTori 7 shows only place 0.
            for (int i = 0; i < toyPlaces.Length; ++i)
            {
                if (i == 0 && toy.presentIdKuma > 0 && Core.I.App.user.RoomLevel >= 1)
                {
                    toyPlaces[i].gameObject.SetActive(true);
                    continue;
                }
                if (i == 1 && toy.presentIdKokuma > 0 && Core.I.App.user.RoomLevel >= 2)
                {
                    toyPlaces[i].gameObject.SetActive(true);
                    continue;
                }
                if (i == 2 && toy.presentIdTori > 0 && Core.I.App.user.RoomLevel >= 3)
                {
                    toyPlaces[i].gameObject.SetActive(true);
                    continue;
                }
            }


            // Tutorial path: every place is hidden, place 0's button is disabled, and area 0 plays
            // immediately. The non-special PlayItemProc path reads playArea[0].toyListIndex, so
            // area 0 must already hold a toy.
            if (Core.I.App.appState == MainController.AppState.TutorialFinish)
            {
                for (int i = 0; i < toyPlaces.Length; ++i)
                {
                    toyPlaces[i].gameObject.SetActive(false);
                }
                toyPlaces[0].GetComponent<Button>().enabled = false;
                StartCoroutine(PlayItemProc(0));
            }
        }
        #endregion

        #region Control
        /// <summary>
        /// 部屋スクロールが変更された
        /// </summary>
        /// <param name="v"></param>
        public void OnScrollValueChanged(Vector2 v)
        {
            // Keeps the toy UI root aligned with the scrolled content so the toy images move with
            // the room.
            uiToyRoot.position = scrollView.content.position;
            if (Core.I.App.appState == AppMain.AppState.PutToyFromStock ||
                Core.I.App.appState == AppMain.AppState.PutToyFromShop)
            {
                UpdateNaviIcon();
            }
        }

        private void UpdateNaviIcon()
        {
            // Chooses arrow icons from the horizontal scroll position. At level 2 the halves split
            // at 0.5; at level 3 the thirds split at 0.3 and 0.7, so 0.5 gives Kuma on the left
            // and Tori on the right. At other levels the icons stay as they are.
            var tmpHorizontal = scrollView.horizontalNormalizedPosition;
            if (Core.I.App.user.RoomLevel == 2)
            {
                if (tmpHorizontal < 0.5f)
                {
                    objToyArrowL.UpdateIcon(AppMain.CharaAttr.None);
                    objToyArrowR.UpdateIcon(AppMain.CharaAttr.Kokuma);
                }
                else
                {
                    objToyArrowL.UpdateIcon(AppMain.CharaAttr.Kuma);
                    objToyArrowR.UpdateIcon(AppMain.CharaAttr.None);
                }
            }
            if (Core.I.App.user.RoomLevel == 3)
            {
                if (tmpHorizontal < 0.3f)
                {
                    objToyArrowL.UpdateIcon(AppMain.CharaAttr.None);
                    objToyArrowR.UpdateIcon(AppMain.CharaAttr.Kokuma | AppMain.CharaAttr.Tori);
                }
                else if (tmpHorizontal < 0.7)
                {
                    objToyArrowL.UpdateIcon(AppMain.CharaAttr.Kuma);
                    objToyArrowR.UpdateIcon(AppMain.CharaAttr.Tori);
                }
                else
                {
                    objToyArrowL.UpdateIcon(AppMain.CharaAttr.Kuma | AppMain.CharaAttr.Kokuma);
                    objToyArrowR.UpdateIcon(AppMain.CharaAttr.None);
                }
            }
        }

        public void JumpToIndex(int index)
        {
            if (scrollSnap != null)
            {
                scrollSnap.enabled = false;
            }

            // Maps the area index to index/(RoomLevel-1), clamped to 0..1. At level 3, index 1
            // gives 0.5 and index 2 gives 1. Index 0 is set to 0 directly, which avoids 0/0 when
            // RoomLevel is 1. The snap component is disabled while the position is written.
            scrollView.horizontalNormalizedPosition = index == 0 ? 0f : Mathf.Clamp01(index / (float)(Core.I.App.user.RoomLevel - 1));
            if (scrollSnap != null)
            {
                scrollSnap.enabled = true;
            }

            // Saves the position that Initialize restores when no area index is chosen.
            Core.I.App.roomPos = scrollView.normalizedPosition;
        }

        public void SetScrollToIndex(int index)
        {
            if (scrollSnap != null)
            {
                // Same index-to-position formula as JumpToIndex, but handed to the snap component
                // as its next position; nothing happens before Initialize has added the snap
                // component.
                scrollSnap.SetNextPos(Mathf.Clamp01(index / (float)(Core.I.App.user.RoomLevel - 1)));
            }
        }

        /// <summary>
        /// 矢印ボタン
        /// </summary>
        /// <param name="charaIdx"></param>
        public void OnToyArrowIconClick(int charaIdx)
        {
            // The arrow's charaIdx is used directly as the play-area index.
            SetScrollToIndex(charaIdx);
        }

        /// <summary>
        /// おもちゃを置けるエリアが押された
        /// </summary>
        /// <param name="idx"></param>
        public void OnPlayAreaClick(int idx)
        {
            //押せないようにする
            Debug.Log("おもちゃ配置 : " + Core.I.App.selectedIndex);
            // Disabled so repeated taps cannot start a second flow; only the swap dialog's OnNo
            // turns it back on.
            toyPlaces[idx].GetComponent<Button>().enabled = false;

            var playArea = Core.I.App.user.room.playArea[idx];
            // A present id above 0 means a toy already occupies the area, so a swap confirmation
            // opens first.
            if (playArea.presentId > 0) //おもちゃで遊んでいる
            {
                //交換確認ダイアログ
                var dlg = Core.I.App.OpenDialog<UI_DialogTakeToyConfirm>(dialogTakeToySwapConfirm);

                // The dialog describes the toy currently in the area, found through the area's
                // toyListIndex, not the toy being placed.
                var toyId = Core.I.App.user.ToyList[playArea.toyListIndex].toyId;
                var toy = Core.I.App.master.toys[toyId];
                dlg.Name = toy.name;
                dlg.CharaAttrMix = AppUtil.GetPlayAreaCharaAttrMix(idx);
                dlg.CharaAttr = AppUtil.GetPlayAreaCharaAttr(idx);
                dlg.HeartLevel = Core.I.App.user.room.playArea[idx].heartLevel;
                dlg.SetPlayAreaState(characterManager.Characters[idx].state);
                Core.I.App.assetBundleController.LoadToyThumb(toyId, s =>
                {
                    dlg.Thumb.sprite = s;
                });
                // On yes, the page UI and scrolling are locked, the old toy is taken, and the
                // result is saved. The smoke at the character reactivates it at the change point;
                // if it is Kuma, the -200 shift is reapplied. When the smoke ends, placement
                // continues.
                dlg.OnYes = () =>
                {
                    if (imageCaptionExplain != null)
                    {
                        imageCaptionExplain.gameObject.SetActive(false);
                    }
                    scrollView.enabled = false;
                    buttonBack.gameObject.SetActive(false);
                    toyItemInfo.gameObject.SetActive(false);
                    objToyArrowL.gameObject.SetActive(false);
                    objToyArrowR.gameObject.SetActive(false);
                    AppUtil.TakeToy(idx);
                    Core.I.App.user.Save();
                    ShowSmokeEffect(characterManager.Characters[idx].transform.position, () =>
                    {
                        characterManager.Characters[idx].gameObject.SetActive(true);
                        characterManager.Characters[idx].PlayWaitAnimation();
                        if (idx == 0)
                        {
                            characterManager.Characters[0].transform.AddLocalPositionX(-200);
                        }
                    }, () =>
                    {
                        PutToy(idx);
                    });
                };
                dlg.OnNo = () =>
                {
                    toyPlaces[idx].GetComponent<Button>().enabled = true;
                };
            }
            else
            if (playArea.toyListIndex >= 0)
            {
                PutToy(idx);
            }
            else
            {
                PutToy(idx);
            }
        }

        /// <summary>
        /// おもちゃを置く
        /// </summary>
        /// <param name="idx"></param>
        private void PutToy(int idx)
        {
            // Places the toy at Core.I.App.selectedIndex; all state changes happen only in the
            // dialog's OnOk.
            var toyItem = Core.I.App.user.ToyList[Core.I.App.selectedIndex];
            var toy = Core.I.App.master.toys[toyItem.toyId];
            Debug.Log(toy.name);
            //ダイアログを開いて確認
            if (imageCaptionExplain != null)
            {
                imageCaptionExplain.gameObject.SetActive(false);
            }
            buttonBack.gameObject.SetActive(false);
            var dlg = Core.I.App.OpenDialog<UI_DialogPutToy>(dialogPutToy);
            dlg.Name = toy.name;
            dlg.CharaAttr = AppUtil.GetPlayAreaCharaAttr(idx);
            Core.I.App.assetBundleController.LoadToyImage(toy.id, s =>
            {
                dlg.Thumb.sprite = s;
            });
            dlg.OnOk = () =>
            {
                //UIを消しておく
                toyItemInfo.gameObject.SetActive(false);
                objToyArrowL.gameObject.SetActive(false);
                objToyArrowR.gameObject.SetActive(false);
                for (int i = 0; i < toyPlaces.Length; ++i)
                {
                    toyPlaces[i].gameObject.SetActive(false);
                }

                // Records the placement first, then CheckSpecial is called with the same area
                // index.
                AppUtil.PutToy(idx, Core.I.App.selectedIndex);

                //特別なおもちゃ判定
                var specialIdx = AppUtil.CheckSpecial(idx);
                //あるとき
                if (specialIdx != 0)
                {
                    var special = Core.I.App.master.specials[specialIdx];
                    // Builds a flag set of the characters that have goods in this special, for the
                    // dialog to show.
                    AppMain.CharaAttr chara = AppMain.CharaAttr.None;
                    if (special.goodsIdKuma > 0)
                    {
                        chara |= AppMain.CharaAttr.Kuma;
                    }
                    if (special.goodsIdKokuma > 0)
                    {
                        chara |= AppMain.CharaAttr.Kokuma;
                    }
                    if (special.goodsIdTori > 0)
                    {
                        chara |= AppMain.CharaAttr.Tori;
                    }
                    var dlgSpecial = Core.I.App.OpenDialog<UI_DialogSpecialVersionConfirm>(dialogSpecialConfirm);
                    dlgSpecial.CharaAttr = chara;
                    dlgSpecial.OnYes = () =>
                    {
                        // On yes, the special is stored and SetSpecial returns the area to play.
                        // Example: a special with Kuma and Tori goods placed at area 2 moves Kuma
                        // back 200, hides Tori and leaves Kokuma visible.
                        Core.I.App.user.room.specialPresentId = special.presentId;
                        var specialPlayIdx = AppUtil.SetSpecial(special.presentId);
                        if (special.goodsIdKuma > 0)
                        {
                            if (idx != 0)
                            {
                                characterManager.Characters[0].transform.AddLocalPositionX(200);
                            }
                            if (special.goodsIdKokuma > 0)
                            {
                                characterManager.Characters[1].gameObject.SetActive(false);
                            }
                            if (special.goodsIdTori > 0)
                            {
                                characterManager.Characters[2].gameObject.SetActive(false);
                            }
                        }
                        else if (special.goodsIdKokuma > 0 && special.goodsIdTori > 0)
                        {
                            characterManager.Characters[2].gameObject.SetActive(false);
                        }
                        StartCoroutine(PlayItemProc(specialPlayIdx, true));
                    };
                    // Declining plays the normal presentation for the area just filled.
                    dlgSpecial.OnNo = () =>
                    {
                        StartCoroutine(PlayItemProc(idx));
                    };
                    // AutoClose is set after OnYes and OnNo are assigned.
                    dlgSpecial.AutoClose = true;
                }
                else
                {
                    StartCoroutine(PlayItemProc(idx));
                }

                // Login starts right after placement, in both the special and normal paths; only
                // code 0 logs success.
                Core.I.App.api.Login(code =>
                {
                    Debug.Log("ログイン開始");
                    if (code == 0)
                    {
                        Debug.Log("ログイン成功");
                    }
                });
            };
        }


        /// <summary>
        /// アイテムを置いた後のの挙動
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        private IEnumerator PlayItemProc(int idx, bool isSpecial = false)
        {
            // Runs the whole post-placement show for one area and ends by leaving the page;
            // isSpecial takes the present id from the area's special field instead of from the
            // toy.
            var chara = characterManager.Characters[idx];

            var presentId = 0;

            // Resets skip for this run and shows the skip button.
            isSkip = false;
            buttonSkip.SetActive(true);

            // Scrolling is enabled so the jump applies; one frame later it is disabled again,
            // along with the arrows.
            scrollView.enabled = true;

            if (scrollSnap != null)
            {
                scrollSnap.enabled = false;
            }
            JumpToIndex(idx);

            if (scrollSnap != null)
            {
                scrollSnap.enabled = true;
            }

            yield return 0;
            scrollView.enabled = false;
            objToyArrowL.gameObject.SetActive(false);
            objToyArrowR.gameObject.SetActive(false);

            if (isSpecial)
            {
                // Special presentation uses the present id that SetSpecial stored in the area.
                presentId = Core.I.App.user.room.playArea[idx].specialPresentId;
            }
            else
            {

                var playArea = Core.I.App.user.room.playArea[idx];
                var toyItem = Core.I.App.user.ToyList[playArea.toyListIndex];
                var toy = Core.I.App.master.toys[toyItem.toyId];
                // Picks the toy's present for the area's character; an index outside 0..2 leaves
                // presentId 0.
                switch (idx)
                {
                    case 0: presentId = toy.presentIdKuma; break;
                    case 1: presentId = toy.presentIdKokuma; break;
                    case 2: presentId = toy.presentIdTori; break;
                }

                toys[idx].gameObject.SetActive(true);
                Core.I.App.assetBundleController.LoadToyImage(
                    toy.id,
                    sp =>
                    {
                        toys[idx].sprite = sp;
                    }
                );

                // A 0.5-second pause, skipped if the skip flag is already set.
                if (!isSkip)
                {
                    yield return new WaitForSeconds(0.5f);
                }

                {
                    // Waits for the exclamation to finish, then for every loading asset bundle, so
                    // the toy image is in place; skip ends either wait. If the effect has not
                    // ended, it is destroyed here.
                    var isOk = false;
                    var effectAnime = Core.I.App.PlayEffect(
                        AnimeExclamation,
                        chara.GetCircumferencePoint(155),
                        0
                    );
                    effectAnime.PlayEnd = () =>
                    {
                        isOk = true;
                    };
                    yield return new WaitWhile(() => !isOk && !isSkip);
                    yield return new WaitWhile(() => Core.I.assetBundleManager.CountAssetBundle(Cymemex.Framework.AssetBundleManagerEx.AssetBundleData.State.Loading) > 0 && !isSkip);

                    if (!isOk)
                    {
                        Destroy(effectAnime.gameObject);
                    }
                }
                // Kuma at area 0 does not walk. For the others, the target is converted into the
                // character's local space and moved 200 units back toward the character, so it
                // stops short of the toy. The walk coroutine is stepped by hand so skip can
                // abandon it.
                if (idx != 0)
                {

                    var toPos = chara.transform.InverseTransformPoint(toyPlaces[idx].position);
                    var angle = chara.AnimeChara.transform.localPosition - toPos;

                    Debug.Log("toPos:" + toPos);
                    Debug.Log("angle:" + angle);
                    toPos += angle.normalized * 200;
                    var coroutine = chara.PlayWalkAnimation(toPos, 3, false);
                    while (coroutine.MoveNext() && !isSkip)
                    {
                        yield return null;
                    }
                }

            }

            {
                var isOk = false;
                // Swaps the smoke for the real character, starts the present animation at the
                // place and hides the toy image. With skip it runs at once; otherwise it runs at
                // the smoke's change point.
                Action ChangeCallback = () =>
                {
                    isOk = true;
                    //もくもくが消えた瞬間に本物の姿に変化
                    chara.AnimeChara.gameObject.SetActive(true);
                    chara.AnimeChara.transform.localPosition = Vector3.zero;
                    ShowPresentAnimation(idx, presentId, toyPlaces[idx].position);
                    toys[idx].gameObject.SetActive(false);
                };
                if (isSkip)
                {
                    ChangeCallback();
                }
                else
                {
                    ShowSmokeEffect(toyPlaces[idx].position, ChangeCallback);
                }
                yield return new WaitWhile(() => !isOk && !isSkip);
            }
            // The toy is marked as played only after the change, using the present id chosen
            // above.
            AppUtil.PlayToy(idx, presentId);

            // Holds the result for 5 seconds of frame time unless skipped.
            var remain = 5f;
            while (remain > 0 && !isSkip)
            {
                remain -= Time.deltaTime;
                yield return null;
            }

            buttonSkip.SetActive(false);
            // Resets the app state before changing scene, so Home does not see a put-toy state.
            Core.I.App.appState = AppMain.AppState.Normal;
            Core.I.ChangeScene("Home");

        }

        private void ShowPresentAnimation(int idx, int presentId, Vector3 pos, Action<int, bool> complete = null)
        {
            // Delegates to a RoomController on the same GameObject; if there is none, GetComponent
            // returns null and the call throws.
            GetComponent<RoomController>().ShowPresentAnimation(idx, presentId, pos, complete);
        }


        /// <summary>
        /// もくもくを表示する
        /// もくもくが消えた瞬間に本物の姿に置き換わる
        /// </summary>
        public void ShowSmokeEffect(Vector3 position, Action changeCallback, Action endCallback = null)
        {
            // Plays the smoke sound, spawns a smoke copy drawn through SsEffectView and pulls it
            // 500 units along negative z. changeCallback runs whenever SSOneShot fires
            // PlayCallback, and endCallback runs on PlayEnd; either may be null.
            Core.I.App.PlaySe(MainController.Se.Smoke);
            var ss = Instantiate(AnimeTakeToy);
            ss.InstanceManagerDraw = Core.I.App.SsEffectView;
            ss.transform.position = position;
            ss.transform.AddPositionZ(-500F);
            var ssOneShot = ss.gameObject.AddComponent<App.SpriteStudioUtil.SSOneShot>();
            ssOneShot.PlayCallback = (data) =>
            {
                if (changeCallback != null)
                {
                    changeCallback();
                }
            };
            ssOneShot.PlayEnd = () =>
            {
                if (endCallback != null)
                {
                    endCallback();
                }
            };
        }

        public void OnButtonSkipClick()
        {
            // Only sets the flag; PlayItemProc checks it at each wait and finishes with the scene
            // change.
            isSkip = true;
            buttonSkip.SetActive(false);
        }

        #endregion
    }
}
