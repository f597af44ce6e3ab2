/*
 * Loading screen that shows one random animation, replaces the tip text with a random tip every 10
 * seconds and, after 3.5 seconds, shows per-frame download progress while asset bundles are queued
 * or loading.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Cymemex.Framework;
using App.Entity;

public class LoadingController : MonoBehaviour
{
    [Header("Private Reference")]
    [SerializeField]
    private Text title;
    [SerializeField]
    private Text desc;
    [SerializeField]
    private Text downloadText;
    [SerializeField]
    private Slider downloadProgress;

    [SerializeField]
    private GameObject[] loadingAnimations;

    private void Awake()
    {
        // Random.Range with ints excludes the upper bound, so n is always an index within
        // loadingAnimations.
        int n = UnityEngine.Random.Range(0, this.loadingAnimations.Length);
        this.loadingAnimations[n].SetActive(true);

        this.downloadText.text = string.Empty;
        this.downloadProgress.gameObject.SetActive(false);
    }

    private void Start()
    {
        StartCoroutine(this.UpdateTips());
        StartCoroutine(this.UpdateDownLoad());

        // On iPhone X style or double-aspect Android screens, each animation is moved 50 units
        // down.
        if (IOSDevice.IsX || AndroidDevice.IsAcpectDouble)
        {
            // アニメも縦に少し伸ばす
            foreach (var o in this.loadingAnimations)
            {
                o.transform.localPosition += new Vector3(0, -50f, 0);
            }
        }
    }

    IEnumerator UpdateDownLoad()
    {
        yield return new WaitForSeconds(3.5f);

        while (true)
        {
            // The pending count adds loading and reserved bundles: 2 loading and 3 reserved shows
            // 残り：5個, with the slider set to the manager's overall progress.
            int count = Core.I.assetBundleManager.CountAssetBundle(AssetBundleManagerEx.AssetBundleData.State.Loading) +
                Core.I.assetBundleManager.CountAssetBundle(AssetBundleManagerEx.AssetBundleData.State.Reserve);

            // Text
            if (count > 0)
            {
                this.downloadText.text = string.Format("だうんろーど中・・・残り：{0}個", count);
                this.downloadProgress.gameObject.SetActive(true);
                this.downloadProgress.value = Core.I.assetBundleManager.DownLoadAssetBundleProgress();
            }
            else
            {
                this.downloadText.text = string.Empty;
                this.downloadProgress.gameObject.SetActive(false);
            }

            yield return null;
        }
    }

    IEnumerator UpdateTips()
    {
        while (true)
        {
            int n = UnityEngine.Random.Range(0, Core.I.App.master.tips.Count);
            Tips tips = Core.I.App.master.tips.GetByIndex(n);
            this.title.text = tips.title;
            this.desc.text = tips.desc;

            yield return new WaitForSeconds(10.0f);
        }
    }
}
