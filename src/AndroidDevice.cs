#region using

using UnityEngine;

using UniRx;

#endregion

/// <summary>
/// Android device.
/// </summary>
public class AndroidDevice : MonoBehaviour
{

	// Is aspect roughly double?
	// AcpectSize : Height/Width
	public static bool IsAcpectDouble{ get{ return (Screen.height / (float)Screen.width) >= 2f; } }

}
