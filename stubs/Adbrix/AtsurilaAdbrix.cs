// Stand-in for the Adbrix analytics component (AtsurilaAdbrix), which the game reaches as
// SingletonMonoBehaviour<AtsurilaAdbrix>.Instance: a scene object that lives across scene loads.
// It records nothing.
using UnityEngine;

public class AtsurilaAdbrix : MonoBehaviour
{
    void Awake() { DontDestroyOnLoad(gameObject); }

    public void Retention(string activity) { }
    public void FirstTimeExperience(string activity) { }
    public void Purchage(string purchaseData) { }
}
