/*
 * Builds the puzzle gallery screen in Start. The return and minigame buttons change scene, and the
 * master puzzle items are filtered to those not expired now or already owned by the user. Those
 * items are laid out by cloning the iconGroup template into groups of six icons, and each icon
 * click writes its item id into select. Every non-zero select value redraws the large image, the
 * lock overlay and tint, the title and the rarity stars. A per-frame check maps the device back
 * button onto the return button.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using System;
using System.Collections.Generic;
using ObdeNex.AttributeLoader;
using System.Linq;
using DG.Tweening;
using App.System;
using Cymemex.Framework;

namespace App.UI
{
    public class UI_PuzzleGallary : AttributeLoaderBaseBehaviour
    {

        [ChildComponent("image")]
        private Image image;

        [ChildComponent("lock")]
        private GameObject imageLock;

        [ChildComponent("left")]
        private Button left;
        [ChildComponent("right")]
        private Button right;
        [ChildComponent("return")]
        private Button room;
        [ChildComponent("minigame")]
        private Button minigame;

        [ChildComponent("text")]
        private Text text;

        [ChildComponent("iconGroup")]
        private GameObject iconGroup;

        [RegexFind, ChildComponents("star[1-9]")]
        private List<GameObject> stars;

        [ChildComponent("scroll")]
        private ScrollRect scroll;

        [ChildComponentAttribute(must: false)]
        private UI_ScrollPageSnap scrollSnap;

        private IntReactiveProperty page = new IntReactiveProperty(0);
        /// <summary>
        /// Id of the item shown in the large view; the subscription below receives the current
        /// value on subscribing, so item 1 is drawn at start, and 0 is ignored.
        /// </summary>
        private IntReactiveProperty select = new IntReactiveProperty(1);

        private void Start()
        {
           room.OnClickAsObservable().Subscribe(_ =>
            {

                Core.I.ChangeScene("Home");
            }).AddTo(this);

            minigame.OnClickAsObservable().Subscribe(_ =>
            {
                Core.I.ChangeScene("Minigames");
            }).AddTo(this);

            DateTime now = DateTime.Now;
            // The filter keeps an expired item if the user owns a PuzzleItem whose productId
            // equals its id. All items are checked against the same captured time.
            var items = Core.I.App.master.puzzleItems.Where(item => !item.IsExpired(now) || Core.I.App.user.PuzzleList.Find((App.System.User.PuzzleItem one) =>
            {
                return one.productId == item.id;
            }) != null).Select(x => x).ToList();
            // The template is active while it is cloned so the clones come out active; it is
            // hidden again once the groups exist.
            iconGroup.SetActive(true);
            bool finish = false;
            // groupIndex counts items, not groups, and only the inner loop advances it. For
            // example, 8 items give one full clone for items 0 to 5, then a second clone where
            // items 6 and 7 fill slots 0 and 1 and slot 2 sets finish.
            for (int groupIndex = 0; groupIndex < items.Count; )
            {
                if (finish)
                {
                    break;
                }

                GameObject obj = Instantiate<GameObject>(iconGroup, Vector3.zero, Quaternion.identity);
                obj.transform.SetParent(iconGroup.transform.parent, false);
                UI_PuzzleGallaryIcon[] icons = obj.GetComponentsInChildren<UI_PuzzleGallaryIcon>();
                foreach (var icon in icons)
                {
                    // Every slot starts hidden, so unused slots in the last group stay invisible.
                    icon.Hide();
                }
                for (int iconIndex = 0; iconIndex < 6; iconIndex++)
                {
                    if (groupIndex >= items.Count)
                    {
                        finish = true;
                        break;
                    }
                    var item = items[groupIndex];
                    icons[iconIndex].Show(item);
                    // The subscription is tied to the gallery and is disposed along with it.
                    icons[iconIndex].ClickAsObservable().Subscribe(self => {
                        select.Value = self.Item.id;
                    }).AddTo(this);
                    ++groupIndex;
                }
            }
            iconGroup.SetActive(false);
            select.Where(value => value != 0).Subscribe(value =>
            {
                // Uses the selected value as an index into the master puzzleItems list.
                var item = Core.I.App.master.puzzleItems[value];
                var purchased = Core.I.App.user.PuzzleList.Find((App.System.User.PuzzleItem one) =>
                {
                    return one.productId == item.id;
                }) != null;

                // Unowned items are tinted grey at 200/255 per channel, and the lock is shown.
                image.color = purchased ? Color.white : new Color(200 / 255f, 200 / 255f, 200 / 255f);
                imageLock.SetActive(!purchased);

                // The sprite is assigned in a callback, so the previous image may remain visible
                // until loading finishes.
                Core.I.App.assetBundleController.LoadPuzzleImage(item.id, (Sprite sprite) =>
                {
                    image.sprite = sprite;
                });

                text.text = string.Format("「{0}」", item.name);

                // Lights stars by rarity; for example, rarity 2 activates stars[0] and stars[1]
                // and hides stars[2].
                for (int i = 0; i < 3; i++)
                {
                    stars[i].SetActive(item.rarity >= i + 1);
                }
                if (item.name.Equals("Disable"))
                {
                    text.gameObject.SetActive(false);
                }
            }).AddTo(this);

            this.UpdateAsObservable().Subscribe(_ =>
            {
                if (BackButtonController.BackButtonDown())
                {
                    var dialog = Core.I.App.dialogManager.GetTopDialog();
                    // When any dialog is on top, this handler leaves the back press alone.
                    if (dialog == null)
                    {
                        AppUtil.EmulateButtonTweenPush(room);
                    }
                }
            }).AddTo(this);
        }
    }
}
