/*
 * Tutorial version of the wall dress dialog. Start copies the template row three times, loads each
 * wall thumbnail, and selects the copy matching the room's wallpaper id. Setting Cursor puts a
 * copy of the tutorial cursor on the OK button, and its click emulates pressing OK. OK passes this
 * dialog to the base OnOk callback.
 */
using System;
using UnityEngine.UI;
using UnityEngine;

namespace App.UI
{
    public class UI_DialogTutorialDressWall : UI_DialogDressWall
    {
        [SerializeField]
        private Button buttonOk;

        /// <summary>
        /// The copy made by the Cursor setter, which is what the getter hands back.
        /// </summary>
        private UI_TutorialCursor _cursor;

        public Action onOpened { get; set; }

        public UI_TutorialCursor Cursor
        {
            // Each assignment makes another copy beside buttonOk. The world position is copied
            // after parenting so the cursor sits on the button.
            set
            {
                _cursor = GameObject.Instantiate(value);
                _cursor.transform.SetParent(buttonOk.gameObject.transform.parent, false);
                _cursor.gameObject.SetActive(true);

                _cursor.transform.position = buttonOk.transform.position;

                _cursor.OnClick = () =>
                {
                    AppUtil.EmulateButtonTweenPush(buttonOk);
                };
            }
            get
            {
                return _cursor;
            }
        }

        protected void Start()
        {
            // The wrapper looks up onOpened only when the window opens, so a handler set after
            // Start is still called.
            GetComponent<UI_WindowController>().onOpened = () =>
            {
                if (onOpened != null)
                {
                    onOpened();
                }
            };

            // The template is active only while it is being copied, then hidden so it does not
            // appear in the list.
            itemOriginal.gameObject.SetActive(true);

            for (int i = 0; i < 3; i++)
            {
                UI_DressItemBase item = GameObjectExtensions.Instantiate(itemOriginal.gameObject).GetComponent<UI_DressItemBase>();
                item.transform.SetParent(itemOriginal.transform.parent, false);
                item.gameObject.name = "DressWallItem" + i;
                // The copies get dressId 1 to 3. Their thumbnails arrive through the
                // LoadDressWallThumb callback.
                item.dressId = i + 1;
                item.Selected = false;
                SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.assetBundleController.LoadDressWallThumb(
                    item.dressId,
                    (Sprite s) => { item.Thumb.sprite = s; }
                );
                // Only the copy whose id equals wallpaperId is selected, and no copy is selected
                // when none match.
                if (item.dressId == SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.room.wallpaperId)
                {
                    SelectItem(item, true);
                }
            }

            itemOriginal.gameObject.SetActive(false);
        }

        public void OnOkButtonClick()
        {
            if (OnOk != null)
            {
                OnOk(this);
            }
        }
    }
}
