/*
 * Shows and edits the signed-in user's own profile: nickname, like counts, message, privacy
 * toggle, public room icon and follow counts. Initialize fills the fields, loading like counts and
 * the room icon asynchronously. Editing the message, flipping the toggle or choosing a room each
 * leads to one API request; the room dialog calls back through OnPublicRoomChange to swap the
 * icon. messageString holds the last message the server accepted, so unchanged text is not resent.
 */
using System;
using UnityEngine;
using LSLibrary.AttributeLoader;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using Cymemex.Framework;
using App.Entity;
using App.System;
using UnityStandardAssets.ImageEffects;

namespace App.UI
{
    public class UI_DialogFriendProfile : MonoBehaviour
    {
		[ChildComponent("LikedCount", true)]
		private Text likedCount;

		[ChildComponent("Message", true)]
		private Text message;
		
		[ChildComponent("Username", true)]
		private Text username;

		[ChildComponent("RoomButton", true)]
        private Button roomButton;

		[ChildComponent("MessageInput", true)]
        private InputField messageInput;

		[ChildComponent("FollowCount", true)]
		private Text followCount;

		[ChildComponent("FollowerCount", true)]
		private Text followerCount;

		[ChildComponent("LikeCount", true)]
		private Text likeCount;

		[ChildComponent("PrivateToggle", true)]
		private Toggle privateToggle;

		[SerializeField] UI_DialogPublicRoomSelectList publicRoomPrefab;

		/// <summary>
		/// Last message known to be saved; compared against edits in OnMessageChange.
		/// </summary>
		private string messageString;

		private UserTemporary UserTemp => SingletonMonoBehaviour<Core>.I.App.userTemporary;
		
		private void Start()
		{

		}

		public void Initialize(UserTemporary.Profile userData, UserTemporary.Profiles followData)
		{
			AttributeLoader.Load(this);
			// The nickname comes from the signed-in user, not from userData.
			username.text = SingletonMonoBehaviour<Core>.I.App.user.Nickname;

			SingletonMonoBehaviour<Core>.I.App.api.GetLikes(SingletonMonoBehaviour<Core>.I.App.user.id, likes => {
				likedCount.text = String.Empty + likes.likedBy.Count;
				likeCount.text = String.Format("{0}回", likes.liked.Count);
			});
			messageString = userData.message;
			message.text = userData.message;
			messageInput.text = userData.message;

			Debug.Log("privacy: " + userData.privateProfile);
			// Only "0" leaves the toggle off; any other value, null included, turns it on.
			if(userData.privateProfile == "0")
			{
				privateToggle.isOn = false;
			}
			else
			{
				privateToggle.isOn = true;
			}

			// With no icon the room button is hidden rather than keeping the old sprite.
			SingletonMonoBehaviour<Core>.I.App.assetBundleController.LoadFloorSelectListIcon(userData.roomId, sprite => {
				if(sprite == null)
				{
					roomButton.gameObject.SetActive(false);
				}
				else
				{
					roomButton.image.sprite = sprite;
				}
			});

			followCount.text = followData.follows.Count + "人";
			followerCount.text = followData.followers.Count + "人";
		}

		public void UpdateFollowCount(int follows, int followers)
		{
			followCount.text = follows + "人";
			followerCount.text = followers + "人";
		}

		public void OnPublicRoomSelect()
		{
			var parent = SingletonMonoBehaviour<Core>.I.App.OpenDialog(publicRoomPrefab, true);
			// Gives the room list this dialog so its OnClose can call OnPublicRoomChange.
			parent.userProfileDialog = this;
		}

		public void OnPublicRoomChange(int roomId)
		{
			SingletonMonoBehaviour<Core>.I.App.assetBundleController.LoadFloorSelectListIcon(roomId, sprite => {
				if(sprite == null)
				{
					roomButton.gameObject.SetActive(false);
				}
				else
				{
					roomButton.image.sprite = sprite;
				}
			});
		}

		public void OnMessageChange(string msg)
		{
			// messageString changes only after a successful save, so after a failure the same text
			// is sent again on the next submit.
			if(msg == messageString)
			{
				return;
			}

			Debug.Log("Setting player profile: " + msg);
			SingletonMonoBehaviour<Core>.I.App.api.SetUserProfile(msg, isCompletedd => {
					if(!isCompletedd)
					{
						Debug.Log("fetch failed");
						return;
					}
					else
					{
						messageString = msg;
						Debug.Log("data fetched");
					}
			});
		}

		public void OnMessageTyping(string s)
		{
			Debug.Log("count: " + s.Length);
		}


		public void OnPrivateToggle(bool v)
		{
			// On means private: true sends 1, matching the "1" that Initialize reads as private.
			int num = 0;
			if(v)
			{
				num = 1;
			}
			SingletonMonoBehaviour<Core>.I.App.api.SetProfilePublic(num, isCompletedd => {
					if(!isCompletedd)
					{
						Debug.Log("privacy update failed");
						return;
					}
					else
					{
						Debug.Log("profile privacy updated");
					}
			});
		}
	}
}
