/*
 * A test screen that registers AdColony video callbacks and configures the SDK in Awake. It raises
 * an on-screen counter every frame and has button handlers that either request an ad through the
 * app's ad manager or quit the application.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdColonyTestController : MonoBehaviour 
{
	private const string AppVer = "1.0";
	private const string AppId = "YOUR_ADCOLONY_APP_ID";
	private const string ZoneId = "YOUR_ADCOLONY_ZONE_ID";

	/// <summary>
	/// テスト用カウンター
	/// </summary>
	private int counter = 0;

	[SerializeField] private Text counterText;

	private void Awake()
	{
		Initialize();
	}

	private void Update()
	{
		// The count grows by one per rendered frame, so the label shows whether frames are still
		// being processed.
		counter++;
		counterText.text = "COUNT == " + counter;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	private void Initialize()
	{
		AdColony.OnVideoFinished = OnVideoFinished;
		AdColony.OnV4VCResult = OnV4VCResult;

		AdColony.Configure(AppVer, AppId, ZoneId);
	}

	/// <summary>
	/// Ad表示
	/// </summary>
	public void ShowAd(bool prePopup, bool postPopup)
	{
		App.System.AdColonyManager.ShowAd(prePopup, postPopup);
	}

	/// <summary>
	/// ビデオ終了時の呼び出しメソッド
	/// </summary>
	/// <param name="adShown">広告表示したならtrue</param>
	private void OnVideoFinished(bool adShown)
	{
		Debug.Log("ビデオ終了");
	}

	/// <summary>
	/// 動画再生終了時のコールバック
	/// </summary>
	/// <param name="success">成功したかどうか</param>
	/// <param name="name">報酬名</param>
	/// <param name="amount">報酬数</param>
	private void OnV4VCResult(bool success, string name, int amount)
	{
		if(success) 
		{
			Debug.Log("動画再生成功");
			Debug.Log("報酬名 = " + name + " , 報酬数 = " + amount);
		}
		else
		{
			Debug.Log("動画再生失敗");
		}
	}

	/// <summary>
	/// ボタンOnClick
	/// </summary>
	public void OnButtonShowAdClick()
	{
		// Both popup flags are false, so the ad is requested with neither a pre-popup nor a
		// post-popup.
		ShowAd(false, false);
	}

	public void OnButtonAppQuitClick()
	{
		Application.Quit();
	} 
}
