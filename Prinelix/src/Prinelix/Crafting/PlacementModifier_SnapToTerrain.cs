/*
 * Drops the placement onto the surface found within 10 units below a point 0.1 above it, then adds
 * _snapOffset.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
    public class PlacementModifier_SnapToTerrain : PlacementModifier
    {
        [SerializeField] private Vector3 _snapOffset = new Vector3(0f, 0.1f, 0f);
        [Range(0f, 1f)]
        [SerializeField] private float _snapBias = 0.9f;
        [SerializeField] private LayerMask _layermask;
        [SerializeField] private bool _snapRotation;

        public override Placement Modify(Placement placement, PrinelixRay ray)
        {
            RaycastHit hit;
            if (Physics.Raycast(placement.Position + Vector3.up * 0.1f, Vector3.down, out hit, 10f, _layermask.value))
            {
                Vector3 position = placement.Position;
                position.y = hit.point.y;
                position += _snapOffset;
                placement.Position = position;

                if (_snapRotation)
                {
                    // _snapBias sets how far the rotation tilts toward the surface: 0.9 goes nine
                    // tenths of the way from the unchanged rotation to one whose up axis matches
                    // the hit normal.
                    placement.Rotation = Quaternion.Lerp(placement.Rotation, Quaternion.FromToRotation(transform.up, hit.normal) * placement.Rotation, _snapBias);
                }
            }

            return placement;
        }
    }
}
