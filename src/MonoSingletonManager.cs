/*
 * Lazy singleton base for scene components: it finds the first matching object on demand and
 * forgets it when that object is destroyed.
 */
using UnityEngine;

public abstract class MonoSingletonManager<T> : MonoBehaviour where T : MonoSingletonManager<T>
{

    protected static T instance;

    public static T GetInstance()
    {
        if (instance == null)
        {
            instance = FindObjectOfType<T>();

        }

        return instance;
    }

    /// <summary>
    /// Subclasses that override this must call the base, or a destroyed instance is returned.
    /// </summary>
    protected virtual void OnDestroy()
    {
        instance = null;
    }
}
