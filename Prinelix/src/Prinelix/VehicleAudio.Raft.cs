/*
 * Uses the generic vehicle audio unchanged, bound to the base movement type.
 */
using UnityEngine;

namespace Prinelix
{
	public class RaftVehicleAudio : VehicleAudio<VehicleMovementBase>
	{
	}
}
