/*
 * Dialog listing the floors the user may set as public room, with the current one highlighted.
 * Start waits one frame, fetches the user's public room into shared visitingData, then clones one
 * selectable row for floor 1 and for each floor in the user's FloorList. Clicking a row moves the
 * highlight and records the choice in publicRoomId; OnClose sends it, updates the profile dialog's
 * icon and saves the user only when it differs from the fetched room. userProfileDialog must be
 * set before OnClose sends a change, as OnPublicRoomSelect does.
 */
namespace App.UI
{
	using App.Entity;
	using App.System;
	using LSLibrary.AttributeLoader;
	using Cymemex.Framework;
	using global::System;
	using global::System.Collections;
	using UniRx;
	using UnityEngine;
	using UnityEngine.UI;
	using DateTime = global::System.DateTime;
	public class UI_DialogPublicRoomSelectList : UI_Dialog
	{
		[Header("Private Reference")]
		[ChildComponent("Item", true)]
		UI_DialogPublicRoomSelectListItem itemPrefab;

		[ChildComponent("ButtonClose", true)]
		Button close;

		public Action OnOk { get; set; }
		private AppMain App => SingletonMonoBehaviour<Core>.I.App;
		private User User => SingletonMonoBehaviour<Core>.I.App.user;

		UI_DialogPublicRoomSelectListItem currentPublicItem;
		public UI_DialogFriendProfile userProfileDialog;
		private int publicRoomId;

		private void Awake()
		{
			AttributeLoader.Load(this);

			// The close button calls Close directly, bypassing OnClose, so a choice is not sent
			// this way.
			close.OnClickAsObservable().Subscribe(_ => 
			{
				Close();
			}).AddTo(this);
		}

		IEnumerator Start()
		{
			yield return null;
			publicRoomId = 0;
			App.api.GetUserPublicRoom(User.id, isCompleted => {
					if(!isCompleted)
					{
						Debug.Log("fetch failed");
						return;
					}
					else
					{
						// The fetch writes the user's own public room into visitingData, the same
						// field the visit buttons read.
						publicRoomId = SingletonMonoBehaviour<Core>.I.App.userTemporary.visitingData.roomId;
						var now = DateTime.Now;

						itemPrefab.gameObject.SetActive(true);
						foreach(var floor in SingletonMonoBehaviour<Core>.I.App.master.floors)
						{	
							// Floor 1 is always listed, even when missing from FloorList.
							if(floor.id == 1 || SingletonMonoBehaviour<Core>.I.App.user.FloorList.Contains(floor.id))
							{
								var item = GameObjectExtensions.Instantiate(itemPrefab.gameObject).GetComponent<UI_DialogPublicRoomSelectListItem>();
								item.transform.SetParent(itemPrefab.transform.parent, false);
								var current = false;
								if(floor.id == publicRoomId)
								{
									current = true;
									currentPublicItem = item;
								}
								item.Initialize(floor, current);

								item.OnClickAsObservable().Subscribe(a => 
								{
									Debug.Log("new public: " + a.Json.id);
									// Clicking the highlighted row does nothing. With rows 1 and 3
									// and room 3 current, clicking 1 unhighlights 3, highlights 1
									// and sets publicRoomId to 1.
									if(item != currentPublicItem)
									{
										item.UpdateButton(true);
										// Null when the fetched room matched no listed floor.
										if(currentPublicItem != null)
											currentPublicItem.UpdateButton(false);
										currentPublicItem = item;
										publicRoomId = a.Json.id;
									}
								}).AddTo(this);
							}
						}
						itemPrefab.gameObject.SetActive(false);
					}
			});
		}

		public void OnButtonSetPublic(int floor)
		{
			Debug.Log("Setボタンをクリック");
			App.api.SetUserPublicRoom(floor, isCompletedd => {
					if(!isCompletedd)
					{
						Debug.Log("fetch failed");
						return;
					}
					else
					{
						Debug.Log("data fetched");
					}
			});
		}

		public void OnClose()
		{
			// Sends the change only if the chosen floor differs from the last fetched public room.
			// When the fetch failed, publicRoomId stays 0 and nothing is sent.
			if(publicRoomId != 0 && SingletonMonoBehaviour<Core>.I.App.userTemporary.visitingData.roomId != publicRoomId)
			{
				userProfileDialog.OnPublicRoomChange(publicRoomId);
				OnButtonSetPublic(publicRoomId);
				// Saved right after the request is started, not after its result.
				SingletonMonoBehaviour<Core>.I.App.user.Save();
			}
			Close();

			// Runs after Close whether or not a change was sent.
			if(OnOk != null)
				OnOk();
		}
	}
}
