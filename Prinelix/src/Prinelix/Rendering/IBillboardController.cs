using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.Rendering
{
    // What a distant zone draws for an object: its meshes, baked into a billboard of at most
    // TextureSize pixels at the object's pose, when TerrainBillboard is set.
    public interface IBillboardController
    {
        bool TerrainBillboard { get; }
        Vector3 Position { get; }
        Quaternion Rotation { get; }
        int TextureSize { get; }
        IList<RenderableObject> GetObjectsToBillboard();
    }
}
