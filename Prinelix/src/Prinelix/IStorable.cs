namespace Prinelix
{
    /// <summary>
    /// Provides a simple interface for creating storable objects.
    /// </summary>
    public interface IStorable
    {
        /// <summary>
        /// Stores itself into a storage container.
        /// </summary>
        bool Store();

        /// <summary>
        /// Gets released from the container.
        /// </summary>
        void Release();
    }
}
