/*
 * Runs the loading steps behind a scene change as coroutines, and Loading picks a title path or a
 * home path by scene name. Each path adds the additive "Loading" scene, opens the transition,
 * reserves asset bundles on ABManager and downloads them. When any bundle is left in the Error
 * state, it shows an OK dialog and retries, and when none are, it closes the transition and
 * unloads the scene. Master data is refreshed by fetching the table list, listing the tables whose
 * update time moved forward, and saving each of those tables and then the list through
 * Core.I.file.
 */
using DG.Tweening;
using Cymemex.Framework;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace App.System
{
    public class LoadingManager : CoreAccessBehaviour {
        public LoadingManager() {

        }
        /// <summary>
        /// Scene names outside the listed cases fall through the switch, so the coroutine ends with
        /// no loading work. Home, Shop, Gacha and VisitingFriend all share the home path.
        /// </summary>
        public IEnumerator Loading( string sceneName ) {
            switch( sceneName ) {
                case "Title":
                    yield return LoadingTitle();
                    break;
                case "Home":
                case "Shop":
                case "Gacha":
                case "VisitingFriend":
                    yield return LoadingHome();
                    break;
            }
            yield break;
        }

        private IEnumerator LoadingTitle() {
            SceneManager.LoadScene( "Loading", LoadSceneMode.Additive );

            yield return Core.I.Transition.transitionOpen(0.2f);

            // This is the start time for the three-second minimum enforced before the transition
            // closes. realtimeSinceStartup is used, so the measure does not depend on
            // Time.timeScale.
            var check_time = Time.realtimeSinceStartup;

            // Repeats until a manifest is loaded and a download pass ends with zero bundles in the
            // Error state. Each failure waits for the user to press OK on the dialog before trying
            // again.
            while( true ) {
                yield return ABManager.LoadAssetBundleManifest();

                if( ABManager.assetBundleManifest == null ) {
                    var isOk = false;
                    // AutoClose is set on the returned dialog, and the flag set in the OK callback
                    // is what releases the WaitWhile below.
                    Core.I.App.dialogManager.OpenOkDialog( "通信に失敗しました。\nリトライします。", ( dlg ) => {
                        isOk = true;
                    } ).AutoClose = true;

                    yield return new WaitWhile( () => { return !isOk; } );
                }
                else {
                    yield return ABManager.LoadAssetBunedleSizeJson();

                    var sizeDict = ABManager.AssetBundlesSizeList;

                    // Reserves every bundle in the manifest except floor bundles other than
                    // floors/menu and floors/1, compared in lower case. For example, Floors/3 is
                    // skipped, while floors/1 and a bundle like ui/common are reserved; other
                    // floors are reserved one at a time by LoadingHome.
                    foreach( var name in ABManager.assetBundleManifest.GetAllAssetBundles() ) {
                        if( name.ToLower().StartsWith( "floors" ) && name.ToLower() != "floors/menu" && name.ToLower() != "floors/1" ) {
                            Debug.Log( "+++Skip AssetBundle: " + name );
                        }
                        else {
                            Debug.Log( "+++Reserve AssetBundle: " + name );

                            // The size falls back to 1000 when the size list is missing or has no
                            // entry for this bundle; otherwise the listed size is passed.
                            if( sizeDict == null ) {
                                ABManager.ReserveAssetBundle( name, 1000, true );
                            }
                            else if( !sizeDict.ContainsKey( name ) ) {
                                ABManager.ReserveAssetBundle( name, 1000, true );
                            }
                            else {
                                ABManager.ReserveAssetBundle( name, sizeDict[ name ], true );
                            }
                        }
                    }

                    yield return DownloadAssetBandles();

                    Debug.Log( "LoadingAssetBundle: " + ABManager.CountAssetBundle( Cymemex.Framework.AssetBundleManagerEx.AssetBundleData.State.Error ) );

                    // The Error count is read after the download pass, and any failed bundle sends
                    // the loop round again, which re-reserves every bundle from the manifest.
                    if( ABManager.CountAssetBundle( Cymemex.Framework.AssetBundleManagerEx.AssetBundleData.State.Error ) > 0 ) {
                        var isOk = false;
                        Core.I.App.dialogManager.OpenOkDialog( "通信に失敗しました。\n再ダウンロードします。", ( dlg ) => {
                            isOk = true;
                        } ).AutoClose = true;

                        yield return new WaitWhile( () => { return !isOk; } );
                    }
                    else {
                        break;
                    }
                }
            }

            // 取得情報と差分をとるためにマスタをCoreに登録しておく
            if( !AssetBundleController.IsLocal ) {
                // The master refresh only runs when bundles are not local. The renew list arrives
                // through the callback because a coroutine cannot return a value.
                var masterRenewList = new List<string>();
                yield return CreateMasterRenewList( ( renewList ) => { masterRenewList = renewList; } );
                yield return GetMaster( masterRenewList );
            }

            // Keeps the loading screen up until at least three seconds have passed since
            // check_time; if loading took longer, the wait ends on its first check.
            yield return new WaitWhile( () => {
                return Time.realtimeSinceStartup - check_time < 3.0f;
            } );

            yield return Core.I.Transition.transitionClose(0.2f);

            SceneManager.UnloadScene( "Loading" );

            yield break;
        }

        private IEnumerator LoadingHome() {
            // 移動先の階層取得
            int floor;

            // When visiting, the room id of the visited data is the floor; otherwise the saved
            // floor is offset by one, so CurrentFloor 0 loads floors/1.
            if( UserTemporary.isVisiting ) {
                floor = UserTemporary.visitingData.roomId;
            }
            else {
                floor = Core.I.App.pref.CurrentFloor + 1;
            }

            // Records the floor only once, so repeated moves to the same floor leave a single
            // entry.
            if( !Core.I.App.userTemporary.movedFloorList.Contains( floor ) )
                Core.I.App.userTemporary.movedFloorList.Add( floor );

            SceneManager.LoadScene( "Loading", LoadSceneMode.Additive );

            yield return Core.I.Transition.transitionOpen(0.2f);

            Core.I.App.ShowLoading( true );

            // Same retry loop as the title path, but for a single floor bundle that is reserved
            // again on each pass.
            while( true ) {
                var sizeDict = ABManager.AssetBundlesSizeList;

                var floorName = string.Format( "floors/{0}", floor );
                
                Debug.Log( "+++Loading Home Download floor: " + floorName );

                if( sizeDict == null ) {
                    ABManager.ReserveAssetBundle( floorName, 1000, true );
                }
                else if( !sizeDict.ContainsKey( floorName ) ) {
                    ABManager.ReserveAssetBundle( floorName, 1000, true );
                }
                else {
                    ABManager.ReserveAssetBundle( floorName, sizeDict[ floorName ], true );
                }

                yield return DownloadAssetBandles();

                Debug.Log( "LoadingAssetBundle: " + ABManager.CountAssetBundle( Cymemex.Framework.AssetBundleManagerEx.AssetBundleData.State.Error ) );

                if( ABManager.CountAssetBundle( Cymemex.Framework.AssetBundleManagerEx.AssetBundleData.State.Error ) > 0 ) {
                    var isOk = false;
                    Core.I.App.dialogManager.OpenOkDialog( "通信に失敗しました。\n再ダウンロードします。", ( dlg ) => {
                        isOk = true;
                    } ).AutoClose = true;

                    yield return new WaitWhile( () => { return !isOk; } );
                }
                else {
                    break;
                }
            }

            Core.I.App.ShowLoading( false );

            yield return Core.I.Transition.transitionClose(0.2f);

            // The loading scene is unloaded here and loaded again below only if master data must
            // be refreshed, so when nothing changed the coroutine ends without a second
            // transition.
            SceneManager.UnloadScene( "Loading" );

            // 取得情報と差分をとるためにマスタをCoreに登録しておく
            var masterRenewList = new List<string>();
            yield return CreateMasterRenewList( ( renewList ) => { masterRenewList = renewList; } );

            Debug.Log( "LoginCheck:" + DateTime.Now.Day + "/" + Pref.LastLogin.Day );

            // Skips the master refresh and login when no table changed, the last login was under
            // five minutes ago, and it falls on the same day of the month. For example, a last
            // login at 23:58 with now at 00:01 is within five minutes but on another day, so the
            // refresh still runs.
            if( masterRenewList.Count == 0 && DateTime.Now - Pref.LastLogin < new TimeSpan(0,5,0) && DateTime.Now.Day == Pref.LastLogin.Day ) {
                Debug.Log( "Master not update" );
                yield break;
            }

            SceneManager.LoadScene( "Loading", LoadSceneMode.Additive );

            yield return Core.I.Transition.transitionOpen(0.2f);

            Core.I.App.ShowLoading( true );

            // Here the three-second minimum is timed from the second transition, not from the
            // bundle download.
            var check_time = Time.realtimeSinceStartup;

            if( !AssetBundleController.IsLocal ) {
                yield return GetMaster( masterRenewList );
            }

            var loginEnd = false;
            // Login is only called when the current scene is not Title; otherwise the wait below
            // ends at once.
            if( Core.I.CurrentSceneName != "Title" ) {
                Api.Login( ( code ) => {
                    loginEnd = true;
                } );
            }
            else {
                loginEnd = true;
            }

            // Checked each frame: while any dialog is on top, the loading indicator is hidden. The
            // wait ends when the login callback fires, whatever code it reports.
            yield return new WaitWhile( () => {
                if( Core.I.App.dialogManager.GetTopDialog() != null ) {
                    Core.I.App.ShowLoading( false );
                }
                return !loginEnd;
            } );

            Core.I.App.ShowLoading( false );

            yield return new WaitWhile( () => {
                return Time.realtimeSinceStartup - check_time < 3.0f;
            } );

            yield return Core.I.Transition.transitionClose(0.2f);

            SceneManager.UnloadScene( "Loading" );
            
            yield break;
        }

        /// <summary>
        /// Keeps the table list held before the fetch so it can be compared with the list read from
        /// Master after it; the result is handed back through onComplete.
        /// </summary>
        public IEnumerator CreateMasterRenewList(Action<List<string>> onComplete) {
            var currentMasterTables = Master.masterTables;

            yield return GetMasterTable( "MasterTable" );

            var masterTables = Master.masterTables;

            var renewList = new List<string>();

            // With equal counts, tables are paired by position, and a table is listed only when
            // its fetched updateAt is strictly later than the held one; equal or older times are
            // left out.
            if( masterTables.Count == currentMasterTables.Count ) {
                for( var i = 0; i < masterTables.Count; i++ ) {
                    var table = masterTables.GetByIndex( i );
                    var currentTable = currentMasterTables.GetByIndex( i );

                    var updateAt = table.updateAt.ToDateTime();
                    var currentUpdateAt = currentTable.updateAt.ToDateTime();

                    if( updateAt > currentUpdateAt ) {
                        Debug.Log( table.name + " " + updateAt + " / " + currentUpdateAt + " 更新が必要です" );
                        renewList.Add( table.name );
                    }
                    else {
                        Debug.Log( table.name + " " + updateAt + " / " + currentUpdateAt );
                    }
                }
            }
            else {
                // If the counts differ, every fetched table is listed, so for example 5 held and 6
                // fetched tables renews all 6.
                for( var i = 0; i < masterTables.Count; i++ ) {
                    var table = masterTables.GetByIndex( i );
                    renewList.Add( table.name );
                }
            }

            onComplete( renewList );
        }

        /// <summary>
        /// Fetches each listed table in turn and saves its JSON under the table's name. A table
        /// counts as saved only when the fetch succeeded, since GetMasterTable calls back only on
        /// success.
        /// </summary>
        public IEnumerator GetMaster(List<string> renewList) {
            Core.I.App.ShowLoading( true );

            var allSaved = true;
            foreach( var data in renewList ) {
                var saved = false;
                yield return GetMasterTable( data, ( jsonObject ) => {
                    Debug.Log( data + " を保存しました" );
                    Core.I.file.SaveText( data, jsonObject ); // キャッシュを作る
                    saved = true;
                } );
                if( !saved ) {
                    allSaved = false;
                }
            }

            // Save the whole table list after the single tables, and only when every table was
            // saved, so the update times stored on the device are the ones these tables were fetched with.
            if( allSaved ) {
                // An empty renew list leaves allSaved true, so the fetched table list is still
                // written.
                var jsonText = JsonUtility.ToJson( Master.masterTables, true );
                Core.I.file.SaveText( "MasterTable", jsonText );
            }

            Core.I.App.ShowLoading( false );
        }

        /// <summary>
        /// Wraps the callback-based Api.GetMasterData as a coroutine. isLoaded is set on success
        /// and on failure, so the wait ends either way and only success reaches onComplete.
        /// </summary>
        private IEnumerator GetMasterTable( string name, Action<string> onComplete = null ) {
            var isLoaded = false;
            Api.GetMasterData( name, ( isSuccess, jsonObject ) => {
                if( isSuccess ) {
                    onComplete?.Invoke( jsonObject );
                }
                isLoaded = true;
            } );

            yield return new WaitWhile( () => { return !isLoaded; } );
        }

        /// <summary>
        /// AssetBundleをダウンロードする
        /// エラー発生時の分岐は呼び出し元が保持する
        /// </summary>
        /// <returns></returns>
        IEnumerator DownloadAssetBandles() {
            // With local bundles no download is started, so the wait below only lasts while some
            // bundle still reports Loading.
            if( !AssetBundleController.IsLocal ) {
                StartCoroutine( ABManager.LoadAllReserveAssetBundles() );
            }

            // One frame passes before the Loading count is first read.
            yield return 0;

            Debug.Log( "LoadingAssetBundle: " + ABManager.CountAssetBundle( Cymemex.Framework.AssetBundleManagerEx.AssetBundleData.State.Loading ) );
            yield return new WaitWhile( () => { return ABManager.CountAssetBundle( Cymemex.Framework.AssetBundleManagerEx.AssetBundleData.State.Loading ) > 0; } );
        }
    }
}
