namespace Prinelix
{
    /// <summary>
    /// Provides an easy way of defining the flocking species using an enumerator.
    /// </summary>
    public enum FlockSpecies
    {
        /// <summary>
        /// None is zero, meaning no species.
        /// </summary>
        None,
        Bat,
        Seagull
    }
}
