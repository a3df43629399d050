// Stand-in for Odin Inspector (Sirenix.OdinInspector): the serialized base classes. The library's
// extra serialization (interfaces, dictionaries) is not needed here, because the engine stand-in copies
// every field itself, so they are plain MonoBehaviour and ScriptableObject subclasses.
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public abstract class SerializedMonoBehaviour : MonoBehaviour { }

    public abstract class SerializedScriptableObject : ScriptableObject { }
}
