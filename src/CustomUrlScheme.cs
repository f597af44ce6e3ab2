/*
 * Handles launches through a custom URL. When the Home scene loads and each time the app resumes,
 * it reads static fields of a Java class, and if they report a launch, OnLaunch checks the URL,
 * takes the id and asks the API to add a gift. Ids that already succeeded are kept in the user's
 * GiftUrlList, so the same id is not claimed twice.
 */
using Cymemex.Framework;
using UniRx;
using UnityEngine;


public class CustomUrlScheme : MonoBehaviour
{
	private static UniRx.Diagnostics.Logger logger = new UniRx.Diagnostics.Logger("CustomUrlScheme");
    /// <summary>
    /// homeLoaded completes after the first Home load, so the merged stream gets at most one value
    /// from it, while restore fires on every resume.
    /// </summary>
    private Subject<Unit> homeLoaded = new Subject<Unit>();
    private Subject<Unit> restore = new Subject<Unit>();

    public bool Result { get; private set; }

    private void Awake()
    {
        this.Result = false;
    }

    private void Start()
    {
        Observable.Merge(
                homeLoaded,
                restore
                ).Subscribe(
                    (_) =>
                    {
                        // The fields are read fresh each time and nothing here clears them, so
                        // every later resume sees the same launch again; only the GiftUrlList
                        // check stops a repeat API call, and only once the first call has
                        // succeeded.
                        var cls = new AndroidJavaClass("library.customurlscheme.atsumete.rilakkuma.meltarix.co.jp.unitylibrary.UnityLaunchFromCustomUrlScheme");
                        var lanuched = cls.GetStatic<bool>("launched");
                        var uri = cls.GetStatic<string>("to");
                        if (lanuched)
                            this.OnLaunch(uri);
                    }
                ).AddTo(this);
    }

    private void OnLevelWasLoaded(int level)
    {
        // Reacts only to the Home scene; loading any other scene does nothing.
        if (Application.loadedLevelName == "Home")
        {
			logger.Log("Home Loaded");
            this.homeLoaded.OnNext(Unit.Default);
            this.homeLoaded.OnCompleted();
        }
    }

    private void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
			logger.Log("Restore");
            this.restore.OnNext(Unit.Default);
        }
    }

    public void OnLaunch(string argument)
    {
		logger.Log("OnLaunch " + argument);
        // Set before validation, so Result is true even when the URL is rejected.
        this.Result = true;

        if (string.IsNullOrEmpty(argument))
        {
			logger.Log("argument is null");
            return;
        }

        if (!argument.StartsWith("jp.co.meltarix.rilakkuma.atsumete://meltarix"))
        {
			logger.Log("invalid url scheme");
            return;
        }

        // Takes the first "id=" and everything after it, so a URL ending in ?id=abc&x=1 yields the
        // id "abc&x=1".
        var argumentIndex = argument.IndexOf("id=");
        if (argumentIndex == -1)
        {
			logger.Log("inavlid id");
            return;
        }

        var id = argument.Substring(argumentIndex + 3);
        if (Core.I.App.user.GiftUrlList.IndexOf(id) != -1)
        {
			logger.Log("registed");
            return;
        }

        Core.I.App.api.AddGiftFromUrl(id,
                (result) =>
                {
                    if (result)
                    {
                        // The id is stored and saved only after a successful API call, so a failed
                        // call can be tried again on the next resume.
                        Core.I.App.user.GiftUrlList.Add(id);
                        Core.I.App.user.Save();
						logger.Log("api success");
                    }
                    else
                    {
						logger.Log("api failed");
                    }
                });
    }
}
