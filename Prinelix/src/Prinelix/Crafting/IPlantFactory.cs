/*
 * Declares creating a Plant from a PlantType and destroying a Plant.
 */
namespace Prinelix.Crafting
{
    public interface IPlantFactory
    {
        Plant CreatePlant(PlantType plantType);
        void DestroyPlant(Plant plant);
    }
}
