/*
 * Holds a static table of named server environments, each a HostSetting with five base URLs,
 * filled once by the static constructor. Select copies one entry into Current by name, and the
 * dictionary indexer throws KeyNotFoundException for a name that has no entry. Settings is public
 * and writable, and DataStore replaces its Prod entry at runtime, which does not change a Current
 * selected earlier.
 */
using System.Collections.Generic;
using UnityEngine;

public class HostSettings {
  /// <summary>
  /// Struct used only as a holder for string constants; each value equals its field name and serves
  /// as a key of Settings.
  /// </summary>
  public struct Names {
    /// <summary>
    /// 本番
    /// </summary>
    public static readonly string Prod = "Prod";

    /// <summary>
    /// 本番(テスト)
    /// </summary>
    public static readonly string ProdTest = "ProdTest";

    /// <summary>
    /// 開発
    /// </summary>
    public static readonly string Dev = "Dev";

    /// <summary>
    /// ステージング
    /// </summary>
    public static readonly string Stg1 = "Stg1";
    /// <summary>
    /// Stg2 to Stg6 match Stg1 except for the path segment of ApiUrl; all share the dev asset
    /// hosts.
    /// </summary>
    public static readonly string Stg2 = "Stg2";
    public static readonly string Stg3 = "Stg3";
    public static readonly string Stg4 = "Stg4";
    public static readonly string Stg5 = "Stg5";
    public static readonly string Stg6 = "Stg6";

    /// <summary>
    /// Unlike Stg1 to Stg6, this entry uses its own hosts for all five URLs.
    /// </summary>
    public static readonly string Staging = "Staging";
  }

  /// <summary>
  /// Value type: reading from Settings or Current yields a copy, so assigning a field of that copy
  /// leaves the table unchanged, and entries must be replaced whole.
  /// </summary>
  public struct HostSetting {
    public string ApiUrl;
    public string AssetBundleUrl;
    public string PackUrl;
    public string SubscriptionUrl;
    public string GachaUrl;
  }

  /// <summary>
  /// Keyed by the Names strings; a key not defined in Names can still be added, since the
  /// dictionary is writable.
  /// </summary>
  public static Dictionary<string, HostSetting> Settings;

  /// <summary>
  /// Until Select runs this is the default struct, with all five URLs null.
  /// </summary>
  public static HostSetting Current { get; private set; }

  public static void Select(string typeName) {
    // Copies the entry at call time; later replacement of Settings[typeName] is not reflected
    // until Select is called again.
    Current = Settings[typeName];
  }

  static HostSettings() {
    // Ten entries, one per Names constant, so Select with any Names value succeeds. Every URL ends
    // with a slash.
    Settings = new Dictionary<string, HostSetting>() {
      {
        Names.Prod, new HostSetting {
          ApiUrl = "https://api.puzzle-prod.example/",
          AssetBundleUrl = "https://assets-prod.example/ab3/",
          PackUrl = "https://assets-prod.example/pack/",
          SubscriptionUrl = "https://assets-prod.example/subscription/",
          GachaUrl = "https://assets-prod.example/gacha/",
        }
      },
      {
        Names.ProdTest, new HostSetting {
          ApiUrl = "http://prodtest-api.example/",
          AssetBundleUrl = "https://assets-prod.example/ab3/",
          PackUrl = "https://assets-prod.example/pack/",
          SubscriptionUrl = "https://assets-prod.example/subscription/",
          GachaUrl = "https://assets-prod.example/gacha/",
        }
      },
      {
        Names.Dev, new HostSetting {
          ApiUrl = "http://dev-lb.example/dev/",
          AssetBundleUrl = "https://assets-dev.example/ab3/",
          PackUrl = "https://assets-dev.example/pack/",
          SubscriptionUrl = "https://assets-dev.example/subscription/",
          GachaUrl = "https://assets-dev.example/gacha/",
        }
      },
      {
        Names.Stg1, new HostSetting {
          ApiUrl = "http://dev-lb.example/stg1/",
          AssetBundleUrl = "https://assets-dev.example/ab3/",
          PackUrl = "https://assets-dev.example/pack/",
          SubscriptionUrl = "https://assets-dev.example/subscription/",
          GachaUrl = "https://assets-dev.example/gacha/",
        }
      },
      {
        Names.Stg2, new HostSetting {
          ApiUrl = "http://dev-lb.example/stg2/",
          AssetBundleUrl = "https://assets-dev.example/ab3/",
          PackUrl = "https://assets-dev.example/pack/",
          SubscriptionUrl = "https://assets-dev.example/subscription/",
          GachaUrl = "https://assets-dev.example/gacha/",
        }
      },
      {
        Names.Stg3, new HostSetting {
          ApiUrl = "http://dev-lb.example/stg3/",
          AssetBundleUrl = "https://assets-dev.example/ab3/",
          PackUrl = "https://assets-dev.example/pack/",
          SubscriptionUrl = "https://assets-dev.example/subscription/",
          GachaUrl = "https://assets-dev.example/gacha/",
        }
      },
      {
        Names.Stg4, new HostSetting {
          ApiUrl = "http://dev-lb.example/stg4/",
          AssetBundleUrl = "https://assets-dev.example/ab3/",
          PackUrl = "https://assets-dev.example/pack/",
          SubscriptionUrl = "https://assets-dev.example/subscription/",
          GachaUrl = "https://assets-dev.example/gacha/",
        }
      },
      {
        Names.Stg5, new HostSetting {
          ApiUrl = "http://dev-lb.example/stg5/",
          AssetBundleUrl = "https://assets-dev.example/ab3/",
          PackUrl = "https://assets-dev.example/pack/",
          SubscriptionUrl = "https://assets-dev.example/subscription/",
          GachaUrl = "https://assets-dev.example/gacha/",
        }
      },
      {
        Names.Stg6, new HostSetting {
          ApiUrl = "http://dev-lb.example/stg6/",
          AssetBundleUrl = "https://assets-dev.example/ab3/",
          PackUrl = "https://assets-dev.example/pack/",
          SubscriptionUrl = "https://assets-dev.example/subscription/",
          GachaUrl = "https://assets-dev.example/gacha/",
        }
      },
      {
        Names.Staging, new HostSetting {
          ApiUrl = "https://api.puzzle-stg.example/",
          AssetBundleUrl = "https://assets-staging.example/ab3/",
          PackUrl = "https://assets-staging.example/pack/",
          SubscriptionUrl = "https://assets-staging.example/subscription/",
          GachaUrl = "https://assets-staging.example/gacha/",
        }
      }
    };
  }
}
