using System.Collections.Generic;

namespace Prinelix.Crafting
{
    // The items a recipe may use.
    public interface ICraftingMaterialsProvider
    {
        IEnumerable<IBase> GetCraftingMaterials();
    }
}
