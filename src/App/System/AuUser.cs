/*
 * Keeps the last purchase id and stores it as indented JSON in kuma_au.dat through Core.I.file.
 * Loading never throws to the caller: null or empty text, a null parse result or a parse exception
 * each yield a new instance whose lastPurchaseId is empty.
 */
using System;
using UnityEngine;
using Cymemex.Framework;

namespace App.System
{

    [Serializable]
    public class AuUser
    {
        [SerializeField]
        public string lastPurchaseId = string.Empty; // 最後の購入ID

        public AuUser()
        {
        }

        public void Save()
        {
            Debug.LogWarning("ユーザーデータのセーブ(AU)");
            var json = JsonUtility.ToJson(this, true);
            Core.I.file.SaveText("kuma_au.dat", json);
        }

        public static AuUser Load()
        {
            Debug.LogWarning("ユーザーデータのロード(AU)");
            var text = Core.I.file.LoadText("kuma_au.dat");
            if (String.IsNullOrEmpty(text))
            {
                Debug.LogWarning("user.txt が見つからなかった為新規データを作成します。");
                return new AuUser();
            }
            // Only non-empty text reaches this overload, which can also be called directly with
            // JSON and applies the same fallbacks.
            return Load(text);
        }

        public static AuUser Load(string json)
        {
            try
            {
                var data = JsonUtility.FromJson<AuUser>(json);
                if (data == null)
                {
                    Debug.LogWarning("jsonが null だった為新規データを作成します。(AU)");
                    return new AuUser();
                }
                return data;
            }
            catch (Exception)
            {
                Debug.LogWarning("Jsonに変換できなかった為新規データを作成します。(AU)");
                return new AuUser();
            }
        }
    }
}
