/*
 * Picks a room id when the component wakes and asks the asset bundle controller for that floor's
 * prefab. The loaded prefab is instantiated, parented under postTarget and exposed through
 * Current.
 */
using App.System;
using Cymemex.Framework;
using UnityEngine;

namespace App.UI
{
    /// <summary>
    /// Manage the room.
    /// </summary>
    public class FloorController : MonoBehaviour
    {
        #region Exposed to the editor.

        [SerializeField]
        private Transform postTarget;
        #endregion Exposed to the editor.

        #region State
        /// <summary>
        /// Get the current floor.
        /// </summary>
        public UI_Room Current
        {
            get;
            private set;
        }
        #endregion State

        #region MonoBehaviour
        private void Awake()
        {
            UserTemporary ut = SingletonMonoBehaviour<Core>.I.App.userTemporary;

            // Own floors use the saved CurrentFloor plus one, so a stored 0 loads room 1. While
            // visiting, the visited room's id is used as is.
            int roomId = !ut.isVisiting
                                ? SingletonMonoBehaviour<Core>.I.App.pref.CurrentFloor + 1
                                : ut.visitingData.roomId;

            SingletonMonoBehaviour<Core>.I.App.assetBundleController.LoadFloorPrefab(roomId, prefab =>
            {
                // Current stays null until this callback runs.
                Current = Instantiate(prefab);
                Current.GetComponent<RectTransform>().SetParent(postTarget);
            });
        }
        #endregion MonoBehaviour
    }
}
