// Stand-in for UnityEngine.Events: runtime listeners, and the persistent ones that a view wires as
// the Inspector does (a method of a target by name, with an optional constant argument).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        internal class PersistentCall { public Object target; public string method; public object argument; public bool hasArgument; }
        internal List<PersistentCall> persistent = new List<PersistentCall>();

        /// <summary>Wires a method of the target by name, as the Inspector does.</summary>
        public void AddPersistentListener(Object target, string method, object argument, bool hasArgument)
        {
            persistent.Add(new PersistentCall { target = target, method = method, argument = argument, hasArgument = hasArgument });
        }

        internal void CopyPersistentFrom(UnityEventBase other, Func<Object, Object> map)
        {
            persistent = other.persistent.Select(p => new PersistentCall { target = map(p.target), method = p.method, argument = p.argument, hasArgument = p.hasArgument }).ToList();
        }


        protected void InvokePersistent(object dynamicArgument, bool hasDynamic)
        {
            foreach (var p in persistent.ToList())
            {
                if (!p.target) continue;
                var m = Engine.FindMethod(p.target.GetType(), p.method);
                if (m == null) { Debug.LogError("Missing method " + p.method + " on " + p.target.GetType().Name); continue; }
                var ps = m.GetParameters();
                object[] args = null;
                if (ps.Length == 1)
                    args = new[] { p.hasArgument ? Convert.ChangeType(p.argument, ps[0].ParameterType) : dynamicArgument };
                m.Invoke(p.target, args);
            }
        }

        protected static void Run(Action a)
        {
            try { a(); }
            catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke()
        {
            Run(() => InvokePersistent(null, false));
            foreach (var l in listeners.ToList()) Run(() => l());
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke(T0 arg0)
        {
            Run(() => InvokePersistent(arg0, true));
            foreach (var l in listeners.ToList()) Run(() => l(arg0));
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        readonly List<UnityAction<T0, T1>> listeners = new List<UnityAction<T0, T1>>();
        public void AddListener(UnityAction<T0, T1> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke(T0 arg0, T1 arg1)
        {
            // Persistent calls receive neither argument here, unlike Unity, which passes both
            // arguments to dynamic persistent calls.
            Run(() => InvokePersistent(null, false));
            foreach (var l in listeners.ToList()) Run(() => l(arg0, arg1));
        }
    }
}
