/*
 * Shows a tutorial mission list built from child mission rows, with Mission0 to Mission2 in
 * missions and Mission3 as the total row. Awake resolves those references through the attribute
 * loader before Start runs Initialize, which may reset expired missions through the API,
 * initializes each row and marks the first as cleared. The reward properties and the receive
 * stream all read from missions[0].
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;
using LSLibrary.AttributeLoader;
using Cymemex.Framework;

namespace App.UI {

	public class UI_DialogTutorialMission2 : UI_Dialog {

		[ ResourcesObject( "Prefabs/UI_DialogTutorialMissionRewardLevel" ) ]
		UI_DialogTutorialMissionRewardLevel DialogTutorialMissionRewardLevel;
		[ RegexFind ] [ ChildComponents( "Mission[0-2]", true ) ]
		UI_DialogMissionOne[] missions;
		[ ChildComponent( "Mission3", true ) ]
		UI_DialogMissionOne total;

		[ChildComponent( "CursorTarget", true ) ]
		Transform cursorTarget;

		UI_TutorialCursor _cursor;
		public UI_TutorialCursor Cursor {
			get { return _cursor; }
			set {
				// The cursor sits on cursorTarget, but its tap emulates the button inside the
				// first mission row.
				Button buttonReceive = missions[0].GetComponentInChildren<Button>();

				_cursor = Instantiate(value);
				_cursor.transform.SetParent( cursorTarget.parent, false );
				_cursor.gameObject.SetActive( true );
				_cursor.transform.position = cursorTarget.position;
				_cursor.OnClick = () => {
					AppUtil.EmulateButtonTweenPush( buttonReceive );
				};
			}
		}

		public Subject<Unit> opened = new Subject<Unit>();

		public int rewardId {
			get {return missions[0].Thumb.RewardId;}
		}
		public string RewardName {
			get {return missions[0].Thumb.RewardName;}
		}
		public int RewardNum {
			get {return missions[0].Thumb.RewardNum;}
		}
		public AppMain.RewardCategory RewardItemCategory {
			get {return missions[0].Thumb.RewardCategory;}
		}

		/// <summary>
		/// 初期化
		/// </summary>
		void Awake(){
			AttributeLoader.Load(this);
		}

		private void Start() {
			Initialize();
			GetComponent<UI_WindowController>().onOpened = () => {
				OnOpened();
			};
		}

		public void Initialize(){
			if (AppUtil.isExpireMission()) {
				SingletonMonoBehaviour<Core>.I.App.api.InitializeMission();
			}
			// Assumes missions holds at least three rows; each is given its position 0 to 2.
			for(var i=0; i<3; i++){
				missions[ i ].Initialize( i );
			}
			total.Initialize();
			missions[ 0 ].TutorialClear();
		}

		/// <summary>
		/// 開いた時
		/// </summary>
		private void OnOpened(){
			if (opened != null) {
				opened.OnNext(Unit.Default);
			}
		}

		public IObservable<Unit> OpenedAsObservable () {
			// Recreates the subject if it was set to null, so callers get a stream that OnOpened
			// can push to.
			return opened ?? (opened = new Subject<Unit>());
		}

		/// <summary>
		/// 受け取るを押そうとした時
		/// </summary>
		public IObservable<Unit> ReceiveAsObservable() {
			return missions[ 0 ].ReceiveRewardAsObservable();
		}

	}

}
