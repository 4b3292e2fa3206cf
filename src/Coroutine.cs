/*
 * A coroutine that also gives back a value: the routine's yields pass through to the engine,
 * except those of type T, which set Value instead (the last one wins). Wait on .coroutine, then
 * read Value. Started with MonoBehaviour.StartCoroutine<T> (MonoBehaviourExtensionMethods).
 */
using System.Collections;
using UnityEngine;

public class Coroutine<T>
{
    private IEnumerator _routine;

    public Coroutine(MonoBehaviour owner, IEnumerator routine)
    {
        _routine = routine;
        coroutine = owner.StartCoroutine(Run());
    }

    public T Value { get; private set; }

    public Coroutine coroutine { get; private set; }

    private IEnumerator Run()
    {
        while (_routine.MoveNext())
        {
            object yielded = _routine.Current;
            if (yielded is T)
            {
                Value = (T)yielded;
            }
            else
            {
                yield return yielded;
            }
        }
    }
}
