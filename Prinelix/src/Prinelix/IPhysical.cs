namespace Prinelix
{
    using UnityEngine;

    /// <summary>
    /// Provides an easy way of creating and managing physical game object properties such as colliders and rigidbodies.
    /// </summary>
    public interface IPhysical : IBase
    {
        /// <summary>
        /// Lower-case to match the Unity member it stands in for.
        /// </summary>
        Rigidbody rigidbody { get; }
        /// <summary>
        /// NonKinematic shows whether physics currently drives the body.
        /// </summary>
        bool NonKinematic { get; }
        /// <summary>
        /// Enable and disable physics are paired, for example when picking up and dropping.
        /// </summary>
        void EnablePhysics();
        void DisablePhysics();
    }
}
