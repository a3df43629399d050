/*
 * Each Use toggles the local player's own torch, attached to the player camera, and releasing the
 * item forces it off; the player argument is not used.
 */
namespace Prinelix.Crafting
{
    public class Interactive_TORCH : InteractiveObject
    {
        private bool _on;

        public override void Use(IPlayer player)
        {
            _on = !_on;
            PlayerRegistry.LocalPlayer.Torch.Toggle(_on, PlayerRegistry.LocalPlayer.PlayerCamera.transform);
        }

        public override void Hold(bool holding)
        {
            base.Hold(holding);
            if (!holding)
            {
                _on = false;
                PlayerRegistry.LocalPlayer.Torch.Toggle(_on, PlayerRegistry.LocalPlayer.PlayerCamera.transform);
            }
        }
    }
}
