using Prinelix;


/// <summary>
/// Provides an easy interface for managing ragdoll objects.
/// </summary>
public interface IRagdoll : IBase, ISaveablePrefab
{
    /// <summary>
    /// Ragdolls are both base objects and saveable prefabs, so they can be saved and recreated.
    /// </summary>
    RagdollChild[] RagdollChildren { get; }
}
