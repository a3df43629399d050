/// <summary>
/// Providers a common interface for differnet kinds of player controllers.
/// </summary>
public interface IPlayerController
{
    /// <summary>
    /// Describes the situations, such as floating or underwater, in which items may be used.
    /// </summary>
    UsingConstraint UsingConstraints { get; }
}
