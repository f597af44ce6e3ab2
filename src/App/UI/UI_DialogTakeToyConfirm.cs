/*
 * Confirmation dialog for taking a toy from a character's play area. It shows the character, a
 * thumbnail, a heart level and the play-area status. Setting State picks which status element is
 * visible and disables the yes button in the present-wait and present states. CharaAttrMix builds
 * the combined character-name line, and CharaAttr selects matching sprites for four images. Once
 * SetPlayAreaState supplies a CharacterState, Update polls it every frame, reapplies State when it
 * changes and refreshes the countdown during wait states.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace App.UI
{
	public class UI_DialogTakeToyConfirm : UI_Dialog
	{
		[Header("Private Reference")]
		[SerializeField] private Text textChara;
		[SerializeField] private string stringAnd;	//	キャラ全員の時の置き換え文字列。
		[SerializeField] private Image imageChara;
		[SerializeField] private Sprite[] spritesChara;
		[SerializeField] private Image imageCharaThumbBg;
		[SerializeField] private Sprite[] spritesCharaThumbBg;
		[SerializeField] private Image imageCharaPin;
		[SerializeField] private Sprite[] spritesCharaPin;
		[SerializeField] private Image imageCharaPlayground;
		[SerializeField] private Sprite[] spritesCharaPlayground;
		[SerializeField] private Image imageTumb;
		[SerializeField] private Text textName;
		[SerializeField] private List<GameObject> objHearts;
		[SerializeField] private Text textTime;
		[SerializeField] private GameObject objHeartUp;
		[SerializeField] private Text textPresentGet;
		[SerializeField] private Text textBeforePlay;

		/// <summary>
		/// Null until SetPlayAreaState is called; until then Update does nothing.
		/// </summary>
		private CharacterState playAreaState;
		public Action OnYes { get; set; }
		public Action OnNo { get; set; }
		private AppMain.PlayAreaState _state;
		public AppMain.PlayAreaState State
		{
			get { return _state; }
			set
			{
				_state = value;
				// Every branch sets all four toggles, so moving between these states never leaves
				// an earlier element visible. A state not listed leaves the toggles as they were.
				if (_state == AppMain.PlayAreaState.BeforePlay)
				{
					textTime.gameObject.SetActive(false);
					objHeartUp.SetActive(false);
					textPresentGet.gameObject.SetActive(false);
					textBeforePlay.gameObject.SetActive(true);
				}
				else if (_state == AppMain.PlayAreaState.StrokeWait)
				{
					textTime.gameObject.SetActive(true);
					objHeartUp.SetActive(false);
					textPresentGet.gameObject.SetActive(false);
					textBeforePlay.gameObject.SetActive(false);
				}
				else if ((_state == AppMain.PlayAreaState.Stroke) ||
					(_state == AppMain.PlayAreaState.StrokeTimeUp) ||
					(_state == AppMain.PlayAreaState.StrokeTimeUpSnacked))
				{
					textTime.gameObject.SetActive(false);
					objHeartUp.SetActive(true);
					textPresentGet.gameObject.SetActive(false);
					textBeforePlay.gameObject.SetActive(false);
				}
				else if (_state == AppMain.PlayAreaState.PresentWait)
				{
					textTime.gameObject.SetActive(true);
					objHeartUp.SetActive(false);
					textPresentGet.gameObject.SetActive(false);
					textBeforePlay.gameObject.SetActive(false);
					// Nothing in this class re-enables the yes button, so once a present state is
					// reached it stays disabled for this dialog.
					this.gameObject.GetComponent<UI_WindowController>().uiWindow.buttonYes.interactable = false;
				}
				else if ((_state == AppMain.PlayAreaState.Present) ||
					(_state == AppMain.PlayAreaState.PresentTimeUp) ||
					(_state == AppMain.PlayAreaState.PresentTimeUpSnacked))
				{
					textTime.gameObject.SetActive(false);
					objHeartUp.SetActive(false);
					textPresentGet.gameObject.SetActive(true);
					textBeforePlay.gameObject.SetActive(false);
					this.gameObject.GetComponent<UI_WindowController>().uiWindow.buttonYes.interactable = false;
				}
			}
		}

		private AppMain.CharaAttr _charaAttrMix;
		public AppMain.CharaAttr CharaAttrMix
		{
			get { return _charaAttrMix; }
			set
			{
				_charaAttrMix = value;
				//	属性に合わせてキャラクタ名を設定
				//	キャラクタ取得
				List<string> charaNames = new List<string>();
				// Separate ifs collect every set flag in a fixed order rather than picking one.
				if ((value & AppMain.CharaAttr.Kuma) != 0)
				{
					charaNames.Add(AppMain.NAME_RIRAKKUMA);
				}
				if ((value & AppMain.CharaAttr.Kokuma) != 0)
				{
					charaNames.Add(AppMain.NAME_KORIRAKKUMA);
				}
				if ((value & AppMain.CharaAttr.Tori) != 0)
				{
					charaNames.Add(AppMain.NAME_KIIROITORI);
				}
				//	キャラ名文字列を生成
				string charaName = string.Empty;
				// Puts stringAnd between names. For example, Kuma|Tori gives NAME_RIRAKKUMA +
				// stringAnd + NAME_KIIROITORI, and no flags give an empty name.
				for (int i = 0; i < charaNames.Count; i++)
				{
					if (charaName != string.Empty)
					{
						charaName += stringAnd;
					}
					charaName += charaNames[i];
				}
				//	画面に反映
				textChara.text = string.Format(textChara.text, charaName);
			}
		}

		private AppMain.CharaAttr _charaAttr;
		public AppMain.CharaAttr CharaAttr
		{
			get { return _charaAttr; }
			set
			{
				_charaAttr = value;
				// Uses the same first-match priority as the other dialogs.
				int idx = -1;
				if ((value & AppMain.CharaAttr.Kuma) != 0)
				{
					idx = 0;
				}
				else if ((value & AppMain.CharaAttr.Kokuma) != 0)
				{
					idx = 1;
				}
				else if ((value & AppMain.CharaAttr.Tori) != 0)
				{
					idx = 2;
				}
				// Only spritesChara is bounds-checked, so the three other sprite arrays need at
				// least as many entries.
				if (idx >= 0 && idx < spritesChara.Length)
				{
					imageChara.sprite = spritesChara[idx];
					imageCharaThumbBg.sprite = spritesCharaThumbBg[idx];
					imageCharaPin.sprite = spritesCharaPin[idx];
					imageCharaPlayground.sprite = spritesCharaPlayground[idx];
				}
			}
		}

		public Image Thumb
		{
			get { return imageTumb; }
			// The private setter is never called here, so callers get read-only access to the
			// serialized image.
			private set { imageTumb = value; }
		}

		public string Name
		{
			set { textName.text = value; }
		}

		public int HeartLevel
		{
			get
			{
				// Counts the active heart objects instead of storing a number. For example, five
				// hearts with three active return 3.
				int level = 0;
				for(int i = 0; i < objHearts.Count; i++)
				{
					if (objHearts[i].activeSelf)
						level++;
				}
				return level;
			}
			set
			{
				// Activates the first value hearts and hides the rest. A value of 0 or less hides
				// all of them, a value at or above the count shows all of them, and value 2 with
				// five hearts shows indices 0 and 1.
				for (int i = 0; i < objHearts.Count; i++)
				{
					if (i < value)
					{
						objHearts[i].SetActive(true);
					}
					else
					{
						objHearts[i].SetActive(false);
					}
				}
			}
		}

		void Update()
		{
			if (playAreaState != null)
			{
				// Assigning only on change keeps the visibility toggles from rerunning every
				// frame.
				var nextState = playAreaState.UpdateState();
				if (nextState != this.State)
				{
					this.State = nextState;
				}
				if ((State == AppMain.PlayAreaState.StrokeWait) ||
					(State == AppMain.PlayAreaState.PresentWait))
				{
					// Refreshed only in the two wait states, the ones in which textTime is shown.
					textTime.text = playAreaState.TimeToStr(playAreaState.Time);
				}
			}
		}

		public void SetPlayAreaState(CharacterState playAreaState)
		{
			this.playAreaState = playAreaState;
		}

		public void OnNoClick ()
		{
			// Both buttons close before running the caller's callback.
			Close ();
			if (OnNo != null)
            {
				OnNo ();
			}
		}

		public void OnYesClick()
        {
			Close ();
			if (OnYes != null)
            {
                OnYes ();
			}
		}
	}
}
