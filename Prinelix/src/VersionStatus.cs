/// <summary>
/// Provides an easy way of defining a version status using an enumerator.
/// </summary>
public enum VersionStatus
{
    /// <summary>
    /// Older is -1, so Equal is zero and Newer one, like the sign of a comparison.
    /// </summary>
    Older = -1,
    Equal,
    Newer
}
