/*
 * Shows this tab only when a DataStore exists and its minigames flag is true; otherwise hides it.
 */
using UnityEngine;

public class UI_StockListPuzzlePresentTab : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        var data = FindObjectOfType<DataStore>();
        if (data != null)
            gameObject.SetActive(data.minigames);
        else
            gameObject.SetActive(false);
    }

}
