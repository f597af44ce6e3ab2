/*
 * Rebuilds a friend list tab from a list of profiles, cloning one row per profile up to a per-tab
 * limit read from the scene's DataStore. On the Follows and Followers tabs a row is marked liked
 * when likeData holds a like for that user made on the current local day; other tabs ignore
 * likeData. Rows from a previous call are destroyed first, and the empty-state text shows when no
 * rows were made.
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
    public class UI_DialogFriendList : MonoBehaviour
    {
		[ChildComponent("Contents", true)]
		GameObject contents;

		[ChildComponent("Item", true)]
		UI_DialogFriendListItem itemPrefab;

		[ChildComponent("dontHave", true)]
		Text dontHave;

		private UserTemporary UserTemp => SingletonMonoBehaviour<Core>.I.App.userTemporary;
		public Floor Json { get; private set; } = null;
		private List<GameObject> list = new List<GameObject>();
		
		public void Initialize(List<UserTemporary.Profile> follows, FriendController.TabCategory type, UserTemporary.LikeData likeData = null)
		{	
			Debug.Log("123 Cate: " + type.ToString() + " --------- ");
		    foreach(var s in list)	{	Destroy(s.gameObject); }	
			Debug.Log("123 ------------- ");

			if(dontHave != null)
				dontHave.gameObject.SetActive(false);
			list = new List<GameObject>();
			AttributeLoader.Load(this);

			itemPrefab.gameObject.SetActive(true);
			int counter = 0;
			var dataStore = FindObjectOfType<DataStore>();
			// Follows uses followLimit; every other tab uses followerLimit.
			var max = type == FriendController.TabCategory.Follows ? dataStore.followLimit : dataStore.followerLimit;

			foreach(var json in follows)
			{
				var item = GameObjectExtensions.Instantiate(itemPrefab.gameObject).GetComponent<UI_DialogFriendListItem>();
				item.transform.SetParent(itemPrefab.transform.parent, false);

				var liked = false;
				if(type == FriendController.TabCategory.Follows || type == FriendController.TabCategory.Followers)
				{
					// likeData must be non-null for these two tabs, as it is read without a check.
					var index = likeData.liked.FindIndex(0, likeData.liked.Count, one => {
						
						if(json.userId == one.userId)
						{
							DateTime likeTime = DateTime.Parse(one.created_at);
							DateTime currTime = DateTime.Now;
							// Only the calendar day counts: a like at 23:59 the previous day is
							// not marked, even minutes later.
							bool sameDay = likeTime.Year == currTime.Year && 
										   likeTime.Month == currTime.Month &&
										   likeTime.Day == currTime.Day;
							return sameDay;
						} 
						return false; }
						);
					if(index != -1)
					{
						liked = true;
					}
				}
				item.Initialize(json, type, liked);
				list.Add(item.gameObject);
				counter++;
				// The check comes after the add: with max 3, five profiles give three rows, and a
				// max of zero still gives one row.
				if(counter >= max)
				{
					break;
				}
			}
			itemPrefab.gameObject.SetActive(false);

			if(dontHave != null && list.Count == 0)
				dontHave.gameObject.SetActive(true);
		}
	}
}
