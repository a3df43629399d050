/*
 * A construction tool the player holds. Holding it switches the crafting state to building, and
 * putting it away switches it back to crafting. Using it on a constructable raises that object's
 * health points by a fixed amount, then spends one durability point.
 */
using Prinelix.Events;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class ConstructionObject_HAMMER : ConstructionObject
    {
        [SerializeField]
        private float HealthPointsToAdd;

        public override void Hold(bool holding)
        {
            base.Hold(holding);

            if(holding)
                EventManager.RaiseEvent(new CraftingStateChanged(CrafterState.BUILDING));
            else
                EventManager.RaiseEvent(new CraftingStateChanged(CrafterState.CRAFTING));
        }

        public override void UseOnObject(IPlayer player, IBase obj)
        {
            if (BravaNia.IsNullOrDestroyed((object)obj as IConstructable))
            {
                return;
            }

            Singleton<AudioManager>.Instance.PlayComboAudio(CraftingType.InteractiveType, obj.CraftingType.InteractiveType);

            IConstructable constructable = (IConstructable)obj;
            constructable.HealthPoints += HealthPointsToAdd;
            constructable.CheckHealth();

            // Each use costs one point, so a hammer with 3 durability points is destroyed on its
            // third use.
            DurabilityPoints--;
            if (DurabilityPoints <= 0f)
                this.Destroy();
        }
    }
}
