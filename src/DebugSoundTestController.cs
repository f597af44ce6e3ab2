/*
 * A debug screen that plays background music or a sound effect chosen by number through two
 * spinners. The asset bundle manifest is loaded on start so the bundle loads requested later by
 * the buttons can be resolved.
 */
using UnityEngine;
using UnityEngine.UI;
using Cymemex.Framework;
using App.UI;

public class DebugSoundTestController : MonoBehaviour {
    [Header("Private Reference")]
    [SerializeField] private UI_Spinner bgmIndex;
    [SerializeField] private UI_Spinner seIndex;

    /// <summary>Monobehaviorのコンストラクタ</summary>
    void Awake() {
    }

    /// <summary>初期化</summary>
    void Start() {
        // Loaded before any BGM or SE button can request a bundle.
        Core.I.assetBundleManager.LoadAssetBundleManifest();
    }

    /// <summary>毎フレーム処理</summary>
    void Update() {
    }

    // BGM再生ボタンを押したとき
    public void OnPlayBgmButtonClick() {
        // Playback starts only when the asynchronous load calls back with the clip.
        Core.I.App.assetBundleController.LoadBgm(bgmIndex.Value, (clip) => {
            Core.I.Bgm.Play(clip);
        });
    }

    // BGM停止ボタンを押したとき
    public void OnStopBgmButtonClick() {
        Core.I.Bgm.Stop();
    }

    // BGMのスピナーが変化したとき
    public void OnBgmChanged(UI_Spinner spinner) {
        // The label shows the number picked, for example "BGM3".
        spinner.SetText("BGM" + spinner.Value);
    }

    // SE再生ボタンを押したとき
    public void OnPlaySeButtonClick() {
        Core.I.App.assetBundleController.LoadSe(seIndex.Value, (clip) => {
            Core.I.Se.Play(clip);
        });
    }

    // SEのスピナーが変化したとき
    public void OnSeChanged(UI_Spinner spinner) {
        spinner.SetText("Se" + spinner.Value);
    }

    // BackButtonを押したとき
    public void OnBackButtonClick() {
        Core.I.ChangeScene("Develop");
    }
}
