/*
 * Runs a coin-paid roulette of 40 cells. Init builds or restores a round from the user's saved
 * roulette status. Each chance purchase turns one more losing cell into a winning one and raises
 * the spin cost. A flick or SpinRoulette deducts coins, asks the server to start and tweens the
 * wheel. When the tween ends, OnSpinComplete waits for the server's success flag in isFinished,
 * reads the cell under the indicator with a 2D raycast, reports the result and shows the win
 * dialog or the lose overlay. Winning-cell choices and the spin angle are saved, so an unfinished
 * round resumes with the same outcome.
 */
using App;
using App.UI;
using App.System;
using DG.Tweening;
using Cymemex.Framework;
using Cymemex.Library;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ルーレット制御
/// </summary>
public class RouletteController : MonoBehaviour
{
	[SerializeField]
	private UI_DialogRouletteWin dialogRouletteWin;
	[SerializeField]
	private UI_DialogRouletteCoinLack dialogLackCoin;
	[SerializeField]
	private UI_DialogGachaTicketLack dialogCantSpin;
	
	[SerializeField]
	private RectTransform roulette;
	[SerializeField]
	private RectTransform dragArea;
    [SerializeField]
    private RectTransform indicator;

	[SerializeField]
	private RectTransform winObject;

	[SerializeField]
	private Button homeButton;
	[SerializeField]
	private Button chanceIncreaseButton;
	[SerializeField]
	private Button chanceIncreaseButtonOff;
	[SerializeField]
	private Button chanceResetButton;
	[SerializeField]
	private Button returnButton;

	[SerializeField]
	private Text userCoinText;
	[SerializeField]
	private Text chanceCostText;
	[SerializeField]
	private Text totalSpinCost;

	[SerializeField]
	private GameObject roulettePiece;
	/// <summary>
	/// Filled once by OnDrawCircle; Init checks slot 0 to tell whether the wheel still needs
	/// building.
	/// </summary>
	private RoulettePiece[] roulettePieces = new RoulettePiece[40];

	[SerializeField]
	private GameObject guidance;

	[SerializeField]
	private GameObject loseOverlay;

    private const int spinCost = 500;   // ルーレット1回のコスト
    private const int maxCells = 40;     // セルの数
    private bool canSpin;
	private int totalCost;
	private int chanceIncrease;           // チャンスを増やした数
	private bool canChanceIncrease;
	private float rotation;
	private ReactiveProperty<bool> isFinished = new ReactiveProperty<bool>(false);
    
    private int chanceIncreaseCost = 100; // コインでチャンスを増やすコスト
    /// <summary>
    /// Positions of pieces that are still losing; the saved winning-cell indexes refer to positions
    /// in this shrinking list, not to piece numbers.
    /// </summary>
    private List<int> failRouletteCells;
    private UniRx.Diagnostics.Logger logger = new UniRx.Diagnostics.Logger("RouletteController");

	private AppMain App { get { return Core.I.App; } }
	private User User { get { return Core.I.App.user; } }

	private void Awake()
	{
		UpdateCoinLabel();
	}

	private void Start()
	{
        DOTween.Init();

        // ドラッグ操作
        dragArea.GetComponent<ObservableEventTrigger>().OnEndDragAsObservable().Subscribe(eventData => {
            Vector2 vec = eventData.delta;
            // A drag whose last-frame delta exceeds 1.3 units on either axis counts as a flick and
            // spins; slower releases are ignored.
            if (vec.x < -1.3 || vec.x > 1.3 || vec.y > 1.3 || vec.y < -1.3) {
                SpinRoulette();
            }
        });

		Init();
    }

	public void Init()
	{
		totalCost = spinCost;
        // A fresh property starts the round unfinished, so a spin-complete subscription made later
        // waits for the new server reply.
        isFinished = new ReactiveProperty<bool>(false);

        chanceIncrease = 0;
        canChanceIncrease = true;
        ShowGuidance(true);

        winObject.gameObject.SetActive(false);

        chanceCostText.text = string.Format("{0} コインで", chanceIncreaseCost);

        // 番号
        failRouletteCells = new List<int>();
        for (int i = 0; i < maxCells; i++) {
            // Every piece starts out losing; AddWinningCell removes entries as cells win.
            failRouletteCells.Add(i);
        }

		//ルーレット更新
		if (roulettePieces[0] == null) {
			OnDrawCircle();
		}

		// 回転
		roulette.rotation = Quaternion.Euler(0, 0, 0);
		foreach(var r in roulettePieces) {
			if (r != null) {
				// -1 keeps each piece's number and only switches it back to the losing sprite.
				r.Init(-1, false);
			}
		}

        // 完走してない時は時は前回の続き
        if (User.rouletteStatus.status == 1) {
			// Status 1 marks an unfinished round: replaying the saved positions in their original
			// order removes the same entries from failRouletteCells, so the same pieces win again,
			// and the saved angle is reused.
			foreach (int cell in User.rouletteStatus.winningCells) {
				AddWinningCell(cell);
			}
			rotation = User.rouletteStatus.rotation;
        }
        else {
			AddWinningCell();
			// A new round gets one random winning cell and a spin of -2000 to -2400 degrees, about
			// 5.6 to 6.7 clockwise turns, added to the wheel reset to zero above.
			rotation = -100*UnityEngine.Random.Range(20.0f, 24.0f);
			User.rouletteStatus.rotation = rotation;
		}
		// セーブデータを初期化
		User.rouletteStatus.status = 1;

        canSpin = true;
		SetButtonsInteractable(true);
		chanceIncreaseButton.gameObject.SetActive(true);
		chanceIncreaseButtonOff.gameObject.SetActive(false);

        UpdateCoinLabel();
        UpdateTotalCost();

		// Persists the status flag, winning cells and angle before any spin happens.
		User.Save();
	}

	public bool RetryInit()
	{
		// Only the UI flags are reset; the winning cells, cost and rotation from the last round
		// stay, so the next spin uses the same layout and adds the same angle again.
		canChanceIncrease = true;
		ShowGuidance(true);
		winObject.gameObject.SetActive(false);
		canSpin = true;
		SetButtonsInteractable(true);
		return true;
	}

    // ルーレット回転
    public void SpinRoulette()
    {
        // ルーレット開始
        if (canSpin) {
			logger.Log("Cost " + totalCost);
			// The spin is refused silently when coins cannot cover the current total cost.
			if (User.Coin < totalCost) {
				return;
			}
			// Coins are deducted locally at once, before the server reply. On success the reply sets
			// isFinished, which OnSpinComplete waits on; on failure the coins are returned and the round reset.
			Core.I.App.api.AddCoin(-totalCost);
            UpdateCoinLabel();
            App.api.RouletteStart(totalCost, (complete) => {
                if (complete) {
                    isFinished.Value = true;
                }
                else {
                    isFinished.Value = false;
                    Core.I.App.api.AddCoin(totalCost);
                    // Kills the wheel tween without completing it, so OnSpinComplete is not
                    // reached for this failed spin, before Init zeroes the rotation.
                    roulette.DOKill();
                    Init();
                }
                UpdateCoinLabel();
            });

            // Set right after the request, so further flicks cannot start a second spin or buy
            // chances mid-spin.
            canSpin = false;
            canChanceIncrease = false;
			ShowGuidance(false);
			SetButtonsInteractable(false);

            // LocalAxisAdd turns the wheel by rotation degrees from its current angle over 5
            // seconds, eased by ExpoOutFixed.
            roulette.DORotate(new Vector3(0, 0, rotation), 5, RotateMode.LocalAxisAdd)
                .SetEase(ExpoOutFixed)
                .OnComplete(OnSpinComplete)
                .Play();
        }
	}

    public void OnSpinComplete()
    {
        // ReactiveProperty hands its current value to new subscribers, so if the server has
        // already answered, the prize check runs at once; otherwise it runs when isFinished
        // becomes true.
        isFinished
			.Where(x => x == true)
            .Subscribe(_ => {
                bool isWin = CheckPrize();
				// The outcome is reported as 1 or 0; the saved status is reset only when the
				// report succeeds, but the win or lose presentation runs either way.
				Core.I.App.api.RouletteFinish(isWin ? 1 : 0, (complete) => {
					if (complete) {
						User.rouletteStatus.Reset();
					}
					if (isWin) {
						ShowWinObject();
					} else {
						StartCoroutine(LoseSceneDelay());
					}
				});
			});
	}

    public float ExpoOutFixed(float time, float duration, float overshootOrAmplitude, float period)
    {
        // Exponential ease-out: 0 at time 0, about 0.969 at half the duration and 1 - 1/1024 at
        // time equal to duration.
        return -1f * (float)System.Math.Pow(2, -10f * time / duration) + 1f;
    }

	// チャンス増やすボタン
	public void OnChanceIncreaseButton()
	{
        if (canChanceIncrease) {
			if(chanceIncrease < maxCells) {
				// The next purchase costs 100 coins times the winning cells already owned: with 1
				// cell it costs 100, with 2 it costs 200, matching the rise in totalCost from
				// UpdateTotalCost.
				int cost = chanceIncrease*chanceIncreaseCost;
				logger.LogFormat("Coin {0} totalCost {1} cost {2} spinCost {3}", User.Coin, totalCost, cost, spinCost);

				// No coins are taken here; a cell is added only if coins cover the current total
				// spin cost plus this purchase, and the raised totalCost is paid at the spin. Both
				// other branches open the coin-shortage dialog.
				if (User.Coin - totalCost >= cost) {
					AddWinningCell();
				}
				else if (User.Coin - spinCost - cost < cost) {
					logger.Log("Cant spin if buys another cell");
					Core.I.App.OpenDialog(dialogLackCoin);
				}
				else {
					logger.Log("Not enough coins");
                    Core.I.App.OpenDialog(dialogLackCoin);
				}
			}
			else {
				logger.Log("Already maxed");
			}

		}
        
        // At 40 winning cells the active button is swapped for the off button.
        if (chanceIncrease == maxCells) {
			chanceIncreaseButton.gameObject.SetActive(false);
			chanceIncreaseButtonOff.gameObject.SetActive(true);
        }
    }

    // あたりマス追加
	private void AddWinningCell(int index = -1)
	{
		int n;
		// A non-negative index replays a saved choice and is not recorded again; otherwise a
		// random position is drawn and appended to the saved list.
		if (index >= 0) {
			n = index;
		}
		else { 
			n = UnityEngine.Random.Range(0, failRouletteCells.Count);
			User.rouletteStatus.winningCells.Add(n);
		}
		// n is a position in failRouletteCells: from [0..39], n=5 makes piece 5 win and leaves
		// [0..4,6..39], so a later n=5 picks piece 6.
		roulettePieces[failRouletteCells[n]].Init(-1, true);
        failRouletteCells.RemoveAt(n);

        // chanceIncrease counts all winning cells, including the first one that every round gets.
        chanceIncrease++;
        UpdateTotalCost();
        UpdateChanceIncreaseCostLabel();
    }

    private void ShowGuidance(bool b)
    {
        guidance.SetActive(b);
    }

	// コインラベルの表示を更新
	private void UpdateCoinLabel(int cost = 0)
	{
        userCoinText.text = User.Coin.ToString();
    }

    private void UpdateChanceIncreaseCostLabel()
    {
        int cost = chanceIncrease * chanceIncreaseCost;
        chanceCostText.text = string.Format("{0} コインで", cost);
    }

    private void UpdateTotalCost()
    {
        // Triangular cost of 500 plus 100 times (c-1)c/2 for c winning cells: 1 cell costs 500, 2
        // cost 600, 3 cost 800, 4 cost 1100.
        totalCost = ((chanceIncrease - 1) * chanceIncrease / 2 * 100) + spinCost;
        totalSpinCost.text = "-" + totalCost;
    }

    // 合計コスト
    private int CalcTotalCost()
    {
        // Same formula as UpdateTotalCost, without touching totalCost or the label.
        int cost = ((chanceIncrease - 1) * chanceIncrease / 2 * 100) + spinCost;
        return cost;
    }
    
    // 当選チェック
    public bool CheckPrize()
    {
        // A zero direction makes the raycast a point test at the indicator's position, hitting
        // whichever piece collider lies under it; nothing under it counts as a loss.
        var hit_info = Physics2D.Raycast(indicator.gameObject.transform.position, Vector2.zero, Mathf.Infinity);
        if (hit_info.collider) {
            var myTransform = hit_info.collider.gameObject.transform;
            var piece = myTransform.transform.gameObject.GetComponent<RoulettePiece>();
            return piece.IsWin();
        }
        return false;
    }

	// 演出のタイミング調整
	IEnumerator LoseSceneDelay()
	{
		// The overlay appears 0.75 seconds after the result and then plays its tween.
		yield return new WaitForSeconds(0.75f);
		loseOverlay.SetActive(true);
		loseOverlay.GetComponentInChildren<DoTweenControllerEx>().Play();
	}

    // 当選メッセージ
    public void ShowWinObject()
    {
        // Grows from zero to full size over 0.6 seconds with a bounce, then OnWaitTest opens the
        // win dialog.
        winObject.localScale = new Vector3(0, 0, 0);
        winObject.gameObject.SetActive(true);
        winObject.DOScale(new Vector3(1, 1, 1), 0.6f)
            .SetEase(Ease.OutBounce)
            .OnComplete(OnWaitTest)
            .Play();
    }
    
    // ダイアログ表示までの待ち時間
    public void OnWaitTest()
    {
        StartCoroutine(OnWinAnimationComplete());
    }

	public IEnumerator OnWinAnimationComplete()
	{
		// The dialog opens at the end of the frame after the scale tween; its retry button starts
		// a whole new round through Init, and AddTo ties the subscription to this component's
		// lifetime.
		yield return new WaitForEndOfFrame();
		var dlg = Core.I.App.OpenDialog(dialogRouletteWin);
		dlg.OnRetryButtonObsv()
			.Subscribe(_s => {
				Init();
			})
			.AddTo(this);
	}

	// チャンスリセットデバッグ用
	public void OnChanceResetButton()
	{
		User.rouletteStatus.Reset();
		Init();
	}

	public void OnReturnButton()
	{
		Core.Instance.ChangeScene("Minigames");
	}

	public void OnHomeButton()
	{
		Core.Instance.ChangeScene("Home");
	}

    public void OnRetryButton()
    {
        loseOverlay.SetActive(false);
        RetryInit();
    }
	//ルーレット描画
	public void OnDrawCircle()
	{
		int pieceCount = maxCells;
		int radius = 220; 

		List<Vector2> vec = new List<Vector2>();
		for (int i = 0; i < pieceCount; i++) {
			// 360 / 40 is 9, so the 40 rim points lie 9 degrees apart at radius 220, starting at
			// 180 degrees.
			var angle = i * (360 / pieceCount) + 180;			
			Vector2 pieceVector;
			pieceVector.x = radius * Mathf.Cos(angle * Mathf.Deg2Rad);
			pieceVector.y = radius * Mathf.Sin(angle * Mathf.Deg2Rad);
			vec.Add(pieceVector);
		}

		for (int i = 0; i < pieceCount; ++i) {
			var piecePlacement = new GameObject("Piece");
			piecePlacement.layer = LayerMask.NameToLayer("UI");
			piecePlacement.AddComponent<RectTransform>();
			piecePlacement.transform.SetParent(roulette.transform, false);

			// 見た目
            var piece = Instantiate<GameObject>(roulettePiece);
			piece.transform.SetParent(piecePlacement.transform, false);
			var pieceObject = piece.GetComponent<RoulettePiece>();
			pieceObject.Init(i, false);
			//当たり判定
			var r2d = piece.gameObject.AddComponent<Rigidbody2D>();
			// A kinematic Rigidbody2D lets the collider follow the wheel's rotation without
			// physics forces acting on it.
			r2d.isKinematic = true;
			var collider2d = piece.gameObject.AddComponent<PolygonCollider2D>();
			var pieceVecList = new List<Vector2>();
			// Every piece gets the same triangle, from the centre to the rim points at 180 and 189
			// degrees; the placement rotation below moves piece i to span 180+9i to 189+9i
			// degrees.
			pieceVecList.Add(new Vector2(0f, 0f));
			pieceVecList.Add(vec[0]);
			pieceVecList.Add(vec[1]);
			collider2d.SetPath(collider2d.pathCount - 1, pieceVecList.ToArray());
			//タイル回転
			var angle = i * (360 / pieceCount);
			piecePlacement.GetComponent<RectTransform>().AddEulerAngleZ(angle);

			// Index i matches the number given to the piece and the values held in
			// failRouletteCells.
			roulettePieces[i] = pieceObject;
		}
	}

    public void SetButtonsInteractable(bool v)
	{
		homeButton.interactable = v;
		returnButton.interactable = v;
		chanceIncreaseButton.interactable = v;
		chanceResetButton.interactable = v;
	}

	// デバッグ用(強制終了)
	public void TestButton()
	{
		isFinished.Value = true;
	}

	private void Update()
	{
		// The device back button acts like the return button, but only when no dialog is open.
		if (BackButtonController.BackButtonDown()) {
			var dialog = Core.I.App.dialogManager.GetTopDialog();
			if (dialog == null) {
				OnTerminalBackButtonClick();
			}
		}
	}

	public void OnTerminalBackButtonClick()
	{
		AppUtil.EmulateButtonTweenPush(returnButton);
	}
}
