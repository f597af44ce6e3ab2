using UnityEngine;
using System;

public abstract class InterstitialAdBase : MonoBehaviour
{
    /// <summary>
    /// 広告初期化
    /// </summary>
    public abstract void Init();

    /// <summary>
    /// インタースティシャルを表示できる状態か
    /// </summary>
    public abstract bool CanShow();

    /// <summary>
    /// インタースティシャルを表示
    /// </summary>
    public abstract void Show();

    /// <summary>
    /// 広告を閉じるときのコールバック
    /// </summary>
    public Action OnClose { get; set; }

    void Start()
    {
        // Subclasses set up in Init. A Start of their own would hide this one.
        Init();
    }
}
