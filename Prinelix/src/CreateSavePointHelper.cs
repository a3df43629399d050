/*
 * On Start, unless a level load is running, spawns a bed from a prefab as a sibling of this
 * object, places it at a marker transform, and locks it against dragging and pickup.
 */
using Prinelix.Crafting;
using UnityEngine;

public class CreateSavePointHelper : MonoBehaviour
{
    [SerializeField]
    private ConstructionObject_BED _missionBedSavePrefab;
    [SerializeField]
    private Transform _missionBedSavePosition;

    private void Start()
    {
        if (LevelLoader.IsLoading)
        {
            return;
        }

        ConstructionObject_BED bedSave = Instantiate(_missionBedSavePrefab);
        // Passing false drops the world placement while parenting, which the position and rotation
        // set from the marker right after then overwrite.
        bedSave.transform.SetParent(transform.parent, false);
        bedSave.transform.position = _missionBedSavePosition.position;
        bedSave.transform.rotation = _missionBedSavePosition.rotation;
        bedSave.CanDrag = false;
        bedSave.CanPickUp = false;

        // LodGroup may be null, in which case the null-conditional call skips forcing the LOD
        // level.
        bedSave.LodGroup?.ForceLOD(1);
    }
}
