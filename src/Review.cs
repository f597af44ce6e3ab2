/*
 * Decides when to show an Android store-review popup and acts on the player's answer. Set raises a
 * flag stored in PlayerPrefs when this version is unrated and the present count is a nonzero
 * multiple of five. Show clears that flag and opens the popup. A "RATED" answer stores the rated
 * flag for this version and asks the API for the review gift. The rated key is suffixed with a
 * version read from a JSON resource. DebugShow opens the popup regardless of the flag and ignores
 * the answer.
 */
using System;
using System.Collections.Generic;
using App.System;
using MiniJSON;
using Cymemex.Framework;
using UnityEngine;

public class Review
{
	private static Dictionary<string, object> versionJson;

	private static Action<string> rateCallback;

	private static Action<string> debugCallback;

	private static Action<bool> giftCallback;

	private static string CAN_SHOW_KEY = "ReviewCanShow";

	public static bool IsCanShow
	{
		get
		{
			// Reads as false until the setter has stored 1, including on a fresh install with no
			// key.
			return PlayerPrefs.HasKey(CAN_SHOW_KEY) && PlayerPrefs.GetInt(CAN_SHOW_KEY) == 1;
		}
		private set
		{
			// PlayerPrefs has no bool type, so the flag is stored as 0 or 1, and Save persists it
			// at once.
			PlayerPrefs.SetInt(CAN_SHOW_KEY, (!value) ? 0 : 1);
			PlayerPrefs.Save();
		}
	}

	public static string RatedKey
	{
		get
		{
			// The parsed JSON is cached. On a load or parse failure, versionJson stays null, so
			// the next access tries again.
			if (versionJson == null)
			{
				try
				{
					TextAsset textAsset = Resources.Load<TextAsset>("Json/review");
					versionJson = (Dictionary<string, object>)Json.Deserialize(textAsset.text);
				}
				catch
				{
					Debug.LogWarning("Review json load error");
					return "ReviewRated_999";
				}
			}
			// A version of "1.2" gives "ReviewRated_1.2", so a new version starts unrated and the
			// popup can appear again.
			return "ReviewRated_" + (string)versionJson["version"];
		}
	}

	private static bool IsRated
	{
		get
		{
			return PlayerPrefs.HasKey(RatedKey) && PlayerPrefs.GetInt(RatedKey) == 1;
		}
		set
		{
			// The assigned value is ignored; any assignment marks the version as rated.
			PlayerPrefs.SetInt(RatedKey, 1);
			PlayerPrefs.Save();
		}
	}

	private static string AndroidStoreURL
	{
		get
		{
			return "market://details?id=" + GetBundleIdentifier();
		}
	}

	private static string GetBundleIdentifier()
	{
		// Asks the current Android activity for its package name through the Java bridge, so this
		// only works on Android.
		AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject androidJavaObject = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
		return androidJavaObject.Call<string>("getPackageName", new object[0]);
	}

	private static void Show(string title, string message, string rateMsg, string remindMsg, string declineMsg, Action<string> callback)
	{
		AndroidRateUsPopUp androidRateUsPopUp = AndroidRateUsPopUp.Create(title, message, AndroidStoreURL, rateMsg, remindMsg, declineMsg);
		androidRateUsPopUp.ActionComplete += delegate(AndroidDialogResult result)
		{
			// The dialog result enum is passed on as its name, and the rate callback compares that
			// name with "RATED".
			callback(result.ToString());
		};
	}

	private static void Show(Action<string> callback)
	{
		string message = "今ならレビュー☆５をつけて頂いたリラックマファンの皆様にもれなくダイヤ5個をプレゼント中！";
		string title = "リラックマからのお願い";
		string rateMsg = "レビューする";
		string remindMsg = "また今度";
		string declineMsg = "今後表示しない";
		Show(title, message, rateMsg, remindMsg, declineMsg, callback);
	}

	public static void Set()
	{
		if (!IsRated)
		{
			User user = SingletonMonoBehaviour<Core>.I.App.user;
			// With 10 presents the flag is set; with 0 or 7 it is left as it was. Set never clears
			// it.
			if (user.PresentList != null && user.PresentList.Count != 0 && user.PresentList.Count % 5 == 0)
			{
				IsCanShow = true;
			}
		}
	}

	public static void Show()
	{
		if (IsCanShow)
		{
			// The flag is cleared before the popup opens, so each Set trigger shows the popup at
			// most once, whatever the answer.
			IsCanShow = false;
			if (rateCallback == null)
			{
				// Created once and kept in a static field. Answers other than "RATED" do nothing.
				rateCallback = delegate(string result)
				{
					if (result == "RATED")
					{
						IsRated = true;
						AppMain.Api api = SingletonMonoBehaviour<Core>.I.App.api;
						if (giftCallback == null)
						{
							giftCallback = delegate
							{
							};
						}
						api.AddDiaGiftByReview(giftCallback);
					}
				};
			}
			Show(rateCallback);
		}
	}

	public static void DebugShow()
	{
		if (debugCallback == null)
		{
			debugCallback = delegate
			{
			};
		}
		Show(debugCallback);
	}
}
