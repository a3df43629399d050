using UnityEngine;

namespace Prinelix.Crafting
{
    // True when the ghost is too close to another construction to be placed.
    public interface IConstructingProximityCheck
    {
        bool CheckProximity(Constructing constructing, Transform ghost, float distance);
    }
}
