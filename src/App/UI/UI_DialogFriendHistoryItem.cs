/*
 * Shows one friend-history entry as time, nickname and message, and lets the player visit that
 * user's public room. Initialize must run before OnVisitButton, since it stores the user id and
 * privacy flag the visit uses.
 */
using System;
using UnityEngine;
using LSLibrary.AttributeLoader;
using UnityEngine.UI;
using Cymemex.Framework;
using App.Entity;
using App.System;

namespace App.UI
{
	public class UI_DialogFriendHistoryItem : MonoBehaviour
	{
		[ChildComponent("Timestamp", true)]
		Text timeTxt;
		[ChildComponent("Nickname", true)]
		Text nickTxt;
		[ChildComponent("Message", true)]
		Text msgTxt;
		
		[SerializeField] FriendController friendControl;
		[SerializeField] UI_DialogFriendList friendList;
		[SerializeField] UI_DialogRemoveFriend removeDialog;
		UserTemporary.Profile followData;
		FriendController.TabCategory type;
		private string UserId;
		/// <summary>
		/// Defaults to "0", so an item never initialized counts as public.
		/// </summary>
		private string IsPrivate = "0";
		
		public void Initialize(UserTemporary.FriendHistory s)
		{
			AttributeLoader.Load(this);
			DateTime datetime = DateTime.Parse(s.created_at);
			// Month and day without leading zeros, then 24-hour time.
			timeTxt.text = string.Format("{0:M月d日 H:mm}", datetime);
			nickTxt.text = " <color=#0044CC>" + s.nickname + "さん</color>";
			msgTxt.text = "に" + s.message;
			UserId = s.userId;
			IsPrivate = s.isPrivate;
		}

		public void OnVisitButton()
		{	
			// A private entry stops here and sends no request.
			if(IsPrivate == "1")
			{
				Debug.Log("Profile is private");
				return;
			}

			var waiting = true;
			Debug.Log("Visiting: " + UserId);
			SingletonMonoBehaviour<Core>.I.App.api.GetUserPublicRoom(UserId, isCompleted => {
					if(!isCompleted)
					{
						Debug.Log("fetch failed");
						return;
					}
					else
					{
						waiting = false;
						Debug.Log("data fetched");
						// The fetch fills shared visitingData; a roomId of zero or less means no
						// public room, and the scene stays.
						if(SingletonMonoBehaviour<Core>.I.App.userTemporary.visitingData.roomId > 0)
						{
							SingletonMonoBehaviour<Core>.I.App.userTemporary.isVisiting = true;
							SingletonMonoBehaviour<Core>.I.ChangeScene("VisitingFriend");
						}
						else
						{
							Debug.Log("no public room for user");
						}
					}
			});
		}
	}
}
