// Engine stand-in (UnityEngine.SceneManagement): scenes without scene files. Loading a scene in Single
// mode destroys the objects of the loaded scenes (not the DontDestroyOnLoad ones), makes the new scene
// active (new objects go there) and raises sceneLoaded; what the scene holds is created by code.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal sealed class SceneData
    {
        public string name;
        public int buildIndex;
        public bool isLoaded;
    }

    public struct Scene
    {
        readonly SceneData _data;
        internal Scene(SceneData data) { _data = data; }

        public string name => _data?.name;
        public int buildIndex => _data?.buildIndex ?? -1;
        public bool isLoaded => _data != null && _data.isLoaded;
        public bool IsValid() => _data != null;
    }

    public static class SceneManager
    {
        internal static SceneData ActiveSceneData = NewScene(0);
        internal static readonly SceneData DontDestroyScene = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, isLoaded = true };
        static readonly List<SceneData> s_loaded = new List<SceneData> { ActiveSceneData };

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>
        /// Any index gives a scene named Scene plus that number; Unity fails with an error for an
        /// index outside the build settings.
        /// </summary>
        static SceneData NewScene(int index) => new SceneData { name = "Scene" + index, buildIndex = index };
        /// <summary>
        /// A name not of the form Scene followed by a number still gives a loadable scene with
        /// buildIndex -1; Unity logs an error and loads nothing for a scene missing from the build
        /// settings.
        /// </summary>
        static SceneData NewScene(string name) =>
            name.StartsWith("Scene") && int.TryParse(name.Substring(5), out int i) ? NewScene(i) : new SceneData { name = name, buildIndex = -1 };

        public static Scene GetActiveScene() => new Scene(ActiveSceneData);

        /// <summary>
        /// The load and the sceneLoaded handlers run during this call, so the new scene is active
        /// when it returns; Unity completes a LoadScene call only on the next frame.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Load(NewScene(sceneBuildIndex), mode);
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Load(NewScene(sceneName), mode);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var s = NewScene(sceneBuildIndex);
            return new AsyncOperation(() => Load(s, mode));
        }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var s = NewScene(sceneName);
            return new AsyncOperation(() => Load(s, mode));
        }

        static void Load(SceneData s, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                Loop.DestroyRoots(g => g._scene != DontDestroyScene);
                s_loaded.Clear();
                ActiveSceneData = s;
                }
            s_loaded.Add(s);
            FinishLoad(s, mode);
        }

        internal static void FinishLoad(SceneData s, LoadSceneMode mode)
        {
            s.isLoaded = true;
            foreach (var h in sceneLoaded?.GetInvocationList() ?? Array.Empty<Delegate>())
            {
                try { ((Action<Scene, LoadSceneMode>)h)(new Scene(s), mode); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void Reset()
        {
            sceneLoaded = null;
            ActiveSceneData = NewScene(0);
            s_loaded.Clear();
            s_loaded.Add(ActiveSceneData);
        }
    }
}
