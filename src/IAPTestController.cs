/*
 * A test component whose buy method starts a purchase of a fixed product through the IAP
 * controller.
 */
using UnityEngine;
using UnityEngine.UI;
using Cymemex.Framework;

public class IAPTestController : MonoBehaviour
{

	public Text console;
	private string buyTargetProductId = "com.cymemex.jalvarex.dia5";

	private void Awake()
	{
	}

	// Use this for initialization
	void Start () 
	{
	}

	public void BuyItem () 
	{
		// A tap made while a purchase is still in progress is ignored.
		if (Core.I.App.iAPManager.isPurchaseInProgress == false)
		{
			Core.I.App.iAPController.BuyItem(buyTargetProductId);
		}
	}
}
