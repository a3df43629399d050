/*
 * Foundation variant for steps. A placement is valid only when the base checks pass and another
 * foundation already sits just ahead of the ghost.
 */
using UnityEngine;
using System.Collections.Generic;
using Prinelix.Utilities;

namespace Prinelix.Crafting
{
	public class Construction_STEPS : Construction_FOUNDATION, IHaveAttribute
	{
		public override bool Placing(Transform ghost, PrinelixRay ray, float yRotation)
		{
			bool result = base.Placing(ghost, ray, yRotation);

			if (result)
			{
				// Probes a 0.3-radius sphere centred 1.5 units along the ghost's forward axis, on
				// the constructions layer only.
				IList<Construction_FOUNDATION> placements = PrinelixPhysics.GetComponentsInSphere<Construction_FOUNDATION>(ghost.position + (ghost.forward * 1.5f), 0.3f, 1 << Layers.CONSTRUCTIONS);

				result = placements.Count > 0;
			}
			return result;
		}

		public override void Place()
		{
			base.Place();
		}
	}
}
