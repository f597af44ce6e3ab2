using UnityEngine;

namespace App.UI
{
    /// <summary>
    /// Sits on the puzzle's hint prompt (a yes/no dialog) and shows which way the hint is got:
    /// by watching a video, or for coins.
    /// </summary>
    public class UI_DialogPuzzleHint : MonoBehaviour
    {
        [SerializeField] private GameObject video;
        [SerializeField] private GameObject coin;

        public bool videoMode
        {
            get { return video.activeSelf; }
            set { video.SetActive(value); coin.SetActive(!value); }
        }
    }
}
