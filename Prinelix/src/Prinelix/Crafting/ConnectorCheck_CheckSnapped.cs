/*
 * Connector rule that passes only while the serialized snap-to-layer placement modifier reports
 * Snapped; it ignores both arguments.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
    public class ConnectorCheck_CheckSnapped : ConnectorCheck
    {
        [SerializeField]
        private PlacementModifier_SnapToLayer _placementModifier;

        public override bool Check(Placement placement, Connector connector)
        {
            return _placementModifier.Snapped;
        }
    }
}
