/*
 * Popup that shows a product name and calls OnShop when its shop button is pressed. It does not
 * close itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace App.UI
{
    public class UI_DialogMissionRewardLevel : UI_Dialog
    {
        [Header("Private Reference")]
        [SerializeField]
        private Text textProduct;

        public Action OnShop { get; set; }

        public string Product
        {
            get { return textProduct.text; }
            set { textProduct.text = value; }
        }

        #region MonoBehaviour

        private void Start()
        {

        }

        private void Update()
        {

        }

        #endregion

        #region Public method

        public void OnButtonShopClick()
        {
            Debug.Log("ミッションお店へ");
            if (OnShop != null) OnShop();
        }

        #endregion
    }
}
