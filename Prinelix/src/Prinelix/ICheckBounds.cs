namespace Prinelix
{
    using UnityEngine;

    /// <summary>
    /// Enables a way of checking bounds of an object.
    /// </summary>
    public interface ICheckBounds
    {
        /// <summary>
        /// Returns true when the world position lies inside this object's bounds.
        /// </summary>
        bool InBounds(Vector3 position);
    }
}
