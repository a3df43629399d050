/*
 * Snaps the placement onto whatever the player's ray hits on the chosen layers, ignoring triggers,
 * and pushes it out along the surface normal by _normalOffset.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
    public class PlacementModifier_SnapToLayer : PlacementModifier
    {
        /// <summary>
        /// Multiplies the hit normal per component before it sets the rotation. For example,
        /// (1,0,1) applied to a normal of (0.6,0.8,0) leaves (1,0,0), so the object turns to face
        /// horizontally.
        /// </summary>
        [SerializeField] private Vector3 _axis = Vector3.one;
        [SerializeField] private LayerMask _layermask;
        [SerializeField] private float _normalOffset;

        private bool _snapped;

        protected LayerMask Layermask
        {
            get { return _layermask; }
        }

        public bool Snapped
        {
            get { return _snapped; }
            protected set { _snapped = value; }
        }

        public override Placement Modify(Placement placement, PrinelixRay ray)
        {
            RaycastHit hit;

            _snapped = Physics.Raycast(ray.OriginPoint, ray.Direction, out hit, ray.Length, _layermask.value, QueryTriggerInteraction.Ignore);

            if (_snapped)
            {
                Vector3 normal = hit.normal;
                normal.x *= _axis.x;
                normal.y *= _axis.y;
                normal.z *= _axis.z;
                normal.Normalize();

                placement.Position = hit.point + hit.normal * _normalOffset;
                // The new rotation replaces the incoming one, turning the object's current forward
                // onto the masked normal.
                placement.Rotation = Quaternion.FromToRotation(transform.forward, normal);
            }

            return placement;
        }
    }
}
