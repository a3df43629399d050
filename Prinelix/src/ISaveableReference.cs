/// <summary>
/// Provides an easy interface for managing savable references.
/// </summary>
public interface ISaveableReference : ISaveable
{
    /// <summary>
    /// The save id used to identify the instance.
    /// </summary>
    string ReferenceId { get; set; }
}
