namespace Prinelix
{
    using UnityEngine;

    /// <summary>
    /// Provides an easy way of defining objects that has a rotation.
    /// </summary>
    public interface IHaveRotation
    {
        /// <summary>
        /// The object's world rotation.
        /// </summary>
        Quaternion Rotation { get; }
    }
}
