// Stand-in for Unity's UnityEngine.Events: UnityEvent and UnityAction (engine not rebuilt; see README "Stand-ins").
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>
    /// Only run-time listeners are kept here; Unity's UnityEventBase also stores persistent calls
    /// set in the Inspector and invokes them on Invoke, which this stub has none of.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        // Listeners added at run time; not serialized, so Instantiate does not copy them (as in Unity).
        [NonSerialized] internal List<Delegate> listeners = new List<Delegate>();
        internal void Add(Delegate d) { if (d != null) listeners.Add(d); }
        internal void Remove(Delegate d) => listeners.Remove(d);
        public void RemoveAllListeners() => listeners.Clear();
        protected void InvokeAll(Action<Delegate> call)
        {
            foreach (var d in listeners.ToArray()) Engine.Guard(() => call(d));
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() => InvokeAll(d => ((UnityAction)d)());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) => InvokeAll(d => ((UnityAction<T0>)d)(arg0));
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1) => InvokeAll(d => ((UnityAction<T0, T1>)d)(arg0, arg1));
    }
}
