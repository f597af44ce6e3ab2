/*
 * Drives the room screen: Awake wires the room's buttons, tween completions and scroll movement
 * through UniRx into HomeController, RoomController, PutToyController and UI_ScrollOpt, and the
 * serialized parts are exposed through read-only properties. Start then sizes the scroll content
 * to the room level and applies the floor and wall images through UpdateDress. Whether the player
 * is visiting decides which data supplies the level and the dress ids, and it also hides the
 * mission controls. If SetRoomScroll is called from outside before Start, Start does not size the
 * content again.
 */
using System;
using System.Linq;
using Cymemex.Library;
using LSLibrary.AttributeLoader;
using Cymemex.Framework;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using App.System;


namespace App.UI
{
	public class UI_Room : MonoBehaviour
	{
		#region "UI Reference"
		[Header("Private Reference")]
		[SerializeField]
		private ScrollRect scrollView;
		[SerializeField]
		private Image carpet;
		[SerializeField]
		private Image xmasCarpet;
		[SerializeField]
		private Image wallpaper;
		[SerializeField]
		private Image xmasWallpaper;
		[SerializeField]
		private GameObject window;
		[SerializeField]
		private GameObject xmasWindow;
		[SerializeField]
		private Transform mainButtons;
		[SerializeField]
		private GameObject mainBanners;
		[SerializeField]
		private UI_Present presentOriginal;
		[SerializeField]
		private GameObject presentArea;
		[SerializeField]
		private Transform[] toyPlaces;
		[SerializeField]
		private UI_MissionBoard objMissionBoard;
		[SerializeField]
		private UI_MissionFlag objMissionFlag;
		[SerializeField]
		private DoTweenController tweenCleaningPlate;
		[SerializeField]
		private DoTweenController tweenKeepBox;
		[SerializeField]
		private Button buttonKeepBox;
		[SerializeField]
		private DoTweenController tweenTrashBox;
		[SerializeField]
		private Button buttonTrashBox;
		[CurrentComponent]
		private Canvas canvas;
		[TypeComponent]
		private HomeController homeController;
		[TypeComponent]
		private RoomController roomController;
		[TypeComponent]
		private PutToyController putToyController;
		[SerializeField]
		private UI_ScrollOpt uiScrollOpt;
		[SerializeField]
		private Button cleanButton;
		[SerializeField]
		private Button missionButton;

		public ScrollRect ScrollView {
			get { return scrollView; }	
		}
        public UI_ScrollOpt ScrollOpt
        {
            get { return uiScrollOpt; }
        }
        public Transform MainButtons
		{
			get { return mainButtons; }			
		}
		public GameObject MainBanners
		{
			get { return mainBanners; }			
		}
		public UI_Present PresentOriginal
		{
			get { return presentOriginal; }			
		}
		public GameObject PresentArea
		{
			get { return presentArea; }			
		}
		public Transform[] ToyPlaces
		{
			get { return toyPlaces; }			
		}
		public Button ButtonKeep
		{
			get { return buttonKeepBox; }			
		}
		public Button ButtonTrash
		{
			get { return buttonTrashBox; }			
		}
        public Button ButtonClean
        {
            get { return cleanButton; }
        }
        public Button ButtonMission
        {
            get { return missionButton; }
        }
        public UI_MissionBoard ObjMissionBoard
		{
			get { return objMissionBoard; }			
		}
		public UI_MissionFlag ObjMissionFlag
		{
			get { return objMissionFlag; }			
		}
		public DoTweenController TweenCleaningPlate
		{
			get { return tweenCleaningPlate; }			
		}
		public DoTweenController TweenKeepBox
		{
			get { return tweenKeepBox; }			
		}
		public DoTweenController TweenTrashBox
		{
			get { return tweenTrashBox; }			
		}
		#endregion
		
        /// <summary>
        /// When cleared in the Inspector, UpdateDress returns at once, so the floor and wall keep
        /// whatever images the scene already shows.
        /// </summary>
        [SerializeField]
        private bool canUserDress = true;

		private UserTemporary UserTemp {
			get { return Core.I.App.userTemporary; }
		}


		/// <summary>
		/// Takes the first camera whose GameObject is named "RoomCamera"; if none is found, the
		/// canvas keeps its current worldCamera.
		/// </summary>
		void SetCanvasCamera()
		{
			Camera[] cameraArray = FindObjectsOfType<Camera>();
			foreach (Camera c in cameraArray)
			{
				if(c.gameObject.name == "RoomCamera")
				{
					canvas.worldCamera = c;
					break;
				}
			}
		}

		
		#region "Unity Method"

		void Awake()
        {
            // Runs first because the subscriptions below read homeController, roomController and
            // putToyController, which are filled by this loader rather than serialized.
            AttributeLoader.Load(this);

			// A visit to another room hides the mission button, board and flag, so no mission
			// subscription can be reached from the screen.
			if (SingletonMonoBehaviour<Core>.I.App.userTemporary.isVisiting)
            {
                missionButton.SafeSetActive(false);
                ObjMissionBoard.SafeSetActive(false);
                ObjMissionFlag.SafeSetActive(false);
            }

            SetCanvasCamera();

            if (scrollView != null) {

				// The first emitted scroll value is dropped, so the controllers only hear later
				// changes. AddTo ties each subscription to this GameObject, so it ends when the
				// object is destroyed.
				scrollView.OnValueChangedAsObservable()
					.Skip(1)
					.Subscribe(pos =>
					{
						if(roomController != null)
						{
							roomController.OnScrollValueChanged(pos);
						}
						if(putToyController != null)
						{						
							putToyController.OnScrollValueChanged(pos);
						}
                        if(uiScrollOpt != null)
                        {
                            uiScrollOpt.OnValueChanged(pos);
                        }
					})
					.AddTo(this);
			}
			
			// Every click and tween-completion subscription needs homeController; without it none
			// are wired, and each control is also skipped on its own when its reference is null.
			if(homeController != null)
			{
                if (cleanButton != null)
                {
                    cleanButton.OnClickAsObservable()
                        .Subscribe(x =>
                        {
                            homeController.OnCleanBoxClick();
                        })
                        .AddTo(this);
                }
                if (missionButton != null)
				{
					missionButton.OnClickAsObservable()
						.Subscribe(x =>
						{
							homeController.OnMissionClick();
						})
						.AddTo(this);
				}
				if(buttonTrashBox != null)
				{
					buttonTrashBox.OnClickAsObservable()
						.Subscribe(x =>
						{
							homeController.OnTrashBoxClick();
						})
						.AddTo(this);
				}
                if (tweenTrashBox != null)
                {
                    tweenTrashBox.OnComplete.AsObservable()
                        .Subscribe(x =>
                        {
                            homeController.OnCompleteTweenTrashBox();
                        })
                        .AddTo(this);
                }
                if (buttonKeepBox != null)
                {
                    buttonKeepBox.OnClickAsObservable()
                        .Subscribe(x =>
                        {
                            homeController.OnKeepBoxClick();
                        })
                        .AddTo(this);
                }
                if (tweenKeepBox != null)
                {
                    tweenKeepBox.OnComplete.AsObservable()
                        .Subscribe(x =>
                        {
                            homeController.OnCompleteTweenKeepBox();
                        })
                        .AddTo(this);
                }
			}
			
			if(putToyController != null)
			{
				// Indexes 0 to 2 are read directly, so toyPlaces must hold at least three entries,
				// and each non-null entry needs a Button component; its index is what
				// OnPlayAreaClick receives.
				if(toyPlaces[0] != null)
				{
					toyPlaces[0].GetComponent<Button>().OnClickAsObservable()
						.Subscribe(x =>
						{
							putToyController.OnPlayAreaClick(0);
						})
						.AddTo(this);
				}
				if(toyPlaces[1] != null)
				{
					toyPlaces[1].GetComponent<Button>().OnClickAsObservable()
						.Subscribe(x =>
						{
							putToyController.OnPlayAreaClick(1);
						})
						.AddTo(this);
				}
				if(toyPlaces[2] != null)
				{
					toyPlaces[2].GetComponent<Button>().OnClickAsObservable()
						.Subscribe(x =>
						{
							putToyController.OnPlayAreaClick(2);
						})
						.AddTo(this);
				}			
			}
		}
		
		/// <summary>
		/// Set only by SetRoomScroll when a scroll view exists, so an earlier external call keeps
		/// Start from resizing the content with the stored level.
		/// </summary>
		private bool isInit = false;
        void Start()
        {
            if(!isInit)
			{
                int userLevel;
                if (Core.I.App.userTemporary.isVisiting)
                {
                    userLevel = Core.I.App.userTemporary.visitingData.RoomLevel;
                }
                else
                {
                    userLevel = Core.I.App.user.RoomLevel;
                }
                SetRoomScroll(userLevel);
			}
			
            UpdateDress();
		}
		#endregion
		
		public void SetRoomScroll(int level)
		{
			if(scrollView != null)
			{
				isInit = true;
				// Each level adds a 640-unit page, but the content is never narrower than the
				// scroll view itself: level 3 gives 1920, while level 1 in a 720-wide view gives
				// 720.
				float contentWidth = Mathf.Max(640 * level, scrollView.GetComponent<RectTransform>().rect.width);
				scrollView.content.sizeDelta = new Vector2(contentWidth, scrollView.content.sizeDelta.y);				
			}
		}

        public void UpdateDress()
        {
            if (canUserDress == false)
            {
                return;
            }

			// A visitor sees the owner's carpet from visitingData; otherwise the player's own room
			// supplies the id.
			var carpetId = !UserTemp.isVisiting
                                            ? Core.I.App.user.room.carpetId
                                            : UserTemp.visitingData.Room.carpetId;
			// The load reports its sprite through this callback; a sprite named "floor_4" shows
			// xmasCarpet in place of carpet, any other name shows carpet and hides xmasCarpet. The
			// user is saved after every such load.
			Core.I.App.assetBundleController.LoadDressFloorImage(carpetId, (sp) => {
				carpet.sprite = sp;
                if (sp.name == "floor_4")
                {
                    carpet.SafeSetActive(false);
                    xmasCarpet.SafeSetActive(true);
                }
                else
                {
                    carpet.SafeSetActive(true);
                    xmasCarpet.SafeSetActive(false);
                }
                Core.I.App.user.Save();
            });

			var wallpaperId = !UserTemp.isVisiting
                                            ? Core.I.App.user.room.wallpaperId
                                            : UserTemp.visitingData.Room.wallpaperId;
            // A sprite named "wall_4" swaps wallpaper and window for xmasWallpaper and xmasWindow;
            // any other name restores the normal pair. As with the floor, the user is saved after
            // the load.
            Core.I.App.assetBundleController.LoadDressWallImage(wallpaperId, (sp) => {
				wallpaper.sprite = sp;
                if (sp.name == "wall_4")
                {
                    xmasWallpaper.SafeSetActive(true);
                    xmasWindow.SafeSetActive(true);
                    wallpaper.SafeSetActive(false);
                    window.SafeSetActive(false);
                    
                }
                else
                {
                    xmasWallpaper.SafeSetActive(false);
                    xmasWindow.SafeSetActive(false);
                    wallpaper.SafeSetActive(true);
                    window.SafeSetActive(true);
                }
                Core.I.App.user.Save();
            });
        }
	}
}
