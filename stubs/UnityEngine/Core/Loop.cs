// Engine stand-in (UnityEngine): the player loop. Keeps the scene's objects and scripts, sends the
// messages in the engine's order, runs Invoke timers and ends destroyed objects at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Loop
    {
        internal static readonly List<GameObject> SceneObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_starts = new List<MonoBehaviour>();
        static readonly List<(Object obj, float due)> s_destroys = new List<(Object, float)>();
        static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static bool InFixed;
        internal static int FixedSteps;

        class InvokeEntry { public MonoBehaviour b; public string name; public float due, rate; }

        internal static void Register(GameObject go, bool tree)
        {
            SceneObjects.Add(go);
            foreach (var c in go._components) RegisterComponent(c);
            if (tree) foreach (var ch in go.transform._children) Register(ch._go, true);
        }

        internal static void RegisterComponent(Component c)
        {
            if (c is MonoBehaviour b) s_behaviours.Add(b);
            EngineHooks.ComponentAdded(c);
        }

        internal static int RootIndex(GameObject go) =>
            SceneObjects.Where(g => g.transform._parent == null && g._scene == go._scene).ToList().IndexOf(go);

        // Brings the scripts of go (and its children) in line with their active/enabled state:
        // Awake on first activation, OnEnable/OnDisable on changes, Start queued for the next update.
        internal static void Refresh(GameObject go, bool tree = true)
        {
            if (go._destroyed || go._isAsset) return;
            foreach (var c in go._components.ToArray())
                if (c is MonoBehaviour b) Refresh(b);
            if (tree) foreach (var ch in go.transform._children.ToArray()) Refresh(ch._go);
        }

        static void Refresh(MonoBehaviour b)
        {
            if (b._destroyed) return;
            bool active = b._go.activeInHierarchy;
            if (active && !b._awakened)
            {
                b._awakened = true;
                Send(b, "Awake");
                if (b._destroyed) return;
                active = b._go.activeInHierarchy;
            }
            bool live = active && b._enabled;
            if (live && !b._enableCalled)
            {
                b._enableCalled = true;
                if (!b._started && !b._startQueued) { b._startQueued = true; s_starts.Add(b); }
                Send(b, "OnEnable");
            }
            else if (!live && b._enableCalled)
            {
                b._enableCalled = false;
                Send(b, "OnDisable");
            }
            if (!active) Coroutines.Stop(b, c => true);
        }

        internal static MethodInfo FindMessage(Type type, string name, int argc)
        {
            lock (s_methods)
            {
                if (s_methods.TryGetValue((type, name, argc), out var m)) return m;
                for (var t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc && !x.ContainsGenericParameters);
                return s_methods[(type, name, argc)] = m;
            }
        }

        // Calls a message on a script; an exception is logged and does not stop the loop.
        internal static bool Send(MonoBehaviour b, string name, object arg = null, bool withArg = false)
        {
            if (!SendAny(b, name, arg, withArg, out var result)) return false;
            if (result is IEnumerator e && !b._destroyed && b._go.activeInHierarchy) b.StartCoroutine(e);
            return true;
        }

        internal static bool SendAny(Object target, string name) => SendAny(target, name, null, false, out _);

        static bool SendAny(Object target, string name, object arg, bool withArg, out object result)
        {
            result = null;
            MethodInfo m = withArg ? FindMessage(target.GetType(), name, 1) : null;
            object[] args = null;
            if (m != null) args = new[] { arg };
            else if ((m = FindMessage(target.GetType(), name, 0)) == null) return false;
            try { result = m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target); }
            catch (ArgumentException e) { Debug.LogException(e, target); }
            return true;
        }

        internal static void SendAll(string name, Func<MonoBehaviour, bool> when, object arg = null, bool withArg = false)
        {
            foreach (var b in s_behaviours.ToArray())
                if (!b._destroyed && when(b)) Send(b, name, arg, withArg);
        }

        static bool Running(MonoBehaviour b) => b._started && b._enableCalled;

        internal static void RunStarts()
        {
            for (int guard = 0; s_starts.Count > 0 && guard < 100; guard++)
            {
                var list = s_starts.ToArray();
                s_starts.Clear();
                foreach (var b in list)
                {
                    b._startQueued = false;
                    if (b._destroyed || b._started || !b._enableCalled) continue;
                    b._started = true;
                    Send(b, "Start");
                }
            }
        }

        // One frame, in the engine's order.
        internal static void Frame()
        {
            Time.BeginFrame();
            StandIn.InputState.BeginFrame();
            RunStarts();
            while (Time.timeScale > 0f && Time.s_fixedTime + Time.fixedDeltaTime <= Time.s_time + 1e-5f)
            {
                Time.s_fixedTime += Time.fixedDeltaTime;
                InFixed = true;
                try
                {
                    SendAll("FixedUpdate", Running);
                    EngineHooks.FixedStep(Time.fixedDeltaTime);
                    FixedSteps++;
                    Coroutines.Resume(Coroutines.Wait.Fixed);
                }
                finally { InFixed = false; }
            }
            AsyncOperation.Advance();
            RunStarts();
            SendAll("Update", Running);
            Coroutines.Resume(Coroutines.Wait.Frame);
            RunInvokes();
            SendAll("LateUpdate", Running);
            EngineHooks.Media(Time.deltaTime);
            Event.s_inGUI = true;
            try { SendAll("OnGUI", Running); }
            finally { Event.s_inGUI = false; }
            Coroutines.Resume(Coroutines.Wait.EndOfFrame);
            if (StandIn.Engine.QuitRequested) Application.SendQuit();
            RunDestroys();
            StandIn.InputState.EndFrame();
        }

        internal static void AddInvoke(MonoBehaviour b, string name, float time, float rate)
        {
            if (FindMessage(b.GetType(), name, 0) == null)
            {
                Debug.LogError("Trying to Invoke method: " + b.GetType().Name + "." + name + " couldn't be called.");
                return;
            }
            s_invokes.Add(new InvokeEntry { b = b, name = name, due = Time.time + time, rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour b, string name) =>
            s_invokes.RemoveAll(e => e.b == (object)b && (name == null || e.name == name));

        static void RunInvokes()
        {
            foreach (var e in s_invokes.ToArray())
            {
                if (!s_invokes.Contains(e) || e.due > Time.time) continue;
                if (e.b._destroyed) { s_invokes.Remove(e); continue; }
                // A rate of zero or less is taken as a single call here; Unity's InvokeRepeating
                // throws for a repeat rate below 0.00001.
                if (e.rate > 0f) e.due += e.rate;
                else s_invokes.Remove(e);
                Send(e.b, e.name);
            }
        }

        internal static void QueueDestroy(Object obj, float t) => s_destroys.Add((obj, Time.time + t));

        static void RunDestroys()
        {
            for (int guard = 0; guard < 10 && s_destroys.Any(d => d.due <= Time.time); guard++)
            {
                var due = s_destroys.Where(d => d.due <= Time.time).ToList();
                s_destroys.RemoveAll(d => d.due <= Time.time);
                foreach (var d in due) DestroyNow(d.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj._destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    var all = go.Below(true).ToList();
                    foreach (var g in all)
                        foreach (var b in g._components.OfType<MonoBehaviour>().ToArray())
                            if (b._enableCalled) { b._enableCalled = false; Send(b, "OnDisable"); }
                    foreach (var g in all)
                        foreach (var b in g._components.OfType<MonoBehaviour>().ToArray())
                            if (b._awakened && !b._destroyed) { b._awakened = false; Send(b, "OnDestroy"); }
                    if (go.transform._parent != null) go.transform._parent._children.Remove(go.transform);
                    foreach (var g in all)
                    {
                        foreach (var c in g._components.ToArray()) Unlink(c);
                        g._destroyed = true;
                        if (!g._isAsset) SceneObjects.Remove(g);
                    }
                    break;
                case Transform t:
                    Debug.LogError("Destroying the Transform component of '" + t.name + "' is not permitted. Destroy the GameObject instead.");
                    break;
                // No RequireComponent check is made before removal, so a component that another
                // one requires is destroyed anyway; Unity logs an error and keeps it.
                case Component c:
                    if (c is MonoBehaviour mb)
                    {
                        if (mb._enableCalled) { mb._enableCalled = false; Send(mb, "OnDisable"); }
                        if (mb._awakened) { mb._awakened = false; Send(mb, "OnDestroy"); }
                    }
                    if (c._destroyed) return;
                    c._go._components.Remove(c);
                    Unlink(c);
                    break;
                default:
                    if (obj is ScriptableObject) { SendAny(obj, "OnDisable"); SendAny(obj, "OnDestroy"); }
                    obj._destroyed = true;
                    break;
            }
        }

        static void Unlink(Component c)
        {
            c._destroyed = true;
            if (c is MonoBehaviour b)
            {
                s_behaviours.Remove(b);
                Coroutines.Stop(b, x => true);
                CancelInvoke(b, null);
            }
            if (!c._go._isAsset) EngineHooks.ComponentRemoved(c);
        }

        // Destroys the roots of scenes now (scene unload, Engine.Reset).
        internal static void DestroyRoots(Func<GameObject, bool> which)
        {
            foreach (var go in SceneObjects.Where(g => g.transform._parent == null && which(g)).ToArray()) DestroyNow(go);
        }

        internal static void Clear()
        {
            SceneObjects.Clear();
            s_behaviours.Clear();
            s_starts.Clear();
            s_destroys.Clear();
            s_invokes.Clear();
            InFixed = false;
            FixedSteps = 0;
        }
    }
}
