namespace Prinelix
{
    /// <summary>
    /// Provides an easy way of defining the flocking state using an enumerator.
    /// </summary>
    public enum FlockChildState
    {
        /// <summary>
        /// Idle is zero, the default state.
        /// </summary>
        Idle,
        Flying,
        Landing,
        TakingOff,
        Dying
    }
}
