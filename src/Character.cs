/*
 * Drives one room character: it owns a CharacterState for the play area at playAreaIndex and polls
 * it in Update. HandleState turns each change into a status icon variant and the stroke
 * controller's enabled flag. Clicks raise ClickedEvent only while the character is playing and no
 * strokes are counted. OnStroke spawns an effect for stroke counts 1 to 4 and raises StrokedEvent
 * at 5. Animation calls reset control and schedule a delayed UpdateCollider, which sets the hit
 * circle and places the icon.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using App.UI;
using App.SpriteStudioUtil;
using App.Entity;
using Cymemex.Framework;
using UniRx;
using UniRx.Diagnostics;

public class Character : MonoBehaviour, UnityEngine.EventSystems.IPointerClickHandler
{
	/// <summary>
	/// 関連する遊び場のインデックス(=キャラインデックス)
	/// </summary>
	[Tooltip("関連する遊び場のインデックス(=キャラインデックス)")]
	public int playAreaIndex;
	/// <summary>
	/// お部屋拡張時の座標に移動する際のレベル
	/// </summary>
	[Tooltip("お部屋拡張時の座標に移動する際のレベル")]
	public int ExLevel = 0;
	/// <summary>
	/// お部屋拡張時の初期座標
	/// </summary>
	[Tooltip("お部屋拡張時の初期座標")]
	public Transform ExPotision;
	/// <summary>
	/// おもちゃを配置するときの初期座標
	/// </summary>
	[Tooltip("おもちゃを配置するときの初期座標")]
	public Transform ExPutToyPosition;
	/// <summary>
	/// 撫でた時のエフェクト(Control)
	/// </summary>
	[Tooltip("撫でた時のエフェクト(Control)")]
	public Script_SpriteStudio_ControlPrefab StrokeEffectControlPrefab;
	/// <summary>
	/// 状態アイコン
	/// </summary>
	[Tooltip("状態アイコン")]
	public Script_SpriteStudio_Root StateIconPrefab;
	/// <summary>
	/// クリックされた時
	/// </summary>
	[Tooltip("クリックされた時")]
	public Button.ButtonClickedEvent ClickedEvent;
	/// <summary>
	/// 状態アイコン
	/// </summary>
	[Tooltip("状態アイコン")]
	public Button.ButtonClickedEvent StrokedEvent;

	[SerializeField, Space(10), Header("Private Reference")]
	AnimationCharacter animeChara;
	[SerializeField]
	StrokeController strokeController;

	public StrokeController StrokeController { get { return this.strokeController; } }
	public Script_SpriteStudio_ManagerDraw drawManager { get; set; }
	public CharacterState state { get; private set; }
	public bool IsPlaying { get; private set; }
	public AnimationCharacter AnimeChara { get { return animeChara; } }
	Script_SpriteStudio_Root stateIcon { get; set; }
	public float hitRadius { get; private set; }
	Vector3 centerPos;
	public Vector2 Center { get { return this.transform.position + this.centerPos; } }
	private Vector3 DefaultPosition { get; set; }

	bool _enableControl;
	public bool enableControl {
		get
		{
			return _enableControl;
		}
		set
		{
			// Outside the listed app states, control is forced off whatever value is assigned.
			if(Core.I.App.appState != AppMain.AppState.Normal &&
			   Core.I.App.appState != AppMain.AppState.PutPresentFromStock &&
			   Core.I.App.appState != AppMain.AppState.PutPresentFromShop &&
			   Core.I.App.appState != AppMain.AppState.PutPresentFromPresent &&
			   Core.I.App.appState != AppMain.AppState.PutPuzzlePresentFromStock &&
			   Core.I.App.appState != AppMain.AppState.PutInteriorFromShop &&
			   Core.I.App.appState != AppMain.AppState.PutInteriorFromStock &&
			   Core.I.App.appState != AppMain.AppState.RoomLevelupAndPutPresentFromPresent)
			{
				value = false;
			}
			Debug.Log("enc : " + value + " : " + this.gameObject.name);
			_enableControl = value;

			if (strokeController != null)
			{
				strokeController.enabled = value;
			}
			// This needs stateIcon to exist, so Awake creates the icon before its first assignment
			// here.
			stateIcon.transform.parent.gameObject.SetActive(_enableControl);
		}
	}

	public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
	{
		Debug.Log("Character:OnPointerClick " + base.name);
		// While visiting, HandleState returns before setting IsPlaying, so it stays false and
		// clicks are ignored.
		if (IsPlaying == false || enableControl == false)
		{
			return;
		}
		// A click that arrives while strokes are being counted is treated as part of the stroke.
		if (this.strokeController.strokeCount == 0) {
			if (this.state.State == AppMain.PlayAreaState.None || this.state.State == AppMain.PlayAreaState.BeforePlay) {
				return;
			}
			this.ClickedEvent.Invoke();
		}
	}

	public void OnStroke() {
		if(stateIcon.gameObject.activeSelf == false || enableControl == false)
		{
			return;
		}
		// 撫でられる状態でない場合は何もしない
		if (state.IsStrokable() == false) {
			return;
		}

		// Counts above 5 do nothing.
		if (this.strokeController.strokeCount < 5 ) {
			Debug.Log("撫でる！！");
			Core.I.App.PlaySe(AppMain.Se.Stroke);
			// The camera-to-character distance becomes the z of the screen point, so the pointer
			// is unprojected to the character's depth.
			Vector3 camPos = Vector3.Distance(this.transform.position, drawManager.CameraTarget.transform.position) * Vector3.forward;
			Vector3 worldPos = Camera.main.ScreenToWorldPoint(new Vector3(this.strokeController.eventData.position.x, this.strokeController.eventData.position.y, 0) + camPos);
			Script_SpriteStudio_ControlPrefab effect = Instantiate(this.StrokeEffectControlPrefab);
			effect.InstanceManagerDraw = drawManager;
			effect.transform.SetParent(this.transform.parent, false);
			effect.transform.position = worldPos;
			// Replaces the z taken from worldPos with a fixed depth relative to the shared parent.
			effect.transform.SetLocalPositionZ(-1000.0f);
			effect.gameObject.AddComponent<SSOneShot>();
		} else if(this.strokeController.strokeCount == 5) {
			//強制的に撫でる処理を終わらせる
			this.StrokedEvent.Invoke();
		}
	}

	void Awake(){
		Debug.Log("Character:Awake " + base.name);
		int roomLevel;
		if (Core.I.App.userTemporary.isVisiting) {
			roomLevel = Core.I.App.userTemporary.visitingData.RoomLevel;
		} else {
			roomLevel = Core.I.App.user.RoomLevel;
		}
		//初期座標か拡張時の座標か
		if (roomLevel >= this.ExLevel) {
			DefaultPosition = this.ExPotision.localPosition;
		} else {
			DefaultPosition = this.transform.localPosition;
		}

		Transform iconTransform = this.gameObject.AddNewGameObject("Icon").transform;
		stateIcon = Instantiate(StateIconPrefab);
		stateIcon.transform.SetParent(iconTransform, false);
		stateIcon.gameObject.SetActive(false);

		enableControl = true;
	}

	void Start(){
		stateIcon.InstanceManagerDraw = drawManager;
		// The first state is handled by hand before the callback is attached, because the
		// constructor's own update is never reported.
		state = new CharacterState(Core.I.App.user.room.playArea[playAreaIndex], playAreaIndex);
		HandleState(AppMain.PlayAreaState.None, state.State);
		state.OnChangeState = HandleState;

		// With no animation yet, PlayWaitAnimation schedules the collider update itself.
		if (AnimeChara.currentAnimation == null) {
			PlayWaitAnimation ();
		} else {
			this.Invoke (1, () => {
				this.UpdateCollider ();
			});

		}

		// The guard is local to this instance, so the intervals are halved at most once here,
		// whether the VIP stream, the stored flag or both trigger it.
		bool alreadySetHalf = false;
		Action setHalf = () => {
			if (!alreadySetHalf)
			{
				state.SetHalfTime();
				alreadySetHalf = true;
				// Stored on the play area, so a later Start halves the intervals even before the
				// VIP stream reports true.
				SingletonMonoBehaviour<Core>.I.App.user.room.playArea [playAreaIndex].previoursHasVip = true;
			}
		};

		SingletonMonoBehaviour<Core>.I.App.iAPController.hasVip
			.Subscribe (flag => {
				if (flag)
				{
					setHalf();
				}
			})
			.AddTo (this);

		if (SingletonMonoBehaviour<Core>.I.App.user.room.playArea [playAreaIndex].previoursHasVip) {
			setHalf();
		}
	}

	void Update ()
	{
		// Zは基本的にyの値を使用
		transform.SetLocalPositionZ (transform.localPosition.y);
		state.UpdateState ();
	}

	void UpdateCollider() {
		Debug.Log("Character:UpdateCollider " + base.name);
		CapsuleCollider[] colliders = this.AnimeChara.currentAnimation.GetComponentsInChildren<CapsuleCollider> ();
		if (colliders != null) {
			// Child capsules from the current animation take over from the root collider. Each
			// becomes a kinematic trigger on the SSObj layer, and each must carry a Rigidbody.
			if (colliders.Length > 0) {
				this.GetComponent<CapsuleCollider> ().enabled = false;
				foreach (CapsuleCollider collider in colliders) {
					collider.gameObject.layer = LayerMask.NameToLayer ("SSObj");
					collider.isTrigger = true;
					collider.GetComponent<Rigidbody> ().isKinematic = true;
				}
				CapsuleCollider col = colliders [0];
				// The first child capsule defines the hit circle; its center is kept as a
				// world-space offset from this transform.
				this.centerPos = col.transform.position - this.transform.position;
				this.hitRadius = col.radius;
				// Places the icon at 45 degrees just outside the circle. With radius 50 and the
				// child at local (0, 0), x and y are both 0.707 × 60 + 10 ≈ 52.4.
				float x = Mathf.Cos (45f * Mathf.Deg2Rad) * (col.radius + 10) + 10 + col.transform.localPosition.x;
				float y = Mathf.Sin (45f * Mathf.Deg2Rad) * (col.radius + 10) + 10 + col.transform.localPosition.y;
				stateIcon.transform.parent.localPosition = new Vector3 (x, y, -20);
			} else {
				CapsuleCollider col = GetComponent<CapsuleCollider> ();
				col.enabled = true;
				// Without child capsules, the root collider's local center and radius define the
				// hit circle.
				this.centerPos = col.center;
				this.hitRadius = col.radius;
				float x = Mathf.Cos (45f * Mathf.Deg2Rad) * col.radius + 10 + col.center.x;
				float y = Mathf.Sin (45f * Mathf.Deg2Rad) * col.radius + 10 + (col.center.y);
				stateIcon.transform.parent.localPosition = new Vector3 (x, y, -20);
			}
		} else {
			CapsuleCollider col = GetComponent<CapsuleCollider> ();
			col.enabled = true;
			this.centerPos = col.center;
			this.hitRadius = col.radius;
			float x = Mathf.Cos (45f * Mathf.Deg2Rad) * col.radius + 10 + col.center.x;
			float y = Mathf.Sin (45f * Mathf.Deg2Rad) * col.radius + 10 + (col.center.y);
			stateIcon.transform.parent.localPosition = new Vector3 (x, y, -20);
		}
	}

	void HandleState(AppMain.PlayAreaState prevState, AppMain.PlayAreaState newState) {
		if (Core.I.App.userTemporary.isVisiting) {
			return;
		}

		Debug.Log("HandleState :" + prevState + " / " + newState + " : " + this.gameObject.name);
		// StrokeWait is not listed here, so it falls into the last branch and hides the icon.
		if (newState == AppMain.PlayAreaState.Stroke ||
			newState == AppMain.PlayAreaState.StrokeTimeUpSnacked) {
			Debug.Log("PlayAreaState変更 撫でられる :" + this.gameObject.name);
			ShowHeartIcon();
			strokeController.enabled = true;
		} else if (newState == AppMain.PlayAreaState.Present ||
			newState == AppMain.PlayAreaState.PresentTimeUpSnacked) {
			Debug.Log("PlayAreaState変更 プレゼント :" + this.gameObject.name);
			ShowPresentIcon();
		} else if (newState == AppMain.PlayAreaState.StrokeTimeUp) {
			Debug.Log("PlayAreaState変更 撫でられるがタイムアップ :" + this.gameObject.name);
			ShowSnackIcon();
			strokeController.enabled = true;
			AppUtil.TimeUpToy (playAreaIndex);// タイムアップにつられてドキドキマックス中おやつが表示
		} else if (newState == AppMain.PlayAreaState.PresentTimeUp) {
			Debug.Log("PlayAreaState変更 プレゼントだがタイムアップ :" + this.gameObject.name);
			ShowPresentSnackIcon();
			AppUtil.TimeUpToy (playAreaIndex);// タイムアップにつられてドキドキマックス中おやつが表示
		} else {
			if (newState == AppMain.PlayAreaState.None) {
				Debug.Log("PlayAreaState変更 何もなし :" + this.gameObject.name);
			} else if (newState == AppMain.PlayAreaState.BeforePlay) {
				Debug.Log("PlayAreaState変更 遊ぶ前 :" + this.gameObject.name);
			}
			// ShowStateIcon also disables the stroke controller, so None, BeforePlay and
			// StrokeWait cannot be stroked.
			ShowStateIcon(false);
		}
		// Every state except None counts as playing.
		IsPlaying = newState != AppMain.PlayAreaState.None;
	}

	public void PlayToyAnimation(Script_SpriteStudio_Root ssRootPrefab)
	{
		Debug.Log("Character:PlayToyAnimation " + base.name);
		this.AnimeChara.PlayToyAnimation(ssRootPrefab);
		// Control follows IsPlaying, though the setter may still force it off.
		this.enableControl = this.IsPlaying;
		Rigidbody[] rigidbodies = this.AnimeChara.currentAnimation.GetComponentsInChildren<Rigidbody> ();
		foreach (Rigidbody rb in rigidbodies) {
			rb.isKinematic = true;
		}
		this.Invoke(1, () => { UpdateCollider(); });
	}

	public void PlayWaitAnimation()
	{
		Debug.Log("Character:PlayWaitAnimation " + base.name);
		this.transform.localPosition = DefaultPosition;
		this.AnimeChara.PlayWaitAnimation();
		this.enableControl = false;

		// The collider update here is delayed by 2, where a toy animation uses 1.
		this.Invoke(2, () => { UpdateCollider(); });
	}

	public IEnumerator PlayWalkAnimation(Vector3 toWorldPosition, float frame = 10f, bool autoPlayWaitAnime = true)
	{
		Debug.Log("PlayWalkAnimation : " + this.gameObject.name);
		this.transform.localPosition = DefaultPosition;
		// Control stays off after walking until another call turns it back on.
		this.enableControl = false;

		yield return this.AnimeChara.PlayWalkAnimation(toWorldPosition, frame, autoPlayWaitAnime);
	}

	public void ShowStateIcon(bool isShow){
		Debug.Log("ShowStateIcon:" + isShow + " : " + this.playAreaIndex);
		this.stateIcon.gameObject.SetActive (isShow);
		if (this.strokeController != null) {
			this.strokeController.enabled = false;
		}
	}

	public void ShowHeartIcon(){
		Debug.Log("ShowHeartIcon:" + this.name);
		this.stateIcon.gameObject.SetActive (true);
		this.stateIcon.AnimationPlay (0);
	}

	public void ShowPresentIcon(){
		Debug.Log("ShowPresentIcon:");
		this.stateIcon.gameObject.SetActive (true);
		this.stateIcon.AnimationPlay (5);
	}

	public void ShowSnackIcon(){
		Debug.Log("ShowSnackIcon:");
		this.stateIcon.gameObject.SetActive (true);
		if (state.isSpecial)
		{
			this.stateIcon.AnimationPlay(4);
			return;
		}
		// Non-special snack icons differ per area: index 2 plays animation 3. Special toys share
		// animation 4.
		this.stateIcon.AnimationPlay (1 + playAreaIndex);
	}

	public void ShowPresentSnackIcon(){
		Debug.Log("ShowPresentSnackIcon:");
		this.stateIcon.gameObject.SetActive (true);
		if (state.isSpecial)
		{
			this.stateIcon.AnimationPlay(9);
			return;
		}
		// The same layout offset by five: index 2 plays 8, and special toys play 9.
		this.stateIcon.AnimationPlay (6 + playAreaIndex);
	}
	public Vector2 GetCircumferencePoint(float angle)
	{
		// Gives the point on the hit circle at angle degrees. Radius 50 and center (10, 20) at
		// angle 0 give (60, 20). x is never less than -100.
		float x = Mathf.Cos(angle * Mathf.Deg2Rad) * this.hitRadius + this.Center.x;
		float y = Mathf.Sin(angle * Mathf.Deg2Rad) * this.hitRadius + this.Center.y;
		if (x < -100f) { x = -100.0f; }
		return new Vector2(x, y);
	}

}
