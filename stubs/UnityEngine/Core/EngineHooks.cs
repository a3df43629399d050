// Engine stand-in (UnityEngine): the internal calls from core's loop to the other parts of the stand-in.
// A partial method takes ONE implementation in the assembly, so each part implements its own names.
// Core does not call the component hooks for asset templates (loaded, not instantiated).
namespace UnityEngine
{
    internal static partial class EngineHooks
    {
        static partial void PhysicsFixedStep(float dt);
        static partial void MediaUpdate(float dt);
        static partial void PhysicsComponentAdded(Component c);
        static partial void PhysicsComponentRemoved(Component c);
        static partial void PhysicsObjectActivated(GameObject go);
        static partial void UIComponentAdded(Component c);
        static partial void UIComponentRemoved(Component c);
        static partial void MediaComponentAdded(Component c);
        static partial void MediaComponentRemoved(Component c);
        static partial void PhysicsReset();
        static partial void MediaReset();
        static partial void UIReset();

        internal static void FixedStep(float dt) => PhysicsFixedStep(dt);
        internal static void Media(float dt) => MediaUpdate(dt);

        internal static void ComponentAdded(Component c)
        {
            PhysicsComponentAdded(c); UIComponentAdded(c); MediaComponentAdded(c);
        }

        internal static void ComponentRemoved(Component c)
        {
            PhysicsComponentRemoved(c); UIComponentRemoved(c); MediaComponentRemoved(c);
        }

        internal static void Activated(GameObject go) => PhysicsObjectActivated(go);

        internal static void Reset()
        {
            PhysicsReset(); MediaReset(); UIReset();
        }
    }
}
