using UnityEngine;

namespace StrandedMod
{
    /// <summary>
    /// Finds or lazily creates one component of type T. A created one goes on the shared
    /// ModContainer object, which survives scene loads.
    /// </summary>
    public class PosSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        /// <summary>
        /// Lock is per PosSingleton object, while instance is shared by every PosSingleton of the
        /// same T.
        /// </summary>
        readonly object Lock = new object();

        private bool applicationIsQuitting = false;

        public T Instance
        {
            get
            {
                if (applicationIsQuitting)
                {
                    Debug.LogWarning("[Singleton] Instance '" + typeof(T) + "' already destroyed on application quit." + " Won't create again - returning null.");

                    return null;
                }

                lock (Lock)
                {
                    if (PosSingleton<T>.instance != null)
                    {
                        return PosSingleton<T>.instance;
                    }

                    PosSingleton<T>.instance = (T)FindObjectOfType(typeof(T));

                    // With more than one T present, the first one found is returned after logging,
                    // and nothing is created.
                    if (FindObjectsOfType(typeof(T)).Length > 1)
                    {
                        Debug.LogError("[Singleton] Something went really wrong " + "- there should never be more than 1 singleton!");

                        return PosSingleton<T>.instance;
                    }

                    if (PosSingleton<T>.instance == null)
                    {
                        // Reuses ModContainer when it is set, otherwise creates it and stores it
                        // back. All created singletons share that one GameObject, and the rename
                        // below renames it for the last T added.
                        GameObject posSingleton = StrandedModMain.ModContainer != null ? StrandedModMain.ModContainer : (StrandedModMain.ModContainer = new GameObject("ModContainer"));

                        PosSingleton<T>.instance = posSingleton.AddComponent<T>();

                        posSingleton.name = "(singleton) " + typeof(T).ToString();

                        DontDestroyOnLoad(posSingleton);

                        Debug.Log("[Singleton] An instance of " + typeof(T) + " is needed in the scene, so '" + posSingleton + "' was created with DontDestroyOnLoad.");
                    }
                    else
                    {
                        Debug.Log("[Singleton] Using instance already created: " + PosSingleton<T>.instance.gameObject.name);
                    }

                    return PosSingleton<T>.instance;
                }
            }
        }

        /// When Unity quits, it destroys objects in a random order.
        /// In principle, a Singleton is only destroyed when application quits.
        /// If any script calls Instance after it have been destroyed,
        ///   it will create a buggy ghost object that will stay on the Editor scene
        ///   even after stopping playing the Application. Really bad!
        /// So, this was made to be sure we're not creating that buggy ghost object.
        public void OnDestroy()
        {
            applicationIsQuitting = true;
        }
    }
}
