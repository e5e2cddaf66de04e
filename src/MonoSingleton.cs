/*
 * Base class that exposes a static Instance of T, set in Awake by searching the scene for an
 * object of type T. Reading Instance before any Awake has run logs a warning and returns null. A
 * second Awake logs a warning and searches again, which may return either object.
 */
using UnityEngine;

public class MonoSingleton<T> : MonoBehaviour where T : Component
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
                Debug.LogWarning("There is no " + typeof(T).Name + " instance on scene!");
            return instance;
        }
    }

    protected void Awake()
    {
        if (instance != null)
            Debug.LogWarning("There are possibly multiple instances of " + typeof(T).Name + " on scene!");
        
        instance = FindObjectOfType<T>();
    }
}
