/*
 * Proximity check that finds constructions overlapping a sphere around the ghost. For a snapped
 * piece, only constructions from another structure count; an unsnapped piece is blocked by any
 * construction in range.
 */
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Crafting
{
	public class DefaultConstructingProximityCheck: IConstructingProximityCheck
	{
		public bool CheckProximity(Constructing constructing, Transform ghost, float distance)
		{
			var placements = PrinelixPhysics.GetComponentsInSphere<Constructing>(ghost.position, distance, 1 << Layers.CONSTRUCTIONS | 1 << Layers.CONSTRUCTIONS_RAFTS);
			
			if (constructing.SnappedConnector) {
				for (int i = 0; i < placements.Count; i++) {
					var current = placements [i];
					var structure = constructing.SnappedConnector.Constructing.Structure;
					// Returns true at the first hit in a structure other than the snapped
					// connector's; hits in the same structure are ignored.
					if (structure != current.Structure) {
						return true;
					}
				}
			} else {
				return placements.Count > 0;
			}
			return false;
		}
	}
}
