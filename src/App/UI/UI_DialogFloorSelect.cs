/*
 * Builds the floor selection list by cloning a template item for each master floor the player owns
 * or that has not expired. Each item is wired to two actions. Buying opens a confirmation; on yes
 * it asks the server to buy, then shows a completion dialog whose OK reloads floor data and
 * refreshes that item's button. Moving loads the Home scene. A failed purchase shows an OK dialog,
 * with an extra line when the player's balance in the floor's currency is below the price.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using LSLibrary.AttributeLoader;
using UniRx;

using App.Entity;

namespace App.UI
{
    public class UI_DialogFloorSelect : UI_Dialog 
    {
        /// <summary>
        /// A fresh confirmation is opened from this prefab on every buy press.
        /// </summary>
        [SerializeField] private UI_DialogFloorConfirm confirmDialogPrefab;
        [SerializeField] private UI_DialogFloorComplete completeDialogPrefab;

        /// <summary>
        /// Used only as a clone source. It is enabled while cloning so clones start active, then
        /// hidden.
        /// </summary>
        [ChildComponent("Item", true)]
        private UI_FloorItem itemPrefab;

        [ChildComponent("ButtonClose", true)]
        private Button close;

        private void Awake()
        {
            // Loads the attribute-bound fields, including close, before the click handler below
            // uses them.
            AttributeLoader.Load(this);

            close.OnClickAsObservable().Subscribe(_ =>
            {
                Close();
            }).AddTo(this);
        }

        IEnumerator Start()
        {
            // The list is built one frame after Start begins.
            yield return null;

            // Read once so every floor is checked for expiry against the same moment.
            var now = DateTime.Now;

            itemPrefab.gameObject.SetActive(true);

            foreach (var model in SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.master.floors)
            {
                // Owned floors are always listed, even when expired. Only floors that are both
                // unowned and expired are skipped.
                var isPurchased = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.FloorList.Contains(model.id);

                // 未購入で期限切れ
                if (isPurchased == false && model.IsExpired(now))
                    continue;

                // The clone is placed under the template's parent. Passing false keeps its local
                // layout values instead of its world position.
                var item = GameObjectExtensions.Instantiate(itemPrefab.gameObject).GetComponent<UI_FloorItem>();
                item.transform.SetParent(itemPrefab.transform.parent, false);
                item.Initialize(model, isPurchased);

                // 購入
                item.BuyAsObservable().Subscribe(currentItem =>
                    {
                        // Each press opens a new confirmation. Subscriptions attached with
                        // AddTo(confirmDialog) end when that dialog is destroyed.
                        var confirmDialog = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.dialogManager.OpenDialog<UI_DialogFloorConfirm>(confirmDialogPrefab);
                        confirmDialog.Initialize(currentItem.Json);

                        // はい
                        confirmDialog.YesAsObservable().Subscribe(__ =>
                            {
                                // The callback's boolean decides between the completion dialog and
                                // the failure message.
                                SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.api.BuyFloor(currentItem.Json.id, result =>
                                {
                                    if (result)
                                    {
                                        var completeDialog = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.dialogManager.OpenDialog<UI_DialogFloorComplete>(completeDialogPrefab);
                                        completeDialog.Initialize(currentItem.Json);

                                        completeDialog.OkAsObservable().Subscribe(___ =>
                                        {
                                            // OK reloads the floor data from the server before the
                                            // button is refreshed. The reload result itself is not
                                            // checked.
                                            SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.api.GetFloor(_result =>
                                            {
                                                currentItem.UpdateButton();
                                            });
                                        }).AddTo(completeDialog);
                                    }
                                    else
                                    {
                                        ShowBuyFailedDialog(currentItem.Json);
                                    }
                                });
                            }).AddTo(confirmDialog);
                    }).AddTo(this);

                // このフロアを使用する
                item.MoveAsObservable().Subscribe(_ =>
                {
                    // Every item's move action loads Home, whichever floor it belongs to.
                    SingletonMonoBehaviour<Cymemex.Framework.Core>.I.ChangeScene("Home");
                }).AddTo(this);
            }

            // Hiding the template after the loop leaves only the clones visible.
            itemPrefab.gameObject.SetActive(false);

            yield break;
        }

        private void ShowBuyFailedDialog(Floor json)
        {
            var message = "購入に失敗しました";
            // The shortage line uses the balance at the time of failure. For example, a coin floor
            // priced 500 with 300 coins adds the coin line, while 600 coins leaves only the
            // generic message.
            if (json.kind == (int)FloorKind.Coin)
            {
                if (SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.Coin < json.price)
                {
                    message += "\nコインが足りません";
                }
            }
            else if (json.kind == (int)FloorKind.Dia)
            {
                if (SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.Dia < json.price)
                {
                    message += "\nダイヤが足りません";
                }
            }

            // The OK dialog has no callback, so dismissing it does nothing further.
            SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.dialogManager.OpenOkDialog(message, null);
        }
    }
}
