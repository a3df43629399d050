namespace Prinelix
{
    /// <summary>
    /// Provides a simple interface for updating an object at a fixed interval.
    /// </summary>
    public interface IFixedTick
    {
        /// <summary>
        /// Callers check Active before each FixedTick.
        /// </summary>
        bool Active { get; }
        void FixedTick();
    }
}
