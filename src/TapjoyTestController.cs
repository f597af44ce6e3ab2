/*
 * Tapjoy test screen that watches connection events, creates one offerwall placement and shows it
 * on request. Connect events are subscribed for the object's lifetime, placement events only while
 * it is enabled. The placement is created in OnEnable if the SDK is already connected, otherwise
 * in HandleConnectSuccess. The button requests content, and the request-success handler shows it
 * once content is available, with status text updated at each step.
 */
using UnityEngine;
using UnityEngine.UI;
using TapjoyUnity;

public class TapjoyTestController : MonoBehaviour {

  [SerializeField]
  private Text statusText;

  private static readonly string OfferwallPlacementName = "offerwall_unit";

  /// <summary>
  /// Stays null until a connection exists; ShowOfferwall treats null as not ready.
  /// </summary>
  private TJPlacement offerwallPlacement;

  void Start() {

    Debug.Log("### Tapjoy ###: TapjoySample start and adding Tapjoy Delegates");

    // Tapjoy の初期化完了を検出するデリゲートを追加
    Tapjoy.OnConnectSuccess += HandleConnectSuccess;
    Tapjoy.OnConnectFailure += HandleConnectFailure;

    // 念のためテキストを初期化
    statusText.text = "Tapjoy初期化中";
  }

  /// <summary>
  /// Removes the static connect handlers so a destroyed controller is no longer called.
  /// </summary>
  void OnDestroy() {

    Debug.Log("### Tapjoy ###: Disabling and removing Tapjoy Delegates");

    // Tapjoy の初期化完了を検出するデリゲートを削除
    Tapjoy.OnConnectSuccess -= HandleConnectSuccess;
    Tapjoy.OnConnectFailure -= HandleConnectFailure;
  }

  void OnEnable() {

    // プレースメントのイベントを検出するデリゲートを追加
    Debug.Log("### Tapjoy ###: PlacementExample Enable -- Adding Tapjoy Placement delegates");
    // These events are static and fire for every placement, which is why the request-success
    // handler checks the name and why they are removed again in OnDisable.
    TJPlacement.OnRequestSuccess += HandlePlacementRequestSuccess;
    TJPlacement.OnRequestFailure += HandlePlacementRequestFailure;
    TJPlacement.OnContentReady += HandlePlacementContentReady;
    TJPlacement.OnContentShow += HandlePlacementContentShow;
    TJPlacement.OnContentDismiss += HandlePlacementContentDismiss;
    TJPlacement.OnPurchaseRequest += HandleOnPurchaseRequest;
    TJPlacement.OnRewardRequest += HandleOnRewardRequest;

    // オファーウォール用プレースメントの生成
    if (offerwallPlacement == null && Tapjoy.IsConnected) {
      offerwallPlacement = TJPlacement.CreatePlacement(OfferwallPlacementName);
    }
  }

  void OnDisable() {

    Debug.Log("### Tapjoy ###: Disabling and removing Tapjoy Delegates");

    // プレースメントのイベントを検出するデリゲートを削除
    TJPlacement.OnRequestSuccess -= HandlePlacementRequestSuccess;
    TJPlacement.OnRequestFailure -= HandlePlacementRequestFailure;
    TJPlacement.OnContentReady -= HandlePlacementContentReady;
    TJPlacement.OnContentShow -= HandlePlacementContentShow;
    TJPlacement.OnContentDismiss -= HandlePlacementContentDismiss;
    TJPlacement.OnPurchaseRequest -= HandleOnPurchaseRequest;
    TJPlacement.OnRewardRequest -= HandleOnRewardRequest;
  }

  public void HandleConnectSuccess() {

    Debug.Log("### Tapjoy ###: Handle Connect Success");

    // 初期化完了したのでテキストを更新
    statusText.text = "Tapjoy初期化完了";

    // オファーウォール用プレースメントの生成
    if (offerwallPlacement == null) {
      offerwallPlacement = TJPlacement.CreatePlacement(OfferwallPlacementName);
    }
  }

  public void HandleConnectFailure() {

    Debug.Log("### Tapjoy ###: Handle Connect Failure");

    // 初期化失敗したのでテキストを更新
    statusText.text = "Tapjoy初期化失敗";
  }

  public void HandlePlacementRequestSuccess(TJPlacement placement) {

    Debug.Log("### Tapjoy ###: HandlePlacementRequestSuccess");
    statusText.text = string.Format("[{0}]プレースメントのリクエストが完了しました", placement.GetName());

    // コンテンツがあるかどうか、プレースメントに登録されているかどうか
    if (placement.IsContentAvailable()) {
      // オファーウォールコンテンツのリクエストが完了したら、表示させる
      if (placement.GetName() == OfferwallPlacementName) {
        placement.ShowContent();
      }
    } else {
      Debug.Log("### Tapjoy ###: No content available for " + placement.GetName());
      statusText.text = string.Format("[{0}]プレースメントは現在利用できません", placement.GetName());
    }
  }

  public void HandlePlacementRequestFailure(TJPlacement placement, string error) {

    Debug.Log("### Tapjoy ###: HandlePlacementRequestFailure");
    Debug.Log("### Tapjoy ###: Request for " + placement.GetName() + " has failed because: " + error);

    // リクエストが失敗したので、原因や理由を表示
    statusText.text = string.Format("[{0}]プレースメントのリクエストが失敗しました\n理由：{1}", placement.GetName(), error);
  }

  public void HandlePlacementContentReady(TJPlacement placement) {

    Debug.Log("### Tapjoy ###: HandlePlacementContentReady");
    statusText.text = string.Format("[{0}]プレースメントのコンテンツ準備が整いました", placement.GetName());

    if (placement.IsContentAvailable()) {
      // オファーウォールはスムーズな遷移が求められるためコンテンツ取得時に表示開始する
    } else {
      Debug.Log("### Tapjoy ###: no content");
    }
  }

  public void HandlePlacementContentShow(TJPlacement placement) {

    Debug.Log("### Tapjoy ###: HandlePlacementContentShow");
    statusText.text = string.Format("[{0}]プレースメントを見ました", placement.GetName());
  }

  public void HandlePlacementContentDismiss(TJPlacement placement) {

    Debug.Log("### Tapjoy ###: HandlePlacementContentDismiss");
    // オファーウォールを閉じた
  }

  // プロモーション広告が表示された
  private void HandleOnPurchaseRequest(TJPlacement placement, TJActionRequest request, string productId) {

    statusText.text = string.Format("[{0}]アイテムプロモーションがリクエストされました", placement.GetName());
    Debug.Log("### Tapjoy ###: HandleOnPurchaseRequest");
    
    // request   :  リクエストを消化する為に呼ぶ必要がある


    // プロモーション広告のリクエスト完了を伝える
    request.Completed();
  }

  // オファーウォールを見てアイテムが貰えた場合
  // ゲーム内の通貨とオファーウォールの通貨の同期に使えるしくみ
  private void HandleOnRewardRequest(TJPlacement placement, TJActionRequest request, string itemId, int quantity) {

    statusText.text = string.Format("[{0}]ボーナスがリクエストされました", placement.GetName());
    Debug.Log("### Tapjoy ###: HandleOnRewardRequest");

    // quantity  : 1回のオファーウォールで換金できる量
    // request   :  リクエストを消化する為に呼ぶ必要がある

    // アイテム取得リクエストの完了を示す
    request.Completed();
  }

  public void ShowOfferwall() {
    // Null means no connection yet, so the user is asked to wait instead of the request being
    // queued.
    if (offerwallPlacement != null) {
      // Only requests content; display follows in HandlePlacementRequestSuccess, or the failure
      // handler shows the reason.
      offerwallPlacement.RequestContent();
      statusText.text = "オファーウォールをリクエスト中です";
    } else {
      statusText.text = "オファーウォールの準備が完了していません\nしばらくお待ちください";
    }
  }
  public void OnButtonShowShowOfferwallClick() {
    ShowOfferwall();
  }

  public void OnButtonAppQuitClick() {
    // Application.Quit has no effect in the editor, so this only closes standalone and device
    // builds.
    Application.Quit();
  }
}
