/*
 * Declares one call that returns a fruit GameObject for a PlantType.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
    public interface IFruitFactory
    {
        GameObject CreateFruit(PlantType type);
    }
}
