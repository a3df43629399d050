namespace Prinelix
{
    /// <summary>
    /// Provides a way of defining the size of a fish as an enumerator.
    /// </summary>
    public enum FishSize
    {
        /// <summary>
        /// Values are set explicitly, so they stay stable even if members are reordered.
        /// </summary>
        Small = 0,
        Medium = 1,
        Large = 2,
    }
}
