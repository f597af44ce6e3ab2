// Stand-in for the community SDK's bridge (CommunityBridge): there is no community app or page to
// open here, so opening the official community logs the request and opens nothing.
using UnityEngine;

public static class CommunityBridge
{
    public static void OpenOfficialCommunity() { Debug.Log("CommunityBridge: official community (not opened)"); }
}
