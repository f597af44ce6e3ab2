/*
 * Boot step that waits one frame, loads the asset bundle manifest, waits until Core allows a scene
 * change and then switches to Title.
 */
using System.Collections;
using UnityEngine;
using Cymemex.Framework;

public class InvokeController : MonoBehaviour
{
    private void Awake()
    {
    }

    void Start()
    {
        StartCoroutine(Initialize());
    }

    private IEnumerator Initialize()
    {
        Debug.Log("Invoke.Initialize");
        yield return null;

        // アセットバンドルマニフェスト
        yield return Core.I.assetBundleManager.LoadAssetBundleManifest();

        yield return new WaitWhile(() => !Core.I.CanChangeScene);
        Core.I.ChangeScene("Title");
        yield break;
    }
}
