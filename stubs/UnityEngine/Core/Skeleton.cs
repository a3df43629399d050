// Engine stand-in (UnityEngine): the base types of the object model and the types several parts of the
// stand-in share, declared partial so that each part adds its members in its own file.
namespace UnityEngine
{
    public partial class Object { }
    public partial class Component : Object { }
    public partial class Behaviour : Component { }
    public partial class MonoBehaviour : Behaviour { }
    public partial class ScriptableObject : Object { }
    public sealed partial class GameObject : Object { }
    public partial class Transform : Component { }
    public sealed partial class RectTransform : Transform { }
    public partial class Renderer : Component { }
    public partial class Collider : Component { }
    public partial class Texture : Object { }
    public partial class Texture2D : Texture { }
    public sealed partial class Sprite : Object { }
    public partial class Material : Object { }
    public sealed partial class Mesh : Object { }
    public sealed partial class AudioClip : Object { }
    public partial struct Vector2 { }
    public partial struct Vector3 { }
    public partial struct Quaternion { }
    public partial struct Color { }
    public partial struct Rect { }
    public partial struct Bounds { }
    public partial struct Ray { }
}
