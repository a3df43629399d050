/*
 * Sets the local player's "crouch" animator value to 1 while operating the raft and to 0
 * otherwise.
 */
namespace Prinelix
{
	public class RaftVehicleAnimation : VehicleAnimation
	{
		protected override void VehicleMovement_Operated(bool active)
		{
			base.VehicleMovement_Operated(active);
			PlayerRegistry.LocalPlayer.Character.AnimatorController.SetFloat("crouch", active ? 1 : 0);
		}
	}
}
