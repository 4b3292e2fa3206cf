// Stand-in for Unity's engine (UnityEngine.Object): names, a destroyed object equal to null, Instantiate
// (a deep copy of the hierarchy and its components' fields; references inside it remapped to the copy),
// Destroy and DestroyImmediate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // Thrown when a destroyed object is used, as Unity does.
    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public class Object
    {
        string _name = "";
        internal bool destroyed;

        public virtual string name { get => _name; set => _name = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object o) => o is Object u ? this == u : o is null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (obj) Engine.destroyQueue.Add((obj, Engine.time + t));
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj is GameObject g) g.Kill();
            else if (obj is Component c) c.Kill();
            else if (!(obj is null)) obj.destroyed = true;
        }

        public static T Instantiate<T>(T original) where T : Object => Copy(original, null, true);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Copy(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
            => Copy(original, parent, worldPositionStays);

        static T Copy<T>(T original, Transform parent, bool worldStays) where T : Object
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            // An original that is neither a GameObject nor a Component, such as a ScriptableObject
            // or a Material, fails this cast and throws, whereas Unity's Instantiate copies it.
            var src = original as GameObject ?? ((Component)(Object)original).go;
            var copy = CopyTree(src, map);
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
                if (pair.Key is Component c) CopyFields(c, pair.Value, map);
            copy.name = src.name + "(Clone)";
            Transform st = src.transform, t = copy.transform;
            if (parent is null || worldStays)
            {
                t.lp = st.position;
                t.lr = st.rotation;
            }
            if (!(parent is null)) t.SetParent(parent, worldStays);
            Engine.RefreshTree(copy);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            g._active = src._active;
            map[src] = g;
            foreach (var c in src.comps)
            {
                Component d;
                if (c is Transform st)
                {
                    if (st.GetType() != g.tr.GetType()) g.AddComponent(st.GetType());
                    d = g.tr;
                    g.tr.lp = st.lp; g.tr.lr = st.lr; g.tr.ls = st.ls;
                }
                else
                {
                    d = g.Attach(c.GetType());
                    if (c is Behaviour b) ((Behaviour)d)._enabled = b._enabled;
                }
                map[c] = d;
            }
            foreach (var child in src.tr.children)
            {
                var cg = CopyTree(child.go, map);
                cg.tr._parent = g.tr;
                g.tr.children.Add(cg.tr);
            }
            return g;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new();

        // Instance fields below the engine's own classes; C# events and delegates of game classes stay out, as
        // Unity never copies them.
        internal static FieldInfo[] Fields(Type t)
        {
            if (fieldCache.TryGetValue(t, out var r)) return r;
            var list = new List<FieldInfo>();
            for (var x = t; x != typeof(object) && x != typeof(Object) && x != typeof(Component) && x != typeof(Behaviour)
                 && x != typeof(MonoBehaviour) && x != typeof(Transform) && x != typeof(ScriptableObject); x = x.BaseType)
                foreach (var f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (x.Assembly == typeof(Object).Assembly || !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        list.Add(f);
            return fieldCache[t] = list.ToArray();
        }

        // Classes copied member by member: [Serializable] ones of the game and the stand-ins' own (UnityEvent...).
        internal static bool SerializableClass(Type t) => t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t)
            && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System")
            && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
            && (t.Assembly == typeof(Object).Assembly || t.IsDefined(typeof(SerializableAttribute), false));

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            // Every instance field is copied, including private ones without [SerializeField],
            // whereas Unity carries over only serialized fields and leaves the others as the
            // copy's constructor and initializers set them.
            foreach (var f in Fields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v is null || v is string || v.GetType().IsValueType) return v;
            if (map.TryGetValue(v, out var m)) return m;
            if (v is Object) return v;
            if (v is Delegate d)
            {
                Delegate r = null;
                foreach (var one in d.GetInvocationList())
                    r = Delegate.Combine(r, one.Target is Object && map.TryGetValue(one.Target, out var to)
                        ? Delegate.CreateDelegate(one.GetType(), to, one.Method) : one);
                return r;
            }
            var t = v.GetType();
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            }
            if (JsonUtility.IsList(t))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) nl.Add(CopyValue(e, map));
                return nl;
            }
            if (!SerializableClass(t)) return v;
            var n = Activator.CreateInstance(t, true);
            // Through the map, a plain object that several fields share stays shared in the copy,
            // whereas Unity serializes such fields inline and gives each reference its own copy.
            map[v] = n;
            CopyFields(v, n, map);
            return n;
        }
    }
}
