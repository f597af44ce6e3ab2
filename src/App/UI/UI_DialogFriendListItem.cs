/*
 * Fills one friend list row from a profile and handles its follow and visit buttons. Initialize
 * sets the row's look by tab: private profiles are removed on Recommended and get a disabled visit
 * button on Follows and Followers, and the follow labels come from checking the FriendController's
 * shared followProfiles and followerProfiles lists. OnButtonFollow edits those lists locally and
 * calls Follow, which sends AddFollower for this row's user; on the Follows tab this waits for the
 * removal dialog's OK. OnButtonVisit fetches the user's public room and opens the visiting scene
 * when one exists.
 */
using System;
using UnityEngine;
using LSLibrary.AttributeLoader;
using UnityEngine.UI;
using Cymemex.Framework;
using System.Collections.Generic;
using App.Entity;
using App.System;

namespace App.UI
{
	public class UI_DialogFriendListItem : MonoBehaviour
	{
		[ChildComponent("Username", true)]
		Text nameTxt;

		[ChildComponent("LastLogin", true)]
		Text lastLoginTxt;

		[ChildComponent("Likes", true)]
		Text likesTxt;

		[ChildComponent("Message", true)]
		Text msgTxt;

		[ChildComponent("Following", true)]
		Text followingTxt;

		[ChildComponent("ButtonRemove", true)]
		Button followButton;

		[ChildComponent("ButtonVisit", true)]
		Button visitButton;

		[ChildComponent("Liked", true)]
		Text liked;

		[SerializeField] FriendController friendControl;
		[SerializeField] UI_DialogFriendList friendList;
		[SerializeField] UI_DialogRemoveFriend removeDialog;
		[SerializeField] Sprite privateRoomSprite;
		string userId;
		string nickname;
		UserTemporary.Profile followData;
		FriendController.TabCategory type;
		
		public void Initialize(UserTemporary.Profile s, FriendController.TabCategory t, bool isLiked)
		{
			AttributeLoader.Load(this);
			followData = s;
			userId = s.userId;
			nickname = s.nickname;
			type = t;
			if(s.privateProfile == "1")
			{
				if(type == FriendController.TabCategory.Recommended)
				{
					// Unity defers Destroy to the end of the frame, so the rest of Initialize
					// still runs on this row.
					Destroy(gameObject);
				}
				else if(type == FriendController.TabCategory.Follows || type == FriendController.TabCategory.Followers)
				{
					visitButton.image.sprite = privateRoomSprite;
					visitButton.interactable = false;
				}
			}
			msgTxt.text = s.message;
			

			// An empty lastLogin leaves the login text as the template had it.
			if(s.lastLogin != String.Empty)
			{
				Debug.Log("datetime: " + s.lastLogin);
				var text = String.Empty;
				DateTime datetime = DateTime.Parse(s.lastLogin);
				DateTime currentTime = DateTime.Now;
				TimeSpan span = currentTime.Subtract(datetime);
				TimeSpan diffinSeconds = currentTime - datetime;
				
				// Buckets use whole components of the span: 4 days gives 3日以上, 2 days 5 hours
				// gives 3日以内, 8 hours gives 12時間以内, 40 minutes gives 1時間以内, and 5 minutes or less
				// gives ログイン中.
				if(span.Days > 3)
				{
					text = "3日以上";
				}
				else if(span.Days > 0 && span.Days <= 3)
				{
					text = "3日以内";
				}
				else if(span.Hours >= 12)
				{
					text = "1日以内";
				}
				else if(span.Hours >= 6)
				{
					text = "12時間以内";
				}
				else if(span.Hours >= 3)
				{
					text = "6時間以内";
				}
				else if(span.Hours >= 1)
				{
					text = "3時間以内";
				}
				else if(span.Minutes > 5)
				{
					text = "1時間以内";
				}
				else
				{
					text = "ログイン中";
				}

				lastLoginTxt.text = "最終ログイン：" + text;
				lastLoginTxt.text = "最終ログイン：" + text;
			}

			followingTxt.text = String.Empty;
			// On Follows, the label says this user follows back when they are in followerProfiles.
			if(type == FriendController.TabCategory.Follows)
			{
				if(friendControl.followerProfiles.Exists(x => x.userId == s.userId ))
				{
					followingTxt.text = "フォローされています";
				}
			}
			else if(type == FriendController.TabCategory.Followers || type == FriendController.TabCategory.Recommended)
			{
				// On Followers and Recommended, a user already followed loses the follow button.
				if(friendControl.followProfiles.Exists(x => x.userId == s.userId ))
				{
					followButton.SafeSetActive(false);
					followingTxt.text = "フォローしています";
				}
			}
			nameTxt.text = s.nickname + "さん";
			likesTxt.text = String.Empty + s.likes;
			if(liked != null)
				liked.gameObject.SetActive(isLiked);
			gameObject.SetActive(true);
		}

		public void OnButtonFollow()
		{
			if(type == FriendController.TabCategory.Follows)
			{
				var dialog = SingletonMonoBehaviour<Core>.I.App.OpenDialog(removeDialog, true);
				dialog.SetMessage(nickname);
				// Cancelling changes nothing.
				dialog.OnNo = () => { };
				// On OK the request is sent, the matching profile leaves followProfiles and the
				// row is destroyed, all without waiting for the result.
				dialog.OnOk = () => { 
					Follow();
					friendControl.followProfiles.Remove(friendControl.followProfiles.Find(note => note.userId == userId));
					Destroy(gameObject);
				};
			}
			else if(type == FriendController.TabCategory.Followers)
			{
				followButton.SafeSetActive(false);
				followingTxt.text = "フォローしています";
				// The label and local list change before the request result arrives.
				friendControl.followProfiles.Add(followData);
				Follow();
			}
		}

		

		private void Follow()
		{
			Debug.Log("following; " + userId);
			SingletonMonoBehaviour<Core>.I.App.api.AddFollower(userId, isCompletedd => {
					// The result only produces a log line on failure; nothing local is changed
					// back.
					if(!isCompletedd)
					{
						Debug.Log("follow failed");
						return;
					}
			});
		}
		public void DebugFollowList(string msg)
		{
			var debugFriendData = SingletonMonoBehaviour<Core>.I.App.userTemporary.followData;
			foreach(var debugFollow in debugFriendData.follows)
			{
				Debug.Log(msg + " woo: " + debugFollow.nickname);
			}
		}

		public void OnButtonVisit()
		{
			var waiting = true;
			SingletonMonoBehaviour<Core>.I.App.api.GetUserPublicRoom(userId, isCompleted => {
					if(!isCompleted)
					{
						Debug.Log("fetch failed");
						return;
					}
					else
					{
						waiting = false;
						Debug.Log("data fetched");
						
						// Set before the roomId check, so it is true after any successful fetch,
						// even with no public room.
						SingletonMonoBehaviour<Core>.I.App.userTemporary.isVisiting = true;
						if(SingletonMonoBehaviour<Core>.I.App.userTemporary.visitingData.roomId > 0)
						{
							// This row's id and nickname go into visitingData before the scene
							// change.
							SingletonMonoBehaviour<Core>.I.App.userTemporary.visitingData.userId = userId;
							SingletonMonoBehaviour<Core>.I.App.userTemporary.visitingData.nickname = nickname;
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
