// Engine stand-in (UnityEngine): the host API (not part of the engine's own API). The host (stubs/Player)
// and tests boot the game assembly, run frames with simulated time and set the input of the next frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    public static class Engine
    {
        public static float FrameDelta { get; } = 1f / 60f;
        public static bool QuitRequested { get; set; }
        public static string DataPath { get; set; }
        public static TextWriter LogWriter { get; set; } = Console.Out;

        // Runs the [RuntimeInitializeOnLoadMethod] methods around the load of scene 0, as the engine starts.
        public static void Boot(params Assembly[] assemblies)
        {
            var methods = assemblies.SelectMany(a => a.GetTypes())
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Select(m => (m, a: m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()))
                .Where(x => x.a != null && x.m.GetParameters().Length == 0 && !x.m.ContainsGenericParameters).ToList();
            void Run(Func<RuntimeInitializeLoadType, bool> when)
            {
                foreach (var (m, a) in methods.Where(x => when(x.a.loadType)))
                {
                    try { m.Invoke(null, null); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                }
            }
            Run(t => t == RuntimeInitializeLoadType.SubsystemRegistration);
            Run(t => t == RuntimeInitializeLoadType.AfterAssembliesLoaded);
            Run(t => t == RuntimeInitializeLoadType.BeforeSplashScreen);
            Run(t => t == RuntimeInitializeLoadType.BeforeSceneLoad);
            // Scene 0 is only marked loaded and sceneLoaded raised, with no objects created for
            // it; Unity loads the first scene of the build settings together with its contents.
            SceneManager.FinishLoad(SceneManager.ActiveSceneData, LoadSceneMode.Single);
            Run(t => t == RuntimeInitializeLoadType.AfterSceneLoad);
        }

        public static void Frame() => Loop.Frame();

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n && !QuitRequested; i++) Loop.Frame();
        }

        public static void RunSeconds(float s)
        {
            float end = Time.unscaledTime + s - FrameDelta * 0.5f;
            while (Time.unscaledTime < end && !QuitRequested) Loop.Frame();
        }

        // Destroys every object and clears scenes, time, input, assets and every part's static state.
        public static void Reset()
        {
            // Objects an OnDestroy makes (a manager looked up to unsubscribe) go too.
            for (int i = 0; i < 5 && Loop.SceneObjects.Count > 0; i++) Loop.DestroyRoots(g => true);
            Loop.Clear();
            Coroutines.Clear();
            AsyncOperation.Clear();
            SceneManager.Reset();
            Assets.Reset();
            Time.Reset();
            InputState.Clear();
            Cursor.Reset();
            Application.Reset();
            QuitRequested = false;
            EngineHooks.Reset();
        }
    }

    public static class InputState
    {
        internal static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, bool> s_pending = new Dictionary<KeyCode, bool>();
        static readonly List<KeyCode> s_presses = new List<KeyCode>(), s_releases = new List<KeyCode>();

        public static Vector3 MousePosition { get; set; }

        // Down on the next frame (and held during it), up on the frame after.
        public static void PressKey(KeyCode key) => s_presses.Add(key);
        public static void SetKey(KeyCode key, bool held) => s_pending[key] = held;
        public static void PressMouseButton(int button) => PressKey(KeyCode.Mouse0 + button);
        public static void SetMouseButton(int button, bool held) => SetKey(KeyCode.Mouse0 + button, held);

        public static void Clear()
        {
            s_held.Clear(); s_down.Clear(); s_up.Clear();
            s_pending.Clear(); s_presses.Clear(); s_releases.Clear();
            MousePosition = default;
        }

        internal static void BeginFrame()
        {
            foreach (var k in s_releases) if (s_held.Remove(k)) s_up.Add(k);
            s_releases.Clear();
            foreach (var kv in s_pending)
            {
                if (kv.Value && s_held.Add(kv.Key)) s_down.Add(kv.Key);
                else if (!kv.Value && s_held.Remove(kv.Key)) s_up.Add(kv.Key);
            }
            s_pending.Clear();
            foreach (var k in s_presses)
            {
                if (s_held.Add(k)) s_down.Add(k);
                s_releases.Add(k);
            }
            s_presses.Clear();
            Event.FromInput(s_down);
        }

        internal static void EndFrame()
        {
            s_down.Clear();
            s_up.Clear();
        }
    }
}
