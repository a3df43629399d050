/*
 * Cell object spawner for FishBase objects, with no behaviour of its own.
 */
using UnityEngine;
using Sirenix.OdinInspector;

namespace Prinelix
{
    public class FishSpawner : CellObjectSpawner<FishBase>
    {
    }
}
