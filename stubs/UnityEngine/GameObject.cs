// Stand-in for Unity's engine (UnityEngine.GameObject): components, activity, tag and layer. Objects made
// while Engine.CreatingAssets is set are assets (prefabs): no messages, not found by tag, kept across scenes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new();
        internal Transform tr;
        internal readonly bool asset;
        internal bool _active = true, dying;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            asset = Engine.CreatingAssets;
            tr = (Transform)Attach(typeof(Transform));
            if (!asset) Engine.objects.Add(this);
        }

        public Transform transform => destroyed ? throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.") : tr;
        /// <summary>
        /// Any string is accepted here, whereas Unity throws when the tag is not defined in its tag
        /// manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => _active;
        public bool activeInHierarchy => _active && (tr._parent is null || tr._parent.go.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_active == value) return;
            _active = value;
            Engine.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// [DisallowMultipleComponent] is not checked here, so a second such component is added,
        /// whereas Unity refuses to add it.
        /// </summary>
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (tr.GetType() != type) ReplaceTransform(type);
                return tr;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!r.type.IsAbstract && Find(r.type) is null) AddComponent(r.type);
            var c = Attach(type);
            Engine.Fill(c, 0);
            Engine.Refresh(c);
            return c;
        }

        internal Component Attach(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            comps.Add(c);
            if (!asset && c is MonoBehaviour m) Engine.behaviours.Add(m);
            return c;
        }

        void ReplaceTransform(Type type)
        {
            var old = tr;
            var n = (Transform)Activator.CreateInstance(type, true);
            n.go = this;
            n._parent = old._parent;
            n.children = old.children;
            n.lp = old.lp; n.lr = old.lr; n.ls = old.ls;
            if (!(n._parent is null)) n._parent.children[n._parent.children.IndexOf(old)] = n;
            foreach (var c in n.children) c._parent = n;
            comps[comps.IndexOf(old)] = n;
            old.destroyed = true;
            tr = n;
        }

        Component Find(Type type)
        {
            foreach (var c in comps) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (var c in comps) if (c is T t) return t;
            return default;
        }

        public T[] GetComponents<T>()
        {
            var r = new List<T>();
            foreach (var c in comps) if (c is T t) r.Add(t);
            return r.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponents<T>());
        }

        public T GetComponentInChildren<T>()
        {
            var all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>()
        {
            var r = new List<T>();
            Collect(r);
            return r.ToArray();
        }

        void Collect<T>(List<T> r)
        {
            if (!activeInHierarchy) return;
            foreach (var c in comps) if (c is T t) r.Add(t);
            foreach (var ch in tr.children) ch.go.Collect(r);
        }

        /// <summary>
        /// A tag that is not defined gives null here, whereas Unity throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var g in Engine.objects)
                if (!g.destroyed && g.tag == tag && g.activeInHierarchy) return g;
            return null;
        }

        internal void Tree(List<GameObject> list)
        {
            list.Add(this);
            foreach (var ch in tr.children) ch.go.Tree(list);
        }

        // DestroyImmediate: OnDisable then OnDestroy on the whole hierarchy, then it is gone.
        internal void Kill()
        {
            if (destroyed || dying) return;
            var tree = new List<GameObject>();
            Tree(tree);
            foreach (var g in tree) g.dying = true;
            foreach (var g in tree)
                foreach (var c in g.comps.ToArray()) c.Disable();
            foreach (var g in tree)
                foreach (var c in g.comps.ToArray())
                    if (c.awoken) Engine.Send(c, "OnDestroy");
            foreach (var g in tree)
            {
                g.destroyed = true;
                foreach (var c in g.comps) c.destroyed = true;
            }
            tr._parent?.children.Remove(tr);
        }
    }
}
