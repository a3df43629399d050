/// <summary>
/// Provides an easy way of managing savable prefabs.
/// </summary>
public interface ISaveablePrefab : ISaveableReference
{
    /// <summary>
    /// The save id used by the prefab for local caching.
    /// </summary>
    string PrefabId { get; set; }
}
