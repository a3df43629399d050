using SharpNeatLib.Maths;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Zone;

/// <summary>
/// Keeps a 3x3 set of 20-unit cells centred on the player and fills each cell with pooled detail
/// objects.
/// </summary>
public class FollowSpawn : MonoBehaviour
{
    private const int GRID_DIMENSION = 20;
    private const int GRID_SIZE = 3;
    private FastRandom _random = new FastRandom();
    private bool _grass = true;

    private SpawnGrid[,] _spawnGrids;

    //Array of grid objects created in unity scene.
    [SerializeField]
    private BiomeGrid[] GridObjects2;
    //Legacy grid objects that need to be converted.
    [HideInInspector, SerializeField]
    private GridObject[] GridObjects;
    private Prinelix.IPlayer _player;

    [HideInInspector]
    public bool WorldGenerated = false;

    /// <summary>
    /// Grid creation waits for both the player and world generation, because placement raycasts
    /// against the generated terrain.
    /// </summary>
    IEnumerator Start()
    {
        Prinelix.Events.EventManager.AddListener<Prinelix.Events.OptionsAppliedEvent>(EventManager_OptionsApplied);

        LoadOptions();

        //wait for player.
        while (_player == null)
        {
            yield return null;
        }

        while (!WorldGenerated)
        {
            yield return null;
        }

        CreateGrid();
    }

    public void Initialize(Prinelix.IPlayer player)
    {
        _player = player;
    }

    void OnDestroy()
    {
        Prinelix.Events.EventManager.RemoveListener<Prinelix.Events.OptionsAppliedEvent>(EventManager_OptionsApplied);
    }

    private void EventManager_OptionsApplied(Prinelix.Events.OptionsAppliedEvent e)
    {
        LoadOptions();
    }

    private void LoadOptions()
    {
        // Only OFF and ON are compared, and when the setting is OFF, entries marked grass are
        // skipped.
        _grass = Options.GraphicsSettings.Grass == Quality_OFF_ON.ON;
    }

    private void PlayerCamera_RenderingCameraChanged(bool mine)
    {
    }

    [Serializable]
    public class BiomeGrid
    {
        public string name;
        public bool allBiomes;
        public BiomeType _biome;
        public GridObject[] biomeParameters;
    }
    /// <summary>
    /// This array contains all the individual grid objects. Each entry will be placed randomly into the 20x20 grid assigned. 
    /// </summary>
    [Serializable]
    public class GridObject
    {
        public String Name;
        public GameObject[] objectsToSpawn;
        public LayerMask rayCastMasks;
        public bool cycleGrid;
        public int gridCheckDensity = 1;

        /// <summary>
        /// Next(100) returns 0-99 and a spot is skipped when the roll exceeds rarity, so 99 always
        /// passes and 0 passes 1 time in 100.
        /// </summary>
        public int rarity;//0-99. Larger the number the more likely it shows.
        /// <summary>
        /// In cycleGrid mode this caps successful placements; otherwise it is the number of random
        /// attempts.
        /// </summary>
        public int maxObjects = 1;
        public float align = 0.5f;

        public float minslope = 0;
        public float maxslope = 90;
        public float minHeight = 0;
        public float maxHeight = 50;
        public bool randomYRotation = false;
        public bool grass = false;
    }
    private void CreateGrid()
    {
        _spawnGrids = new SpawnGrid[GRID_SIZE, GRID_SIZE];
        //CREATE GRIDS
        for (var z = 0; z < GRID_SIZE; z++)
        {
            for (var x = 0; x < GRID_SIZE; x++)
            {

                Transform grid = new GameObject("Spawn_Grid_" + z + "_" + x).transform;
                grid.gameObject.layer = this.gameObject.layer;
                grid.parent = transform;

                _spawnGrids[z, x] = new SpawnGrid(grid);
                //Create child object for combined meshes.
                Transform combined = new GameObject(grid.name + "_Combined").transform;
                combined.parent = grid;

                //Create child object for instantiating objects.
                Transform objects = new GameObject(grid.name + "_Objects").transform;
                objects.parent = grid;


                _spawnGrids[z, x].Objects = objects;
                _spawnGrids[z, x].CanGenerate = true;
            }
        }

        //Position the initial grid over player. Round to nearest 16.
        Vector3 gridFocus = new Vector3(Mathf.Round(_player.transform.position.x / 16f) * 16f, 0, Mathf.Round(_player.transform.position.z / 16f) * 16f);

        // Index [1,1] is always the centre cell, and UpdateGridPositions lays the others out from
        // it.
        _spawnGrids[1, 1].Grid.position = gridFocus;
        //Update grid positions to refocus the dynamic grid based on the grid focus.
        UpdateGridPositions();

        GenerateObjects();
        // Polled every 0.01 s, starting after 1 s.
        InvokeRepeating("CheckPlayerPosition", 1, 0.01f);
    }
    /// <summary>
    /// Calculate the playing position relative to the mutable spawn grid.
    /// </summary>
    private void CheckPlayerPosition()
    {
        if (_spawnGrids[2, 2] == null)
        {
            return;
        }
        Vector3 playerPos = _player.transform.position;

        SpawnGrid newPosition = null;

        int xPosition = 0;
        int xZ = 0;

        for (int i = 0; i < GRID_SIZE; i++)
        {
            for (int g = 0; g < GRID_SIZE; g++)
            {
                Vector3 gridPosition = _spawnGrids[i, g].Grid.position;

                // Each cell covers +/-10 units around its centre, which matches the 20-unit
                // spacing, so the cells tile without gaps.
                if (playerPos.x >= gridPosition.x - 10f && playerPos.x <= gridPosition.x + 10f && playerPos.z >= gridPosition.z - 10f && playerPos.z <= gridPosition.z + 10f)
                {
                    newPosition = _spawnGrids[i, g];
                    // These are the offsets that move the found cell to the centre index. For
                    // example, a hit at [2,1] gives -1 and 0.
                    xPosition = 1 - i;
                    xZ = 1 - g;
                    break;
                }
            }
        }

        if (_spawnGrids == null)
            return;

        if (newPosition != _spawnGrids[1, 1])
        {
            SpawnGrid[,] newGrid = new SpawnGrid[GRID_SIZE, GRID_SIZE];
            for (int i = 0; i < GRID_SIZE; i++)
            {
                for (int g = 0; g < GRID_SIZE; g++)
                {


                    int newX = i + xPosition;
                    int newZ = g + xZ;

                    // A cell pushed off one edge is recycled to the opposite edge, so its objects
                    // are returned to the pool and it is flagged for regeneration. With the player
                    // outside all nine cells, every cell is recycled in place.
                    if (newPosition == null || newX < 0 || newX > 2 || newZ < 0 || newZ > 2)
                    {
                        // The count is read once and child 0 is read on every pass, so each pass
                        // depends on the previous child having been removed.
                        for (int o = 0, length = _spawnGrids[i, g].Objects.childCount; o < length; o++)
                        {
                            ObjectPoolManager.DestroyPooled(_spawnGrids[i, g].Objects.GetChild(0).gameObject);
                        }
                        _spawnGrids[i, g].CanGenerate = true;
                    }

                    // The wrap sends index -1 to 2 and 3 to 0, so every cell keeps a slot in the
                    // new array.
                    if (newX < 0)
                    {
                        newX = 2;
                    }
                    else if (newX > 2)
                    {
                        newX = 0;
                    }

                    if (newZ < 0)
                    {
                        newZ = 2;
                    }
                    else if (newZ > 2)
                    {
                        newZ = 0;

                    }

                    newGrid[newX, newZ] = _spawnGrids[i, g];
                    _spawnGrids[i, g].Grid.gameObject.name = "Spawn_Grid_" + newX + "_" + newZ;

                }
            }
            _spawnGrids = newGrid;
            if (newPosition == null)
            {
                // The centre moves by whole cells onto the player, so the cells stay on the spots (and seeds) a walk there would give.
                Vector3 centre = _spawnGrids[1, 1].Grid.position;
                _spawnGrids[1, 1].Grid.position = centre + new Vector3(Mathf.Round((playerPos.x - centre.x) / GRID_DIMENSION) * GRID_DIMENSION, 0, Mathf.Round((playerPos.z - centre.z) / GRID_DIMENSION) * GRID_DIMENSION);
            }
            // The new positions must be set before generation, because the raycasts start from
            // each cell's position.
            UpdateGridPositions();
            GenerateObjects();
        }

    }

    private void UpdateGridPositions()
    {
        // The first index steps along x and the second steps along -z, with the centre cell as the
        // reference.
        _spawnGrids[0, 0].Grid.position = new Vector3(_spawnGrids[1, 1].Grid.position.x - GRID_DIMENSION, transform.position.y, _spawnGrids[1, 1].Grid.position.z + GRID_DIMENSION);
        _spawnGrids[0, 1].Grid.position = new Vector3(_spawnGrids[1, 1].Grid.position.x - GRID_DIMENSION, transform.position.y, _spawnGrids[1, 1].Grid.position.z);
        _spawnGrids[0, 2].Grid.position = new Vector3(_spawnGrids[1, 1].Grid.position.x - GRID_DIMENSION, transform.position.y, _spawnGrids[1, 1].Grid.position.z - GRID_DIMENSION);
        _spawnGrids[1, 0].Grid.position = new Vector3(_spawnGrids[1, 1].Grid.position.x, transform.position.y, _spawnGrids[1, 1].Grid.position.z + GRID_DIMENSION);
        _spawnGrids[1, 2].Grid.position = new Vector3(_spawnGrids[1, 1].Grid.position.x, transform.position.y, _spawnGrids[1, 1].Grid.position.z - GRID_DIMENSION);
        _spawnGrids[2, 0].Grid.position = new Vector3(_spawnGrids[1, 1].Grid.position.x + GRID_DIMENSION, transform.position.y, _spawnGrids[1, 1].Grid.position.z + GRID_DIMENSION);
        _spawnGrids[2, 1].Grid.position = new Vector3(_spawnGrids[1, 1].Grid.position.x + GRID_DIMENSION, transform.position.y, _spawnGrids[1, 1].Grid.position.z);
        _spawnGrids[2, 2].Grid.position = new Vector3(_spawnGrids[1, 1].Grid.position.x + GRID_DIMENSION, transform.position.y, _spawnGrids[1, 1].Grid.position.z - GRID_DIMENSION);
    }
    private void GenerateObjects()
    {
        for (int i = 0; i < GRID_SIZE; i++)
        {
            for (int g = 0; g < GRID_SIZE; g++)
            {
                // Only recycled or new cells are filled, so cells that stay in place keep their
                // objects.
                if (_spawnGrids[i, g].CanGenerate)
                {
                    CreateGridObjects(_spawnGrids[i, g]);
                }
            }
        }
    }
    private void CreateGridObjects(SpawnGrid grid)
    {
        grid.CanGenerate = false;
        // The seed comes from the cell position, so a cell revisited at the same spot gets the
        // same layout. Cells whose x + z sums match, such as (40,-20) and (20,0), share a seed.
        _random.Reinitialise((int)(grid.Grid.position.x + grid.Grid.position.z));

        foreach (BiomeGrid gridItem in GridObjects2)
        {
            // In the deep sea nothing spawns at all. In a mission biome, only entries tagged
            // MISSION are used.
            BiomeType biome = StrandedWorld.Instance.CurrentBiome;
            if (biome == BiomeType.DEEP_SEA)
            {
                break;
            }
            foreach (GridObject gridObject in gridItem.biomeParameters)
            {
                if (!_grass && gridObject.grass)
                {
                    continue;
                }
                if (biome == BiomeType.MISSION && gridItem._biome != BiomeType.MISSION)
                {
                    continue;
                }
                // Elsewhere an entry is used in its own biome, or in every biome when allBiomes is set.
                if (biome != BiomeType.MISSION && !gridItem.allBiomes && gridItem._biome != biome)
                {
                    continue;
                }
                if (gridObject.cycleGrid)
                {
                    int objectsPlaced = 0;
                    // gridCheckDensity is the step between sample spots, so it must be at least 1
                    // for the loop to advance.
                    for (int z = 0; z < GRID_DIMENSION; z += gridObject.gridCheckDensity)
                    {
                        for (int x = 0; x < GRID_DIMENSION; x += gridObject.gridCheckDensity)
                        {
                            // Once the cap is reached, this continues instead of breaking out, so
                            // the rest of the scan runs without placing anything.
                            if (objectsPlaced >= gridObject.maxObjects)
                            {
                                continue;
                            }


                            // Samples run from -10 to +9 around the cell centre, starting 50 units
                            // above it.
                            Vector3 rayOrigin = grid.Grid.position + new Vector3(z - (GRID_DIMENSION / 2), 50, x - (GRID_DIMENSION / 2));
                            // The rotation is drawn before the rarity roll, so every visited spot
                            // uses the same number of random draws and the layout stays
                            // reproducible.
                            int randomRotation = _random.Next(360);

                            if (_random.Next(100) > gridObject.rarity)
                            {
                                continue;
                            }
                            RaycastHit hit;
                            if (Physics.Raycast(rayOrigin, Vector3.down, out hit, 200, gridObject.rayCastMasks.value))
                            {
                                //Calculate the slope angle of the raycast normal
                                float slope = Mathf.Acos(Vector3.Dot(hit.normal, Vector3.up)) * Mathf.Rad2Deg;

                                //Create placement information.
                                Vector3 currentPos = hit.point;

                                if (slope < gridObject.minslope || slope > gridObject.maxslope || currentPos.y < gridObject.minHeight || currentPos.y > gridObject.maxHeight)
                                {
                                    continue;
                                }
                                //Convert the coordinates into local space.
                                currentPos = this.gameObject.transform.worldToLocalMatrix.MultiplyPoint3x4(currentPos);
                                Vector3 alignedToNormal = this.gameObject.transform.worldToLocalMatrix.MultiplyVector(hit.normal);

                                //Create a vector that is aligned between up and the normal by align%.
                                Vector3 randomRotationAlignment = Vector3.Lerp(Vector3.up, alignedToNormal, gridObject.align).normalized;
                                Quaternion randomRotationAligned = Quaternion.FromToRotation(Vector3.up, randomRotationAlignment);

                                GameObject go = ObjectPoolManager.CreatePooled(gridObject.objectsToSpawn[_random.Next(gridObject.objectsToSpawn.Length)], currentPos, randomRotationAligned);
                                if (gridObject.randomYRotation)
                                {
                                    go.transform.Rotate(Vector3.up * randomRotation);
                                }
                                go.transform.parent = grid.Objects;
                                objectsPlaced++;
                            }
                        }
                    }
                    continue;
                }
                for (int i = 0; i < gridObject.maxObjects; i++)
                {
                    // Next(-10, 10) gives offsets from -10 to 9 on each axis.
                    Vector3 rayOrigin = grid.Grid.position + new Vector3(_random.Next(-(GRID_DIMENSION / 2), (GRID_DIMENSION / 2)), 50, _random.Next(-(GRID_DIMENSION / 2), (GRID_DIMENSION / 2)));
                    int randomRotation = _random.Next(360);
                    if (_random.Next(100) > gridObject.rarity)
                    {
                        continue;
                    }
                    RaycastHit hit;
                    if (Physics.Raycast(rayOrigin, Vector3.down, out hit, 500, gridObject.rayCastMasks.value))
                    {
                        //Calculate the slope angle of the raycast normal
                        float slope = Mathf.Acos(Vector3.Dot(hit.normal, Vector3.up)) * Mathf.Rad2Deg;

                        //Create placement information.
                        Vector3 currentPos = hit.point;

                        if (slope < gridObject.minslope || slope > gridObject.maxslope || currentPos.y < gridObject.minHeight || currentPos.y > gridObject.maxHeight)
                        {
                            continue;
                        }

                        //Convert the coordinates into local space.
                        currentPos = this.gameObject.transform.worldToLocalMatrix.MultiplyPoint3x4(currentPos);
                        Vector3 alignedToNormal = this.gameObject.transform.worldToLocalMatrix.MultiplyVector(hit.normal);

                        //Create a vector that is aligned between up and the normal by align%.
                        Vector3 randomRotationAlignment = Vector3.Lerp(Vector3.up, alignedToNormal, gridObject.align).normalized;
                        Quaternion randomRotationAligned = Quaternion.FromToRotation(Vector3.up, randomRotationAlignment);

                        GameObject go = ObjectPoolManager.CreatePooled(gridObject.objectsToSpawn[_random.Next(gridObject.objectsToSpawn.Length)], currentPos, randomRotationAligned);

                        if (gridObject.randomYRotation)
                        {
                            go.transform.Rotate(Vector3.up * randomRotation);
                        }
                        go.transform.parent = grid.Objects;
                    }
                }
            }
        }
    }
    private class SpawnGrid
    {
        public Transform Grid;
        public Transform Objects;
        public bool CanGenerate = true;

        public SpawnGrid(Transform grid)
        {
            Grid = grid;
        }
    }
    /// <summary>
    /// Returns to the pool every child of each cell's Objects transform that lies within radius of
    /// the given position.
    /// </summary>
    public void ClearPatch(Vector3 position, float radius)
    {
        var grids = _spawnGrids;
        int upperBound = grids.GetUpperBound(0);
        int upperBound2 = grids.GetUpperBound(1);
        for (int i = grids.GetLowerBound(0); i <= upperBound; i++)
        {
            for (int j = grids.GetLowerBound(1); j <= upperBound2; j++)
            {
                SpawnGrid grid = grids[i, j];

                // Walked backwards, since returning a child to the pool unparents it.
                for (int c = grid.Objects.childCount - 1; c >= 0; c--)
                {
                    Transform child = grid.Objects.GetChild(c);
                    if (Vector3.Distance(child.position, position) <= radius)
                    {
                        ObjectPoolManager.DestroyPooled(child.gameObject);
                    }
                }
            }
        }
    }
}
