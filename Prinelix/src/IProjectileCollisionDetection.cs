using UnityEngine;


/// <summary>
/// Provides an easy was of managing projectile collision detection.
/// </summary>
public interface IProjectileCollisionDetection
{
    /// <summary>
    /// Returns true on a hit, and hitInfo holds the hit only then; layermask is an int bitmask.
    /// </summary>
    bool CheckCollisions(Ray ray, out RaycastHit hitInfo, float distance, int layermask);
}
