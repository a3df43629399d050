namespace Prinelix
{
    using UnityEngine;

    /// <summary>
    /// Provides an easy way of defining objects that has a position.
    /// </summary>
    public interface IHavePosition
    {
        /// <summary>
        /// The object's world position.
        /// </summary>
        Vector3 Position { get; }
    }
}
