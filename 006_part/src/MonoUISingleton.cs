/*
 * Tracks one static instance per subclass, set in Awake, and whether it is active.
 */
using UnityEngine;

public class MonoUISingleton<T> : MonoBehaviour where T :MonoUISingleton<T>
{
    protected static T singleton;
    public static bool InOn
    {
        get { return singleton && singleton.gameObject.activeInHierarchy; }
    }
    protected virtual void Awake()
    {
        singleton = this as T;
    }

    protected virtual void OnDestroy()
    {
        // A replaced older instance must not clear the newer one.
        if(this == singleton)
        {
            singleton = null;
        }
    }
}
