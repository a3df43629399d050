namespace Prinelix
{
    /// <summary>
    /// Provides an easy way of creating and managing player effects.
    /// </summary>
    public interface IPlayerEffect
    {
        /// <summary>
        /// Name identifies the effect.
        /// </summary>
        string Name { get; }
    }
}
