/*
 * Keeps a 3 by 3 ring of 315-unit cells following the local player, each cell holding at most one
 * spawned PiscusManager. CreateGrid, run after world generation or from Load, builds the cells and
 * starts MoveGrid once a second. When the player enters an outer cell, MoveGrid re-indexes the
 * array so that cell becomes the centre, and cells falling off the far side wrap to the near side
 * and are marked to spawn again. Save stores the centre cell's position for Load.
 */
using UnityEngine;
using Prinelix;
using Prinelix.Utilities;
using Prinelix.Serialization.Json;

public class PiscusFollower : Singleton<PiscusFollower>, IPersistentSaveable
{
	/// <summary>
	/// One cell of the ring: its anchor transform, the manager spawned in it, and whether it still
	/// needs spawning.
	/// </summary>
	private class SpawnGrid
	{
		public Transform Grid;
		public PiscusManager piscusManager;
		public bool CanGenerate = true;

		public SpawnGrid(Transform grid)
		{
			this.Grid = grid;
		}
	}

	/// <summary>
	/// Cell width in world units; the containment test in MoveGrid uses the integer half, 315 / 2 =
	/// 157.
	/// </summary>
	private const int GRID_DIMENSION = 315;

	private const int GRID_SIZE = 3;

    private UnityEngine.Vector3 _centerGridPos;

	public GameObject PiscusToSpawn;

	/// <summary>
	/// Indexed [x, z]: x 0..2 runs from -x to +x, z 0..2 runs from +z to -z, and [1, 1] is the
	/// centre.
	/// </summary>
	private SpawnGrid[,] _spawnGrids;

	// Use this for initialization
	void Start()
	{
		// Nothing is set up while a level loads; Load then restores the centre and builds the grid
		// itself.
		if(LevelLoader.IsLoading)
		{

			return;

		}



        _centerGridPos = Vector3.zero;

		if (Singleton<StrandedWorld>.Instance)
		{
			Singleton<StrandedWorld>.Instance.WorldGenerated += CreateGrid;
		}
	}

	protected override void OnDestroy()
	{
		if (Singleton<StrandedWorld>.Instance)
		{
			Singleton<StrandedWorld>.Instance.WorldGenerated -= CreateGrid;
		}

		base.OnDestroy();
	}

	private void CreateGrid()
	{
		this._spawnGrids = new SpawnGrid[GRID_SIZE, GRID_SIZE];

		for (var x = 0; x < GRID_SIZE; x++)
		{
			for (var z = 0; z < GRID_SIZE; z++)
			{
				var grid = new GameObject("Spawn_Grid_" + x + "_" + z).transform;

				grid.parent = this.transform;
				grid.gameObject.layer = this.gameObject.layer;

				_spawnGrids[x, z] = new SpawnGrid(grid);
                _spawnGrids[x, z].CanGenerate = true;
			}
		}

		this.InvokeRepeating("MoveGrid", 0.0f, 1.0f);
        
        this._spawnGrids[1, 1].Grid.position = this._centerGridPos;
        this.UpdateGridPositions();
    }

	private void MoveGrid()
	{
		if (_spawnGrids[2, 2] == null) { return; }

		var center_pos = PlayerRegistry.LocalPlayer.transform.position;

		SpawnGrid closest_grid = null;
		int move_x = 0;
		int move_z = 0;

		for (var x = 0; x < GRID_SIZE; x++)
		{
			for (var z = 0; z < GRID_SIZE; z++)
			{
				var grid_pos = _spawnGrids[x, z].Grid.position;
				// Finds the cell whose square holds the player; move_x and move_z are the index
				// shift that makes it the centre. Example: the player in [2, 1] gives move_x = -1,
				// move_z = 0.
				if (center_pos.x >= grid_pos.x - (GRID_DIMENSION / 2) &&
					center_pos.x <= grid_pos.x + (GRID_DIMENSION / 2) &&
					center_pos.z >= grid_pos.z - (GRID_DIMENSION / 2) &&
					center_pos.z <= grid_pos.z + (GRID_DIMENSION / 2))
				{
					closest_grid = _spawnGrids[x, z];
					move_x = 1 - x;
					move_z = 1 - z;
					break;
				}
			}
		}

		// When the player is in no cell, the shift stays 0, 0, so cells are only renamed and
		// repositioned.
		if (closest_grid == _spawnGrids[1, 1]) { return; }

		var grids = new SpawnGrid[GRID_SIZE, GRID_SIZE];

		for (var x = 0; x < GRID_SIZE; x++)
		{
			for (var z = 0; z < GRID_SIZE; z++)
			{

				var new_x = x + move_x;
				var new_z = z + move_z;

				// A cell whose shifted index leaves 0..2 wraps to the opposite edge; its manager
				// is destroyed and it is marked so a new one spawns at its new place. In the [2,
				// 1] example the x = 0 column wraps to x = 2.
				if(!(new_x >= 0 && new_x <= 2 && new_z >= 0) || new_z > 2)
				{
					if(_spawnGrids[x, z].piscusManager)
					{
						Destroy(_spawnGrids[x, z].piscusManager.gameObject);
					}

	                _spawnGrids[x, z].CanGenerate = true;
				}

				if (new_x < 0)
				{
					new_x = GRID_SIZE - 1;
				}
				else if (new_x > (GRID_SIZE - 1))
				{
					new_x = 0;
				}

				if (new_z < 0)
				{
					new_z = GRID_SIZE - 1;
				}
				else if (new_z > (GRID_SIZE - 1))
				{
					new_z = 0;
				}

				grids[new_x, new_z] = _spawnGrids[x, z];
				this._spawnGrids[x, z].Grid.gameObject.name = "Spawn_Grid_" + new_x + "_" + new_z;
			}
		}

		this._spawnGrids = grids;
		this.UpdateGridPositions();
	}

	private void UpdateGridPositions()
	{
		this._spawnGrids[0, 0].Grid.position = new Vector3(this._spawnGrids[1, 1].Grid.position.x - GRID_DIMENSION, this.transform.position.y, this._spawnGrids[1, 1].Grid.position.z + GRID_DIMENSION);
        this._spawnGrids[0, 1].Grid.position = new Vector3(this._spawnGrids[1, 1].Grid.position.x - GRID_DIMENSION, this.transform.position.y, this._spawnGrids[1, 1].Grid.position.z);
        this._spawnGrids[0, 2].Grid.position = new Vector3(this._spawnGrids[1, 1].Grid.position.x - GRID_DIMENSION, this.transform.position.y, this._spawnGrids[1, 1].Grid.position.z - GRID_DIMENSION);
        this._spawnGrids[1, 0].Grid.position = new Vector3(this._spawnGrids[1, 1].Grid.position.x, this.transform.position.y, this._spawnGrids[1, 1].Grid.position.z + GRID_DIMENSION);
		this._spawnGrids[1, 2].Grid.position = new Vector3(this._spawnGrids[1, 1].Grid.position.x, this.transform.position.y, this._spawnGrids[1, 1].Grid.position.z - GRID_DIMENSION);
        this._spawnGrids[2, 0].Grid.position = new Vector3(this._spawnGrids[1, 1].Grid.position.x + GRID_DIMENSION, this.transform.position.y, this._spawnGrids[1, 1].Grid.position.z + GRID_DIMENSION);
		this._spawnGrids[2, 1].Grid.position = new Vector3(this._spawnGrids[1, 1].Grid.position.x + GRID_DIMENSION, this.transform.position.y, this._spawnGrids[1, 1].Grid.position.z);
		
		this._spawnGrids[2, 2].Grid.position = new Vector3(this._spawnGrids[1, 1].Grid.position.x + GRID_DIMENSION, this.transform.position.y, this._spawnGrids[1, 1].Grid.position.z - GRID_DIMENSION);

		for (var x = 0; x < GRID_SIZE; x++)
		{
			for (var z = 0; z < GRID_SIZE; z++)
			{
				// Only marked cells spawn, so cells kept across a move keep their existing
				// manager.
				if(_spawnGrids[x, z].CanGenerate)
				{
					CreateGridObjects(_spawnGrids[x, z]);
				}
			}
		}
	}

	/// <summary>
	/// The mark is cleared before the zone check, so a cell within 10 units of any zone stays empty
	/// until it wraps and is marked again.
	/// </summary>
	private void CreateGridObjects(SpawnGrid grid)
	{
        grid.CanGenerate = false;

		GameObject spawned;

        foreach (var z in Singleton<StrandedWorld>.Instance.Zones)
        {
            if ((grid.Grid.position - z.WorldPosition).magnitude < 10.0f)
            {
                return;
            }
        }

        spawned = Instantiate(PiscusToSpawn, grid.Grid.position, Quaternion.identity);
        grid.piscusManager = spawned.GetComponent<PiscusManager>();
        grid.piscusManager.SpawnDistance = 150.0f;

        spawned.transform.parent = grid.Grid.transform;
        grid.piscusManager.transform.position = grid.Grid.position;
	}

	public JObject Save()
	{
		var data = new JObject();

        // Only the centre cell's position is saved; the other cells are laid out again from it on
        // Load.
        data.AddField("CenterGridPos", JSerializer.Serialize(_spawnGrids[1, 1].Grid.position));

        return data;
	}
	public void Load(JObject data)
	{
		if (data == null) return;
		if (data.IsNull()) return;

		var gridPos = JSerializer.Deserialize<UnityEngine.Vector3>(data.GetField("CenterGridPos"));
        _centerGridPos = gridPos;

        if (Singleton<StrandedWorld>.Instance)
        {
            Singleton<StrandedWorld>.Instance.WorldGenerated += CreateGrid;
        }
        CreateGrid();

    }
}
