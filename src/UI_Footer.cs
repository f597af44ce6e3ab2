/*
 * Footer navigation bar. Start reads a DataStore in the scene, if there is one, to choose between
 * the gallery and minigame buttons and to decide whether Shop opens a normal/interior chooser. It
 * also disables gacha when master data has no gachas, shows the event tag for a current event with
 * a positive id, and sets the new-item marks. OnButtonClick resets appState to Normal, then acts
 * on the clicked object's name: it changes scene, toggles the shop chooser or opens a dialog.
 * Gacha first logs in and checks vip expiry.
 */
using System;
using Cymemex.Framework;
using UnityEngine;
using UnityEngine.UI;

public class UI_Footer : MonoBehaviour {

	[SerializeField]
	GameObject objShopNew;

	[SerializeField]
	Button btnGallery;

	[SerializeField]
	Button btnMinigame;

	[SerializeField]
	Button btnGacha;

	[SerializeField]
	App.UI.UI_DialogRoomRankList dialogFloorSelectPrefab;

	[SerializeField]
	App.UI.UI_DialogVipPop vipPopPrefab;

	[SerializeField]
	GameObject eventTag;

	[SerializeField]
	GameObject shopSelect;

	[SerializeField]
	GameObject newIconNormal;

	[SerializeField]
	GameObject newIconInterior;

	/// <summary>
	/// Static, so it outlives scene changes: only the first home tap in a run fetches the floor
	/// before opening the floor dialog.
	/// </summary>
	static bool firstFloorMove = true;

	private bool isShowInterior;

	public bool ShopNew {
		get { return objShopNew.activeSelf; }
		set { objShopNew.SetActive(value); }
	}

	void Start()
	{		
		DataStore dataStore = (DataStore)GameObject.FindObjectOfType (typeof(DataStore));
		// Without a DataStore both buttons keep their scene defaults and isShowInterior stays
		// false, so Shop goes straight to the Shop scene.
		if (dataStore != null) {
			this.btnGallery.gameObject.SetActive (!dataStore.minigames);
			this.btnMinigame.gameObject.SetActive (dataStore.minigames);
			this.isShowInterior = dataStore.interior;
		}

		//拝み機能が封印されたら
		if(Core.I.App.master.gachas.Count == 0)
		{
			btnGacha.interactable = false;
		}

		//開催中のイベント情報があったら、イベント募集中のタグ表示
		App.Entity.EventInfo current = Core.I.App.api.GetCurrentEvent();
		if (current != null && current.id > 0) {
			eventTag.SetActive (true);
		}

		//明けの砂漠から新着情報があったら、新着マーク表示
		newIconNormal.SetActive(AppUtil.isShopNewNormalItem());
		newIconInterior.SetActive(AppUtil.isShopNewInteriorItem());
	}

	public void OnButtonClick(GameObject go)
	{
		Core.I.App.appState = AppMain.AppState.Normal;
		// Names must match the GameObject names exactly; a name not listed here only resets
		// appState.
		string name = go.name;
		switch (name)
		{
			case "ButtonHome":
			{
					if (firstFloorMove)
					{
						firstFloorMove = false;
						// The dialog opens from the callback whatever result comes back; the flag
						// is already false, so a second tap opens the dialog directly even before
						// this fetch returns.
						Core.I.App.api.GetFloor((result) =>
						{
							Core.I.App.dialogManager.OpenDialog(dialogFloorSelectPrefab);
						});
					}
					else
					{
						Core.I.App.dialogManager.OpenDialog(dialogFloorSelectPrefab);
					}
					break;
				}
			case "ButtonShop":
				{
					if (this.isShowInterior == false)
					{
						Core.I.ChangeScene("Shop");
					}
					else
					{
						shopSelect.SetActive(true);
					}
					break;
				}
			case "ButtonStock":
				{
					Core.I.ChangeScene("StockList");
					break;
				}
			case "ButtonGallery":
				{
					Core.I.ChangeScene("Gallery");
					break;
				}
			case "ButtonGacha":
				Action Next = () => 
					{
						Core.I.ChangeScene("Gacha");
					};

				// Nothing happens unless the login result is 0.
				Core.I.App.api.Login((loginResult) => 
					{
						if(loginResult == 0)
						{
							DataStore dataStore = (DataStore)GameObject.FindObjectOfType (typeof(DataStore));
							// With no DataStore or a non-vip user, the player goes straight to the
							// Gacha scene.
							if(dataStore != null && dataStore.vip)
							{
								//vip有効期限切れを確認する
								Core.I.App.api.VipExpireDateCheckForMySQL((result, isExpire, code) =>
									{
										// Expired vip clears hasVip; the popup then shows only
										// when a stored NextGachaVipPopTime exists and has passed.
										if(isExpire)
										{
											Core.I.App.iAPController.hasVip.Value = false;

											//前回VIP忠誠表示日時が設定されていない
											if(Core.I.App.user.NextGachaVipPopTime == DateTime.MinValue)
											{
												Next ();
											}
											//7日以内に表示したので何もしない
											else if(DateTime.Now <= Core.I.App.user.NextGachaVipPopTime)
											{
												Next ();
											}
											else
											{
												// VIP 表示日時をさらに遠くにする（exe停止時の保証）
												Core.I.App.user.NextGachaVipPopTime = Core.I.App.user.NextGachaVipPopTime.AddDays (7);

												App.UI.UI_DialogVipPop vipPop = Core.I.App.dialogManager.OpenDialog (vipPopPrefab);
												// In this branch only the popup's OnNo moves on to
												// the Gacha scene.
												vipPop.OnNo = () => 
												{
													Next();
												};
											}
										}
										else
										{
											// A vip that has not expired sets hasVip true before
											// moving on.
											Core.I.App.iAPController.hasVip.Value = true;
											Next ();
										}
									});
							}
							else
							{
								Next ();
							}
						}
					});
				break;
			case "CloseShopSelect":
				{
					this.shopSelect.SetActive(false);
					break;
				}
			case "ButtonShopNormal":
				{
					// appState is set after the reset at the top of the method, so the Shop scene
					// receives the chosen shop.
					Core.I.App.appState = AppMain.AppState.ChangeNormalShop;
					Core.I.ChangeScene("Shop");
					break;
				}
			case "ButtonShopInterior":
				{
					Core.I.App.appState = AppMain.AppState.ChangeInteriorShop;
					Core.I.ChangeScene("Shop");
					break;
				}
			case "ButtonMinigame":
				{
					Core.I.ChangeScene("Minigames");
					break;
				}
			case "ButtonFriend":
				{
					Core.I.ChangeScene("Friend");
					break;
				}
		}
	}
}
