/// <summary>
/// Keeps the GameObject carrying this component alive across scene loads by marking it in Awake.
/// </summary>
public class DontDestroyOnLoadObject : UnityEngine.MonoBehaviour
{
  private void Awake()
  {
    UnityEngine.Object.DontDestroyOnLoad(gameObject);
  }
}
