/*
 * Plays the splash tween and activates core on start; on completion, Title loads only while core
 * is still active.
 */
using UnityEngine;
using Cymemex.Library;
using Cymemex.Framework;

public class SplashController : MonoBehaviour
{
	[HeaderAttribute("Private Reference")]
	[SerializeField]
	DoTweenController splash;
	[SerializeField]
	GameObject core;

	private void Start()
	{
		splash.Play();
		core.SetActive(true);
	}

	public void SplashAnimeComplete()
	{
		if (core.activeSelf)
		{
			Core.I.ChangeScene("Title");
		}
	}
}
