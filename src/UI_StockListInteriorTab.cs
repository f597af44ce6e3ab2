/*
 * Shows this tab only when a DataStore exists and its interior flag is true; otherwise hides it.
 */
using UnityEngine;

public class UI_StockListInteriorTab : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        var data = FindObjectOfType<DataStore>();
        if (data != null)
            gameObject.SetActive(data.interior);
        else
            gameObject.SetActive(false);
    }

}
