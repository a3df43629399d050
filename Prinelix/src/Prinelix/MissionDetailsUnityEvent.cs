/*
 * Serializable UnityEvent carrying an IMissionDetailsProvider, so listeners can be wired in the
 * inspector.
 */
using UnityEngine.Events;

namespace Prinelix
{
    [System.Serializable]
    public class MissionDetailsUnityEvent : UnityEvent<IMissionDetailsProvider>
    {

    }
}
