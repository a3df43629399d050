/*
 * Keeps a 3×3 grid of 20-unit square cells around the main camera and fills each cell with objects
 * described by a list of settings. When StrandedWorld raises WorldGenerated, the spawner moves to
 * the local player and builds the cells. It then checks every 0.1 s which cell holds the camera,
 * and if that is not the centre slot it shifts the cells so that it is, flagging the cells that
 * leave the grid for refill. A flagged cell is either restored from a per-cell JSON cache or
 * generated from jittered slots seeded by its Id. Each generated candidate passes through the
 * settings' placement modifiers and then its validators.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

namespace Prinelix
{
    /// <summary>
    /// TCellObject must be a MonoBehaviour implementing ICellObject, so it has a transform to place
    /// and can be cast to ICellObject for saving.
    /// </summary>
    public class CellObjectSpawner<TCellObject> : SerializedMonoBehaviour where TCellObject : MonoBehaviour, ICellObject
    {
        /// <summary>
        /// Cells per side; the 9-element arrays below assume CELLS is 3, with index 4 as the centre
        /// cell.
        /// </summary>
        private const int CELLS = 3;
        private const int CELL_WIDTH = 20;
        private const float CELL_WIDTH_HALF = 10F;
        /// <summary>
        /// Caps placement slots per axis in CreateCellObjects, so one settings entry yields at most
        /// 8×8 = 64 slots per cell.
        /// </summary>
        private const int CELL_RESOLUTION = 8;

        /// <summary>
        /// Saved object data per cell Id, filled by SaveCellObjects; a cell whose Id is stored here
        /// and that is not yet Loaded is restored from it instead of being generated.
        /// </summary>
        private Dictionary<int, IList<Serialization.Json.JObject>> _cellObjectsDataCache = new Dictionary<int, IList<Serialization.Json.JObject>>();
        /// <summary>
        /// Indexed z*CELLS + x by grid position, so index 4 is the centre cell that follows the
        /// camera.
        /// </summary>
        private Cell<TCellObject>[] _cells = new Cell<TCellObject>[9];
        private Cell<TCellObject>[] _swapCells = new Cell<TCellObject>[9];
        /// <summary>
        /// Reseeded with each cell's Id before generating, so a given Id always replays the same
        /// jitter and rarity draws.
        /// </summary>
        private SharpNeatLib.Maths.FastRandom _random = new SharpNeatLib.Maths.FastRandom();

        [SerializeField] private ICreateCellObjects<TCellObject> _cellObjectCreator;
        /// <summary>
        /// Objects a cell frees reach this through FreeCellObject, which CreateCells subscribes to
        /// each cell's CellObjectFreed.
        /// </summary>
        [SerializeField] private IFreeCellObjects<TCellObject> _cellObjectDestroyer;
        [SerializeField] private List<CellObjectSettings<TCellObject>> _cellObjectsSettings;

        public IList<CellObjectSettings<TCellObject>> CellObjectsSettings => _cellObjectsSettings;

        private void Start()
        {
            // Cells are built only when StrandedWorld raises WorldGenerated; without a
            // StrandedWorld at Start the spawner stays idle.
            if (Singleton<StrandedWorld>.Instance != null)
            {
                Singleton<StrandedWorld>.Instance.WorldGenerated += StrandedWorld_WorldGenerated;
            }
        }

        private void OnDestroy()
        {
            if (Singleton<StrandedWorld>.Instance != null)
            {
                Singleton<StrandedWorld>.Instance.WorldGenerated -= StrandedWorld_WorldGenerated;
            }
        }

        private void StrandedWorld_WorldGenerated()
        {
            // Centres on the local player's x,z, or the origin when there is none, with y
            // flattened to 0.
            var oldPosition = PlayerRegistry.LocalPlayer?.transform.position ?? Vector3.zero;
            transform.position = new Vector3(oldPosition.x, 0F, oldPosition.z);
            CreateCells();
        }

        /// <summary>
        /// Each cell is a "Cell" GameObject under the spawner with an "Objects" child holding its
        /// spawned objects; e.g. x 0 gives spawner.x + (-1.5)*20 + 10 = spawner.x - 20, and
        /// UpdateCellPositions then reapplies this layout around index 4 and fills the cells.
        /// </summary>
        private void CreateCells()
        {
            for (int x = 0; x < CELLS; ++x)
            {
                for (int z = 0; z < CELLS; ++z)
                {
                    var cell_relative_x = x - 1.5F;
                    var cell_relative_z = z - 1.5F;

                    var cell_position = Vector3.zero;
                    cell_position.x = transform.position.x + cell_relative_x * CELL_WIDTH + CELL_WIDTH_HALF;
                    cell_position.z = transform.position.z + cell_relative_z * CELL_WIDTH + CELL_WIDTH_HALF;

                    var cellGameObject = new GameObject("Cell");

                    cellGameObject.transform.parent = transform;
                    cellGameObject.transform.position = cell_position;

                    var cellObjectContainer = new GameObject("Objects");
                    cellObjectContainer.transform.parent = cellGameObject.transform;
                    cellObjectContainer.transform.localPosition = Vector3.zero;

                    var cell = new Cell<TCellObject>(cellGameObject.transform, Vector3.one * CELL_WIDTH);
                    cell.ObjectContainer = cellObjectContainer.transform;

                    cell.CellObjectFreed += FreeCellObject;
                    _cells[z*CELLS+x] = cell;
                }
            }

            UpdateCellPositions();
            InvokeRepeating("UpdateCenterCell", 0.0F, 0.1F);
        }

        private void UpdateCenterCell()
        {
            Vector3 cameraPosition = Camera.main.transform.position;
            Cell<TCellObject> centerCell = null;

            int horizontalSwapIndex = 0;
            int verticalSwapIndex = 0;

            for (int z = 0; z < CELLS; ++z)
            {
                for (int x = 0; x < CELLS; ++x)
                {
                    var cell = _cells[x*CELLS+z];
                    // Bounds are strict, so a camera exactly on a cell edge matches no cell; here
                    // z walks columns (index % 3) and x walks rows (index / 3).
                    bool inCellX = cameraPosition.x > cell.Position.x - CELL_WIDTH_HALF && cameraPosition.x < cell.Position.x + CELL_WIDTH_HALF;
                    bool inCellZ = cameraPosition.z > cell.Position.z - CELL_WIDTH_HALF && cameraPosition.z < cell.Position.z + CELL_WIDTH_HALF;

                    if (inCellX && inCellZ)
                    {
                        centerCell = cell;
                        // Column shift that brings the camera's cell to column 1; e.g. camera in
                        // column 2 gives -1, moving every column one step towards column 0.
                        horizontalSwapIndex = 1 - z;
                        verticalSwapIndex = 1 - x;
                        // Leaves only the inner loop; the outer loop keeps running but cannot
                        // match again.
                        break;
                    }
                }
            }

            var currentCenterCellIndex = 4;
            // No cell contains the camera, so it moved past the grid: move the centre cell to the
            // camera's cell and rebuild every cell around it.
            if (centerCell == null)
            {
                var oldCenterCell = _cells[currentCenterCellIndex];
                // Rounds to whole cells, e.g. 65 units east gives 65/20 = 3.25 → 3, moving the
                // centre 60 east; Mathf.RoundToInt sends 0.5 to 0, so a camera exactly on the
                // centre cell's edge returns below without a move.
                int cellsX = Mathf.RoundToInt((cameraPosition.x - oldCenterCell.Position.x) / CELL_WIDTH);
                int cellsZ = Mathf.RoundToInt((cameraPosition.z - oldCenterCell.Position.z) / CELL_WIDTH);
                if (cellsX == 0 && cellsZ == 0)
                {
                    return;
                }

                oldCenterCell.Position = new Vector3(oldCenterCell.Position.x + cellsX * CELL_WIDTH, 0, oldCenterCell.Position.z + cellsZ * CELL_WIDTH);
                for (int i = 0; i < _cells.Length; ++i)
                {
                    // Clearing both flags makes UpdateCellObjects refill each cell, from the cache
                    // when its Id is stored, otherwise by generating.
                    _cells[i].Generated = false;
                    _cells[i].Loaded = false;
                }

                UpdateCellPositions();
                return;
            }

            if (centerCell == _cells[currentCenterCellIndex])
            {
                return;
            }

            // A fresh array, so writes during the shift never overwrite cells still to be read
            // from _cells.
            _swapCells = new Cell<TCellObject>[9];

            for (int z = 0; z < CELLS; ++z)
            {
                for (int x = 0; x < CELLS; ++x)
                {
                    var cell = _cells[x * CELLS + z];

                    int swapIndexX = z + horizontalSwapIndex;
                    int swapIndexZ = x + verticalSwapIndex;

                    // Cells pushed off the grid are reset so they are refilled at their new place;
                    // cells that stay on it keep their objects.
                    if (swapIndexX < 0 || swapIndexX > CELLS-1 || swapIndexZ < 0 || swapIndexZ > CELLS-1)
                    {
                        cell.Generated = false;
                        cell.Loaded = false;
                    }

                    // Off-grid indices go through IntWrap with bounds 0 and CELLS-1 before
                    // indexing _swapCells.
                    swapIndexX = Prinelix.Utilities.PrinelixMath.IntWrap(swapIndexX, 0, CELLS-1);
                    swapIndexZ = Prinelix.Utilities.PrinelixMath.IntWrap(swapIndexZ, 0, CELLS-1);
                    _swapCells[swapIndexZ * CELLS + swapIndexX] = cell;
                }
            }

            _cells = _swapCells;

            UpdateCellPositions();
        }

        /// <summary>
        /// Lays all cells out around the centre cell, whose own offset is zero, then refreshes
        /// their objects and LOD; e.g. x 0, z 2 gives offsets -20 and +20. Indexing matches
        /// CreateCells.
        /// </summary>
        private void UpdateCellPositions()
        {
            int centerCellIndex = 4;
            var centerCell = _cells[centerCellIndex];

            int cellIndex = 0;
            for (int x = 0; x < CELLS; ++x)
            {
                for (int z = 0; z < CELLS; ++z)
                {
                    cellIndex = z * CELLS + x;

                    var xOffset = (1-x) * -CELL_WIDTH;
                    var zOffset = (1-z) * -CELL_WIDTH;

                    var cell = _cells[cellIndex];
                    cell.Position = new Vector3(centerCell.Position.x + xOffset, 0, centerCell.Position.z + zOffset);

                    UpdateCellObjects(cell);
                    UpdateCellLodLevel(cellIndex);
                }
            }
        }

        /// <summary>
        /// A cell not yet Loaded whose Id is cached is restored, otherwise a cell not yet Generated
        /// is regenerated, otherwise it is left alone; both branches clear the old objects first.
        /// </summary>
        private void UpdateCellObjects(Cell<TCellObject> cell)
        {
            if (!cell.Loaded && _cellObjectsDataCache.TryGetValue(cell.Id, out IList<Serialization.Json.JObject> cellObjectsData))
            {
                ClearCellObjects(cell);
                LoadCellObjects(cell, cellObjectsData);
            }
            else if (!cell.Generated)
            {
                ClearCellObjects(cell);
                CreateCellObjects(cell);
            }
        }

        private void UpdateCellLodLevel(int index)
        {
            var currentCenterCellIndex = 4;
            // LOD 0 for the centre cell, 1 for the other eight.
            var centerDistance = index == currentCenterCellIndex ? 0 : 1;
            _cells[index].Lod = centerDistance;
        }

        private void FreeCellObject(TCellObject cellObject)
        {
            _cellObjectDestroyer.FreeCellObject(cellObject);
        }

        private void ClearCellObjects(Cell<TCellObject> cell)
        {
            // Walks from the end so entries still to visit keep their index if RemoveCellObject
            // shortens Objects; each object is then returned to the destroyer.
            for (int i = cell.Objects.Count-1; i >= 0; --i)
            {
                var cellObject = cell.Objects[i];
                cell.RemoveCellObject(cellObject);
                FreeCellObject(cellObject);
            }

            cell.Objects.Clear();
            cell.ResetLod();
        }

        private void CreateCellObjects(Cell<TCellObject> cell)
        {
            cell.Generated = true;

            var cellPosition = cell.Position;

            var cellX = cellPosition.x;
            var cellZ = cellPosition.z;

            _random.Reinitialise(cell.Id);


            for (int i = 0; i < _cellObjectsSettings.Count; ++i)
            {
                var cellObjectSettings = _cellObjectsSettings[i];

                // An entry with MaximumInstances 0 places nothing in any cell.
                if (cellObjectSettings.MaximumInstances == 0)
                    continue;

                // Slots per axis are about sqrt(MaximumInstances) up to 8: 16 gives size 5 and
                // slots at 2.5, 7.5, 12.5, 17.5 (16 slots); 100 gives size 2.5 (64 slots); 2 gives
                // size about 14.1 (1 slot).
                float instanceSize = CELL_WIDTH / Mathf.Min(CELL_RESOLUTION, Mathf.Sqrt(cellObjectSettings.MaximumInstances));
                float instanceSizeHalf = instanceSize / 2F;

                for (float x = instanceSizeHalf; x < CELL_WIDTH; x += instanceSize)
                {
                    for (float z = instanceSizeHalf; z < CELL_WIDTH; z += instanceSize)
                    {
                        // Five draws per slot, all taken before the rarity test, so each slot
                        // consumes the same share of the sequence whether or not it is kept.
                        float xSign = _random.NextDouble() > 0.5 ? -1 : 1;
                        float xOffset = (float)_random.NextDouble() * cellObjectSettings.XPositionJitter * xSign;

                        float zSign = _random.NextDouble() > 0.5 ? -1 : 1;
                        float zOffset = (float)_random.NextDouble() * cellObjectSettings.ZPositionJitter * zSign;

                        // Next(100) yields 0..99 and the slot survives when it is at most Rarity:
                        // 0 keeps about 1 in 100, 49 keeps half, 99 or more keeps all.
                        var chance = _random.Next(100);
                        if (chance > cellObjectSettings.Rarity)
                            continue;

                        var cellRelativPosition = Vector3.zero;
                        // Slot centres are measured from the cell's minimum corner, and jitter can
                        // move a point outside the cell; y starts at 0 for the modifiers.
                        cellRelativPosition.x = cellX - CELL_WIDTH_HALF + x + xOffset;
                        cellRelativPosition.z = cellZ - CELL_WIDTH_HALF + z + zOffset;

                        var placement = new Placement(cellRelativPosition, Quaternion.identity);

                        if (cellObjectSettings.PlacementModifiers != null)
                        {
                            // Modifiers run in array order, each receiving the previous one's
                            // result by ref; a null array is skipped.
                            for (int j = 0; j < cellObjectSettings.PlacementModifiers.Length; ++j)
                            {
                                var placementModifier = cellObjectSettings.PlacementModifiers[j];
                                placementModifier.ModifyPlacement(ref placement, cellObjectSettings);
                            }
                        }

                        bool isPlacementValid = true;
                        if (cellObjectSettings.PlacementValidators != null)
                        {
                            for (int j = 0; j < cellObjectSettings.PlacementValidators.Length; ++j)
                            {
                                var placementValidator = cellObjectSettings.PlacementValidators[j];
                                // The first failing validator rejects the slot, and the rest are
                                // not asked.
                                if (!placementValidator.ValidatePlacement(placement, cellObjectSettings))
                                {
                                    isPlacementValid = false;
                                    break;
                                }
                            }
                        }

                        if (!isPlacementValid)
                            continue;
                            
                        var cellObject = _cellObjectCreator.CreateCellObject(cellObjectSettings.Prefab);
                        cellObject.transform.parent = cell.ObjectContainer;
                        cellObject.transform.position = placement.Position;
                        cellObject.transform.rotation = placement.Rotation;

                        cell.AddCellObject(cellObject);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the cached list for the cell's Id with a fresh snapshot of its objects, leaving
        /// out any whose saved data is null or a JSON null.
        /// </summary>
        private void SaveCellObjects(Cell<TCellObject> cell)
        {
            if (!_cellObjectsDataCache.ContainsKey(cell.Id))
            {
                _cellObjectsDataCache.Add(cell.Id, new List<Serialization.Json.JObject>());
            }

            var cellObjectsData = _cellObjectsDataCache[cell.Id];
            cellObjectsData.Clear();

            for (int i = 0; i < cell.Objects.Count; ++i)
            {
                var cellObject = (ICellObject)cell.Objects[i];
                var cellObjectLoadData = Serialization.SavingUtilities.Save(cellObject);

                if (cellObjectLoadData != null && !cellObjectLoadData.IsNull())
                {
                    cellObjectsData.Add(cellObjectLoadData);
                }
            }
        }

        private void LoadCellObjects(Cell<TCellObject> cell, IList<Serialization.Json.JObject> cellObjectsData)
        {
            Debug.Log("LOADING CELL " + cell.Id);

            // Set before the loop, so the cell counts as Loaded even when every entry is skipped
            // or fails.
            cell.Loaded = true;

            for (int i = 0; i < cellObjectsData.Count; ++i)
            {
                var cellObjectData = cellObjectsData[i];
                // Each entry's "Id" names its prefab by PrefabId; entries matching no settings
                // entry are dropped.
                var cellObjectPrefabId = cellObjectData.GetField("Id").GetValue<string>();

                var prefab = FindCellObjectPrefab(cellObjectPrefabId);

                if (prefab != null)
                {
                    // Restored objects are instantiated directly, not through _cellObjectCreator,
                    // and subscribed to the cell before their data is applied; if loading fails
                    // they are unsubscribed and destroyed.
                    var instance = Instantiate(prefab);
                    instance.transform.parent = cell.ObjectContainer;
                    instance.Subscribe(cell);

                    if (Serialization.SavingUtilities.Load(instance, cellObjectData))
                    {
                        cell.Objects.Add(instance);
                    }
                    else
                    {
                        instance.Unsubscribe(cell);
                        instance.Destroy();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the prefab of the first settings entry with this PrefabId, or null.
        /// </summary>
        private TCellObject FindCellObjectPrefab(string prefabId)
        {
            for (int i = 0; i < _cellObjectsSettings.Count; ++i)
            {
                var cellObjectData = _cellObjectsSettings[i];
                if (cellObjectData.Prefab.PrefabId == prefabId)
                {
                    return cellObjectData.Prefab;
                }
            }

            return null;
        }

        public Serialization.Json.JObject Save()
        {
            return null;
        }

        public void Load(Serialization.Json.JObject data)
        {
        }
    }
}
