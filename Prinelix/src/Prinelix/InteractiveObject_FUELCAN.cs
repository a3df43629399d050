/*
 * Only exposes a particle system and a fuel-per-second rate as public fields.
 */
using UnityEngine;

namespace Prinelix
{
	public class InteractiveObject_FUELCAN : InteractiveObject
	{
		#region Systems
		public ParticleSystem particles;
		#endregion
		#region Variables
		public float					fuelPerSecond				= 1.0f;
		#endregion
	}
}
