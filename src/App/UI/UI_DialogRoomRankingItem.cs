/*
 * Fills one ranking row with the rank, name and score. It shows a visit button for another user's
 * public room and a lock for a private one. A visit fetches that user's public room and changes
 * scene only when the fetch succeeds, the fetched data is not marked private, and a positive room
 * id comes back.
 */
using UnityEngine;
using UnityEngine.UI;
using LSLibrary.AttributeLoader;
using Cymemex.Framework;

namespace App.UI
{
	public class UI_DialogRoomRankingItem : MonoBehaviour
	{
		[ChildComponent("Rank")]     private Text rankTxt;
		[ChildComponent("Username")] private Text nameTxt;
		[ChildComponent("Score")] private Text scoreTxt;
		[ChildComponent("VisitButton")] private GameObject VisitButton;
		[ChildComponent("Lock")] private GameObject Lock;

		private string UserId;
		public void Initialize(RoomRankingController.Score s ) {
			AttributeLoader.Load(this);
			rankTxt.text = s.rank + "位";
			nameTxt.text = s.userName;
			scoreTxt.text = s.score + "点";

			UserId = s.userId;
			// An empty id or the user's own id shows neither a button nor a lock. Otherwise "0"
			// means public, and any other value shows the lock.
			if (UserId != string.Empty && UserId != Core.I.App.user.id) {
				if (s.isPrivate == "0") {
					VisitButton.SetActive(true);
					Lock.SetActive(false);
				} else {
					VisitButton.SetActive(false);
					Lock.SetActive(true);
				}
			}
			else {
				VisitButton.SetActive(false);
				Lock.SetActive(false);
				}
		}

		public void OnVisitButton() {
			Debug.Log("visit id: " + UserId);
			Core.I.App.api.GetUserPublicRoom (UserId, (bool isCompleted) => {
				if (!isCompleted) {
					Debug.Log("fetch failed");
					return;
				}
				// Checks the privacy flag in the freshly fetched data rather than the flag from
				// the ranking row.
				if( Core.I.App.userTemporary.visitingData.isPrivate == "1" )
					return;

				Debug.Log("visiting: " + Core.I.App.userTemporary.visitingData.roomId);
				// A room id of zero or less means there is no public room to visit, so the scene
				// stays as it is.
				if (Core.I.App.userTemporary.visitingData.roomId > 0) {
					Core.I.App.userTemporary.isVisiting = true;
					Core.I.ChangeScene ("VisitingFriend");  //other persons room
				} else {
					Debug.Log("no public room for user");
				}
			});
		}
	}
}
