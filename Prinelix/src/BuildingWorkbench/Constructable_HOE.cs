using Prinelix.Crafting;
using Prinelix.Events;

namespace BuildingWorkbench
{
    /// <summary>
    /// A constructable interactive object, usually used for an action besides holding.
    /// </summary>
    public class Constructable_HOE : ConstructionObject
    {
        /// <summary>
        /// Holding the hoe switches crafting to farming mode. Putting it away returns to crafting.
        /// </summary>
        public override void Hold(bool holding)
        {
            base.Hold(holding);
            EventManager.RaiseEvent(holding ? new CraftingStateChanged(CrafterState.FARMING) :
                                            new CraftingStateChanged(CrafterState.CRAFTING));
        }
    }
}
