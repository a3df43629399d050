/*
 * Mission reward that unlocks a named crafting combination: the name also serves as the display
 * name, the quantity is fixed at one, the icon comes from the combination lookup, and granting the
 * reward unlocks the combination and posts a notification.
 */
using UnityEngine;
using Prinelix.Serialization;
using Prinelix.Events;
using Prinelix.UI;
using Prinelix.Crafting;
using Prinelix.Utilities.UGUI;

namespace Prinelix
{
    public class CraftingCombinationMissionReward : MissionRewardBase
    {
        [SerializeField]
        private string _craftingCombinationName;

        public override string Name
        {
            get
            {
                return _craftingCombinationName;
            }
        }

        public override int Quantity
        {
            get
            {
                return 1;
            }
        }

        public override Sprite GetIcon()
        {
            return CraftingCombinations.GetCombinationIcon(_craftingCombinationName);
        }

        public override void DoReward()
        {
            CraftingCombinations.UnlockCombination(_craftingCombinationName);
            // The combination name is coloured with the hex colour FFE400 inside the message, and
            // 12 is passed as the notification's second argument.
            EventManager.RaiseEvent(new NewNotificationEvent($"{_craftingCombinationName.FormatColor("FFE400")} crafting combination has been unlocked!", 12));
        }
    }
}
