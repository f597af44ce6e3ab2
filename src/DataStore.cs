/*
 * Downloads a JSON configuration for each entry of versions, merges the top-level keys so that the
 * earliest version defining a key wins, and copies the recognised keys into public fields, leaving
 * defaults where a key is missing or has the wrong type. Run starts from Start and again each time
 * the application resumes from pause. Completion is signalled through a ReplaySubject of size 1
 * that emits once and completes, so subscribers to FinishedAsObservable that arrive late still see
 * it, and later runs add no further signal. A prod_host key also rewrites the Prod entry of
 * HostSettings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using App.UI;
using UniRx;
using System;
using UniRx.Diagnostics;



/// <summary>
/// サーバーから取得したデーターを仲介する
/// </summary>
public class DataStore : MonoBehaviour {

  [SerializeField]
  private string packageId;

  [SerializeField]
  private string[] versions;

  Logger logger = new Logger("DataStore");

  [HideInInspector]
  public bool vip;

  [HideInInspector]
  public bool staging;

  // nend広告
  [HideInInspector]
  public int nendRectangle;
  // admob
  [HideInInspector]
  public int admobRectangle;

  // nend広告
  [HideInInspector]
  public int nendBanner;
  // admob
  [HideInInspector]
  public int admobBanner;
  
  // ミニゲーム
  [HideInInspector]
  public bool minigames;

  // インテリア
  [HideInInspector]
  public bool interior;
  
  [HideInInspector]
  public List<string> videoOrder = new List<string>();
  
  [HideInInspector]
  public int vipExipiredDialogWaitTime = 60 * 72; // 初期値

  /// <summary>
  /// Default 1440 (24 × 60); replaced by puzzleVideoShowWaitTime when present.
  /// </summary>
  [HideInInspector]
  public int puzzleVideoShowWaitTime = 24 * 60; // 初期値

	/// <summary>
	/// Buffer of one replays the single Unit to any subscriber; after OnCompleted, further OnNext
	/// calls from later runs are ignored.
	/// </summary>
	ReplaySubject<Unit> finished = new ReplaySubject<Unit>(1);

  [HideInInspector]
  // 自分がフォローする 上限
  public int followLimit = 500;

  [HideInInspector]
  // 自分のフォロワー 上限
  public int followerLimit = 500;

  // 本番ホスト
  [HideInInspector]
  public string prodHost = "api.puzzle-prod.example";

  void Start () {
    // Stopping first keeps a single Run in flight; a resume during a fetch abandons the partial
    // merge and starts over.
    StopAllCoroutines();
    StartCoroutine(Run());
	}


  void OnApplicationPause(bool pause) {
    if(pause == false) {
      StopAllCoroutines();
      StartCoroutine(Run());
      Run();
    }
  }

  /// <summary>
  /// 初期化
  /// </summary>
  void Defaults() {
    // Only videoOrder and vip are reset, so on a rerun the other fields keep values from the
    // previous run unless the new data overrides them.
    videoOrder.Clear();
    videoOrder.Add("maio");
    videoOrder.Add("applovin");
    videoOrder.Add("adcolony");
    videoOrder.Add("unityads");
    // VIP
    vip = false;
  }


  IEnumerator Run() {

    logger.Log("Run");

    Defaults();

		// Accumulates keys across all versions; it is rebuilt on every run.
		Dictionary<string, object> dict = new Dictionary<string, object>();

    // テーマバージョンごとにRun
    foreach (string version in versions) {
      // Requests run one after another, each polled once per frame until done, so total time is
      // the sum of all downloads.
      var url = string.Format("https://config-data.example/data?name={0}&ver={1}", packageId, version);
      WWW www = new WWW(url);
      while (!www.isDone) {
        yield return null;
      }

      // A version with no text is skipped and contributes no keys.
      if(www.text == null) {
        logger.LogFormat("Run Fail version={0} text is null", version);
        continue;
      }

      logger.LogFormat("Run version={0} text={1}", version, www.text);
      try {
        // A body that parses to something other than a JSON object gives null through the as-cast
        // and is handled in the else branch.
        var data = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;

        if(data != null) {
          logger.LogFormat("Run Json Deserialize Success version={0}", version);

          // データーをマージ
          foreach(var pair in data) {
            // First wins: with versions ["1","2"] and both defining vip, the value from "1" is
            // kept and "2" only logs a warning.
            if(dict.ContainsKey(pair.Key)) {
              logger.WarningFormat("Run key is already version={0} key={1}", version, pair.Key);
              continue;
            }
            dict.Add(pair.Key, pair.Value);          
          }

        } else {
          logger.LogFormat("Run Json Deserialize Fail version={0}", version);
          continue;
        }
      } catch (System.Exception ex) {
        // A parse failure is logged and the loop moves on to the next version.
        logger.ErrorFormat("Run Exception version={0} message={1}", version, ex.Message);
      }

    } // foreach (string version in versions)

    // i runs 0 to 3, giving keys video_order_1 through video_order_4; found values are appended
    // after the four defaults from Defaults, which stay at the front.
    for (int i = 0; i < 4; i++) { // video_order_1 - video_order_4
      var key = string.Format("video_order_{0}", i + 1);
      GetValue<string>(dict, key, (value) => {
        videoOrder.Add(value);
      });
    }

    GetValue<bool>(dict, "vip", (value) => {
      vip = value;
    });

    GetValue<bool>(dict, "staging", (value) => {
      staging = value;
    });

    GetValue<long>(dict, "vip_exipired_dialog_wait_time", (value) => {
      // MiniJSON numbers arrive as long; the unchecked cast to int truncates values outside the
      // int range.
      vipExipiredDialogWaitTime = (int)value;
    });

    GetValue<long>(dict, "puzzleVideoShowWaitTime", (value) => {
      puzzleVideoShowWaitTime = (int)value;
    });

    //バナー帯広告
    GetValue<long>(dict, "admob_b", (value) => {
      admobBanner = (int)value;
    });
    GetValue<long>(dict, "admob_r", (value) => {
      admobRectangle = (int)value;
    });

    //ネンド帯広告
    GetValue<long>(dict, "nend_b", (value) => {
      nendBanner = (int)value;
    });
    GetValue<long>(dict, "nend_r", (value) => {
      nendRectangle = (int)value;
    });

    //ミニゲームフラグ
    GetValue<bool>(dict, "minigames", (value) => {
      minigames = value;
    });

    //インテリアフラグ
    GetValue<bool>(dict, "interior", (value) => {
      interior = value;
    });

    // フォロー上限・フォロワー上限
    GetValue<long>(dict, "follow_limit", (value) => {
      followLimit = (int)value;
    });
    GetValue<long>(dict, "follower_limit", (value) => {
      followerLimit = (int)value;
    });

    // 本番ホスト
    GetValue<string>(dict, "prod_host", (value) => {
      prodHost = value;

      // 本番環境の変更
      var defSettings = HostSettings.Settings[HostSettings.Names.Prod];
      // HostSetting is a struct, so a new value is built and stored back; only ApiUrl changes and
      // the other four URLs are copied from the old Prod entry. HostSettings.Current, if already
      // selected, keeps the old copy until Select is called again.
      var newSettings = new HostSettings.HostSetting {
        ApiUrl = prodHost,
        AssetBundleUrl = defSettings.AssetBundleUrl,
        PackUrl = defSettings.PackUrl,
        SubscriptionUrl = defSettings.SubscriptionUrl,
        GachaUrl = defSettings.GachaUrl,
      };
      HostSettings.Settings[HostSettings.Names.Prod] = newSettings;

      logger.LogFormat("Set Production Old Settings ApiUrl : {0}", defSettings.ApiUrl);
      logger.LogFormat("Set Production Old Settings AssetBundleUrl: {0}", defSettings.AssetBundleUrl);
      logger.LogFormat("Set Production Old Settings PackUrl: {0}", defSettings.PackUrl);
      logger.LogFormat("Set Production Old Settings SubscriptionUrl: {0}", defSettings.SubscriptionUrl);
      logger.LogFormat("Set Production Old Settings GachaUrl: {0}", defSettings.GachaUrl);

      logger.LogFormat("Set Production New Settings ApiUrl : {0}", HostSettings.Settings[HostSettings.Names.Prod].ApiUrl);
      logger.LogFormat("Set Production New Settings AssetBundleUrl: {0}", HostSettings.Settings[HostSettings.Names.Prod].AssetBundleUrl);
      logger.LogFormat("Set Production New Settings PackUrl: {0}", HostSettings.Settings[HostSettings.Names.Prod].PackUrl);
      logger.LogFormat("Set Production New Settings SubscriptionUrl: {0}", HostSettings.Settings[HostSettings.Names.Prod].SubscriptionUrl);
      logger.LogFormat("Set Production New Settings GachaUrl: {0}", HostSettings.Settings[HostSettings.Names.Prod].GachaUrl);
    });

    // Reached even when every download failed, in which case the fields keep their defaults.
    OnFinished();
    
	}

	/// <summary>
	/// データー取得完了時
	/// </summary>
	void OnFinished() {
		finished.OnNext(Unit.Default);
		finished.OnCompleted();
	}

	public IObservable<Unit> FinishedAsObservable() {
		return finished;
	}


  /// <summary>
  /// Getter
  /// </summary>
  bool GetValue<T>(Dictionary<string, object> dict, string key, System.Action<T> callback) {
    // A missing key leaves the target field untouched and returns false; the shown callers ignore
    // the return value.
    if (dict.ContainsKey(key)) {
      // MiniJSON gives integers as long and booleans as bool, which is why numeric keys are read
      // with T = long; a value of another JSON type, or null, is logged and skipped.
      if (!(dict[key] is T)) {
        logger.WarningFormat("GetValue type mismatch key={0} value={1}", key, dict[key]);
        return false;
      }
      var value = (T)dict[key];
      logger.LogFormat("GetValue key={0} value={1}", key, value);
      callback(value);
      return true;
    }
    return false;
  }

}
