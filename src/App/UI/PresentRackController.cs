/*
 * Places, moves and stores the items shown on the room's shelves for the current floor. Start
 * waits for the floor controller, then clones the floor's template once for each stored present,
 * puzzle present and interior entry on this floor. When the app state is one of the placing
 * states, Start also adds an extra clone for the user to move. A long press makes one instance
 * current, hides the character, header and footer, and shows the control panel. Submit writes the
 * shelf, position and floor into the user's room lists and saves, and store removes the entry;
 * each then restores the hidden UI, resets the state to Normal and calls OnPresentEnd if it is
 * set.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Cymemex.Framework;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using App.System;
using Cymemex;

namespace App.UI
{
	public class PresentRackController : MonoBehaviour
	{
		[Header("Private Reference")]
		[SerializeField] private GameObject presentNaviPrefab;
		[SerializeField] private GameObject presentControlPanel;
		[SerializeField] private Button presentSubmitButton;
		[SerializeField] private CharacterManager characterManager;
		[SerializeField] private FloorController floorController;

		/// <summary>
		/// Every instance cloned in Start is collected here; instances added later are not.
		/// </summary>
		private List<UI_Present> roomPresents = new List<UI_Present>();


		/// <summary>
		/// Called at the end of submit, store and store-all, once the hidden UI is shown again.
		/// </summary>
		public Action OnPresentEnd {
			get;
			set;
		}
		/// <summary>
		/// Called at the end of OnPresentLongPress, after a present has become the one being moved.
		/// </summary>
		public Action OnPresentBegin {
			get;
			set;
		}

		AppMain App { get { return Core.I.App; } }
		User User { get { return this.App.user; } }
		UserTemporary UserTemp { get { return this.App.userTemporary; } }
		Preferences Pref { get { return this.App.pref; } }

		/// <summary>
		/// Holds the present being moved, or null when none is selected. Only one present can be
		/// moved at a time.
		/// </summary>
		UI_Present currentPresent { get; set; }

		/// <summary>
		/// These three read the floor controller's current floor on every access, so they always
		/// follow the floor that is shown now.
		/// </summary>
		ScrollRect scrollView { get { return this.floorController.Current.ScrollView; } }
		GameObject presentArea { get { return this.floorController.Current.PresentArea; } }
		UI_Present presentOriginal { get { return this.floorController.Current.PresentOriginal; } }

		// プレゼントを移動中かどうか
		public bool IsPresentMoving()
		{
			// True from a long press until submit or store clears the selection.
			return this.currentPresent != null;
		}

		IEnumerator Start()
		{
			// The floor's scroll view, present area and template are not available until the floor
			// controller has a current floor, so the coroutine waits for it frame by frame.
			while (this.floorController.Current == null) {
				yield return null;
			}

			if (this.presentControlPanel != null) {
				this.presentControlPanel.SetActive(false);
			}

			// Null entries are dropped before the loops run, so the loop index i matches the real
			// list position. That index is stored as displayPresentIndex. The puzzle list is not
			// cleaned here.
			this.User.room.displayPresents.RemoveAll(s => s == null);
			this.User.room.displayInterior.RemoveAll(s => s == null);

			// The template is enabled while it is cloned so the copies start active. It is
			// disabled again once all clones exist.
			this.presentOriginal.gameObject.SetActive(true);

			// Entries from other floors are skipped, but i still counts them. For example, with
			// entries on floors 1, 2 and 1 and floor 1 shown, the two instances get indices 0 and
			// 2.
			for (int i = 0; i < this.User.room.displayPresents.Count; i++) {
				User.DisplayPresent disProduct = this.User.room.displayPresents[i];
				if (disProduct.floor != Pref.CurrentFloor) continue;
				var presentObj = GameObjectExtensions.Instantiate (this.presentOriginal.gameObject).GetComponent<UI_Present>();

				presentObj.isInterior = false;

				// The shelf is found by the child name saved in place. The clone keeps its local
				// position relative to that shelf.
				Transform parentObj = this.presentArea.transform.Find(disProduct.place);
				presentObj.displayPresentIndex = i;

				presentObj.isPuzzlePresent = false;
				presentObj.presentId = this.User.PresentList [disProduct.presentListIndex].presentId;
				presentObj.transform.SetParent (parentObj, false);
				this.App.assetBundleController.LoadPresentImage (
					this.User.PresentList [disProduct.presentListIndex].presentId, 
					(sprite) => {
					presentObj.image.sprite = sprite;
				});
				presentObj.image.SetNativeSize ();

				presentObj.transform.localPosition = disProduct.position;
				presentObj.objRef = disProduct;

				this.roomPresents.Add (presentObj);
			}

			//PuzzlePresent
			for (int i = 0; i < this.User.room.displayPuzzlePresents.Count; i++) {
				User.DisplayPresent disPPro = this.User.room.displayPuzzlePresents [i];
				if (disPPro.floor != Pref.CurrentFloor) continue;
				var presentObj = GameObjectExtensions.Instantiate (this.presentOriginal.gameObject).GetComponent<UI_Present>();

				Transform parentObj = this.presentArea.transform.Find(disPPro.place);
				presentObj.displayPresentIndex = i;

				presentObj.isPuzzlePresent = true;
				presentObj.presentId = this.User.PuzzlePresentList [disPPro.presentListIndex].presentId;
				presentObj.transform.SetParent (parentObj, false);
				this.App.assetBundleController.LoadPuzzlePresentImage (
					this.User.PuzzlePresentList [disPPro.presentListIndex].presentId, 
					(sprite) => {
						presentObj.image.sprite = sprite;
					});
				presentObj.image.SetNativeSize ();

				presentObj.transform.localPosition = disPPro.position;
				presentObj.objRef = disPPro;

				this.roomPresents.Add (presentObj);
			}

			// インテリア
			for (int i = 0; i < this.User.room.displayInterior.Count; i++) {
				User.DisplayPresent disInt = this.User.room.displayInterior[i];
				if (disInt.floor != Pref.CurrentFloor) continue;

				var presentObj = GameObjectExtensions.Instantiate (this.presentOriginal.gameObject).GetComponent<UI_Present>();
				presentObj.isInterior = true;

				Transform parentObj = this.presentArea.transform.Find(disInt.place);
				presentObj.displayPresentIndex = i;
				presentObj.presentId = this.User.InteriorList [disInt.presentListIndex].interiorId;
				presentObj.transform.SetParent (parentObj, false);
				this.App.assetBundleController.LoadInteriorImage (this.User.InteriorList [disInt.presentListIndex].interiorId, (sprite) => {
					presentObj.image.sprite = sprite;
				});
				presentObj.image.SetNativeSize ();

				presentObj.transform.localPosition = disInt.position;
				presentObj.objRef = disInt;

				this.roomPresents.Add (presentObj);
			}

			// Any of these states means the user arrived to place a new item. An extra instance is
			// created for it, not yet tied to any room list.
			if (this.App.appState == AppMain.AppState.PutPresentFromStock ||
				this.App.appState == AppMain.AppState.PutPresentFromShop ||
				this.App.appState == AppMain.AppState.PutPresentFromPresent ||
				this.App.appState == AppMain.AppState.PutPresentFromPresentFromTrashBox ||
				this.App.appState == AppMain.AppState.RoomLevelupAndPutPresentFromPresent ||
				this.App.appState == AppMain.AppState.RoomLevelupAndPutPresentFromPresentFromTrashBox ||
				this.App.appState == AppMain.AppState.PutPuzzlePresentFromStock||
				this.App.appState == AppMain.AppState.PutInteriorFromShop || 
				this.App.appState == AppMain.AppState.PutInteriorFromStock) {
				var presentObj = GameObjectExtensions.Instantiate (this.presentOriginal.gameObject).GetComponent<UI_Present>();

				Transform parentObj = this.presentArea.transform;

				if (this.App.appState == AppMain.AppState.PutPuzzlePresentFromStock) {
					// An index of -1 tells submit to add a new entry rather than update an
					// existing one. It also tells store that there is no entry to remove.
					presentObj.displayPresentIndex = -1;

					presentObj.isPuzzlePresent = true;
					presentObj.transform.SetParent (parentObj, false);
					this.App.assetBundleController.LoadPuzzlePresentImage (
						this.User.PuzzlePresentList [this.App.selectedIndex].presentId, 
						(sprite) => {
						presentObj.image.sprite = sprite;
					});

					presentObj.image.SetNativeSize ();
					// New items start at x = -400, y = -150 in the present area. This is the first
					// shelf column unless the category shift below moves them.
					presentObj.transform.localPosition = new Vector3 (-400f, -150f, 0);

					presentObj.presentId = this.User.PuzzlePresentList [this.App.selectedIndex].presentId;
				} else if (this.App.appState == AppMain.AppState.PutInteriorFromShop || 
					this.App.appState == AppMain.AppState.PutInteriorFromStock) {
					presentObj.displayPresentIndex = -1;

					presentObj.isPuzzlePresent = false;
					presentObj.isInterior = true;
					presentObj.transform.SetParent (parentObj, false);
					this.App.assetBundleController.LoadInteriorImage (
						this.User.InteriorList [this.App.selectedIndex].interiorId, 
						(sprite) => {
						presentObj.image.sprite = sprite;
					});

					presentObj.image.SetNativeSize ();
					presentObj.transform.localPosition = new Vector3 (-400f, -150f, 0);

					presentObj.presentId = this.User.InteriorList [this.App.selectedIndex].interiorId;
				} else {
					presentObj.displayPresentIndex = -1;

					presentObj.isPuzzlePresent = false;
					presentObj.transform.SetParent (parentObj, false);
					this.App.assetBundleController.LoadPresentImage (
						this.User.PresentList [this.App.selectedIndex].presentId, 
						(sprite) => {
						presentObj.image.sprite = sprite;
					});

					presentObj.image.SetNativeSize ();
					presentObj.transform.localPosition = new Vector3 (-400f, -150f, 0);

					presentObj.presentId = this.User.PresentList [this.App.selectedIndex].presentId;
				}

				// The selection runs later through the Invoke helper with an argument of 3, after
				// the rest of Start, including the collider changes, has run.
				this.Invoke (3, () => {
					if (this.User.RoomLevel > 1) {
						// A にあったものを　B にもっていくというスペックだった場合、棚が空いていたら置ける。で良さそう
						int categoryNum = -1;
						// A category is chosen only when the item comes from a gift. The kuma,
						// kokuma and tori checks are tried in that order and give 0, 1 or 2. Any
						// other state leaves -1 and skips the scroll.
						if (this.App.appState == AppMain.AppState.PutPresentFromPresent ||
						    this.App.appState == AppMain.AppState.PutPresentFromPresentFromTrashBox ||
						    this.App.appState == AppMain.AppState.RoomLevelupAndPutPresentFromPresent ||
						    this.App.appState == AppMain.AppState.RoomLevelupAndPutPresentFromPresentFromTrashBox) {

							var master = AppUtil.GetPresentSubMasterData();
							var category = master.category[this.User.PresentList [this.App.selectedIndex].presentId];
							if (category.HasKuma()) {
								categoryNum = 0;
							} else if (category.HasKokuma()) {
								categoryNum = 1;
							} else if (category.HasTori()) {
								categoryNum = 2;
							}
						}
						if (categoryNum > -1) {
							if (this.App.appState == AppMain.AppState.RoomLevelupAndPutPresentFromPresent ||
							    this.App.appState == AppMain.AppState.RoomLevelupAndPutPresentFromPresentFromTrashBox) {
								// For level-up states the divisor is RoomLevel - 2, with a minimum
								// of 1. At level 3 with category 2 that gives 2 / 1 = 2, which is
								// clamped to 1, the right end of the scroll.
								this.scrollView.horizontalNormalizedPosition = Mathf.Clamp01 (1.0f * categoryNum / Mathf.Max (1, this.User.RoomLevel - 2));
							} else {
								// Otherwise the divisor is RoomLevel - 1. At level 3, category 1
								// gives 1 / 2 = 0.5, the middle of the scroll.
								this.scrollView.horizontalNormalizedPosition = Mathf.Clamp01 (1.0f * categoryNum / (this.User.RoomLevel - 1));
							}

							// Each category is one 640-unit column to the right. Category 2 puts
							// the item at x = -400 + 1280 = 880.
							presentObj.transform.localPosition = new Vector3 (-400f + 640f * categoryNum, -150f, 0);
						}
					}
					// The new instance is selected at once, so the user starts out moving it.
					this.OnPresentLongPress (presentObj);
				});
			}

			// The template is hidden again so it does not appear on the shelf. Store-all then
			// skips it because it is inactive.
			this.presentOriginal.gameObject.SetActive(false);

			// The collider changes wait one frame after cloning.
			yield return null;

			// 開放されていないの場所にはプレゼントをおけないようにする
			if (User.RoomLevel < 3) {
				// Racks that the room level has not opened lose their colliders, so items cannot
				// be dropped on them. Level 1 disables Rack2, Rack3 and Rack4; level 2 disables
				// only Rack4.
				disableCollider ("Rack4");
			}
			if (User.RoomLevel < 2) {
				disableCollider ("Rack2");
				disableCollider ("Rack3");
			}
		}

		/// <summary>
		/// Disables every BoxCollider2D under the named child of the present area, including those
		/// on nested objects.
		/// </summary>
		void disableCollider(string name) {
			var rackObj = this.presentArea.transform.Find(name);
			BoxCollider2D[] colliders = rackObj.GetComponentsInChildren<BoxCollider2D> ();
			foreach(BoxCollider2D collider in colliders) {
				collider.enabled = false;
			}
		}

		void Update ()
		{
			// Keeps the submit button enabled only while the moving present is over a shelf. It
			// writes interactable only when the value has to change.
			if (this.currentPresent != null) {
				if (!this.currentPresent.inEnterShelf && this.presentSubmitButton.interactable) {
					this.presentSubmitButton.interactable = false;
				} else if (this.currentPresent.inEnterShelf && !this.presentSubmitButton.interactable) {
					this.presentSubmitButton.interactable = true;
				}
			}
		}

		public void OnPresentLongPress (UI_Present present) {
			// Toy placement states ignore long presses on presents.
			if (this.App.appState == AppMain.AppState.PutToyFromStock || this.App.appState == AppMain.AppState.PutToyFromShop) return;

			// A second long press while a present is already moving is ignored. The first
			// selection stays.
			if (this.currentPresent != null) { return; }

			this.currentPresent = present;
			this.currentPresent.Select ();
			this.presentControlPanel.SetActive (true);
			// Present に対するナビゲーター
			if (this.presentNaviPrefab != null) {
				var presentNaviObj = this.currentPresent.gameObject.InstantiateAsChild (this.presentNaviPrefab);
				presentNaviObj.name = "UI_PresentNavi";
				var presentNaviRectTransform = presentNaviObj.GetComponent<RectTransform> ();
				// The navigator is 32 units wider than the present's image and keeps its own
				// height.
				presentNaviRectTransform.sizeDelta = new Vector2 (this.currentPresent.image.GetComponent<RectTransform> ().sizeDelta.x + 32f, presentNaviRectTransform.sizeDelta.y);
			}
			this.characterManager.gameObject.SetActive (false);
			this.App.ShowHeader (false);
			this.App.ShowFooter (false);
			// The present is lifted out of its shelf into the present area's parent, so it can
			// move across shelves until submit puts it back on one.
			present.transform.SetParent (this.presentArea.transform.parent);

			if (this.OnPresentBegin != null) {
				this.OnPresentBegin ();
			}
		}

		public void OnPresentControllerSubmit ()
		{
			if (this.currentPresent.enterShelf == null) {
				UnityEngine.Debug.LogError ("Exception!");
			}
			// enterShelf is the shelf the present was last over, the same state that enables the
			// submit button in Update.
			this.currentPresent.transform.SetParent (this.currentPresent.enterShelf.transform);
			// Pivot Y がずれていたので、その分位置を補正する
			BoxCollider2D collider = this.currentPresent.GetComponent<BoxCollider2D> ();
			float dY = 0;
			// The local Y target is the collider's offset with its sign flipped. An offset of 20
			// sends the present to y = -20, moved there over 0.25 seconds with an ease-out.
			dY = collider.offset.y * -1;
			this.currentPresent.transform.DOLocalMoveY (dY, 0.25f).SetEase (Ease.OutCubic);
			// The saved position uses the final Y target, not the mid-tween Y, so what is stored
			// matches where the tween ends.
			Vector2 position = new Vector2 (currentPresent.transform.localPosition.x, dY);

			// A non-negative index means the present already has an entry. That entry is updated,
			// then moved to the end of its list.
			if (this.currentPresent.displayPresentIndex >= 0) { // かためなかったものをかためる。
				// リストはかわらないので、位置と親だけ変更 
				User.DisplayPresent displayPresent = this.currentPresent.objRef;
				// objRef points to the same entry object that is held in the room list. These
				// assignments change the stored data in place before it is moved.
				displayPresent.position = position;
				displayPresent.place = this.currentPresent.getPlace ();
				displayPresent.floor = Pref.CurrentFloor;

				// 模様がえで配置を変えた場合は末尾に移動しなければいけないため。
				if (this.currentPresent.isInterior) {
					// The entry is moved to the end of the list. The loop below shifts the
					// on-screen indices to match.
					this.User.room.displayInterior.Remove (this.currentPresent.objRef);
					this.User.room.displayInterior.Add (displayPresent);

					int tempIndex = this.currentPresent.displayPresentIndex;

					List<UI_Present> t = new List<UI_Present> ();
					// Four parents up from the shelf is the level that holds every shelf, so this
					// gathers all interior instances shown on this floor.
					foreach (UI_Present p in this.currentPresent.transform.parent.transform.parent.transform.parent.transform.parent.GetComponentsInChildren<UI_Present>()) {
						if (p.isInterior) {
							t.Add (p);
						}
					}
					// Sorting by index lets the loop below walk the instances in list order.
					t.Sort ((a, b) => a.displayPresentIndex - b.displayPresentIndex);

					// 後ろの棚のは、 indexから１減らす。
					var y = new List<UI_Present>(t);
					// Every instance at or after the moved index drops by one, the moved one
					// included. With indices 0, 1, 2, 3 and index 1 moved, they become 0, 0, 1, 2.
					// The moved one is then set to Count - 1, which is 3 here.
					for (int i = 0; i < y.Count; i++) {
						if (y[i].displayPresentIndex >= tempIndex) {
							t [i].displayPresentIndex -= 1;
						}
					}

				}
				else if(currentPresent.isPuzzlePresent){
					if (this.currentPresent.isPuzzlePresent) {
						this.User.room.displayPuzzlePresents.Remove (this.currentPresent.objRef);
						this.User.room.displayPuzzlePresents.Add (displayPresent);
					} else {
						this.User.room.displayPresents.Remove (this.currentPresent.objRef);
						this.User.room.displayPresents.Add (displayPresent);
					}

					int tempIndex = this.currentPresent.displayPresentIndex;

					List<UI_Present> t = new List<UI_Present> ();
					foreach (UI_Present p in this.currentPresent.transform.parent.transform.parent.transform.parent.transform.parent.GetComponentsInChildren<UI_Present>()) {
						if (p.isPuzzlePresent) {
							t.Add(p);
						}
					}
					// Same shift as for interiors, applied to the puzzle instances on screen.
					t.Sort ((a, b) => a.displayPresentIndex - b.displayPresentIndex);

					// 後ろの棚のは、 indexから１減らす。
					var y = new List<UI_Present>(t);
					for (int i = 0; i < y.Count; i++) {
						if (y[i].displayPresentIndex >= tempIndex) {
							t [i].displayPresentIndex -= 1;
						}
					}
				}
				else { // プレゼントに変更はない実装になっていそうだが、インテリアがあるのでそのままの構造は汚いので、Remove してから Add にする。
					this.User.room.displayPresents.Remove (this.currentPresent.objRef);
					this.User.room.displayPresents.Add (displayPresent);

					int tempIndex = this.currentPresent.displayPresentIndex;

					List<UI_Present> t = new List<UI_Present> ();
					foreach (UI_Present p in this.currentPresent.transform.parent.transform.parent.transform.parent.transform.parent.GetComponentsInChildren<UI_Present>()) {
						if (p.isInterior == false && p.isPuzzlePresent == false) {
							t.Add (p);
						}
					}
					// Same shift, applied to ordinary presents: instances that are neither
					// interior nor puzzle.
					t.Sort((a, b) => a.displayPresentIndex - b.displayPresentIndex);

					// 後ろの棚のは、 indexから１減らす。
					var y = new List<UI_Present>(t);
					for (int i = 0; i < y.Count; i++) {
						if (y[i].displayPresentIndex >= tempIndex) {
							t[i].displayPresentIndex -= 1;
						}
					}
				}

			} else { // 新規なのでAdd
				// A new entry points at the item chosen before entering the placing state. It uses
				// the shelf and position that were just computed.
				User.DisplayPresent displayPresent = new User.DisplayPresent {
					presentListIndex = this.App.selectedIndex,
					position = position,
					place = this.currentPresent.getPlace (),
					floor = Pref.CurrentFloor
				};

				if (this.currentPresent.isPuzzlePresent) {
					this.User.room.displayPuzzlePresents.Add (displayPresent);
					this.currentPresent.objRef = displayPresent;
					this.currentPresent.displayPresentIndex = this.User.room.displayPuzzlePresents.Count - 1;
				} else if (this.currentPresent.isInterior) {
					this.User.room.displayInterior.Add (displayPresent);
					this.currentPresent.objRef = displayPresent;
					this.currentPresent.displayPresentIndex = this.User.room.displayInterior.Count - 1;
				} else {
					this.User.room.displayPresents.Add (displayPresent);
					this.currentPresent.objRef = displayPresent;
				}

			}
			// In every branch the present's entry now sits at the end of its list, so its index
			// becomes that list's last position.
			if (this.currentPresent.isPuzzlePresent) {
				this.currentPresent.displayPresentIndex = this.User.room.displayPuzzlePresents.Count - 1;
			} else if (this.currentPresent.isInterior) {
				this.currentPresent.displayPresentIndex = this.User.room.displayInterior.Count - 1;
			} else {
				this.currentPresent.displayPresentIndex = this.User.room.displayPresents.Count - 1;
			}


			// Room data is saved before the selection UI is torn down.
			this.User.Save ();

			// The login call only logs its start and, when the code is 0, its success. Its result
			// does not affect the steps below.
			Core.I.App.api.Login((int code) => {
				UnityEngine.Debug.Log("ログイン開始");
				// ログイン成功
				if (code == 0) {
					UnityEngine.Debug.Log("ログイン成功");
				}
			});

			// The navigator is found again by the name given in OnPresentLongPress and destroyed.
			// It may be missing if no prefab was set.
			this.currentPresent.Deselect ();
			this.presentControlPanel.SetActive (false);
			var presentNaviObj = this.currentPresent.transform.Find ("UI_PresentNavi");
			if (presentNaviObj != null) { GameObject.Destroy(presentNaviObj.gameObject); }
			this.currentPresent = null;
			this.characterManager.gameObject.SetActive (true);
			this.App.ShowHeader (true);
			this.App.ShowFooter (true);
			this.App.appState = AppMain.AppState.Normal;
			if (this.OnPresentEnd != null) {
				this.OnPresentEnd ();
			}
		}

		public void OnPresentControllerStore () {
			// Ordinary presents and interiors are handled in this if/else. Puzzle presents are
			// checked separately below.
			if (this.currentPresent != null && !this.currentPresent.isInterior && !this.currentPresent.isPuzzlePresent) {
				// 通常のプレゼント
				if (this.App.appState == AppMain.AppState.Normal) {
					// Only the Normal state changes data, and only when the index is inside the
					// list's range. In a placing state the index is -1, so only the game object is
					// discarded.
					if (this.currentPresent.displayPresentIndex >= 0 && this.currentPresent.displayPresentIndex < this.User.room.displayPresents.Count) {
						var tempTargetIndex = this.currentPresent.displayPresentIndex;
						User.DisplayPresent targetDisPresent = this.User.room.displayPresents[tempTargetIndex];

						List<UI_Present> t = new List<UI_Present> ();
						foreach (UI_Present p in this.currentPresent.transform.parent.transform.parent.transform.parent.transform.parent.GetComponentsInChildren<UI_Present>()) {
							if (p.isPuzzlePresent == false && p.isInterior == false) {
								t.Add (p);
							}
						}
						t.Sort((a, b) => a.displayPresentIndex - b.displayPresentIndex);

						// 後ろの棚のは、 indexから１減らす。
						var y = new List<UI_Present>(t);
						for (int i = 0; i < y.Count; i++) {
							if (y[i].displayPresentIndex >= tempTargetIndex) {
								t[i].displayPresentIndex -= 1;
							}
						}

						// The entry is removed after the on-screen indices have been shifted. The
						// shift uses the same >= rule as submit, so the instance being removed
						// also drops by one before it is destroyed.
						this.User.room.displayPresents.Remove (targetDisPresent);
					}
				}
			} else if (this.currentPresent != null && this.currentPresent.isInterior) { // インテリアのしまう処理
				if (this.App.appState == AppMain.AppState.Normal) {
					// Same range check and shift for interiors, against the interior list.
					if (this.currentPresent != null && this.currentPresent.displayPresentIndex >= 0 && this.currentPresent.displayPresentIndex < this.User.room.displayInterior.Count) {
						int tempTargetIndex = this.currentPresent.displayPresentIndex;
						User.DisplayPresent targetDisPresent = this.User.room.displayInterior [tempTargetIndex];

						List<UI_Present> t = new List<UI_Present> ();
						foreach (UI_Present p in this.currentPresent.transform.parent.transform.parent.transform.parent.transform.parent.GetComponentsInChildren<UI_Present>()) {
							if (p.isInterior == true) {
								t.Add (p);
							}
						}
						t.Sort((a, b) => a.displayPresentIndex - b.displayPresentIndex);

						// 後ろの棚のは、 indexから１減らす。
						var y = new List<UI_Present>(t);
						for (int i = 0; i < y.Count; i++) {
							if (y[i].displayPresentIndex >= tempTargetIndex) {
								t[i].displayPresentIndex -= 1;
							}
						}

						this.User.room.displayInterior.Remove (targetDisPresent);
					}
				}
			}
			// パズルプレゼントのしまう処理
			if (this.App.appState == AppMain.AppState.Normal) {
				// Puzzle presents pass the same Normal-state and range checks against the puzzle
				// list.
				if (this.currentPresent != null && this.currentPresent.isPuzzlePresent && this.currentPresent.displayPresentIndex >= 0 && this.currentPresent.displayPresentIndex < this.User.room.displayPuzzlePresents.Count) {
					int tempTargetIndex = this.currentPresent.displayPresentIndex;
					User.DisplayPresent targetDisPPresent = this.User.room.displayPuzzlePresents [tempTargetIndex];

					List<UI_Present> t = new List<UI_Present> ();
					foreach (UI_Present p in this.currentPresent.transform.parent.transform.parent.transform.parent.transform.parent.GetComponentsInChildren<UI_Present>()) {
						if (p.isPuzzlePresent == true) {
							t.Add (p);
						}
					}
					t.Sort((a, b) => a.displayPresentIndex - b.displayPresentIndex);

					// 後ろの棚のは、 indexから１減らす。
					var y = new List<UI_Present>(t);
					for (int i = 0; i < y.Count; i++) {
						if (y[i].displayPresentIndex >= tempTargetIndex) {
							t[i].displayPresentIndex -= 1;
						}
					}

					this.User.room.displayPuzzlePresents.Remove (targetDisPPresent);
				}
			}

			// Saved even when no entry was removed, such as when a new placement is stored.
			this.User.Save ();

			// The game object is destroyed in every state. Storing a new, unsubmitted item simply
			// drops the preview.
			GameObject.Destroy(this.currentPresent.gameObject);

			this.presentControlPanel.SetActive(false);
			this.currentPresent = null;
			this.characterManager.gameObject.SetActive(true);
			this.App.ShowHeader(true);
			this.App.ShowFooter(true);
			this.App.appState = AppMain.AppState.Normal;
			if (this.OnPresentEnd != null) {
				this.OnPresentEnd();
			}
		}

		// 全しまい
		public void OnPresentControllerAllStore()
		{

			// Nothing is removed unless the user confirms. The No choice has no callback.
			UI_DialogYesNo dialog = Core.I.App.dialogManager.OpenYesNoDialog("現在のおへやにある全てのプレゼントをしまいます。\nよろしいですか？", () =>
				{
					// Entries for this floor are collected first and removed afterwards, because
					// the room lists cannot change while foreach is walking them.
					List<User.DisplayPresent> tbr = new List<User.DisplayPresent>();

					foreach (User.DisplayPresent dPresent in this.User.room.displayPresents)
					{
						if (dPresent.floor == Core.I.App.pref.CurrentFloor) {
							tbr.Add (dPresent);
						}
					}

					List<User.DisplayPresent> tbrInt = new List<User.DisplayPresent>();
					foreach (User.DisplayPresent dPresent in this.User.room.displayInterior)
					{
						if (dPresent.floor == Core.I.App.pref.CurrentFloor) {
							tbrInt.Add (dPresent);
						}
					}

					foreach (User.DisplayPresent dPresent in tbr)
					{
						this.User.room.displayPresents.Remove(dPresent);
					}
					foreach (User.DisplayPresent dPresent in tbrInt)
					{
						this.User.room.displayInterior.Remove(dPresent);
					}

					// The same list is cleared and reused to collect the puzzle entries for this
					// floor.
					tbr.Clear();
					foreach (User.DisplayPresent dPresent in this.User.room.displayPuzzlePresents)
					{
						if (dPresent.floor == Core.I.App.pref.CurrentFloor) {
							tbr.Add (dPresent);
						}
					}

					foreach (User.DisplayPresent dPresent in tbr)
					{
						this.User.room.displayPuzzlePresents.Remove(dPresent);
					}

					this.User.Save();

					// Every active UI_Present in the scene is destroyed, whichever shelf it sits
					// on. The inactive template is skipped and survives.
					foreach (UI_Present present in GameObject.FindObjectsOfType<UI_Present>())
					{
						if(present.gameObject.active) {
							GameObject.Destroy (present.gameObject);
						}
					}

					// Unlike submit and store, this does not clear currentPresent.
					this.presentControlPanel.SetActive(false);
					this.characterManager.gameObject.SetActive(true);
					this.App.ShowHeader(true);
					this.App.ShowFooter(true);
					this.App.appState = AppMain.AppState.Normal;
					if (this.OnPresentEnd != null) {
						this.OnPresentEnd();
					}
				}, null);
			// Sorting order 100 draws the confirmation dialog above the room's canvases.
			Canvas canvas = dialog.GetComponent<Canvas> ();
			canvas.sortingOrder = 100;
		}
	}
}
