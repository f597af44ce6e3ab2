/*
 * Wraps inspector-built contents in an instantiated window frame. Start measures the contents,
 * creates the frame at their position and size, and moves the contents inside it. It then sets the
 * title, shows a button for each event that has listeners set in the inspector, and plays the open
 * tween. Scroll views stay disabled until that tween completes, after which onOpened runs. Close
 * blocks the buttons, plays the close tween and destroys the object at its end.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Cymemex.Library;
using UnityEngine.Events;

namespace App.UI
{
	public class UI_WindowController : MonoBehaviour
	{
		[Flags]
		public enum Option
		{
			None = 0,
			YesNo = 1,
			Ok = 2
		}

		public UI_Window prefabWindow;
		public GameObject contents;

		public string title = string.Empty;
		public Button.ButtonClickedEvent OnOk;
		public Button.ButtonClickedEvent OnYes;
		public Button.ButtonClickedEvent OnNo;
		public bool openingScrollStop = true;
		private DoTweenControllerEx tween;
		
		public Vector2 size { get; set; }
		public UI_Window uiWindow { get; set; }
		public Action onStart { get; set; }
		public Action onOpened { get; set; }
		
		protected virtual void Awake()
		{
			contents.SetActive(false);
		}
		
		protected virtual void Start()
		{
			contents.SetActive(true);

			//コンテンツのサイズ欲しい
			if (contents != null)
			{
				RectTransform rect = contents.GetComponent<RectTransform>();
				if (rect != null)
				{
					size = rect.sizeDelta;
				}
			}

			if (prefabWindow != null)
			{
				// The frame copies the contents' size and position. The contents are then
				// reparented into the frame at local position zero.
				uiWindow = prefabWindow.gameObject.Instantiate().GetComponent<UI_Window>();
				uiWindow.transform.SetParent(transform, false);
				uiWindow.transform.localScale = Vector3.one;
				//大きさを渡す
				uiWindow.window.GetComponent<RectTransform>().sizeDelta = new Vector2(size.x, size.y);
				uiWindow.window.transform.localPosition = contents.transform.localPosition;
				contents.transform.localPosition = Vector3.zero;
				contents.transform.SetParent(uiWindow.window.transform, false);

			}
			
			if (!string.IsNullOrEmpty(title))
			{
				uiWindow.title.gameObject.SetActive(true);
				uiWindow.title.GetComponentInChildren<Text>().text = title;

			}
			else
			{
				uiWindow.title.gameObject.SetActive(false);
			}

			// GetPersistentEventCount counts only listeners set in the inspector, so listeners
			// added from code alone leave the button hidden. The button's own click event is
			// replaced by this one.
			if(OnOk.GetPersistentEventCount() > 0)
			{
				uiWindow.buttonOk.gameObject.SetActive(true);
				uiWindow.buttonOk.onClick = OnOk;
			}

			if(OnYes.GetPersistentEventCount() > 0)
			{
				uiWindow.buttonYes.gameObject.SetActive(true);
				uiWindow.buttonYes.onClick = OnYes;
			}

			if (OnNo.GetPersistentEventCount() > 0)
			{
				uiWindow.buttonNo.gameObject.SetActive(true);
				uiWindow.buttonNo .onClick = OnNo;
			}

			if (openingScrollStop)
			{
				ScrollRect[] scrollRects = GetComponentsInChildren<ScrollRect>();
				foreach (ScrollRect rect in scrollRects)
				{
					rect.enabled = false;
				}
			}

			if (onStart != null)
			{
				onStart();
			}

			// The tween animates the frame body. onStart has already run before this point, and
			// the completion handler restores scrolling before onOpened.
			tween = gameObject.AddComponent<DoTweenControllerEx>();
			tween.baseTarget = uiWindow.window;
			tween.OnComplete = new UnityEvent();
			tween.OnComplete.AddListener(() =>
			{
				if (openingScrollStop)
				{
					ScrollRect[] scrollRects = GetComponentsInChildren<ScrollRect>();
					foreach (ScrollRect rect in scrollRects)
					{
						rect.enabled = true;
					}
				}

				if (onOpened != null)
				{
					onOpened();
				}
			});
			tween.Init(uiWindow.openTweenSetting);
			tween.Play();
		}

		void Update()
		{
		}

		/// <summary>
		/// Requires Start to have run, because tween is created there. Disabled buttons stop
		/// further clicks during the close animation, and a fresh OnComplete replaces the opening
		/// handler.
		/// </summary>
		public void Close()
		{
			var list = GetComponentsInChildren<Button>();
			foreach (var button in list)
			{
				if (button.interactable)
				{
					Debug.Log("Remove:" + button.name);
					button.enabled = false;
				}
			}
			tween.Init(uiWindow.closeTweenSetting);
			tween.OnComplete = new UnityEvent();
			tween.OnComplete.AddListener(() =>
			{
				Destroy(gameObject);
			});
			tween.Play();
		}
	}
}
