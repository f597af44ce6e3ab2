/*
 * Runs the gacha screen: it lists the gachas that are still valid, draws two candidate items from
 * the server, plays a draw animation, and lets the player claim one of them. A gacha button opens
 * a confirm dialog that calls Api.DrawGacha; the returned item ids go to DrawGacha, which builds
 * the candidate cards and starts DrawGachaProc. Picking a card calls Api.FinishGacha, and the
 * completion dialog then rebuilds the top list. The static unFinishedGacha carries a pending draw
 * into this screen; when it is set, Initialize shows those candidates instead of the top list.
 * Alongside this, a VIP subscription arms a timer that runs a receipt check when the VIP expiry
 * arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using App;
using App.UI;
using App.Entity;
using UniRx;
using UniRx.Diagnostics;
using DG.Tweening;
using App.System;
using Cymemex.Framework;

public class GachaController : CoreAccessBehaviour 
{

	[HeaderAttribute("Private Reference")]
	[SerializeField]
    Script_SpriteStudio_Root animeDrawGacha1 = null;
	[SerializeField]
    Script_SpriteStudio_Root animeDrawGacha2 = null;
	[SerializeField]
	Image[] gachaImages = new Image[2];

	// プレファブ群
	[SerializeField]
	UI_GachaTopItem gachaTopItemOriginal = null;

	[SerializeField]
	UI_GachaElectItem gachaElectItemOriginal = null;

	[SerializeField]
	UI_GachaElectItem gachaElectCoinItemOriginal = null;

	[SerializeField]
	UI_DialogGachaList DialogGachaList = null;

	[SerializeField]
	UI_DialogGachaConfirm DialogGachaConfirm = null;

	[SerializeField]
	UI_DialogGachaSelectConfirm DialogGachaSelectConfirm = null;

	[SerializeField]
	UI_DialogGachaComplete DialogGachaComplete = null;

	[SerializeField]
	GameObject objTopGacha = null;

	[SerializeField]
	GameObject objDrawGacha = null;

	[SerializeField]
	GameObject objGetGacha = null;

	[SerializeField]
	GameObject objCoinMsg = null;

	[SerializeField]
	string strFmtCoinToOne = null;

	[SerializeField, Multiline]
	string strFmtCoinToTwo = null;

	[SerializeField]
	Text textCoinToyName = null;

	[SerializeField]
	Script_SpriteStudio_ControlPrefab AnimeGachaFooter1 = null;

	[SerializeField]
	Script_SpriteStudio_ControlPrefab AnimeGachaFooter2 = null;

	[SerializeField]
	GameObject gachaImagesRoot = null;

	// テーブル群
	Dictionary<int, List<int>> gachaItemList = null;

	// UI更新
	UIKind currentUI = UIKind.None;

	// ホームに戻るボタン
	[SerializeField]
	Button buttonHome = null;

	[SerializeField]
	UI_DialogSummary DialogSummaryGacha = null;

	#region スキップ処理
	[SerializeField]
	Button buttonSkip = null;
	/// <summary>
	/// Reset to false before the first animation, and set to true only by HideSkipButton. It is not
	/// reset again before the second animation, so a skip during the first animation also ends the
	/// second wait as soon as it is checked.
	/// </summary>
	bool isSkip = false;
	#endregion

	#region VIP有りストアで購入してからガチャに戻ってきたときのタイマーを作る
	/// <summary>
	/// Holds the VIP expiry timer. VipTimerDispose disposes it and sets it to null, so at most one
	/// timer is held at a time.
	/// </summary>
	IDisposable disposable;

	[SerializeField]
	Text gachaTicketText = null;
	
	UniRx.Diagnostics.Logger logger = new UniRx.Diagnostics.Logger("GachaController");

	/// <summary>
	/// Hides the result images and shows the ticket count before Start runs; the count is refreshed
	/// after each successful finish.
	/// </summary>
	void Awake() {
		gachaImagesRoot.SetActive(false);
		gachaTicketText.text = string.Empty + User.GachaTicket;
	}

	void Start() 
	{
		Core.I.App.PlayBgm(AppMain.Bgm.Gacha);

		Initialize();
		// The summary dialog appears only while pref.Gacha is false, and OK sets it to true, so it
		// is shown once until that flag is cleared.
		if (Core.I.App.pref.Gacha == false)
		{
			//再訪サマリー
			var dlg = Core.I.App.OpenDialog(DialogSummaryGacha);
			dlg.onOpened = ()=>{
			};
			dlg.onOk = ()=>{
				dlg.Close();
				Core.I.App.pref.Gacha = true;
			};
		}

		// Every change of hasVip first drops any running timer, and only a true value asks the
		// server for a new expiry. AddTo(this) ends the subscription when this component is
		// destroyed.
		Core.I.App.iAPController.hasVip.Subscribe(hasVip =>
		{
			VipTimerDispose();
			logger.Log("hasVip changed. " + hasVip);

			if (hasVip)
			{
				VipStatusWatcher();
			}
		}).AddTo(this);
	}

	void VipTimerDispose()
	{
		logger.Log("VipTimerDispose");

		// The null check makes repeated calls harmless, which matters because this runs on each
		// VIP change and each scene exit.
		if (disposable != null) 
		{
			disposable.Dispose();
			disposable = null;
		}
	}

	void VipStatusWatcher() 
	{
		Core.I.App.api.VipGetStatus((result, type, expireDateString, code) =>
		{
			DateTime dt;
			// If the date can't be parsed, only a log line is written and no timer is created.
			if (DateTime.TryParse(expireDateString, out dt)) 
			{
				logger.LogFormat("VipStatusWatcher DataBase Date={0} Current Date={1}", dt, DateTime.Now);

				// For example, an expiry at 10:00 read at 9:30 gives a 30-minute timer that then
				// triggers the receipt check. A past expiry is only logged.
				if (dt > DateTime.Now) 
				{
					VipTimerDispose();
					disposable = Observable.Timer((dt - DateTime.Now))
						.Subscribe(__ =>
						{
							logger.LogFormat("VipStatusWatcher now expired");
							Core.I.App.iAPManager.GoogleReceiptCheck();
						});
				}
				else 
				{
					logger.LogFormat("VipStatusWatcher already expired");
				}
			} 
			else 
			{
				logger.LogFormat("VipStatusWatcher Parse Error {0}", expireDateString);
			}
		});
	}
	#endregion
	#region

	void Update() 
	{
		// The hardware back button acts only when no dialog is open, so an open dialog consumes
		// it.
		if (BackButtonController.BackButtonDown()) 
		{
			UI_Dialog topDlg = Core.I.App.dialogManager.GetTopDialog();
			if (topDlg == null) 
			{
				this.OnTerminalBackButtonClick();
			}
		}
	}

	public void OnTerminalBackButtonClick()
	{
		// Only the top screen maps back to a simulated Home button press; on the other screens it
		// just writes a log line.
		switch(currentUI) 
		{
			// ガチャトップ
			case UIKind.TopGacha: 
			AppUtil.EmulateButtonTweenPush(buttonHome);
			break;
			
			default:
			Debug.Log("ガチャトップ以外");
			break;
		}
	}
	#endregion
	#region Event Listener
	#region 画面遷移
	public void OnButtonHomeClick() 
	{
		{
			// The timer is disposed before leaving so it can't fire after the scene changes.
			VipTimerDispose();
			Core.Instance.ChangeScene("Home");
		}
	}
	#endregion
	#endregion
	#region 内部メソッド
	public void HideUI() 
	{
		objTopGacha.SetActive( false );
		objDrawGacha.SetActive( false );
		objGetGacha.SetActive( false );
	}

	/// <summary>
	/// TopGacha shows footer 1 and DrawGacha shows footer 2, while GetGacha leaves both footers as
	/// they are. currentUI records the screen so the back button can check it.
	/// </summary>
	public void ShowUI(UIKind kind) 
	{
		// まず全てを隠す
		HideUI();
		// 任意のUIを出す
		switch(kind) 
		{
			case UIKind.TopGacha: 
			objTopGacha.SetActive( true );
			AnimeGachaFooter1.gameObject.SetActive(true);
			AnimeGachaFooter2.gameObject.SetActive(false);
			break;
			
			case UIKind.DrawGacha: 
			objDrawGacha.SetActive( true );
			AnimeGachaFooter1.gameObject.SetActive(false);
			AnimeGachaFooter2.gameObject.SetActive(true);
			break;

			case UIKind.GetGacha: 
			objGetGacha.SetActive( true );
			break;
		}
		currentUI = kind;
	}

	private void Initialize() 
	{
		AnimeGachaFooter1.gameObject.SetActive(false);
		AnimeGachaFooter2.gameObject.SetActive(false);

		// アイテムテーブルの作成
		InitializeGachaTop();

		// When a draw is pending, InitializeGachaTop has already called DrawGacha, whose coroutine
		// picks the screen, so the top list is not shown here.
		if(unFinishedGacha == null) 
		{
			// 最初は召喚
			ShowUI(UIKind.TopGacha);
		}
	}

	/// <summary>
	/// Groups the ids of non-expired gacha items by gachaId, in master order. A gacha whose items
	/// have all expired gets no key at all.
	/// </summary>
	private void InitializeGachaItemList(DateTime currentDate) 
	{
		gachaItemList = new Dictionary<int, List<int>>();

		foreach(var gachaItem in Master.gachaItems) 
		{
			if(gachaItem.IsExpired(currentDate))
			{
				continue;
			}

			if(!gachaItemList.ContainsKey(gachaItem.gachaId)) 
			{
				gachaItemList[gachaItem.gachaId] = new List<int>();
			}

			gachaItemList[gachaItem.gachaId].Add(gachaItem.id);
		}
	}

	// ガチャトップ=召喚石選択画面へ
	private void InitializeGachaTop() 
	{
		Core.I.App.ShowHeader(true);
		
		// One timestamp is used for both the item filter and the gacha filter, so both lists
		// expire consistently.
		DateTime currentDate = DateTime.Now;

		InitializeGachaItemList(currentDate);

		// アイテムリストの作成
		// 既に作成されたアイテムを削除

		foreach(Transform child in gachaTopItemOriginal.transform.parent.transform) 
		{
			// The template stays in place and every earlier clone is destroyed before the list is
			// rebuilt.
			if(child.gameObject == gachaTopItemOriginal.gameObject) 
			{
				continue;
			}
			GameObject.Destroy(child.gameObject);
		}
		// idx becomes the count of valid gachas. For example, with 5 gachas of which 2 have
		// expired, idx is 3 and the clones receive positions 0, 1 and 2, each with a total of 3.
		int idx = 0;
		foreach(var g in Master.gachas) 
		{
			// ガチャの有効期限内なら有効なガチャとしてカウント
			if(!g.IsExpired(currentDate)) 
			{
				idx++;
			}
		}
		int i = 0;
		// The template is active only while it is being cloned, so the clones start active and the
		// template itself stays hidden.
		gachaTopItemOriginal.gameObject.SetActive(true);
		foreach(var item in Master.gachas.Select((g, index) => new {gacha=g, index=index})) 
		{
			Gacha g = item.gacha;
			if(g.IsExpired(currentDate)) 
			{
				continue;
			}
			var go = GameObjectExtensions.Instantiate(gachaTopItemOriginal.gameObject).GetComponent<UI_GachaTopItem>();

			// 表示順の業作成
			go.transform.SetParent(gachaTopItemOriginal.transform.parent, false);

			// 描画する情報のセットアップ
			go.Initialize(g, i, idx);

			i++;
		}
		gachaTopItemOriginal.gameObject.SetActive(false);

		// 未完了のガチャがあれば解除する
		if(unFinishedGacha != null) 
		{
			DrawGacha(unFinishedGacha);
		}
	}
	#endregion
	#region ボタンイベント
	// リスト表示
	public void OnButtonListClick(UI_GachaTopItem item) 
	{
		Debug.Log("リスト" + item.gachaId);
		var dlg = Core.I.App.OpenDialog(DialogGachaList);
		// Filling the list waits for the window's onStart instead of running immediately after
		// OpenDialog.
		dlg.GetComponent<UI_WindowCustomController>().onStart = ()=>
		{
			dlg.InitList(item.gachaId, gachaItemList);
		};
	}

	// ガチャボタンクリック
	public void OnButtonGachaClick(UI_GachaTopItem item) 
	{
		Debug.Log("ガチャを回す");
		// gachaId is used directly as an index into Master.gachas.
		var gacha = Master.gachas[item.gachaId];
		var dlg = Core.I.App.OpenDialog(DialogGachaConfirm);
		dlg.SetGacha(gacha);
		dlg.OnOk = () => 
		{
			// ガチャを回して召喚石を2つ決める
			Api.DrawGacha(item.gachaId, 2, (isSuccess, selections) => 
			{
				// On failure nothing changes on screen; Debug.Assert only reports it.
				Debug.Assert(isSuccess);

				// 召喚石選択画面へ
				if(isSuccess) 
				{
					DrawGacha(selections);	
				}
			});
		};
	}

	// 召喚石を選択
	public void DrawGacha(List<int> selections) 
	{
		Core.I.App.ShowHeader(false);

		// アイテムリストの作成
		// 既に作成されたアイテムを削除
		foreach(Transform child in gachaElectItemOriginal.transform.parent.transform) 
		{
			// Both templates, the normal one and the coin one, share a parent and survive the
			// cleanup.
			if(child.gameObject == gachaElectItemOriginal.gameObject || child.gameObject == gachaElectCoinItemOriginal.gameObject) 
			{
				continue;
			}
			GameObject.Destroy(child.gameObject);
		}	

		// コインボーナスの大元が決定した時に情報を表示する為
		List<string> bonusCoinToyNames = new List<string>();

		gachaElectItemOriginal.gameObject.SetActive(true);
		gachaElectCoinItemOriginal.gameObject.SetActive(true);
		for(int i = 0 ; i < selections.Count ; i++) 
		{

			// 召喚石のIDからガチャのシンクロしているアイテムのマスターIDを作り出す
			var gachaItem = Master.gachaItems[selections[i]];
			Debug.LogFormat("Gacha.DrawGacha selection:{0}, gachaItem.id:{1} gachaItem.itemId:{2} gachaItem.gachaId:{3}", 
				selections[i], 
				gachaItem.id,
				gachaItem.itemId,
				gachaItem.gachaId);

			Toy toy = Master.toys[gachaItem.itemId];
			
			// 同じ商品を持っているかどうかの判定
			var toyIndex = AppUtil.FindToyListIndex(toy.id);
			var toyNew = (toyIndex == -1);
			// toyMax holds when the owned count has reached the item maximum. For example, with a
			// maximum of 3 and 3 owned, the coin card is used and the toy's name is collected for
			// the coin message.
			var toyMax = (toyIndex >= 0) && (User.ToyList[toyIndex].num >= AppUtil.GetToyItemMax(toy));

			UI_GachaElectItem go;
			if(toyMax) 
			{
				go = GameObjectExtensions.Instantiate(gachaElectCoinItemOriginal.gameObject).GetComponent<UI_GachaElectItem>();				
			}
			else 
			{
				go = GameObjectExtensions.Instantiate(gachaElectItemOriginal.gameObject).GetComponent<UI_GachaElectItem>();
			}
			// 表示順の業作成
			go.transform.SetParent(gachaElectItemOriginal.transform.parent, false);

			// 描画する情報のセットアップ
			go.Initialize(i, toyNew, toyMax, toy, gachaItem);

			// ガチャ画面の下部画像
			int imageIndex = i;
			// The sprite loads asynchronously. imageIndex is copied per iteration so each callback
			// writes its own slot of the two-slot gachaImages array.
			ABCtrl.LoadToyDetail(toy.id, (sprite) => 
			{
				gachaImages[imageIndex].sprite = sprite;
			});

			// ボーナス取得アイテムの名前を取っておく
			if(toyMax) 
			{
				bonusCoinToyNames.Add(toy.name);
			}
		}
		gachaElectItemOriginal.gameObject.SetActive(false);
		gachaElectCoinItemOriginal.gameObject.SetActive(false);

		// 召喚石GETメッセージ
		if(bonusCoinToyNames.Count > 0) 
		{
			// With two or more coin toys only the first two names are formatted.
			if(bonusCoinToyNames.Count >= 2) 
			{
				textCoinToyName.text = string.Format(strFmtCoinToTwo, bonusCoinToyNames[0], bonusCoinToyNames[1]);
			}
			else 
			{	
				textCoinToyName.text = string.Format(strFmtCoinToOne, bonusCoinToyNames[0]);
			}
			objCoinMsg.SetActive(true);
		}
		else 
		{
			objCoinMsg.SetActive(false);
		}

		// ガチャ演出
		StartCoroutine(DrawGachaProc());
	}

	/// <summary>
	/// When animeDrawGacha1 is not assigned, the whole animation is skipped and the candidates are
	/// shown at once.
	/// </summary>
	public IEnumerator DrawGachaProc() 
	{
		HideUI();

		AnimeGachaFooter1.gameObject.SetActive(false);
		if(null != animeDrawGacha1)
		{
			
			animeDrawGacha1.gameObject.SetActive(true);
			// Random.Range with integers excludes its upper bound, so the first animation index is
			// 0, 1 or 2.
			animeDrawGacha1.AnimationPlay
			(
				(int)(UnityEngine.Random.Range((int)0, (int)3)),
				1,
				-1,
				0.0f,
				Script_SpriteStudio_Root.PlayStyle.NO_CHANGE
			);
			// Waiting one frame lets playback start before AnimationCheckPlay is polled.
			yield return null;

			//スキップアニメーションの表示化
			isSkip = false;
			buttonSkip.gameObject.SetActive(true);

			yield return new WaitWhile(()=>
			{
				return ((!isSkip)&&(animeDrawGacha1.AnimationCheckPlay()));
			});
			
			buttonSkip.gameObject.SetActive(false);
			
			animeDrawGacha1.gameObject.SetActive(false);
			animeDrawGacha2.gameObject.SetActive(true);
			animeDrawGacha2.AnimationPlay
			(
				(int)0,
				1,
				-1,
				0.0f,
				Script_SpriteStudio_Root.PlayStyle.NO_CHANGE
			);
			
			// Animation user-data keys drive the effects: "item" runs the white flash that reveals
			// the result images, and "fade" closes the screen to white.
			animeDrawGacha2.FunctionUserData = 
				(script_root, mat_parts, parts_id, anime_id, key_id, key_data, data_decode, way_back)=>
			{
				if(data_decode.IsText) 
				{
					switch(data_decode.Text)
					{
						case "item":
						StartCoroutine(DrawGachaFadeProc());
						break;
						
						case "fade":
						Debug.Log("test");
						StartCoroutine(Core.I.Transition.transitionClose(0.5f,Color.white));
						break;
					}
				}
			};
			yield return null;
			//スキップアニメーションの表示化
			buttonSkip.gameObject.SetActive(true);
			yield return new WaitWhile(()=>
			{
				return ((!isSkip)&&(animeDrawGacha2.AnimationCheckPlay()));
			});

			//スキップアニメーションの非表示化
			buttonSkip.gameObject.SetActive(false);	
			// After the wait the animation is stopped and hidden, and the result images are hidden
			// again. The transition is then reopened onto the candidate screen; it may have been
			// closed by the "fade" key.
			animeDrawGacha2.AnimationStop();
			animeDrawGacha2.gameObject.SetActive(false);
			
			gachaImagesRoot.SetActive(false);
			ShowUI(UIKind.DrawGacha);

			yield return StartCoroutine(Core.I.Transition.transitionOpen(0.5f));
		}
		else
		{
			// 演出の後ガチャ結果を表示する
			ShowUI(UIKind.DrawGacha);
		}
	}

	// ゲットしたショット
	public IEnumerator DrawGachaFadeProc() 
	{
		// The screen closes to white over 0.3 s, the images appear, they hold for 1.6 s, and the
		// screen reopens over 0.7 s, about 2.6 s in total.
		yield return StartCoroutine(Core.I.Transition.transitionClose(0.3f, Color.white));
		gachaImagesRoot.SetActive(true);
		yield return new WaitForSeconds(1.6f);
		yield return StartCoroutine(Core.I.Transition.transitionOpen(0.7f, Color.white));
	}

	public void OnButtonSkipClick()
	{
		StartCoroutine(HideSkipButton());
	}

	public IEnumerator HideSkipButton()
	{
		// The skip takes effect one second after the click. Clicks made during that second start
		// extra coroutines, each of which sets the same flag.
		if (isSkip == false)
		{
			yield return new WaitForSeconds(1);
			buttonSkip.gameObject.SetActive(false);
			isSkip = true;
		}
	}

	// ガチャ選択ボタンクリック
	public void OnButtonSelectClick(UI_GachaElectItem item) 
	{
		Debug.Log("ガチャを選択");
		var dlg = Core.I.App.OpenDialog(DialogGachaSelectConfirm);
		dlg.Name = item.GachaItem.NameToy;
		dlg.GachaItem = item.GachaItem;
		dlg.OnOk = () => {
			GetGacha(item);
		};
	}
	
	// ガチャを終了する
	public void GetGacha(UI_GachaElectItem item) 
	{
		// The master item is looked up from the card's gachaItemId, and the card's Coin value is
		// sent along with it.
		GachaItem gacha = Master.gachaItems[item.GachaItem.gachaItemId];
		Api.FinishGacha(gacha.id, item.Coin, (isSuccess) => 
		{
			// ガチャ券の再計算をして、センター進行ワークの解除
			Debug.Assert(isSuccess);

			if (isSuccess)
			{
				// On success the ticket count is refreshed and the pending draw is cleared, so
				// later visits no longer resume it.
				gachaTicketText.text = string.Empty + User.GachaTicket;
				unFinishedGacha = null;
				StartCoroutine(GetGachaProc(item));
			}
		});
	}

	// 排出していたガチャ
	static public List<int> unFinishedGacha;

	/// <summary>
	/// Runs entirely in its first step. The candidate screen stays behind the completion dialog,
	/// and OK rebuilds the top list with the current time before showing it.
	/// </summary>
	public IEnumerator GetGachaProc(UI_GachaElectItem item) 
	{
		HideUI();
		ShowUI(UIKind.DrawGacha);

		// 召喚石とコインを獲得しました
		var dlg = Core.I.App.OpenDialog(DialogGachaComplete);
		dlg.GachaItem = item.GachaItem;
		dlg.Name = item.GachaItem.NameToy;
		dlg.Coin = item.Coin;
		dlg.OnOk = () => {
			// 召喚石画面を開く
			InitializeGachaTop();
			ShowUI(UIKind.TopGacha);
		};
		yield break;
	}
	#endregion 
	public enum UIKind 
	{
		None,
		TopGacha,
		DrawGacha,
		GetGacha
	}
}
