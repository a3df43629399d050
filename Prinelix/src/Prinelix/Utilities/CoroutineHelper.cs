using System.Collections;
using UnityEngine;

namespace Prinelix.Utilities
{
    // Runs coroutines for code that has no behaviour of its own.
    public class CoroutineHelper : Singleton<CoroutineHelper>
    {
        public static new Coroutine StartCoroutine(IEnumerator routine)
        {
            MonoBehaviour host = Instance;
            return host != null ? host.StartCoroutine(routine) : null;
        }
    }
}
