/*
 * Names three crafter modes: crafting, building and farming.
 */
namespace Prinelix.Crafting
{
    public enum CrafterState
    {
        CRAFTING,
        BUILDING,
        FARMING
    }
}
