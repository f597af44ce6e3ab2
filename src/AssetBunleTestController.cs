/*
 * A test component that loads one sprite from the asset bundle manager into an image. Its
 * initialise method does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using Cymemex.Framework;

public class AssetBunleTestController : MonoBehaviour {

	public AssetBundleManagerEx abManager;
	public Image image;

	public void InitialiseAssetBundle()
	{
	}
		
	public void LoadAssetBundle()
	{
		image.sprite = abManager.GetAsset<Sprite> ("toy/detail", "toy_10_detail");
	}
}
