/*
 * A vehicle construction whose interaction passes straight through to the vehicle base behaviour
 * and returns its result.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
    public class Constructing_RUDDER : Constructing_VEHICLE
    {
        public override bool Interact(IPlayer player)
        {
            var result = base.Interact(player);
            
            return result;
        }
    }
}
