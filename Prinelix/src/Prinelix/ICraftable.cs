namespace Prinelix
{
    using UnityEngine;
    using UnityEngine.Events;

    /// <summary>
    /// Provides an easy way of defining craftable objects.
    /// </summary>
    public interface ICraftable : IBase, IPlaceable
    {
        /// <summary>
        /// These ghost members describe the preview shown while placing the object.
        /// </summary>
        GhostCollider.ColliderType ColliderType { get; }
        UnityEngine.Mesh GhostMesh { get; }
        UnityEngine.Renderer GhostRenderer { get; }
        /// <summary>
        /// Checks the ghost against nearby objects before crafting goes ahead.
        /// </summary>
        bool CheckProximity(Transform ghost);
        /// <summary>
        /// Listeners are invoked when the object is crafted.
        /// </summary>
        UnityEvent OnCrafted { get; }
    }
}
