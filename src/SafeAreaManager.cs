/*
 * Persistent component that runs after every scene load, or when Run is called directly. For each
 * Canvas without IgnoreSetSafeArea, it inserts a SetSafeArea prefab instance and moves the
 * canvas's existing children under it. Canvases are tracked by instance ID so each is wrapped only
 * once. Entries for destroyed canvases are pruned before each pass.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Logger = UniRx.Diagnostics.Logger;

public class SafeAreaManager : MonoBehaviour
{
	[SerializeField]
	private SetSafeArea prefab;

	private Dictionary<int, Canvas> attached = new Dictionary<int, Canvas>();

	private Logger logger = new Logger("SafeAreaManager");

	private void Awake()
	{
		Object.DontDestroyOnLoad(this);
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
		logger.Log("OnSceneLoaded");
		Run();
	}

	public void Run()
	{
		logger.Log("Run");
		// Keys are gathered first because removing from a dictionary while enumerating it throws.
		List<int> list = new List<int>();
		foreach (KeyValuePair<int, Canvas> item in attached)
		{
			// Destroyed Unity objects compare equal to null, so this catches canvases from
			// unloaded scenes.
			if (item.Value == null)
			{
				list.Add(item.Key);
			}
		}
		foreach (int item2 in list)
		{
			attached.Remove(item2);
			logger.Log("Remove " + item2);
		}
		Canvas[] array = Object.FindObjectsOfType<Canvas>();
		foreach (Canvas canvas in array)
		{
			if (canvas.GetComponent<IgnoreSetSafeArea>() == null)
			{
				logger.Log("Found Canvas " + canvas.name);
				int instanceID = canvas.GetInstanceID();
				if (!attached.ContainsKey(instanceID))
				{
					attached.Add(instanceID, canvas);
					int childCount = canvas.transform.GetChildCount();
					// Children are captured before the prefab is added, so the new wrapper is not
					// moved under itself.
					List<Transform> list2 = new List<Transform>();
					for (int j = 0; j < childCount; j++)
					{
						list2.Add(canvas.transform.GetChild(j));
					}
					SetSafeArea setSafeArea = canvas.gameObject.InstantiateAsChild(prefab);
					RectTransform component = setSafeArea.GetComponent<RectTransform>();
					// Zero offsets make the wrapper's rect exactly match its anchors.
					component.offsetMin = Vector2.zero;
					component.offsetMax = Vector2.zero;
					foreach (Transform item3 in list2)
					{
						item3.transform.SetParent(setSafeArea.transform);
					}
				}
			}
		}
	}
}
