/*
 * Fetches the signed-in user's friend history, merges its follows and likedBy entries, sorts them
 * newest first and clones one row per entry under the row template's parent. The callback destroys
 * rows from any earlier call before building, so Initialize can run again. The template is active
 * only while cloning, so each clone starts active. The empty-state text appears when no rows were
 * made.
 */
namespace App.UI
{
	using App.Entity;
	using App.System;
	using LSLibrary.AttributeLoader;
	using Cymemex.Framework;
	using global::System;
	using global::System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	using DateTime = global::System.DateTime;
    public class UI_DialogFriendHistory : MonoBehaviour
    {
		[ChildComponent("Contents", true)]
		GameObject contents;

		[ChildComponent("Item", true)]
		UI_DialogFriendHistoryItem itemPrefab;

		[ChildComponent("dontHave", true)]
		Text dontHave;

		private UserTemporary UserTemp => SingletonMonoBehaviour<Core>.I.App.userTemporary;
		private User User => SingletonMonoBehaviour<Core>.I.App.user;
		public Floor Json { get; private set; } = null;
		private List<GameObject> list = new List<GameObject>();

		public void Initialize()
		{
			AttributeLoader.Load(this);
			if(dontHave != null)
				dontHave.gameObject.SetActive(false);

			SingletonMonoBehaviour<Core>.I.App.api.GetFriendHistory(User.id, _historyData =>
			{
				var historyData = _historyData;
			    // Rows from a previous fetch are removed so repeated calls don't stack duplicates.
			    foreach(var s in list)	{	Destroy(s.gameObject); }	
				list = new List<GameObject>();

				itemPrefab.gameObject.SetActive(true);
				List<UserTemporary.FriendHistory> allHistory = new List<UserTemporary.FriendHistory>();

				foreach(var history in historyData.follows)
				{
					Debug.Log("aaa " + history.message);
					allHistory.Add(history);
				}
				foreach(var history in historyData.likedBy)
				{
					Debug.Log("bbb " + history.message);
					allHistory.Add(history);
				}
				foreach(var history in historyData.likedBy)
				{
					Debug.Log("hello " + history.message);
				}
				allHistory.Sort((UserTemporary.FriendHistory x, UserTemporary.FriendHistory y) =>
				{
					// Comparing y to x gives descending order: an entry created at 10:00 sorts
					// before one created at 09:00. Every created_at must parse as a date or the
					// sort throws.
					return DateTime.Parse(y.created_at).CompareTo(DateTime.Parse(x.created_at));
				});
				
				foreach(var history in allHistory)
				{
					var item = GameObjectExtensions.Instantiate(itemPrefab.gameObject).GetComponent<UI_DialogFriendHistoryItem>();
					item.transform.SetParent(itemPrefab.transform.parent, false);
					item.Initialize(history);
					list.Add(item.gameObject);
				}

				itemPrefab.gameObject.SetActive(false);

				if(dontHave != null && list.Count == 0)
					dontHave.gameObject.SetActive(true);
			});
		}
	}
}
