/*
 * Wraps the routine and its MonoBehaviour in a new Coroutine<T> and returns it.
 */
using System.Collections;
using UnityEngine;

public static class MonoBehaviourExtensionMethods
{
    public static Coroutine<T> StartCoroutine<T>(this MonoBehaviour monoBehaviour, IEnumerator routine)
    {
        return new Coroutine<T>(monoBehaviour, routine);
    }
}
