/// <summary>
/// Provides an easy way of defining the way a zone is generated.
/// </summary>
public enum ZoneGenerationType
{
    /// <summary>
    /// Procedural is zero, the default.
    /// </summary>
    Procedural,
    Position
}
