/*
 * Holds references to a detail page's present panel and toy items for callers to fill in, and
 * writes the page counter.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App.UI
{
    /// <summary>
    /// ギャラリー説明アイテム UIロジック.
    /// </summary>
    public class UI_GalleryDetailItem : MonoBehaviour
    {
        #region Exposed to the editor.

        [SerializeField]
        private UI_GalleryPresentDetail galleryPresentDetail;
        public UI_GalleryPresentDetail GalleryPresentDetail { get { return galleryPresentDetail; } }

        [SerializeField]
        private UI_GalleryToyItem[] galleryPresentToyItems;
        public UI_GalleryToyItem[] GalleryPresentToyItems { get { return galleryPresentToyItems; } }

        [SerializeField]
        private Text textPageNo;

        #endregion Exposed to the editor

        #region public Method
        /// <summary>
        /// Shows the position as num/max; for example, 3 and 10 display 3/10.
        /// </summary>
        public void SetPageNo(int num, int max)
        {
            textPageNo.text = num + "/" + max;
        }
        #endregion public Method
    }
}
