using Prinelix.Rendering;

namespace Prinelix.Terrain
{
    // A generated object drawn only as a billboard, from its controller's meshes.
    public class BillboardGeneratedObject : GeneratedObject
    {
        public IBillboardController BillboardController;
    }
}
