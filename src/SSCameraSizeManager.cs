/*
 * Persistent component that works out a camera orthographic size from the screen aspect ratio when
 * it wakes. After each scene load, except Shop, Gallery and Tutorial7, it applies that size to
 * every camera whose name starts with "SSCamera", but only when IOSDevice.IsX or
 * AndroidDevice.IsAcpectDouble is true.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Logger = UniRx.Diagnostics.Logger;

public class SSCameraSizeManager : MonoBehaviour
{
	[SerializeField]
	private GameObject[] hasSSCameraPrefabs;

	private Logger logger = new Logger("SSCameraSizeManager");

	public static float OrthographicSize { get; private set; }

	public static float Scale { get; private set; }

	private void Awake()
	{
		logger.Log("Awake");
		Object.DontDestroyOnLoad(this);
		CalculateOrthgraphicSize();
	}

	private void CalculateOrthgraphicSize()
	{
		float num = 1.775f;
		// A 1125×2436 screen gives a ratio of about 2.165, a Scale of about 1.22, and a size of
		// about 693. Both values are computed only once, in Awake.
		float num2 = (float)Screen.height / (float)Screen.width;
		Scale = num2 / num;
		OrthographicSize = 568f * Scale;
	}

	private void OnEnable()
	{
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	private void OnDisable()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		if (!(scene.name == "Shop") && !(scene.name == "Gallery") && !(scene.name == "Tutorial7"))
		{
			logger.Log("OnSceneLoaded");
			if (IOSDevice.IsX || AndroidDevice.IsAcpectDouble)
			{
				Camera[] array = Object.FindObjectsOfType<Camera>();
				foreach (Camera camera in array)
				{
					if (camera.name.StartsWith("SSCamera"))
					{
						camera.orthographicSize = OrthographicSize;
						logger.Log("SetCameraSize " + camera.orthographicSize);
					}
				}
			}
		}
	}
}
