using UnityEngine;

namespace Prinelix
{
    // Instance is the live T. A missing one is made on a new GameObject when T is itself a Singleton
    // (the game's managers), never while the game quits; other types (player parts, views) are only
    // looked up, so callers can test them for null.
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                    if (_instance == null && !Game.IsQuitting && typeof(Singleton<T>).IsAssignableFrom(typeof(T)))
                    {
                        _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                }
                return _instance;
            }
        }

        protected virtual void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }
    }
}
