/*
 * Rejects placements at or below the ocean surface unless underwater placement is allowed, in
 * which case the base connector check decides.
 */
using Ceto;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class ConnectorCheck_Underwater : ConnectorCheck
    {
        [SerializeField] private bool AllowedUnderwater;
        
        public override bool Check(Placement placement, Connector connector)
        {
            if (!this.AllowedUnderwater)
            {
                var waveHeight = Ocean.Instance.QueryWaves(placement.Position.x, placement.Position.z);
                // Equal heights fail: the position must be strictly above the height the ocean's
                // wave query returns at the placement's x and z.
                return placement.Position.y > waveHeight;
            }
            return base.Check(placement, connector);
        }
    }
}
