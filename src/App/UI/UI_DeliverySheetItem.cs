/*
 * Holds one numbered row of the delivery sheet, storing its number and text directly in two
 * labels.
 */
namespace App.UI {

    using global::System.Collections;
    using global::System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class UI_DeliverySheetItem : MonoBehaviour {

        [Header("Private Reference")]
        [SerializeField] private Text TextNo;
        [SerializeField] private Text TextContent;

        public int No {
            // The number round-trips through the label text, so setting 1 writes "1" and reading
            // parses it back.
            get { return int.Parse(TextNo.text);  } set { TextNo.text = string.Empty + value; }
        }

        public string Content {
            get { return TextContent.text; } set { TextContent.text = value; }
        }
    }
}
