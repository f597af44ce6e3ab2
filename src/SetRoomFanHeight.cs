/*
 * Sets this RectTransform's height to the vertical distance between the top and bottom markers,
 * measured five frames after Start, and keeps its width.
 */
using UniRx;
using UnityEngine;

public class SetRoomFanHeight : MonoBehaviour {

    [SerializeField]
    RectTransform top;

    [SerializeField]
    RectTransform bottom;

    // Start is called before the first frame update
    void Start()
    {
        Observable.Return(1)
            .DelayFrame(5)
            .Subscribe(_=>{
                var rect = GetComponent<RectTransform>();
                var parentCanvas = GetComponentInParent<Canvas>();
                // Both markers are measured with the parent canvas camera, so the canvas must have
                // a worldCamera set.
                Vector2 distance = UIDistance.GetDistance(rect, top, parentCanvas.worldCamera, bottom, parentCanvas.worldCamera);
                rect.sizeDelta = new Vector2(rect.sizeDelta.x, distance.y);
            })
            .AddTo(this);
    }
}
