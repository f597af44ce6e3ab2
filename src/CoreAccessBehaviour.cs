/*
 * Base class giving subclasses short protected properties for the shared app objects. Each
 * property reads Core.I again on every access instead of caching, so it always returns what Core.I
 * holds at that moment.
 */
using Cymemex.Framework;
using UnityEngine;

public class CoreAccessBehaviour : MonoBehaviour
{
    #region Access for easy
    protected App.System.Master Master
    {
        get
        {
            return Core.I.App.master;
        }
    }

    protected App.System.Preferences Pref
    {
        get
        {
            return Core.I.App.pref;
        }
    }

    protected App.System.User User
    {
        get
        {
            return Core.I.App.user;
        }
    }

    protected App.System.UserTemporary UserTemporary
    {
        get
        {
            return Core.I.App.userTemporary;
        }
    }

    protected AppMain.Api Api
    {
        get
        {
            return Core.I.App.api;
        }
    }

    protected AssetBundleController ABCtrl
    {
        get
        {
            return Core.I.App.assetBundleController;
        }
    }

    /// <summary>
    /// Unlike the others, this one comes from Core.I itself rather than Core.I.App.
    /// </summary>
    protected AssetBundleManagerEx ABManager
    {
        get
        {
            return Core.I.assetBundleManager;
        }
    }
    #endregion
}
