/*
 * A test screen with buttons that open the official community view or quit the application.
 */
using UnityEngine;
using UnityEngine.UI;

public class LobiTestController : MonoBehaviour
{
	public void OnButtonShowOfficialCommunityClick()
	{
		CommunityBridge.OpenOfficialCommunity ();
	}

	public void OnButtonAppQuitClick()
	{
		Application.Quit();
	} 
}
