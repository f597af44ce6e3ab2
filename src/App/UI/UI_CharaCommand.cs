/*
 * Drives the per-character command panel: each frame Update reads the bound CharacterState, pushes
 * its PlayAreaState into the State setter, and in the two wait states refreshes the remaining time
 * and its Dia cost. The State, CharaAttr, HeartLevel and SnackNum setters rewrite the visible
 * widgets directly, and each of State, HeartLevel and SnackNum ends by calling
 * SetSnackButtonActive so snack eligibility follows the latest values. Button handlers open
 * confirmation dialogs through the app core and, on confirmation, raise the matching OnDia, OnToy
 * or OnSnack callback. SetPlayAreaState must be called before the Dia, toy and snack handlers,
 * IsStrokable or GetRemainNum are used, since they read the bound state without a null check.
 */
namespace App.UI {
	
	using global::System.Collections;
	using global::System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	using Cymemex.Framework;
	using Cymemex.Library;
	using static AppMain;
	using global::System;

	public class UI_CharaCommand : MonoBehaviour {

		[Header("Private Reference")]
		[SerializeField] private RectTransform command;
		[SerializeField] private Image imageChara;
		[SerializeField] private Image imageHeartMax;
		[SerializeField] private List<GameObject> objHearts;
		[SerializeField] private Text textRemainNum;
		[SerializeField] private GameObject objNext;
		[SerializeField] private Text textTime;
		[SerializeField] private Text textDia;
		[SerializeField] private GameObject objTimeUp;
		[SerializeField] private Button buttonToyBig;
		[SerializeField] private Button buttonPresentBig;
		[SerializeField] private Button buttonToy;
		[SerializeField] private Button buttonSnack;
		[SerializeField] private Button buttonPresent;
		[SerializeField] private Sprite[] spritesUiChara;
		[SerializeField] private Sprite[] spritesUiSnack;
		[SerializeField] private DoTweenController openTween;
		[SerializeField] private UI_DialogUseDia DialogUseDia;
		[SerializeField] private UI_DialogTakeToyConfirm DialogTakeToyConfirm;
		[SerializeField] private UI_DialogSnackConfirm DialogSnackConfirm;

		/// <summary>
		/// Receives the Dia cost and the wait time as they are read when OK is pressed, not as they
		/// were when the dialog opened.
		/// </summary>
		public Action<int, TimeSpan> OnDia { get; set; }
		public Action OnToy { get; set; }
		public Action OnPresent { get; set; }
		public Action OnSnack { get; set; }
		public Action OnClose { get; set; }

		/// <summary>
		/// Bound through SetPlayAreaState; while it is null, Update does nothing.
		/// </summary>
		private CharacterState playAreaState;
		private PlayAreaState _state;

		public PlayAreaState State {
			get { return _state; }
			set {
				_state = value;
				// States not named in this chain leave objNext and objTimeUp as they were, while
				// all five buttons below end up hidden.
				if (value == PlayAreaState.StrokeWait || value == PlayAreaState.PresentWait) {
					objNext.SetActive(true);
					objTimeUp.SetActive(false);
				} else if (value == PlayAreaState.Stroke || value == PlayAreaState.StrokeTimeUpSnacked || value == PlayAreaState.Present || value == PlayAreaState.PresentTimeUpSnacked) {
					objNext.SetActive(false);
					objTimeUp.SetActive(false);
				} else if (value == PlayAreaState.StrokeTimeUp || value == PlayAreaState.PresentTimeUp) {
					objNext.SetActive(false);
					objTimeUp.SetActive(true);
				}

				// All buttons are hidden first so that only the set for the new state is shown;
				// for example StrokeTimeUp ends with just buttonToy and buttonSnack visible.
				buttonPresentBig.gameObject.SetActive(false);	
				buttonPresent.gameObject.SetActive(false);	
				buttonToyBig.gameObject.SetActive(false);
				buttonToy.gameObject.SetActive(false);
				buttonSnack.gameObject.SetActive(false);
				if (value == PlayAreaState.StrokeWait || value == PlayAreaState.Stroke || value == PlayAreaState.StrokeTimeUpSnacked) {
					buttonToyBig.gameObject.SetActive(true);
				} else if (value == PlayAreaState.StrokeTimeUp) {
					buttonToy.gameObject.SetActive(true);
					buttonSnack.gameObject.SetActive(true);
				} else if (value == PlayAreaState.PresentWait) {
					buttonPresentBig.gameObject.SetActive(true);
					// In PresentWait the large present button is visible but cannot be pressed
					// until the state moves to Present or PresentTimeUpSnacked.
					buttonPresentBig.interactable = false;
				} else if (value == PlayAreaState.Present || value == PlayAreaState.PresentTimeUpSnacked) {
					buttonPresentBig.gameObject.SetActive(true);
					buttonPresentBig.interactable = true;
				} else if (value == PlayAreaState.PresentTimeUp) {
					buttonPresent.gameObject.SetActive(true);
					buttonSnack.gameObject.SetActive(true);
				}
				// Re-evaluated here because the two snacked states disable the snack button.
				SetSnackButtonActive();
			}
		}

		private CharaAttr _charaAttr;

		public CharaAttr CharaAttr {
			get { return _charaAttr; }
			set {
				_charaAttr = value;
				// Flags are tested in priority order Special, Kuma, Kokuma, Tori, so a value
				// carrying both Kuma and Tori picks index 0; with none of them index stays -1 and
				// both sprites are left unchanged.
				int index = -1;
				if ((value & CharaAttr.Special) != 0) {
					index = 3;
				}
				else if ((value & CharaAttr.Kuma) != 0) {
					index = 0;
				}
				else if ((value & CharaAttr.Kokuma) != 0) {
					index = 1;
				}	
				else if ((value & CharaAttr.Tori) != 0) {
					index = 2;
				}
				// Only spritesUiChara is bounds-checked, so spritesUiSnack needs an entry at every
				// index that passes this test.
				if (index >= 0 && index < spritesUiChara.Length) {
					imageChara.sprite = spritesUiChara[index];
					buttonSnack.GetComponent<Image>().sprite = spritesUiSnack[index];
				}
			}
		}

		public int HeartLevel {
			get {
				// Counts active hearts wherever they sit in the list, so the result is at most
				// objHearts.Count.
				int val = 0;
				for (int i = 0; i < objHearts.Count; ++i) {
					if (objHearts[i].activeSelf) ++val;
				}
				return val;
			} set {
				// Turns on the first value hearts and the rest off; with 5 hearts, 3 shows three
				// and hides imageHeartMax, 5 or 7 fills all five and shows it, and 0 or a negative
				// value clears them all.
				int scnt = 0;
				for (int i = 0; i < objHearts.Count; ++i) {
					if (i < value) {
						objHearts[i].SetActive(true);
						++scnt;
					} else {
						objHearts[i].SetActive(false);
					}
				}
				if (scnt >= objHearts.Count) {
					imageHeartMax.gameObject.SetActive(true);
				}
				else {
					imageHeartMax.gameObject.SetActive(false);
				}
				SetSnackButtonActive();
			}
		}

		private int _snackNum;
		public int SnackNum {
			get { return _snackNum; }
			set { 
				_snackNum = value;
				SetSnackButtonActive();
			}
		}

		public int RemainNum {
			// The getter parses the displayed text, so it returns the last value written by the
			// setter and throws if the label holds anything that is not an integer.
			get { return int.Parse(textRemainNum.text); } set { textRemainNum.text = string.Empty + value; }
		}

		private void Awake() {
		}

		private void Start () {
		}

		private void Update() {
			if (playAreaState != null) {
				// Assigning State only on change limits the setter's widget rebuild to state
				// transitions instead of every frame.
				PlayAreaState newState = playAreaState.State;
				if (newState != State) State = newState;

				// Time and cost are refreshed every frame only while waiting, since the cost is
				// computed from the time still left.
				if (State == PlayAreaState.StrokeWait || State == PlayAreaState.PresentWait) {
					textTime.text = playAreaState.TimeToStr(playAreaState.Time);
					textDia.text = playAreaState.GetDiaCost(playAreaState.Time).ToString();
				}
			}
		}

		/// <summary>
		/// Places the panel at pos in its parent's anchored space and plays the opening tween.
		/// </summary>
		public void Open(Vector2 pos) {
			gameObject.SetActive(true);
			command.anchoredPosition = pos;
			openTween.Play();
		}

		public void Close() {
			gameObject.SetActive(false);
            // OnClose runs after the panel is already inactive.
            if (OnClose != null) OnClose();
		}

        public void SetPlayAreaState(CharacterState playAreaState) {
			this.playAreaState = playAreaState;
		}

		/// <summary>
		/// Throws if SetPlayAreaState has not been called yet, as does GetRemainNum below.
		/// </summary>
		public bool IsStrokable() {
			return playAreaState.IsStrokable();
		}

		public int GetRemainNum() {
			return playAreaState.GetRemainNum();
		}

		private void SetSnackButtonActive() {
			// The snack button is pressable only while hearts are below the maximum, at least one
			// snack is held and no snack has been used in the current time-up; otherwise it is
			// disabled.
			if (HeartLevel >= objHearts.Count || SnackNum < 1 || State == PlayAreaState.StrokeTimeUpSnacked || State == PlayAreaState.PresentTimeUpSnacked) {
				buttonSnack.interactable = false;
			}
			else {
				buttonSnack.interactable = true;
			}
		}

		public void OnButtonDiaClick() {
			UI_DialogUseDia dlg = SingletonMonoBehaviour<Core>.I.App.OpenDialog(DialogUseDia, true);
			// The cost shown is fixed when the dialog opens, although time keeps running while it
			// is up.
			dlg.Dia = playAreaState.GetDiaCost(playAreaState.Time);
            Debug.Log("ダイアログが開かれた瞬間 " + playAreaState.Time);
			dlg.OnOk = () => {
                Debug.Log("OKが押された瞬間 " + playAreaState.Time);
                // The state is checked again on OK because the wait may have ended while the
                // dialog was open; in that case only a log line is written and OnDia is not
                // raised.
                if (State == PlayAreaState.StrokeWait || State == PlayAreaState.PresentWait) {
                    if (OnDia != null) OnDia(playAreaState.GetDiaCost(playAreaState.Time), playAreaState.Time);
                }
                else {
                    Debug.Log("時間が経ち過ぎて、撫でられるようになった");
                }
			};
		}

		public void OnButtonToyClick() {
			UI_DialogTakeToyConfirm dlg = SingletonMonoBehaviour<Core>.I.App.OpenDialog(DialogTakeToyConfirm, true);
			// The toy is found in three steps: the play area for this character gives a
			// toyListIndex, that index picks an entry in the user's ToyList, and its toyId keys
			// the master toy table.
			int playAreaNo = SingletonMonoBehaviour<Core>.I.App.user.room.playArea[AppUtil.GetCharaAttrPlayArea(CharaAttr)].toyListIndex;
			App.Entity.Toy toy = SingletonMonoBehaviour<Core>.I.App.master.toys[SingletonMonoBehaviour<Core>.I.App.user.ToyList[playAreaNo].toyId];
			dlg.Name = toy.name;
			dlg.CharaAttrMix = CharaAttr;
            dlg.CharaAttr = CharaAttr;
			dlg.HeartLevel = HeartLevel;
            dlg.SetPlayAreaState(playAreaState);
            // The thumbnail arrives through a callback, so the dialog can be shown before its
            // image is set.
            SingletonMonoBehaviour<Core>.I.App.assetBundleController.LoadToyThumb(toy.id, (s) => {
                dlg.Thumb.sprite = s;
            });
			dlg.OnYes = () => {
				if (OnToy != null) OnToy();
			};
		}

		public void OnButtonPresentClick() {
			// Raised directly, without a confirmation dialog.
			if (OnPresent != null) OnPresent();
		}

		public void OnButtonSnackClick() {
			UI_DialogSnackConfirm dlg = SingletonMonoBehaviour<Core>.I.App.OpenDialog(DialogSnackConfirm, true);
			int playAreaNo = AppUtil.GetCharaAttrPlayArea(CharaAttr);
			// The snack slot depends on both the play area and its specialPresentId; the resulting
			// index selects the user's SnackList entry whose snackId keys the master snack table.
			int snackIndex = AppUtil.GetPlayAreaSnackIndex(playAreaNo, SingletonMonoBehaviour<Core>.I.App.user.room.playArea[playAreaNo].specialPresentId);
			App.Entity.Snack snack = SingletonMonoBehaviour<Core>.I.App.master.snacks[SingletonMonoBehaviour<Core>.I.App.user.SnackList[snackIndex].snackId];
			dlg.CharaAttr = CharaAttr;
            SingletonMonoBehaviour<Core>.I.App.assetBundleController.LoadSnackImage(snack.id, (s) => {
                dlg.Thumb.sprite = s;
            });
            dlg.OnOk = () => {
				if (OnSnack != null) OnSnack();
			};
		}
	}
}
