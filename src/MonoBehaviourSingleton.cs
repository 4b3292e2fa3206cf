/*
 * Base of the one-per-scene controllers: Awake makes the component the Instance. Each scene holds
 * its own Global Controllers object, so a scene's controller replaces the one of the scene before
 * (which, destroyed, already compares equal to null).
 */
using UnityEngine;

public abstract class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance { get; private set; }

    protected virtual void Awake()
    {
        Instance = this as T;
    }
}
