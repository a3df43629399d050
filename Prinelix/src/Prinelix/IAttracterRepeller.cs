namespace Prinelix
{
    using UnityEngine;

    /// <summary>
    /// Provides an interface for anything to implement that can attract other objects to it.
    /// </summary>
    public interface IAttracterRepeller
    {
        /// <summary>
        /// Position and Radius give the area of effect; Id distinguishes one source from another.
        /// </summary>
        Vector3 Position { get; }
        float Radius { get; }
        int Id { get; }
    }
}
