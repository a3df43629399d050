/*
 * Using this on another object opens the player's label-maker UI for that object, provided that UI
 * component exists.
 */
using Prinelix.UI;

namespace Prinelix.Crafting
{
    public class InteractiveObject_LABELMAKER : InteractiveObject
    {
        public override void UseOnObject(IPlayer player, IBase obj)
        {
            LabelmakerController controller = player.PlayerUI.GetUIComponent<LabelmakerController>();

            if (controller != null)
            {
                controller.Show(obj);
            }
        }
    }
}
