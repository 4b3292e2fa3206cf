// Stand-in for Unity's engine (UnityEngine.Component): a part of a GameObject.
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, queued;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();

        internal void Disable()
        {
            if (this is MonoBehaviour m) Engine.StopCoroutines(m);
            if (this is Behaviour b && b.live) { b.live = false; Engine.Send(this, "OnDisable"); }
        }

        internal void Kill()
        {
            // A Transform is silently kept here; Unity also refuses to destroy a Transform, but
            // logs an error.
            if (destroyed || this is Transform) return;
            Disable();
            if (awoken) Engine.Send(this, "OnDestroy");
            destroyed = true;
            go.comps.Remove(this);
        }
    }
}
