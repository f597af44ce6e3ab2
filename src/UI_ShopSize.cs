/*
 * Sizes the normal and interior pages to the canvas, and sizes their horizontal container to twice
 * the canvas width so both pages fit side by side.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_ShopSize : MonoBehaviour
{
    [SerializeField]
    private HorizontalLayoutGroup horizontal = null;
    [SerializeField]
    private RectTransform canvasTransform = null;
    [SerializeField]
    private RectTransform normal = null;
    [SerializeField]
    private RectTransform interior = null;
    [SerializeField]
    private RectTransform horizontalTransform = null;

    private IEnumerator Start()
    {
        horizontal.enabled = false;

        // Waits one frame before reading canvasTransform.sizeDelta, keeping the layout group off
        // until the pages are resized.
        yield return null;


        normal.sizeDelta = canvasTransform.sizeDelta;
        interior.sizeDelta = canvasTransform.sizeDelta;

        // A 750x1334 canvas, for example, gives a 1500x1334 container.
        horizontalTransform.sizeDelta = new Vector2(canvasTransform.sizeDelta.x * 2, canvasTransform.sizeDelta.y);
        
        horizontal.enabled = true;
    }
}
