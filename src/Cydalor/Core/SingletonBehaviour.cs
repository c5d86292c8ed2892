using UnityEngine;

/// <summary>
/// A behaviour with one live instance, reached through Main.
/// </summary>
public class SingletonBehaviour<T> : MonoBehaviour where T : SingletonBehaviour<T>
{
    static T sMain;

    /// <summary>
    /// Subclasses may override Awake without calling it, so the instance is also found on first
    /// use; null when there is none.
    /// </summary>
    public static T Main
    {
        get
        {
            if (sMain == null)
            {
                sMain = FindObjectOfType<T>();
            }
            return sMain;
        }
    }

    protected virtual void Awake()
    {
        sMain = (T)this;
    }
}
