/*
 * Waits for the scene's DataStore to signal that it has finished and then loads the Splash scene;
 * if no DataStore is found, nothing happens.
 */
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BootToSplash : MonoBehaviour
{
	private void Start()
	{
		DataStore dataStore = Object.FindObjectOfType(typeof(DataStore)) as DataStore;
		if (dataStore != null)
		{
			dataStore.FinishedAsObservable().Subscribe(delegate
			{
				SceneManager.LoadScene("Splash");
			}).AddTo(this);
		}
	}
}
