namespace Prinelix
{
    /// <summary>
    /// Provides an easy way of setting and managing animatable secondaries.
    /// </summary>
    public interface IAnimatableSecondary
    {
        /// <summary>
        /// SecondaryIdle plays while the secondary is held ready, Secondary when it is used.
        /// </summary>
        AnimationType SecondaryIdle { get; }
        AnimationType Secondary { get; }
        bool ValidateSecondary(IBase obj);
    }
}
