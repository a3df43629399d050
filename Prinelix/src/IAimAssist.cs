using UnityEngine;


/// <summary>
/// Provides an easy interface for managing projectile aim assist.
/// </summary>
public interface IAimAssist
{
    /// <summary>
    /// Only colliders on these layers are considered when assisting aim.
    /// </summary>
    LayerMask AimAssistLayerMask { get; }
    void DoAimAssist();
    void ResetAimAssist();
}
