// Stand-in for the Unity player loop: scene list, lifecycle calls, frame loop, coroutines, deferred destroys (stand-in-only host API; see README "Stand-ins").
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Component> components = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, double time)> pendingDestroys = new List<(Object, double)>();
        static bool inScene;

        /// <summary>Raised once per frame after the behaviours' Update (UniRx, DOTween tick here).</summary>
        public static event Action Updated;
        /// <summary>Raised once per frame after the behaviours' LateUpdate.</summary>
        public static event Action LateUpdated;
        /// <summary>Exceptions thrown by game code run by the engine (lifecycle, coroutines, events).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        internal static void Register(GameObject g) => objects.Add(g);
        internal static void Register(Component c) => components.Add(c);

        // ---- Scene building ----------------------------------------------------------------
        public static void BeginScene() => inScene = true;

        public static void EndScene()
        {
            inScene = false;
            RunInitializeMethods(true);
            foreach (var mb in Behaviours())
                if (!mb.awoken && !mb.destroyed && mb.go.activeInHierarchy && !mb.go.IsPrefab)
                {
                    mb.awoken = true;
                    CallLifecycle(mb, "Awake");
                }
            foreach (var mb in Behaviours())
                if (!mb.live && mb.awoken && !mb.destroyed && mb.enabled && mb.go.activeInHierarchy && !mb.go.IsPrefab)
                {
                    mb.live = true;
                    CallLifecycle(mb, "OnEnable");
                }
            RunInitializeMethods(false);
        }

        /// <summary>
        /// Called from every EndScene, so these methods run again for each scene built here, while
        /// Unity runs RuntimeInitializeOnLoadMethod methods once, when the game starts.
        /// </summary>
        static void RunInitializeMethods(bool beforeScene)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                string n = asm.GetName().Name;
                if (asm.IsDynamic || n.StartsWith("System") || n.StartsWith("Microsoft") || n.StartsWith("xunit") || n == "netstandard" || n == "mscorlib") continue;
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types)
                    foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (a == null || (a.loadType == RuntimeInitializeLoadType.BeforeSceneLoad) != beforeScene) continue;
                        Guard(() => m.Invoke(null, null));
                    }
            }
        }

        /// <summary>Takes a hierarchy out of the scene: no lifecycle calls, not found by Find*; Instantiate clones it.</summary>
        public static void MakePrefab(GameObject go)
        {
            go.prefabRoot = true;
            foreach (var g in Subtree(go))
                foreach (var c in g.components)
                    if (c is MonoBehaviour mb && mb.live)
                    {
                        mb.live = false;
                        StopCoroutines(mb, null);
                    }
        }

        // ---- Queries (also for the other stand-ins) ---------------------------------------
        /// <summary>Scene GameObjects (not prefabs, not destroyed), in creation order.</summary>
        public static IEnumerable<GameObject> SceneObjects() => objects.ToArray().Where(g => !g.destroyed && !g.IsPrefab);

        /// <summary>Scene components of a type (interfaces too), creation order; inactive objects only when asked.</summary>
        public static List<T> AllComponents<T>(bool includeInactive = false) => AllComponents(typeof(T), includeInactive).Cast<T>().ToList();
        public static IEnumerable<Component> AllComponents(Type type, bool includeInactive = false) =>
            components.ToArray().Where(c => !c.destroyed && type.IsInstanceOfType(c) && !c.go.IsPrefab && (includeInactive || c.go.activeInHierarchy));

        static List<MonoBehaviour> Behaviours() => components.OfType<MonoBehaviour>().ToList();

        internal static IEnumerable<GameObject> Subtree(GameObject g)
        {
            yield return g;
            foreach (var c in g.transform.children.ToArray())
                foreach (var d in Subtree(c.gameObject)) yield return d;
        }

        // ---- Lifecycle --------------------------------------------------------------------
        // Brings the behaviours of g's hierarchy (or just `only`) in line with their active/enabled state.
        internal static void Refresh(GameObject g, Component only = null)
        {
            if (inScene || g.destroyed || g.IsPrefab) return;
            foreach (var go in only != null ? new[] { g } : Subtree(g).ToArray())
                foreach (var c in go.components.ToArray())
                {
                    if ((only != null && c != only) || !(c is MonoBehaviour mb) || mb.destroyed) continue;
                    if (go.activeInHierarchy && !mb.awoken)
                    {
                        mb.awoken = true;
                        CallLifecycle(mb, "Awake");
                    }
                    bool active = go.activeInHierarchy && !mb.destroyed;
                    bool should = active && mb.enabled;
                    if (!active) StopCoroutines(mb, null);
                    if (should && !mb.live)
                    {
                        mb.live = true;
                        CallLifecycle(mb, "OnEnable");
                    }
                    else if (!should && mb.live)
                    {
                        mb.live = false;
                        CallLifecycle(mb, "OnDisable");
                    }
                }
        }

        internal static void CallAwake(ScriptableObject so)
        {
            foreach (var n in new[] { "Awake", "OnEnable" })
            {
                var m = FindMethod(so.GetType(), n, 0);
                if (m != null) Guard(() => m.Invoke(so, null));
            }
        }

        static readonly Dictionary<(Type, string), Action<Object>> callCache = new Dictionary<(Type, string), Action<Object>>();

        static Action<Object> Caller(Type t, string name)
        {
            if (callCache.TryGetValue((t, name), out var a)) return a;
            var m = FindMethod(t, name, 0);
            if (m != null)
            {
                var p = Expression.Parameter(typeof(Object));
                Expression call = Expression.Call(Expression.Convert(p, m.DeclaringType), m);
                // Any lifecycle method that returns IEnumerator, Update included, is started here
                // as a coroutine through StartReturned, while Unity accepts that form only for
                // some messages such as Start and reports an error for Update.
                if (typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
                    call = Expression.Call(typeof(Engine).GetMethod(nameof(StartReturned), BindingFlags.Static | BindingFlags.NonPublic), Expression.Convert(p, typeof(MonoBehaviour)), call);
                a = Expression.Lambda<Action<Object>>(call, p).Compile();
            }
            return callCache[(t, name)] = a;
        }

        // `IEnumerator Start()` etc. run as coroutines.
        static void StartReturned(MonoBehaviour mb, IEnumerator e) { if (e != null) mb.StartCoroutine(e); }

        internal static void CallLifecycle(MonoBehaviour mb, string name)
        {
            var a = Caller(mb.GetType(), name);
            if (a == null) return;
            try { a(mb); } catch (Exception e) { Report(e); }
        }

        internal static MethodInfo FindMethod(Type t, string name, int paramCount)
        {
            for (; t != null && t != typeof(object); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == paramCount && !m.IsGenericMethodDefinition) return m;
            return null;
        }

        // SendMessage: a method of that name with no parameter or one parameter.
        internal static bool CallMessage(MonoBehaviour mb, string name, object value)
        {
            var m = FindMethod(mb.GetType(), name, 1);
            object[] args = null;
            if (m != null && (value == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
                args = new[] { value };
            else
                m = FindMethod(mb.GetType(), name, 0);
            if (m == null) return false;
            var r = Guard(() => m.Invoke(mb, args));
            if (r is IEnumerator e) StartReturned(mb, e);
            return true;
        }

        // Runs game code, reporting (not rethrowing) what it throws.
        public static object Guard(Func<object> f)
        {
            try { return f(); }
            catch (Exception e) { Report(e); return null; }
        }
        public static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Report(e); }
        }

        /// <summary>Prints an exception as Unity does and records it in Exceptions.</summary>
        public static void Report(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        static void Raise(Action ev)
        {
            if (ev == null) return;
            foreach (Action h in ev.GetInvocationList()) Guard(h);
        }

        // ---- Frame loop -------------------------------------------------------------------
        /// <summary>One frame: fixed steps (FixedUpdate, physics), Update, Updated, coroutines, LateUpdate, LateUpdated, end of frame, destroys.</summary>
        public static void Frame()
        {
            Time.BeginFrame();
            Input.BeginFrame();
            RunStarts();
            while (Time.fixedTimeD + Time.fixedDeltaTime <= Time.timeD + 1e-7)
            {
                Time.fixedTimeD += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                try
                {
                    foreach (var mb in Behaviours())
                        if (mb.live && mb.started && !mb.destroyed) CallLifecycle(mb, "FixedUpdate");
                    Guard(() => Physics.Simulate(Time.fixedDeltaTime));
                    Guard(() => Physics2D.Simulate(Time.fixedDeltaTime));
                }
                finally { Time.inFixedStep = false; }
            }
            RunStarts();
            foreach (var mb in Behaviours())
                if (mb.live && mb.started && !mb.destroyed) CallLifecycle(mb, "Update");
            Raise(Updated);
            RunCoroutines(false);
            foreach (var mb in Behaviours())
                if (mb.live && mb.started && !mb.destroyed) CallLifecycle(mb, "LateUpdate");
            Raise(LateUpdated);
            RunCoroutines(true);
            foreach (var p in pendingDestroys.ToArray())
                if (p.time <= Time.timeD + 1e-7)
                {
                    pendingDestroys.Remove(p);
                    DestroyNow(p.obj);
                }
        }

        /// <summary>Runs frames until that much game time has passed (frame clock, 1/60 s each).</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds * 60.0 - 1e-4);
            for (int i = 0; i < frames; i++) Frame();
        }

        static void RunStarts()
        {
            foreach (var mb in Behaviours())
                if (mb.live && !mb.started && !mb.destroyed)
                {
                    mb.started = true;
                    CallLifecycle(mb, "Start");
                }
        }

        // ---- Coroutines -------------------------------------------------------------------
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in coroutines.ToArray())
                if (co.owner == (object)owner && (routine == null || co.stack.Contains(routine))) StopCoroutine(co);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (endOfFrame ? co.waitEndOfFrame : !co.waitEndOfFrame && Ready(co)) Step(co);
            }
        }

        static bool Ready(Coroutine co)
        {
            if (Time.frameCount < co.resumeFrame) return false;
            if (co.waitTime > 0 && Time.timeD + 1e-7 < co.waitTime) return false;
            if (co.waitFor != null && !co.waitFor.done) return false;
            if (co.waitOp != null && !co.waitOp.isDone) return false;
            return true;
        }

        // Runs the coroutine up to its next yield.
        static void Step(Coroutine co)
        {
            co.waitTime = 0; co.waitFor = null; co.waitOp = null; co.waitEndOfFrame = false;
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Report(e); StopCoroutine(co); return; }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { StopCoroutine(co); return; }
                    continue;
                }
                co.resumeFrame = Time.frameCount + 1;
                switch (top.Current)
                {
                    case WaitForSeconds w: co.waitTime = Time.timeD + w.seconds; return;
                    case WaitForEndOfFrame _: co.waitEndOfFrame = true; co.resumeFrame = 0; return;
                    case Coroutine c: if (!c.done) { co.waitFor = c; co.resumeFrame = 0; return; } continue;
                    case AsyncOperation op: co.waitOp = op; co.resumeFrame = 0; return;
                    case IEnumerator e: co.stack.Push(e); continue;
                    default: return;
                }
            }
        }

        // ---- Destroy ----------------------------------------------------------------------
        internal static void ScheduleDestroy(Object obj, float t) => pendingDestroys.Add((obj, Time.timeD + t));

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject g)
            {
                var all = Subtree(g).ToArray();
                foreach (var go in all)
                    foreach (var c in go.components.ToArray())
                        if (c is MonoBehaviour mb && mb.live && !mb.destroyed)
                        {
                            mb.live = false;
                            CallLifecycle(mb, "OnDisable");
                        }
                g.transform.parentT?.children.Remove(g.transform);
                g.transform.parentT = null;
                foreach (var go in all)
                {
                    foreach (var c in go.components.ToArray()) DestroyComponent(c);
                    go.destroyed = true;
                    objects.Remove(go);
                }
            }
            else if (obj is Transform)
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb && mb.live)
                {
                    mb.live = false;
                    CallLifecycle(mb, "OnDisable");
                }
                DestroyComponent(c);
                c.go.components.Remove(c);
            }
            else
                obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb, null);
                if (mb.awoken && !c.go.IsPrefab) CallLifecycle(mb, "OnDestroy");
            }
            c.destroyed = true;
            components.Remove(c);
        }
    }
}
