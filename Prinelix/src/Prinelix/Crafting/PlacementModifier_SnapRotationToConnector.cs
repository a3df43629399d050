/*
 * When the object's Constructing component has a snapped connector, the connector's world rotation
 * is applied after the current placement rotation.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
    public class PlacementModifier_SnapRotationToConnector : PlacementModifier
    {
        public override Placement Modify(Placement placement, PrinelixRay ray)
        {
            Connector connector = GetComponent<Constructing>().SnappedConnector;
            if (connector)
            {
                placement.Rotation *= connector.transform.rotation;
            }
            return placement;
        }
    }
}
