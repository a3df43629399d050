/*
 * Declares a lookup that returns the PlantData for a given PlantType.
 */
namespace Prinelix.Crafting
{
    public interface IPlantDataProvider
    {
        PlantData RetrieveDataFor(PlantType type);
    }
}
