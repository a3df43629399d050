/*
 * Connector rule that rejects a missing connector, accepts any connector that is not FLOOR, and
 * accepts a FLOOR connector only when a foundation construction lies beneath it.
 */
using UnityEngine;
using Prinelix.Utilities;

namespace Prinelix.Crafting
{
    public class ConnectorCheck_FoundationBelow : ConnectorCheck
    {
        public override bool Check(Placement placement, Connector connector)
        {
            if (!connector)
            {
                return false;
            }

            if (connector.Type == ConnectorType.FLOOR)
            {
                // Probes a sphere of radius 0.6 centred 3 units straight down from the connector,
                // on the constructions layer only.
                bool below = PrinelixPhysics.CheckComponentInSphere<Construction_FOUNDATION>(connector.transform.position + Vector3.down * 3f, 0.6f, 1 << Layers.CONSTRUCTIONS);
                return below;
            }

            return true;
        }
    }
}
