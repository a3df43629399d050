namespace Prinelix
{
    /// <summary>
    /// Provides an easy way of managing animatable primaries.
    /// </summary>
    public interface IAnimatablePrimary
    {
        /// <summary>
        /// Idle plays while held; Primary on use; PrimaryOnObject when used on a target.
        /// </summary>
        AnimationType Idle { get; }
        AnimationType Primary { get; }
        AnimationType PrimaryOnObject { get; }
        /// <summary>
        /// Decides whether the primary action applies to the given object.
        /// </summary>
        bool ValidatePrimary(IBase obj);
    }
}
