namespace Prinelix
{
    using UnityEngine;

    /// <summary>
    /// Provides an easy way of creating and managing pickupable objects.
    /// </summary>
    public interface IPickupable : IBase, IStorable, IDisplayableStorable, ISaveablePrefab, IAnimatablePrimary, ICraftingDisplayableStorable
    {
        /// <summary>
        /// IsPickedUp is settable so the holder can change it.
        /// </summary>
        bool CanPickUp { get; set; }
        bool IsPickedUp { get; set; }
        Collider[] AllColliders { get; }
        Vector3 LocalHoldingPosition { get; }
        /// <summary>
        /// Holding rotation is given as a Vector3, such as Euler angles.
        /// </summary>
        Vector3 LocalHoldingRotation { get; }
        /// <summary>
        /// Called with true when held and false when released.
        /// </summary>
        void Hold(bool hold);
    }
}
