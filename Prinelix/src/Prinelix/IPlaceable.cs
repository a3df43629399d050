namespace Prinelix
{
    using UnityEngine;

    /// <summary>
    /// Provides an easy way of creating and managing placeable properties.
    /// </summary>
    public interface IPlaceable
    {
        /// <summary>
        /// PlacingDistance sets the furthest reach for placement.
        /// </summary>
        bool CanPlace { get; set; }
        float PlacingDistance { get; }
        void Place();
        /// <summary>
        /// Called while aiming with the ghost, ray and yaw; returns whether the spot is valid.
        /// </summary>
        bool Placing(Transform ghost, PrinelixRay ray, float yRotation);
    }
}
