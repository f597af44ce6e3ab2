/*
 * Static helpers that pick a shop's master table by shop type from the singleton Core's
 * App.master. GetMaster returns products for Normal and productInterior for every other type, cast
 * to T. GetInteriaMaster returns productInterior only for Interior and null for any other type.
 */
using UnityEngine;

using App.Entity;

using Cymemex.Framework;

/// <summary>
/// Shopユーティリティクラス
/// </summary>
public static class ShopUtility
{

    /// <summary>
    /// マスタ情報を取得
    /// </summary>
    /// <param name="type">ショップの種類</param>
    /// <returns></returns>
    public static T GetMaster<T>(ShopController.ShopType type)
    {
        switch (type)
        {
            // The cast goes through object, so a T that does not match the table's actual type
            // throws InvalidCastException at run time.
            case ShopController.ShopType.Normal : return (T)(object)SingletonMonoBehaviour<Core>.I.App.master.products;
            default : return (T)(object)SingletonMonoBehaviour<Core>.I.App.master.productInterior;
        }
    }

    /// <summary>
    /// マスタ情報を取得
    /// </summary>
    /// <param name="type">ショップの種類</param>
    /// <returns></returns>
    public static Table<InteriorShop> GetInteriaMaster(ShopController.ShopType type)
    {
        Table<InteriorShop> master = null;

        switch (type)
        {
            case ShopController.ShopType.Interior: master = SingletonMonoBehaviour<Core>.I.App.master.productInterior; break;
        }

        return master;
    }
}
