/*
 * IsX always returns false.
 */
using UnityEngine;

public class IOSDevice : MonoBehaviour
{
    public static bool IsX
    {
        get
        {
            return false;
        }
    }
}
