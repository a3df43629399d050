/*
 * Lists the plant types; NONE is first, so it is the default value.
 */
namespace Prinelix.Crafting
{
    public enum PlantType
    {
        NONE,
        POTATO
    }
}
