// The stand-in engine's heart: the scene, the Unity message rules (Awake, OnEnable, Start, Update,
// LateUpdate, OnDisable, OnDestroy), coroutines, Invoke and the simulated frame loop. Not part of
// Unity's API; the stand-in player (stubs/Player) drives it.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly HashSet<Component> awake = new HashSet<Component>();
        static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeCall> invokes = new List<InvokeCall>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static int inFlight;

        /// <summary>Set by Application.Quit; the player stops its loop.</summary>
        public static bool quitRequested;
        public static int RequestsInFlight { get { return Volatile.Read(ref inFlight); } }

        public static void Post(Action action) { posted.Enqueue(action); }
        public static void BeginRequest() { Interlocked.Increment(ref inFlight); }
        public static void EndRequest() { Interlocked.Decrement(ref inFlight); }

        class InvokeCall { public MonoBehaviour target; public string method; public float time; }

        internal static void Register(GameObject go) { roots.Add(go); }

        /// <summary>Every object of the scene (prefab templates excluded), parents before children.</summary>
        public static IEnumerable<GameObject> SceneObjects()
        {
            return roots.Where(r => !r.isPrefab && !r.destroyed).ToList()
                .SelectMany(r => r.transform.SelfAndDescendants()).Select(t => t.gameObject);
        }

        // ---- messages ----
        public static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            methods[key] = m;
            return m;
        }

        /// <summary>Calls a message by name, as Unity does; an exception is logged and stops only this call.</summary>
        public static bool CallMessage(Component c, string name, object arg)
        {
            var m = FindMethod(c.GetType(), name);
            if (m == null) return false;
            try
            {
                object result = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
                var routine = result as IEnumerator;
                if (routine != null && c is MonoBehaviour && (name == "Start" || m.ReturnType == typeof(IEnumerator)))
                    StartCoroutine((MonoBehaviour)c, routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }
        internal static void Call(Component c, string name) { CallMessage(c, name, null); }

        internal static bool IsAwake(Component c) { return awake.Contains(c); }

        internal static void Wake(Component c)
        {
            if (c.destroyed || !c.gameObject.activeInHierarchy) return;
            if (awake.Add(c))
            {
                var mb = c as MonoBehaviour;
                if (mb != null) behaviours.Add(mb);
                Call(c, "Awake");
                if (c.destroyed || !c.gameObject.activeInHierarchy) return;
            }
            var b = c as Behaviour;
            if (b != null && b.enabled) Call(c, "OnEnable");
        }

        internal static void Activate(GameObject go)
        {
            foreach (var t in go.transform.SelfAndDescendants().ToList())
            {
                if (!t.gameObject.activeSelf) continue;
                if (!t.gameObject.activeInHierarchy) continue;
                foreach (var c in t.gameObject.components.ToList()) Wake(c);
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var t in go.transform.SelfAndDescendants().ToList())
            {
                if (!t.gameObject.activeInHierarchy) continue;
                foreach (var c in t.gameObject.components.ToList())
                {
                    var b = c as Behaviour;
                    if (b != null && b.enabled && awake.Contains(c)) Call(c, "OnDisable");
                    if (c is MonoBehaviour) StopAllCoroutines((MonoBehaviour)c);
                }
            }
        }

        // ---- destruction ----
        internal static void Destroy(Object obj, float delay)
        {
            if (ReferenceEquals(obj, null)) return;
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            var go = obj as GameObject;
            var comp = obj as Component;
            if (go != null)
            {
                if (go.activeInHierarchy) Deactivate(go);
                foreach (var t in go.transform.SelfAndDescendants().Reverse().ToList())
                {
                    foreach (var c in t.gameObject.components.ToList()) Finish(c);
                    t.gameObject.destroyed = true;
                }
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                roots.Remove(go);
            }
            else if (comp != null)
            {
                var b = comp as Behaviour;
                if (b != null && b.enabled && awake.Contains(comp) && comp.gameObject.activeInHierarchy) Call(comp, "OnDisable");
                Finish(comp);
                comp.gameObject.components.Remove(comp);
            }
            else obj.destroyed = true;
        }

        static void Finish(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                StopAllCoroutines(mb);
                CancelInvoke(mb, null);
                if (awake.Contains(c)) Call(c, "OnDestroy");
                behaviours.Remove(mb);
                started.Remove(mb);
            }
            awake.Remove(c);
            c.destroyed = true;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, root = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, object key)
        {
            // A string matches by the name of a coroutine's iterator type, so this also stops
            // coroutines started from an IEnumerator; Unity stops by name only those started with
            // the string overload.
            foreach (var co in coroutines.Where(c => c.owner == owner && (c == key || c.root == key ||
                (key is string && c.root.GetType().Name.Contains("<" + key + ">")))).ToList())
                Stop(co);
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines.Where(c => ReferenceEquals(c.owner, owner)).ToList()) Stop(co);
        }

        static void Stop(Coroutine co) { co.done = true; coroutines.Remove(co); }

        static bool Waiting(Coroutine co)
        {
            var w = co.waitingOn;
            if (w is float) return Time.time < (float)w;
            var c = w as Coroutine;
            if (c != null) return !c.done;
            var custom = w as CustomYieldInstruction;
            return custom != null && custom.keepWaiting;
        }

        /// <summary>Runs a coroutine until its next yield, or to its end.</summary>
        static void Step(Coroutine co)
        {
            co.waitingOn = null;
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(co); return; }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Stop(co); return; }
                    continue;
                }
                var y = top.Current;
                if (y is WaitForSeconds) { co.waitingOn = Time.time + ((WaitForSeconds)y).seconds; return; }
                var custom = y as CustomYieldInstruction;
                if (custom != null)
                {
                    if (!custom.keepWaiting) continue;
                    co.waitingOn = custom;
                    return;
                }
                if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
                co.waitingOn = y as YieldInstruction;
                return;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done) continue;
                if (endOfFrame != (co.waitingOn is WaitForEndOfFrame)) continue;
                if (Waiting(co)) continue;
                Step(co);
            }
        }

        // ---- Invoke ----
        internal static void Invoke(MonoBehaviour target, string method, float time)
        {
            invokes.Add(new InvokeCall { target = target, method = method, time = Time.time + time });
        }
        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            invokes.RemoveAll(i => ReferenceEquals(i.target, target) && (method == null || i.method == method));
        }
        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return invokes.Any(i => ReferenceEquals(i.target, target) && i.method == method);
        }

        static void RunInvokes()
        {
            foreach (var call in invokes.ToList())
            {
                if (!invokes.Contains(call) || Time.time < call.time) continue;
                invokes.Remove(call);
                if (call.target)
                    CallMessage(call.target, call.method, null);
            }
        }

        // ---- the frame ----
        static bool Runs(MonoBehaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }

        /// <summary>
        /// No FixedUpdate message is ever sent, unlike Unity; a coroutine yielding
        /// WaitForFixedUpdate just resumes at the next non-end-of-frame coroutine pass.
        /// </summary>
        public static void Frame()
        {
            Action a;
            while (posted.TryDequeue(out a))
            {
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            }
            Time.Advance(FrameTime);
            foreach (var b in behaviours.ToList())
                if (Runs(b) && started.Add(b)) Call(b, "Start");
            foreach (var b in behaviours.ToList())
                if (Runs(b) && started.Contains(b)) Call(b, "Update");
            RunInvokes();
            // A coroutine started earlier in this frame that yielded null is stepped again here,
            // in the same frame; Unity resumes it only on the next frame.
            RunCoroutines(false);
            foreach (var b in behaviours.ToList())
                if (Runs(b) && started.Contains(b)) Call(b, "LateUpdate");
            RunCoroutines(true);
            foreach (var d in destroyQueue.Where(d => d.Value <= Time.time).ToList())
            {
                destroyQueue.Remove(d);
                DestroyNow(d.Key);
            }
            Input.EndFrame();
        }

        /// <summary>Ends the scene and all that runs in it, so a new one can start (a new start of the player).</summary>
        public static void Reset()
        {
            foreach (var go in roots.ToList()) DestroyNow(go);
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            Action a;
            while (posted.TryDequeue(out a)) { }
            quitRequested = false;
            PlayerPrefs.Reload();
        }

        /// <summary>Runs frames for the given simulated seconds.</summary>
        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds && !quitRequested; t += FrameTime) Frame();
        }
    }
}
