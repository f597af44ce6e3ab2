/*
 * Gives a MonoBehaviour subclass a lazily found static instance. Instance searches the scene with
 * FindObjectOfType, caches what it finds, and logs an error when nothing is found. Subclasses call
 * checkInstance to destroy duplicate GameObjects and releaseInstance to make the next access
 * search again.
 */
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = (T)FindObjectOfType(typeof(T));
                if (instance == null)
                {
                    Debug.LogError(typeof(T) + " is nothing");
                }
            }
            return instance;
        }
    }
    public static T I { get { return Instance; } }


    protected bool checkInstance()
    {
        if (this != Instance)
        {
            Destroy(gameObject);
            return false;
        }
        return true;
    }

    protected void releaseInstance()
    {
        instance = null;
    }

    /// <summary>
    /// A static field in a generic class is separate for each T, so every subclass caches its own
    /// instance.
    /// </summary>
    private static T instance;
}
