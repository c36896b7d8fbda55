// Stand-in for the Unity engine (player loop): frames, lifecycle messages by reflection, Invoke, deferred Destroy, Reset; driven by the host and tests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace UnityStandIn
{
    public static class Engine
    {
        public const float FrameTime = 1f / 30f;

        internal static int Frame;
        internal static double Now;
        internal static int suppress;
        static bool loading;
        static long seq;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Component> components = new List<Component>();
        static readonly List<UnityEngine.Object> pendingDestroy = new List<UnityEngine.Object>();
        static readonly List<Action<float>> hooks = new List<Action<float>>();
        static readonly List<(MonoBehaviour owner, MethodInfo method, double due, long seq)> invokes = new List<(MonoBehaviour, MethodInfo, double, long)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        public static event Action Resetting;

        // Exceptions thrown by scripts inside the frame (messages, coroutines, invokes, hooks): logged and kept here, as Unity logs them and goes on.
        public static readonly List<Exception> Exceptions = new List<Exception>();

        public static bool Loading
        {
            get => loading;
            set
            {
                if (loading == value) return;
                loading = value;
                if (!value) foreach (var c in components.ToArray()) if (c.Alive) RefreshComponent(c);
            }
        }

        public static IEnumerable<GameObject> Roots =>
            objects.Where(o => !o.destroyed && o.transform.parent is null && !o.isPrefabRoot).ToList();

        public static GameObject CreatePrefab(string name) => new GameObject(name) { isPrefabRoot = true };

        public static void AddFrameHook(Action<float> hook) => hooks.Add(hook);

        public static void SetMouse(Vector3 position, bool down, bool up) => Input.Set(position, down, up);

        public static void Step(float dt = FrameTime)
        {
            Frame++;
            Now += dt;
            Time.deltaTime = dt;
            Input.BeginFrame();
            var behaviours = components.OfType<MonoBehaviour>().ToArray();
            foreach (var mb in behaviours)
                if (!mb.started && mb.awoken && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    if (Send(mb, "Start") is System.Collections.IEnumerator routine) mb.StartCoroutine(routine);
                }
            foreach (var mb in behaviours)
                if (mb.started && mb.isActiveAndEnabled) Send(mb, "Update");
            // Trigger messages come after Update here, while Unity sends them from its physics
            // step, before Update.
            Physics2D.StepTriggers();
            Coroutines.RunDue();
            RunInvokes();
            foreach (var hook in hooks.ToArray()) Guard(() => hook(dt));
            Coroutines.RunEndOfFrame();
            DestroyPending();
            Input.EndFrame();
        }

        public static void Run(float seconds)
        {
            double end = Now + seconds - 1e-5;
            while (Now < end) Step();
        }

        public static void Reset()
        {
            for (int pass = 0; pass < 3 && objects.Count > 0; pass++)
            {
                foreach (var go in objects.ToArray()) if (go.transform.parent is null) DestroyNow(go);
                DestroyPending();
            }
            foreach (var go in objects) go.destroyed = true;
            foreach (var c in components) c.destroyed = true;
            objects.Clear();
            components.Clear();
            pendingDestroy.Clear();
            invokes.Clear();
            Coroutines.Clear();
            Physics2D.Clear();
            Input.Clear();
            GUIUtility.hotControl = 0;
            Camera.cached = null;
            Frame = 0;
            Now = 0;
            Time.deltaTime = FrameTime;
            loading = false;
            suppress = 0;
            UnityEngine.Random.Reseed();
            Exceptions.Clear();
            Resetting?.Invoke();
        }

        // ---- registry ----
        internal static void Register(GameObject go) { go.order = seq++; objects.Add(go); }
        internal static void Track(Component c) { c.order = seq++; components.Add(c); }
        internal static IEnumerable<Component> AllComponents() => components.ToArray();
        internal static IEnumerable<Component> SceneComponents() => components.Where(c => c.Alive && c.gameObject.Live).ToArray();

        // ---- lifecycle ----
        internal static void Refresh(GameObject go)
        {
            foreach (var c in go.components.ToArray()) RefreshComponent(c);
            foreach (var t in go.transform.children.ToArray()) Refresh(t.gameObject);
        }

        internal static void RefreshComponent(Component c)
        {
            if (c is not MonoBehaviour mb || !mb.Alive) return;
            if (!mb.gameObject.Live) Coroutines.Stop(mb, _ => true);
            if (loading || suppress > 0) return;
            if (mb.gameObject.Live && !mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
            bool on = mb.awoken && mb.Alive && mb.gameObject.Live && mb.enabled;
            if (on && !mb.onEnabled) { mb.onEnabled = true; Send(mb, "OnEnable"); }
            else if (!on && mb.onEnabled) { mb.onEnabled = false; Send(mb, "OnDisable"); }
        }

        // Finds a method declared by the script's own classes (most derived first, private too).
        internal static MethodInfo FindMethod(Type type, string name, Func<MethodInfo, bool> ok)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && ok(x));
                if (m != null) return m;
            }
            return null;
        }

        internal static object Send(MonoBehaviour mb, string name, object arg = null)
        {
            var key = (mb.GetType(), name);
            if (!messages.TryGetValue(key, out var m))
                messages[key] = m = FindMethod(mb.GetType(), name, x => x.GetParameters().Length <= (name.StartsWith("OnTrigger") ? 1 : 0) && !x.ContainsGenericParameters);
            if (m == null) return null;
            object result = null;
            Guard(() => result = m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null));
            return result;
        }

        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Exceptions.Add(e);
                var trace = (e.StackTrace ?? "").Split('\n').Where(l => !l.Contains("System.Reflection") && !l.Contains("InvokeStub_"));
                Console.Out.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + string.Join("\n", trace).TrimEnd());
            }
        }

        // ---- Invoke ----
        internal static void ScheduleInvoke(MonoBehaviour mb, string name, float delay)
        {
            var m = FindMethod(mb.GetType(), name, x => x.GetParameters().Length == 0);
            if (m == null) { Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called."); return; }
            invokes.Add((mb, m, Now + delay, seq++));
        }

        static void RunInvokes()
        {
            var due = invokes.Where(i => Now >= i.due - 1e-5).OrderBy(i => i.due).ThenBy(i => i.seq).ToList();
            foreach (var i in due)
            {
                invokes.Remove(i);
                if (i.owner.Alive) Guard(() => i.method.Invoke(i.owner, null));
            }
        }

        // ---- Destroy ----
        internal static void QueueDestroy(UnityEngine.Object obj)
        {
            if (obj is not null && !obj.destroyed && !pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        static void DestroyPending()
        {
            while (pendingDestroy.Count > 0)
            {
                var list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
        }

        static void DestroyNow(UnityEngine.Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                var tree = new List<GameObject>();
                Collect(go, tree);
                var mbs = tree.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
                foreach (var mb in mbs) if (mb.onEnabled) { mb.onEnabled = false; Send(mb, "OnDisable"); }
                foreach (var mb in mbs) if (mb.awoken && !mb.destroyed) Send(mb, "OnDestroy");
                go.transform._parent?.children.Remove(go.transform);
                go.transform._parent = null;
                foreach (var g in tree)
                {
                    foreach (var c in g.components) Remove(c);
                    g.destroyed = true;
                    objects.Remove(g);
                }
            }
            else if (obj is Component c && c is not Transform && c.gameObject != null)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.onEnabled) { mb.onEnabled = false; Send(mb, "OnDisable"); }
                    if (mb.awoken) Send(mb, "OnDestroy");
                }
                Remove(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (var t in go.transform.children) Collect(t.gameObject, into);
        }

        static void Remove(Component c)
        {
            c.destroyed = true;
            components.Remove(c);
            if (c is MonoBehaviour mb) Coroutines.Stop(mb, _ => true);
        }
    }
}
