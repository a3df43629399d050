namespace Prinelix
{
    /// <summary>
    /// Provides an easy way of defining and managing splittable properties.
    /// </summary>
    public interface ISplittable
    {
        /// <summary>
        /// Component handling splitting of this object.
        /// </summary>
        Splitting Splitting { get; }
    }
}
