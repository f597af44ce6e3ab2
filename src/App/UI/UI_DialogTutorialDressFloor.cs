/*
 * Tutorial version of the floor dress dialog. Start makes three floor items from the template row,
 * loads their thumbnails, and selects the one matching the room's carpet id. Assigning Cursor
 * places a copy of the tutorial cursor over the OK button, and clicking that copy emulates an OK
 * press. The OK and Back handlers pass this dialog to the base class callbacks.
 */
using System;
using UnityEngine.UI;
using UnityEngine;

namespace App.UI
{
    public class UI_DialogTutorialDressFloor : UI_DialogDressFloor
    {
        [SerializeField]
        private Button buttonOk;

        /// <summary>
        /// Holds the copy made in the Cursor setter. The getter returns this copy, not the prefab
        /// that was assigned.
        /// </summary>
        private UI_TutorialCursor _cursor;

        public Action onOpened { get; set; }

        public UI_TutorialCursor Cursor
        {
            // Each assignment makes a new copy in buttonOk's parent. The position is set after
            // SetParent so the copy lands on the button's world position.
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
            // The controller calls this wrapper, which reads onOpened at open time. So onOpened
            // can be assigned after Start and still fires.
            GetComponent<UI_WindowController>().onOpened = () =>
            {
                if (onOpened != null)
                {
                    onOpened();
                }
            };

            // The template is turned on so the copies start active, and it is turned off again at
            // the end so only the copies show.
            itemOriginal.gameObject.SetActive(true);

            for (int i = 0; i < 3; i++)
            {
                UI_DressItemBase item = GameObjectExtensions.Instantiate(itemOriginal.gameObject).GetComponent<UI_DressItemBase>();
                item.transform.SetParent(itemOriginal.transform.parent, false);
                item.gameObject.name = "DressFloorItem" + i;
                // Items get dressId 1, 2 and 3. Each thumbnail sprite is set later, when
                // LoadDressFloorThumb calls back.
                item.dressId = i + 1;
                item.Selected = false;
                SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.assetBundleController.LoadDressFloorThumb(
                    item.dressId,
                    (Sprite s) => { item.Thumb.sprite = s; }
                );
                // Only an item whose id equals carpetId is selected. If carpetId is outside 1 to
                // 3, no item starts selected.
                if (item.dressId == SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.room.carpetId)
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

        public void OnBackButtonClick()
        {
            if (OnBack != null)
            {
                OnBack(this);
            }
        }
    }
}
