/*
 * Notice dialog saying gifts have arrived. Its button closes the dialog and then runs whatever the
 * caller put in OnGift.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Cymemex.Framework;
using App.UI;
using App.Entity;

namespace App.UI
{
    /// <summary>
    /// プレゼントとどいた
    /// </summary>
    public class UI_DialogGiftArrival : UI_Dialog
    {
        #region Private Const Variables


        #endregion Private Const Variables

        #region Private Variables

        #endregion Private Variables

        #region Public Variables

        /// <summary>
        /// Set by whoever opens the dialog. It runs after Close and is skipped when null.
        /// </summary>
        public Action OnGift { get; set; }

        #endregion Public Variables

        #region Unity Methods

        // Use this for initialization
        void Start ()
        {

        }

        // Update is called once per frame
        void Update ()
        {

        }

        #endregion Unity Methods

        #region Public Methods

        public void OnButtonGiftClick()
        {
            Debug.Log("お届けものへ");

            Close ();
            if (OnGift != null)
                OnGift ();
        }


        #endregion Public Methods

        #region Private Methods


        #endregion Private Methods
    }
}
