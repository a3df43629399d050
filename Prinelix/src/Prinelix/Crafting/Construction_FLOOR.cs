/*
 * Placement rules for a floor, which is a foundation variant. A floor is supported by a foundation
 * or floor with more than one wall at its connectors, or by a neighboring floor that sits above
 * such a foundation. Awake takes back the proximity increase that the foundation base adds, and
 * placement looks for foundation and panel connectors.
 */
using Prinelix.Utilities;
using Prinelix.Serialization.Json;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class Construction_FLOOR : Construction_FOUNDATION, IHaveAttribute
    {
        protected override void Awake()
        {
            base.Awake();
            // Construction_FOUNDATION.Awake adds 0.3, so after both steps the distance is back to
            // its value before that increase.
            ProximityDistance = ProximityDistance - 0.3f;
        }

        protected override IList<Connector> GetConnectorsAtPlacement()
        {
            return PrinelixPhysics.GetComponentsInBounds<Connector>(Colliders,
                1 << Layers.CONNECTOR_FOUNDATION | 
                1 << Layers.CONNECTOR_PANEL);
        }

        protected override bool CheckPlacementIsSupported(IList<Connector> connectors)
        {
            // Together the two checks accept any connector whose construction is a foundation with
            // more than one wall, whether or not it is a floor.
            foreach (var connector in connectors)
            {
                var foundation = connector.Constructing as Construction_FOUNDATION;
                if (foundation != null &&
                    foundation.Walls > 1 &&
                    foundation as Construction_FLOOR)
                {
                    return true;
                }

                if (foundation != null &&
                    foundation.Walls > 1 &&
                    !(foundation as Construction_FLOOR))
                {
                    return true;
                }
            }

            // Checks if there is a neighbor supporting this floor at one of its connectors.
            return CheckSupportingNeighbors();
        }

        private bool CheckSupportingNeighbors()
        {
            // Only this floor's FLOOR connectors are checked. Each one looks for floors within 0.3
            // of the connector, then casts down 3 units from each floor's geometry center for a
            // foundation with more than one wall.
            foreach (var connector in MyConnectors)
            {
                if (connector.Type == ConnectorType.FLOOR)
                {
                    var neighbors = PrinelixPhysics.GetComponentsInSphere<Construction_FLOOR>(connector.transform.position, 0.3f, 1 << Layers.CONSTRUCTIONS);
                    foreach (var floor in neighbors)
                    {
                        var foundationBelow = PrinelixPhysics.GetComponentRaycastAll<Construction_FOUNDATION>(new Ray(floor.GeometryCenter.position, Vector3.down), 3f, 1 << Layers.CONSTRUCTIONS);
                        if (foundationBelow != null && foundationBelow.Walls > 1)
                            return true;
                    }
                }
            }

            return false;
        }

        public override void Damage(float damage)
        {
            base.Damage(damage);
        }
    }
}
