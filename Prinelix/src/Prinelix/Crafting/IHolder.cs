/*
 * Declares two events, each carrying the IPickupable dropped or picked up.
 */
using System;

namespace Prinelix.Crafting
{
    public interface IHolder
    {
        event Action<IPickupable> Dropped;
        event Action<IPickupable> PickedUp;
    }
}
