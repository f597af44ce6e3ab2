/*
 * OK dialog with a user ID field and a password field. Callers set UserId and Password to show the
 * values and can read back whatever is in the fields.
 */
using UnityEngine;
using UnityEngine.UI;
using Cymemex.Framework.UI;

namespace App.UI
{
    /// <summary>
    /// Button handling comes from UI_DialogOk. This class only adds the two fields.
    /// </summary>
    public class UI_DialogUserBackup : UI_DialogOk
    {
        [Header("Private Reference")]
        [SerializeField]
        private InputField inputUserId;
        [SerializeField]
        private InputField inputPassword;

        public string UserId
        {
            set
            {
                inputUserId.text = value;
            }
            get
            {
                return inputUserId.text;
            }
        }

        public string Password
        {
            set
            {
                inputPassword.text = value;
            }
            get
            {
                return inputPassword.text;
            }
        }
    }
}
