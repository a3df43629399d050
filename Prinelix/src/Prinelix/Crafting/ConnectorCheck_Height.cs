/*
 * Passes a placement only if a downward raycast from its position hits the terrain layer within
 * 2.5 units.
 */
namespace Prinelix.Crafting
{
    public class ConnectorCheck_Height : ConnectorCheck
    {
        public override bool Check(Placement placement, Connector connector)
        {
            return UnityEngine.Physics.Raycast(new UnityEngine.Ray(placement.Position, UnityEngine.Vector3.down), 2.5f, 1 << Layers.TERRAIN);
        }
    }
}
