namespace Prinelix
{
    /// <summary>
    /// Provides an easy interface for managing an object being updated/ticking.
    /// </summary>
    public interface ITick
    {
        /// <summary>
        /// Callers check Active before each Tick.
        /// </summary>
        bool Active { get; }
        void Tick();
    }
}
