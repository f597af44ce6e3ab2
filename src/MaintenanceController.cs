/*
 * Shows the maintenance message held by AppMain, and a tap returns the player to Title.
 */
using UnityEngine;
using UnityEngine.UI;
using Cymemex.Framework;

public class MaintenanceController : MonoBehaviour
{
    [Header("Private Reference")]
    [SerializeField]
    private Text textMaintenance;

    private void Awake()
    {
    }

    void Start()
    {
        this.textMaintenance.text = Core.I.App.textMaintenance;
    }

    void Update()
    {
    }

    public void OnTap()
    {
        Core.I.ChangeScene("Title");
    }
}
