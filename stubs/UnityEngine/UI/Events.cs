// Engine stand-in (UnityEngine.Events): UnityEvent and UnityAction. Listeners run in the order they were
// added; a listener added or removed during Invoke takes effect from the next Invoke.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Runtime listeners are not serialized, so an instantiated copy starts without them.
        [NonSerialized] private List<Delegate> _calls;

        private List<Delegate> Calls => _calls ??= new List<Delegate>();
        internal void Add(Delegate call) { if (call != null) Calls.Add(call); }
        internal void Remove(Delegate call) => Calls.RemoveAll(c => c.Equals(call));
        internal Delegate[] Snapshot() => Calls.ToArray();
        public void RemoveAllListeners() => Calls.Clear();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { foreach (UnityAction call in Snapshot()) call(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in Snapshot()) call(arg0); }
    }
}
