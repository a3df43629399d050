using Prinelix.Serialization.Json;

/// <summary>
/// Provides an easy way of managing objects as JObjects as well as converting them back to their original state.
/// </summary>
public interface ISerializer
{
    /// <summary>
    /// Serializes the given <see cref="object"/> into a new <see cref="JObject"/>.
    /// </summary>
    /// <param name="instance"> The instance to serialize.</param>
    /// <returns> A <see cref="JObject"/> serialized from the instance.</returns>
    JObject Serialize(object instance);

    /// <summary>
    /// Deserializes a new <see cref="object"/> from the given <see cref="JObject"/>.
    /// </summary>
    /// <param name="data"> The JObject to deserialize from.</param>
    object Deserialize(JObject data);
}
