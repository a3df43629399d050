/*
 * Floats the placement on the ocean when the terrain below lies at least _depth under height zero.
 * With no terrain hit within 10 units, the placement is left unchanged.
 */
using Ceto;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class PlacementModifier_SnapToWater : PlacementModifier
    {
        [SerializeField] private float _depth = 0.4f;
        [SerializeField] private float _offset = 0.4f;

        public override Placement Modify(Placement placement, PrinelixRay ray)
        {
            RaycastHit hit;
            if (Physics.Raycast(new Ray(placement.Position + Vector3.up * 0.1f, Vector3.down), out hit, 10f, 1 << Layers.TERRAIN))
            {
                if (hit.point.y <= -_depth)
                {
                    Vector3 position = placement.Position;
                    position.y = Ocean.Instance.QueryWaves(position.x, position.z) + _offset;

                    // Adds a bobbing tilt of up to 2 degrees about X and Z, one full cycle per
                    // second of Time.time, with X and Z a quarter cycle apart.
                    float rotateZ = Mathf.Cos(Time.time * 2 * Mathf.PI) * 2f;
                    float rotateX = Mathf.Sin(Time.time * 2 * Mathf.PI) * 2f;

                    placement.Position = position;
                    placement.Rotation *= Quaternion.Euler(new Vector3(rotateX, 0f, rotateZ));
                }
            }

            return placement;
        }
    }
}
