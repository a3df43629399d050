using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.Terrain
{
    // A prefab that stands for several billboarded objects when placed at a pose.
    public interface IGenerateBillboardableObjects
    {
        IList<BillboardGeneratedObject> GenerateBillboardableObjects(Vector3 position, Quaternion rotation);
    }
}
