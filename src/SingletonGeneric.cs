/*
 * Caches the first scene object of type T it finds, and searches again whenever the cache is null
 * or destroyed.
 */
using UnityEngine;

public class SingletonGeneric<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T singleton;

    public static T Singleton
    {
        get
        {
            if (singleton == null) singleton = FindObjectOfType<T>();

            return singleton;
        }
    }
}
