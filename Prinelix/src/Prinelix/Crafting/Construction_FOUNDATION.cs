/*
 * A base construction that reports its health fraction as its attribute value. It exposes a
 * geometry center that falls back to its own transform, and it widens its proximity distance by
 * 0.3 after base setup.
 */
using Prinelix.Utilities;
using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class Construction_FOUNDATION : Constructing, IHaveAttribute
    {
        [Header("ATTRIBUTE")]
        [SerializeField]
        private IconType _type;

        [SerializeField]
        private Transform _geometryCenter;


        IconType IHaveAttribute.Type { get { return _type; } }

        float IHaveAttribute.GetValue()
        {
            // For example, 50 of 200 health points gives 0.25.
            return HealthPoints / MaximumHealthPoints;
        }

        public Transform GeometryCenter
        {
            get
            {
                // An unassigned center is replaced by this transform once and then cached.
                if (!_geometryCenter)
                {
                    _geometryCenter = transform;
                }
                return _geometryCenter;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            ProximityDistance += 0.3f;
        }

        public override void Damage(float damage)
        {
            base.Damage(damage);
        }


    }
}
