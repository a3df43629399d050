/*
 * Also sets the local player's "Helicopter" animator flag while the helicopter is operated.
 */
namespace Prinelix
{
	public class HelicopterVehicleAnimation : VehicleAnimation
	{
		protected override void VehicleMovement_Operated(bool active)
		{
			base.VehicleMovement_Operated(active);
			PlayerRegistry.LocalPlayer.Character.AnimatorController.SetBool("Helicopter", active);
		}
	}
}
