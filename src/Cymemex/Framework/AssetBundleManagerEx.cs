/*
 * Downloads Unity asset bundles from a base URL, tracks each bundle's state in a dictionary keyed
 * by name, and hands out assets from bundles that have finished loading. LoadAssetBundle needs the
 * manifest, because it takes each bundle's hash from it, and it loads the manifest itself if no
 * manifest load is running. ReserveAssetBundle queues bundles, and LoadAllReserveAssetBundles then
 * fetches them, at most five at once. DownLoadAssetBundleProgress averages progress over every
 * entry. GetAsset reads only from bundles in Loaded state, and the unload methods release bundles
 * and drop their entries, keeping entries marked permanent unless asked otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Cymemex.Framework
{
    /// <summary>
    /// Derives from MonoBehaviour so LoadAllReserveAssetBundles can call StartCoroutine on itself;
    /// all bundle state lives in this instance's fields.
    /// </summary>
    public class AssetBundleManagerEx : MonoBehaviour // シングルトンでリファクタリングが理想。面倒なので使いまわすことに
    {
        public class AssetPath
        {
            /// <summary>
            /// Every download URL in this class is built on this prefix, so it has to be set before
            /// any load coroutine starts.
            /// </summary>
            public static string BaseUrl = string.Empty; // スプラッシュで取得

            public static string AssetBundleUrl
            {
                get
                {
                    // The manifest, the size list and every bundle sit under the "a/" subpath,
                    // e.g. a BaseUrl of "x/" gives "x/a/".
                    return BaseUrl + "a/";
                }
            }
        }

        /// <summary>
        /// 読み込み済みのアセットバンドル
        /// </summary>
        public class AssetBundleData
        {
            /// <summary>
            /// Reserve means queued but not started, Loading means a request is in flight with www
            /// set, Loaded means assetBundle holds the result, and Error means the download failed;
            /// LoadAssetBundle downloads Reserve and Error entries again.
            /// </summary>
            public enum State
            {
                Reserve,
                Loading,
                Loaded,
                Error,
            };

            /// <summary>
            /// 状態
            /// </summary>
            public State state;

            /// <summary>
            /// アセットバンドルそのもの
            /// </summary>
            public AssetBundle assetBundle;
            
            /// <summary>
            /// Set only by ReserveAssetBundle.
            /// </summary>
            public int size;

            /// <summary>
            /// Holds the live request while state is Loading and is null otherwise;
            /// DownLoadAssetBundleProgress reads its progress.
            /// </summary>
            public WWW www;

            /// <summary>
            /// When true, UnloadAllAssetBundle skips this bundle unless it is called with
            /// isPermanent set to true.
            /// </summary>
            public bool permanent;
        }
        /// <summary>
        /// Holds one entry per bundle name, the same name used for the manifest lookup and the URL.
        /// LoadAssetBundle or ReserveAssetBundle creates an entry and UnloadAssetBundle removes it.
        /// </summary>
        private Dictionary<string, AssetBundleData> assetBundleList = new Dictionary<string, AssetBundleData>();

        // アセットバンドルの依存情報が記載されたマニフェストファイル 取得はエディターでも非同期
        public AssetBundleManifest assetBundleManifest { get; private set; }

        /// <summary>
        /// Filled by LoadAssetBunedleSizeJson with bundle name to integer size; the property below
        /// returns this same dictionary, so callers see later reloads.
        /// </summary>
        private Dictionary<string, int> assetBundleSizeList = new Dictionary<string, int>();
        public Dictionary<string, int> AssetBundlesSizeList
        {
            get
            {
                return assetBundleSizeList;
            }
        }

       

        /// <summary>
        /// Raised while LoadAssetBundleManifest runs, so concurrent LoadAssetBundle calls wait for
        /// it instead of starting a second manifest download.
        /// </summary>
        bool IsLoadingManifest;
        /// <summary>
        /// Raised and lowered only by LoadAssetBunedleSizeJson.
        /// </summary>
        bool IsLoadingJson;

        /// <summary>
        /// アセットバンドルの個数を数える
        /// </summary>
        /// <returns></returns>
        public int CountAssetBundle(AssetBundleData.State state)
        {
            // Linear scan over every entry; with two Loaded entries and one Error entry, asking
            // for Loaded returns 2.
            int count = 0;
            foreach(var one in assetBundleList)
            {
                if(one.Value.state == state)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// AssetBundleの依存情報をロードして取得しておく
        /// </summary>
        public IEnumerator LoadAssetBundleManifest()
        {
            // Both the success and the error path clear this flag; while it is set, every
            // LoadAssetBundle call waits.
            IsLoadingManifest = true;

            // The manifest comes from a bundle with the fixed name "assetbundles" under
            // AssetBundleUrl.
            var realURL = AssetPath.AssetBundleUrl + "assetbundles";

            using (WWW www = new WWW(realURL))
            {
                yield return www;
                if (string.IsNullOrEmpty(www.error))
                {
                    // Uses the first asset name in the manifest bundle as the manifest asset.
                    AssetBundleRequest req = www.assetBundle.LoadAssetAsync<AssetBundleManifest>(www.assetBundle.GetAllAssetNames()[0]);

                    // Polls once per frame until the asynchronous asset load completes.
                    yield return new WaitWhile(() => !req.isDone);
                    this.assetBundleManifest = req.asset as AssetBundleManifest;
                    IsLoadingManifest = false;

                    // Unload(false) releases the bundle but leaves the already loaded manifest
                    // object alive, so assetBundleManifest stays usable.
                    www.assetBundle.Unload(false);
                }
                else
                {
                    // On failure assetBundleManifest stays null, and LoadAssetBundle then returns
                    // without loading anything.
                    Debug.LogError(www.url + " / " + www.error);
                    IsLoadingManifest = false;
                }
            }
            
        }
        /// <summary>
        /// アセットバンドルサイズの一覧を取得。
        /// </summary>
        public IEnumerator LoadAssetBunedleSizeJson()
        {
            IsLoadingJson = true;
            // Cleared first so that a second call replaces the entries instead of hitting Add with
            // keys that already exist.
            assetBundleSizeList.Clear();
            var realURL = AssetPath.AssetBundleUrl + "android_asset_bundles_size.json";

            using (WWW www = new WWW(realURL))
            {
                yield return www;
                if (string.IsNullOrEmpty(www.error))
                {
                    var jsonStr = www.text;
                    // MiniJSON yields a string-to-object dictionary. Each value is turned into
                    // text and parsed as an int, so a number 1024 becomes "1024" and then 1024,
                    // while a value like 12.5 makes int.Parse throw.
                    var deserialized = (Dictionary<string, object>)MiniJSON.Json.Deserialize(jsonStr);
                    foreach (var one in deserialized)
                    {
                        assetBundleSizeList.Add(one.Key, int.Parse(one.Value.ToString()));
                    }

                    IsLoadingJson = false;
                }
                else
                {
                    Debug.LogError(www.url + " / " + www.error);
                    IsLoadingJson = false;
                }

            }

        }
        /// <summary>
        /// アセットバンドルを読み込む
        /// </summary>
        /// <param name="assetName"></param>
        /// <returns></returns>
        public IEnumerator LoadAssetBundle(string assetName, bool permanent = false)
        {
            // アセットバンドル別に依存するものを取得、ロード
            if (assetBundleManifest == null && !IsLoadingManifest)
            {
                // アセットバンドル情報の取得が終わっていないなら「ロード中なら終わるまで待つ、していなければロードする」
                yield return LoadAssetBundleManifest();
            }
            else if (IsLoadingManifest)
            {
                // Another coroutine is already fetching the manifest, so this one waits for it to
                // finish rather than downloading it again.
                yield return new WaitWhile(() => IsLoadingManifest);
            }

            // Reached when the manifest failed to load; no hash can be looked up without it.
            if (assetBundleManifest == null) { yield break; }

            // The manifest hash also acts as the cache version: LoadFromCacheOrDownload reuses a
            // cached copy only when its hash matches this one.
            Hash128 hash = assetBundleManifest.GetAssetBundleHash(assetName);
            // バージョンが登録されていない＝ないアセットバンドルだろうので終了
            if (!hash.isValid) { yield break; }
            
            Debug.Log("AssetBundle Load: " + assetName + " / " + hash);

            if (assetBundleList.ContainsKey(assetName))
            {
                // ロード中かロード済み
                var assetBundleData = assetBundleList[assetName];

                // Reserve and Error fall through to a fresh download, and Loaded returns at once.
                // Loading waits for the other coroutine's download and returns without checking
                // whether it ended as Loaded or Error.
                switch (assetBundleData.state)
                {
                    case AssetBundleData.State.Reserve:
                    case AssetBundleData.State.Error:
                        // 待たずに先に行く
                        break;
                    case AssetBundleData.State.Loaded:
                        yield break;

                    case AssetBundleData.State.Loading:
                        // The lambda captures the shared entry object, so the wait ends as soon as
                        // the other coroutine sets Loaded or Error on it.
                        yield return new WaitWhile(() => assetBundleData.state == AssetBundleData.State.Loading);
                        yield break;
                }
            }
            else
            {
                // A new entry starts in Reserve, the enum's default, and is switched to Loading
                // below. The permanent argument is stored only here; an existing entry keeps its
                // own flag.
                assetBundleList.Add(assetName, new AssetBundleData{permanent = permanent});
            }

            while (!Caching.ready)
            {
                // キャッシュがロードされるのを待つ
                yield return null;
            }

            var assetBundle = assetBundleList[assetName];
            // Marked Loading before the download so that later calls for this name take the
            // waiting branch.
            assetBundle.state = AssetBundleData.State.Loading;

            using (WWW www = WWW.LoadFromCacheOrDownload(AssetPath.AssetBundleUrl + assetName, hash))
            {
                // WWWのビルトインプログレスバーが邪魔なので影に持つ
                assetBundle.www = www;

                yield return www;

                // Cleared once the request finishes, so progress reporting stops reading it; a
                // Loaded entry then counts as a whole 1.
                assetBundle.www = null;

                if (www.error == null)
                {
                    Debug.Log("AssetBndle Loaded:" + assetName);
                    assetBundle.state = AssetBundleData.State.Loaded;

                    assetBundle.assetBundle = www.assetBundle;
                }
                else
                {
                    Debug.LogError(www.url + " / " + www.error);
                    // Error entries stay in the dictionary, and a later LoadAssetBundle or
                    // ReserveAssetBundle call can retry them.
                    assetBundle.state = AssetBundleData.State.Error;
                    
                }
            }
        }
        /// <summary>
        /// すべてのアセットバンドルを読み込む
        /// </summary>
        /// <returns></returns>
        public IEnumerator LoadAllAssetBundles()
        {
            // Reads the manifest directly, so LoadAssetBundleManifest must have completed before
            // this runs.
            var names = assetBundleManifest.GetAllAssetBundles();
            foreach (var one in names)
            {
                // Waiting on each nested coroutine makes these downloads run one after another,
                // unlike the five-way parallel loading of reserved bundles.
                yield return LoadAssetBundle(one);
            }
        }


        /// <summary>
        /// Queues a bundle without downloading it. An existing entry in any state except Loaded,
        /// including Loading, is reset to Reserve with the new size and permanent flag.
        /// </summary>
        public void ReserveAssetBundle(string assetBundleName, int size, bool permanent = false)
        {
            Debug.Log("ReserveAssetBundle:" + assetBundleName);
            if(assetBundleList.ContainsKey(assetBundleName))
            {
                var assetBundleData = assetBundleList[assetBundleName];

                if (assetBundleData.state == AssetBundleData.State.Loaded)
                {
                    // もうロードしているので予約しない
                    return;
                }
                assetBundleData.state = AssetBundleData.State.Reserve;
                assetBundleData.permanent = permanent;
                assetBundleData.size = size;
            }
            else
            {
                assetBundleList.Add(assetBundleName, new AssetBundleData { state = AssetBundleData.State.Reserve, permanent = permanent, size = size });
            } 
        }

        /// <summary>
        /// Lets the scheduler learn that a load is done through the shared set; the name is added
        /// whether the load ended as Loaded or Error or returned early.
        /// </summary>
        private IEnumerator LoadAndMarkFinished(string assetName, bool permanent, HashSet<string> finished)
        {
            yield return LoadAssetBundle(assetName, permanent);
            finished.Add(assetName);
        }

        public IEnumerator LoadAllReserveAssetBundles()
        {
            // Takes a snapshot of the entries in Reserve at call time; bundles reserved later are
            // not picked up by this run.
            var reserves = assetBundleList.Where(one => one.Value.state == AssetBundleData.State.Reserve ).ToDictionary(one => one.Key, one => one.Value);

            // sources holds bundles not yet started, dest holds bundles currently running, and
            // finished is filled by the wrapper coroutines as they end.
            var sources = new Dictionary<string, AssetBundleData>(reserves);
            var dest = new Dictionary<string, AssetBundleData>();
            var finished = new HashSet<string>();
            while(true)
            {
                // Tops up the running set to five on each pass; with 12 reserved bundles, 5 start
                // at once and each later frame refills the freed slots until all 12 are done.
                while (sources.Count > 0 && dest.Count < 5)
                {
                    // 5つまで並列でダウンロードを行う
                    var one = sources.ElementAt(0);
                    sources.Remove(one.Key);
                    dest.Add(one.Key, one.Value);
                    // Started without waiting, so up to five loads run side by side while this
                    // loop keeps scheduling every frame.
                    StartCoroutine(LoadAndMarkFinished(one.Key, one.Value.permanent, finished));
                }

                // ダウンロードが完了したアセットバンドルを削除
                var removals = dest.Where(one => finished.Contains(one.Key)).Select(one => one.Key).ToList();
                foreach (var one in removals)
                {
                    dest.Remove(one);
                }

                // Ends only when nothing is queued and nothing is running; with no reserved
                // bundles it exits on the first pass without yielding.
                if(sources.Count == 0 &&  dest.Count == 0)
                {
                    break;
                }

                yield return null;
            }
            


        }


        /// <summary>
        /// アセットバンドルのダウンロードの進捗状況を返す
        /// </summary>
        /// <returns></returns>
        public float DownLoadAssetBundleProgress()
        {
            // A Loaded entry counts 1, a Loading entry counts its request progress from 0 to 1,
            // and Reserve and Error count 0, then the sum is divided by the number of entries. For
            // example, 2 Loaded, 1 Loading at 0.5 and 1 Reserve give (2 + 0.5) / 4 = 0.625.
            var progress = 0f;

            foreach(var one in assetBundleList)
            {
                if(one.Value.state != AssetBundleData.State.Loading && one.Value.state != AssetBundleData.State.Loaded)
                {
                    continue;
                }
                

                if(one.Value.state == AssetBundleData.State.Loaded)
                {
                    progress += 1;
                    continue;
                }

                // Loading
                if(one.Value.www != null)
                {
                    progress += one.Value.www.progress;
                }
                

            }

            // プログレス表示用
            return progress / assetBundleList.Count;
        }
        /// <summary>
        /// アセットバンドルからアセットをロードする
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="assetBundleName"></param>
        /// <param name="assetName"></param>
        /// <returns></returns>
        public T GetAsset<T>(string assetBundleName, string assetName) where T : UnityEngine.Object
        {
            // Returns null with a warning when the bundle is unknown or not yet Loaded.
            Debug.Log("GetAsset: " + assetBundleName + " / " + assetName);
            //特筆のAssetバンドルが読み込まれているか
            if (!assetBundleList.ContainsKey(assetBundleName))
            {
                Debug.LogWarning(assetBundleName + " not loaded");
                return null;
            }

            var assetBundleData = assetBundleList[assetBundleName];
            if(assetBundleData.state != AssetBundleData.State.Loaded)
            {
                Debug.LogWarning(assetBundleName + " not loaded [" + assetBundleData.state + "]");
                return null;
            }

            //特定のアセットを読み込む
            var assets = assetBundleData.assetBundle.LoadAssetWithSubAssets<T>(assetName);

            // Gives null when the bundle has no asset of that name and type.
            return assets != null && 0 < assets.Length ? assets[0] : null;
        }


        /// <summary>
        /// Removes an entry in any state; an entry in Reserve or Error has no bundle, so it is
        /// simply dropped.
        /// </summary>
        public void UnloadAssetBundle(string assetBundleName)
        {
            // 該当のAssetBundleがロード済みか?
            if (!assetBundleList.ContainsKey(assetBundleName)) { return; }

            // ロードされているのでひとまず解放
            // 第1引数は、AssetBundleがすでにロードしているオブジェクトも破棄するかの判定
            if (null != this.assetBundleList[assetBundleName].assetBundle)
            {
                // Because true is passed, objects that GetAsset returned earlier from this bundle
                // are destroyed as well.
                this.assetBundleList[assetBundleName].assetBundle.Unload(true);
            }
            // ディクショナリー内で保持している参照を解除する
            this.assetBundleList.Remove(assetBundleName);
        }

        /// <summary>
        /// Releases only Loaded entries, and skips permanent ones unless isPermanent is true;
        /// entries in Reserve, Loading and Error stay.
        /// </summary>
        public void UnloadAllAssetBundle(bool isPermanent = false)
        {
            // Names are collected first because UnloadAssetBundle removes entries, and a
            // dictionary cannot change while it is being enumerated.
            List<string> list = new List<string>();
            // すべてアンロードしているAssetBundleの参照を解除
            foreach (KeyValuePair<string, AssetBundleData> one in this.assetBundleList)
            {
                Debug.Log(one.Key + " : " + one.Value.state);
                if (one.Value.state == AssetBundleData.State.Loaded)
                {
                    
                    if(isPermanent || !one.Value.permanent)
                    {
                        list.Add(one.Key);
                    }
                    
                    
                }
            }

            foreach(var str in list)
            {
                Debug.Log(str + "を解放しました。");
                UnloadAssetBundle(str);
            }
            
        }
    }
}
