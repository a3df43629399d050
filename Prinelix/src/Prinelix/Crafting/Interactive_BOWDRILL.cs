/*
 * Adds no members; all its behaviour comes from ConstructionObject.
 */
namespace Prinelix.Crafting
{
    public class Interactive_BOWDRILL : ConstructionObject
    {
    }
}
