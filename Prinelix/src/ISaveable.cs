using Prinelix.Serialization.Json;

/// <summary>
/// Provides an interface for instances capable of serializing their state.
/// </summary>
public interface ISaveable
{
    /// <summary>
    /// Serializes the current state of the instance.
    /// </summary>
    /// <returns>The serialized instance state.</returns>
    JObject Save();

    /// <summary>
    /// Adjusts the instance state using the given data.
    /// </summary>
    /// <param name="data">The data to adjust the state using.</param>
    void Load(JObject data);
}
