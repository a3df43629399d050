/*
 * Tool that mines a mining rock with its damage value and damages it, bypassing the base use. Any
 * other target goes to the base behaviour.
 */
using Prinelix.Crafting;

namespace Prinelix {
    public class InteractiveObject_PICK : ConstructionObject {
        public override void UseOnObject(IPlayer player, IBase obj) {
            var m = obj as InteractiveObject_MININGROCK;
            if (m != null) {
                m.PickMine(damage);
                DamageObject(obj);
                return;
            }

            base.UseOnObject(player, obj);
        }
    }
}
