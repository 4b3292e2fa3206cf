// Stand-in for Unity's engine (UnityEngine.MonoBehaviour): a script component; the engine sends it its
// messages (Awake, OnEnable, Start, Update, OnGUI, OnDisable, OnDestroy) and runs its coroutines.
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine is null) throw new NullReferenceException("routine is null");
            if (!go.activeInHierarchy)
            {
                Console.Error.WriteLine($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            Engine.coroutines.Add(c);
            c.Run();
            return c;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in Engine.coroutines)
                if (c.owner == this && c.routine == routine) c.done = true;
        }
    }
}
