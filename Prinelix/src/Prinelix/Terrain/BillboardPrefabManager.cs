using Prinelix.Rendering;
using Prinelix.Serialization;

namespace Prinelix.Terrain
{
    // Billboard controllers of the saveable prefabs, by prefab id, for zones that draw saved
    // objects from afar without creating them.
    public class BillboardPrefabManager
    {
        public static BillboardPrefabManager Instance { get; } = new BillboardPrefabManager();

        public IBillboardController GetLODControllerFromPrefabId(string prefabId)
        {
            return (Prefabs.GetPrefab(prefabId) as ICanBillboard)?.BillboardController;
        }
    }
}
