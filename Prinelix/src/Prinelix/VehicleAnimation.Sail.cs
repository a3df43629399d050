/*
 * Drives the sail props' legacy Animation together with the base vehicle animation: clips run
 * forward from 0 when operated and backwards from 1 when released.
 */
using UnityEngine;

namespace Prinelix
{
	public class SailVehicleAnimation : VehicleAnimation
	{
		[SerializeField]
		private Animation _animation;

		protected override void Initialise()
		{
			// Set the state of the animated props to be packed away
			foreach (AnimationState state in _animation)
			{
				// A time of 1 with speed -1 runs each state backwards from the one-second mark.
				state.time = 1;
				state.speed = -1;
			}

			_animation.Play();
			base.Initialise();
		}

		protected override void VehicleMovement_Operated(bool active)
		{
			base.VehicleMovement_Operated(active);

			foreach (AnimationState state in _animation)
			{
				// Operating plays forward from 0, and releasing rewinds from 1, as Initialise
				// does.
				state.time = active ? 0 : 1;
				state.speed = active ? 1 : -1;
			}

			_animation.Play();
		}

		protected override void VehicleMovement_Using()
		{
			base.VehicleMovement_Using();
		}
	}
}
