/*
 * Replaces the rotation with one turning world up onto the terrain normal beneath; without a
 * terrain it does nothing.
 */
using UnityEngine;

namespace Prinelix
{
    public class SnapRotationToTerrain : PlacementModifier
    {
        public override void ModifyPlacement(ref Placement placement, IPlacementSettings settings)
        {
            var terrain = UnityEngine.Terrain.activeTerrain;
            if (terrain == null)
                return;

            var position = placement.Position - terrain.transform.position;
            var relativeSize = new Vector2(position.x, position.z);
            // Clamped 0..1 terrain coordinates, as GetInterpolatedNormal takes; e.g. x 250 on a
            // 1000-wide terrain gives 0.25.
            relativeSize.x = Mathf.InverseLerp(0F, terrain.terrainData.size.x, position.x);
            relativeSize.y = Mathf.InverseLerp(0F, terrain.terrainData.size.z, position.z);

            var normal = terrain.terrainData.GetInterpolatedNormal(relativeSize.x, relativeSize.y);
            placement.Rotation = Quaternion.FromToRotation(Vector3.up, normal);
        }
    }
}
