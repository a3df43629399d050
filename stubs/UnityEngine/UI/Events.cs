// Engine stand-in (UnityEngine.Events): UnityEvent and UnityAction. Calls set in the data run first, then
// listeners in the order they were added; a listener added or removed during Invoke takes effect from the
// next Invoke.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Runtime listeners are not serialized, so an instantiated copy starts without them.
        [NonSerialized] private List<Delegate> _calls;
        // The calls the data sets (as the inspector does); they survive Instantiate and run first.
        [SerializeField] private List<PersistentCall> _persistentCalls = new List<PersistentCall>();

        private List<Delegate> Calls => _calls ??= new List<Delegate>();
        internal void Add(Delegate call) { if (call != null) Calls.Add(call); }
        internal void Remove(Delegate call) => Calls.RemoveAll(c => c.Equals(call));
        internal Delegate[] Snapshot() => Calls.ToArray();
        public void RemoveAllListeners() => Calls.Clear();

        internal void InvokePersistent(params object[] args)
        {
            foreach (var call in _persistentCalls.ToArray())
            {
                if (!call.Target) continue;
                var given = call.Argument != null ? new object[] { call.Argument } : args;
                var all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                MethodInfo m = null;
                for (var t = call.Target.GetType(); m == null && t != null; t = t.BaseType)
                    m = Array.Find(t.GetMethods(all | BindingFlags.DeclaredOnly), x => x.Name == call.Method && x.GetParameters().Length <= given.Length);
                if (m == null) Debug.LogError("No method '" + call.Method + "' on " + call.Target.GetType().Name + ".");
                else if (m.GetParameters().Length == 0) m.Invoke(call.Target, null);
                else m.Invoke(call.Target, call.Argument == null ? args : new[] { Convert.ChangeType(call.Argument, m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) });
            }
        }
    }

    // A method of an object, by name, that an event calls (with the event's argument if it takes one, or
    // the fixed Argument the data gives, e.g. a property setter "set_text" with a text).
    [Serializable]
    public class PersistentCall
    {
        public Object Target;
        public string Method;
        public string Argument;
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { InvokePersistent(); foreach (UnityAction call in Snapshot()) call(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void Invoke(T0 arg0) { InvokePersistent(arg0); foreach (UnityAction<T0> call in Snapshot()) call(arg0); }
    }
}
