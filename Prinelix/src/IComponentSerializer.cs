using Prinelix.Serialization.Json;
using UnityEngine;

/// <summary>
/// Provides an interface for serializing and deserializing components.
/// </summary>
public interface IComponentSerializer
{
    /// <summary>
    /// Serializes the component into a new <see cref="JObject"/>.
    /// </summary>
    JObject Serialize(Component component);

    /// <summary>
    /// Deserializes the component from the given <see cref="JObject"/>.
    /// </summary>
    void Deserialize(JObject data, Component instance);
}
