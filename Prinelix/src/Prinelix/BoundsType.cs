namespace Prinelix
{
    /// <summary>
    /// Provides an easy way of setting a boundary type.
    /// </summary>

    public enum BoundsType
    {
        /// <summary>
        /// Sphere is zero and the default.
        /// </summary>
        Sphere,
        Circle
    }
}
