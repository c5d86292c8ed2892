/*
 * Base for components that push crash-time physics settings onto a part.
 */
using UnityEngine;

public abstract class CrashSettings : MonoBehaviour
{
    public abstract void Apply();
}
