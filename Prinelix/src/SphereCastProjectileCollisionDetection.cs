/*
 * Uses a sweep of a sphere with radius _radius along the ray as the collision test.
 */
using UnityEngine;

public class SphereCastProjectileCollisionDetection : IProjectileCollisionDetection
{
    [SerializeField]
    private float _radius;

    public bool CheckCollisions(Ray ray, out RaycastHit hitInfo, float distance, int layermask)
    {
        // The sweep is shortened by the radius so the sphere's front reaches the requested
        // distance; for example, distance 1 and radius 0.2 sweep 0.8, leaving the front edge at
        // 1.0.
        return Physics.SphereCast(ray, _radius, out hitInfo, distance - _radius, layermask);
    }
}
