/*
 * Two interchangeable ways to test whether a ray hits anything within a distance on given layers:
 * a single raycast, or a raycast followed by a spread of randomly offset parallel rays.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class RaycastProjectileCollisionDetection : IProjectileCollisionDetection
{
    public bool CheckCollisions(Ray ray, out RaycastHit hitInfo, float distance, int layermask)
    {
        return Physics.Raycast(ray, out hitInfo, distance, layermask);
    }
}

public class ScatterCastProjectileCollisionDetection : IProjectileCollisionDetection
{
    [SerializeField]
    private float _radius;

    [SerializeField]
    private float _numberOfRays;

    public bool CheckCollisions(Ray ray, out RaycastHit hitInfo, float distance, int layermask)
    {
        if (Physics.Raycast(ray, out hitInfo, distance, layermask))
        {
            return true;
        }
        else
        {
            // The float count is compared directly, so 2.5 gives three extra rays (i = 0, 1, 2).
            // Offsets come from a sphere of radius _radius with z zeroed, so the origins spread in
            // the world XY plane, and the first hit wins.
            for (var i = 0; i < _numberOfRays; i++)
            {
                var radiusOffset = Random.insideUnitSphere*_radius;
                radiusOffset.z = 0;
                if (Physics.Raycast(new Ray(ray.origin + radiusOffset, ray.direction), out hitInfo, distance, layermask))
                {
                    return true;
                }
            }
            // On a complete miss, hitInfo is reset to its default value.
            hitInfo = new RaycastHit();
            return false;
        }
    }
}
