// Stand-in for Unity's engine (the player loop): not a Unity class. The host steps frames with a fixed
// delta time; this sends the messages, resumes coroutines, destroys objects and switches scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Each Step advances game time by exactly this amount, whereas Unity measures each frame's
        /// time.
        /// </summary>
        public const float DeltaTime = 1f / 30f;

        public static event Action AfterUpdate;
        public static event Action EndOfFrame;
        public static bool CreatingAssets { get; set; }
        public static string CurrentScene { get; private set; }
        public static bool QuitRequested { get; set; }

        internal static double time;
        internal static int frame, endMark;
        internal static readonly List<GameObject> objects = new();
        internal static readonly List<MonoBehaviour> behaviours = new();
        internal static readonly List<Coroutine> coroutines = new();
        internal static readonly List<(Object obj, double at)> destroyQueue = new();
        internal static string pendingScene;
        internal static AsyncOperation pendingOp;
        static readonly List<MonoBehaviour> pendingStart = new();
        static readonly Dictionary<string, Action> scenes = new();
        static List<Component> deferred;

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        public static IEnumerable<GameObject> SceneRoots
            => objects.FindAll(g => !g.destroyed && g.tr._parent is null);

        public static void RunFor(float seconds)
        {
            for (int n = (int)Math.Ceiling(seconds / DeltaTime - 1e-4); n > 0; n--) Step();
        }

        /// <summary>
        /// Unlike Unity's loop, a frame here has no FixedUpdate or LateUpdate, and OnGUI is sent
        /// once per frame rather than once per GUI event.
        /// </summary>
        public static void Step()
        {
            frame++;
            time += DeltaTime;
            foreach (var b in pendingStart.ToArray())
            {
                if (b.destroyed) pendingStart.Remove(b);
                if (b.destroyed || !b.live) continue;
                pendingStart.Remove(b);
                b.started = true;
                if (Send(b, "Start") is IEnumerator e) b.StartCoroutine(e);
            }
            foreach (var b in behaviours.ToArray())
                if (b.started && b.live) Send(b, "Update");
            foreach (var c in coroutines.OrderBy(c => c.until).ToArray()) c.Tick(false); // timed waits end in time order
            AfterUpdate?.Invoke();
            foreach (var b in behaviours.ToArray())
                if (b.live) Send(b, "OnGUI");

            endMark = frame;
            foreach (var c in coroutines.ToArray()) c.Tick(true);
            EndOfFrame?.Invoke();
            // Queued destructions that are due happen only here, after OnGUI and the end-of-frame
            // coroutines; Unity destroys objects after the Update loop and before rendering.
            foreach (var d in destroyQueue.ToArray())
                if (d.at <= time + 1e-6)
                {
                    destroyQueue.Remove(d);
                    Object.DestroyImmediate(d.obj);
                }
            // Starting from a progress of 0, this gives 0.3, 0.6 and 0.9 over three frames, and
            // the scene loads on the fourth; Unity instead reports real loading progress.
            if (pendingOp != null && pendingOp.progress < 0.89f)
                pendingOp.progress = Math.Min(0.9f, pendingOp.progress + 0.3f); // an async load shows progress first
            else if (pendingScene != null)
            {
                var op = pendingOp;
                Load(pendingScene);
                if (op != null) { op.progress = 1f; op.isDone = true; }
            }
            coroutines.RemoveAll(c => c.done);
            behaviours.RemoveAll(b => b.destroyed);
            objects.RemoveAll(g => g.destroyed);
        }

        static void Load(string name)
        {
            pendingScene = null;
            pendingOp = null;
            if (!scenes.TryGetValue(name, out var build))
            {
                Console.Error.WriteLine($"Scene '{name}' couldn't be loaded: it is not registered.");
                return;
            }
            Shutdown();
            CurrentScene = name;
            deferred = new List<Component>();
            try { build(); }
            finally
            {
                var list = deferred;
                deferred = null;
                foreach (var c in list) { c.queued = false; Refresh(c); }
            }
        }

        public static void Shutdown()
        {
            foreach (var g in objects.ToArray())
                if (!g.destroyed && g.tr._parent is null) g.Kill();
            objects.RemoveAll(g => g.destroyed);
            pendingStart.RemoveAll(b => b.destroyed);
            destroyQueue.RemoveAll(d => !d.obj);
        }

        // Awake once the object is first active (deferred to the end of a scene build, as a scene load does),
        // then OnEnable/OnDisable as enabled and activity change.
        internal static void Refresh(Component c)
        {
            var g = c.go;
            if (c.destroyed || g.asset || g.dying) return;
            bool active = g.activeInHierarchy;
            if (!c.awoken)
            {
                if (!active) return;
                if (deferred != null)
                {
                    if (!c.queued) { c.queued = true; deferred.Add(c); }
                    return;
                }
                c.awoken = true;
                Send(c, "Awake");
                if (c is MonoBehaviour m) pendingStart.Add(m);
                if (c.destroyed) return;
                active = g.activeInHierarchy;
            }
            if (c is Behaviour b && (b._enabled && active) != b.live)
            {
                b.live = !b.live;
                Send(c, b.live ? "OnEnable" : "OnDisable");
            }
        }

        internal static void RefreshTree(GameObject g)
        {
            if (g.dying) return;
            foreach (var c in g.comps.ToArray())
            {
                Refresh(c);
                if (c is MonoBehaviour m && !g.activeInHierarchy) StopCoroutines(m);
            }
            foreach (var ch in g.tr.children.ToArray()) RefreshTree(ch.go);
        }

        internal static void StopCoroutines(MonoBehaviour m)
        {
            foreach (var c in coroutines) if (c.owner == m) c.done = true;
        }

        static readonly Dictionary<(Type, string), MethodInfo> messages = new();

        // Sends a message to a script: the most-derived declaration, private ones of base classes too.
        internal static object Send(Component c, string message)
        {
            if (!(c is MonoBehaviour)) return null;
            var t = c.GetType();
            if (!messages.TryGetValue((t, message), out var m))
            {
                for (var x = t; m == null && x != typeof(MonoBehaviour); x = x.BaseType)
                    foreach (var mi in x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (mi.Name == message && mi.GetParameters().Length == 0) m = mi;
                messages[(t, message)] = m;
            }
            if (m == null) return null;
            try { return m.Invoke(c, null); }
            catch (TargetInvocationException e) { Log(e.InnerException, t.Name + "." + message); return null; }
        }

        public static void Log(Exception e, string where) => Console.Error.WriteLine($"Exception in {where}: {e}");

        // Null public / [SerializeField] arrays, lists and [Serializable] class fields are filled empty, as
        // Unity's serializer does.
        internal static void Fill(object o, int depth)
        {
            foreach (var f in Object.Fields(o.GetType()))
            {
                var t = f.FieldType;
                if (t.IsValueType || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.GetValue(o) != null) continue;
                object v = null;
                if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                else if (JsonUtility.IsList(t)) v = Activator.CreateInstance(t, true);
                else if (depth < 7 && Object.SerializableClass(t))
                {
                    v = Activator.CreateInstance(t, true);
                    Fill(v, depth + 1);
                }
                if (v != null) f.SetValue(o, v);
            }
        }
    }
}
