/*
 * Loads, streams and saves a 5×5 grid of terrain zones, and gives the rest of the game height,
 * normal, bounds and per-zone save data. A new game runs CreateWorld and a loaded game runs
 * LoadWorld_Async. Both fill terrains from Prinelix.Terrain.World, build the per-zone save lookup,
 * initialize every zone, bring up a starting zone through ZoneLoader, raise WorldGenerated and
 * BiomeChanged, then poll zones every 0.3 seconds. PollZones tracks which zone holds the player,
 * loads nearby unloaded zones and hands distant loaded ones to SaveZone. _zoneSavedObjectsLookup,
 * keyed by zone GameObject name, is the shared state read by GetZoneData, LoadZone and Save, so
 * LoadObjects must fill it before any of them run.
 */
using Ceto;
using UnityEngine;
using Smooth.Slinq;
using System.Linq;
using System.Collections.Generic;
using Prinelix;
using Prinelix.Events;
using System.Reflection;
using Prinelix.Serialization.Json;
using Prinelix.Serialization;
using Prinelix.Terrain;
using Prinelix.UI;
using Prinelix.Utilities;
using MEC;
public class StrandedWorld : Singleton<StrandedWorld>, IDynamicParentProvider, IZoneDataProvider, ITerrainProvider, ICheckBounds, IPersistentSaveable
{
	public Material SoilmapDebugMaterial;
	[HideInInspector]
	public Texture2D SoilmapDebugTexture;

	#region VARS
	// Zone constants
	public const float ZONE_SIZE		      = 630.0f;
	/// <summary>
	/// 315 units. PollZones treats a zone as current while the player is strictly within this
	/// distance of its center on both x and z, and saves a loaded zone once the player passes it on
	/// either axis.
	/// </summary>
	public const float ZONE_SIZE_HALF		  = ZONE_SIZE / 2;
	public const float ZONE_TERRAIN_SIZE		  = 250;
	public const float ZONE_TERRAIN_SIZE_HALF 	  = ZONE_TERRAIN_SIZE / 2;
	public const float ZONE_TERRAIN_SIZE_DIAGONAL = 354;
	public const float ZONE_TERRAIN_SIZE_DIAGONAL_HALF = ZONE_TERRAIN_SIZE_DIAGONAL / 2;
	private const float ZONE_LOAD_UNLOAD_BUFFER	  = 30.0f;
	public const float ZONE_STITCHING_BORDER		  = 20;
	public const float ZONE_STITCHING_BORDER_DIAGONAL = 29;
	/// <summary>
	/// An unloaded zone is loaded only inside this 265-unit square, which is tighter than
	/// ZONE_SIZE_HALF. A zone can therefore become current before it is loaded.
	/// </summary>
	public const float ZONE_LOAD_DISTANCE		      = 265;
	public const float ZONE_UNLOAD_DISTANCE		  = ZONE_SIZE_HALF;
	public const int ZONE_HEIGHTMAP_SIZE		  = 257;
	public const int ZONE_HEIGHTMAP_HEIGHT	      = 150;
	public const int ZONE_STITCH_AMOUNT			  = 80;
	/// <summary>
	/// Set by SetWorldSeed, mixed into every GenerateLocalSeed result and written out by Save.
	/// </summary>
	public static int WORLD_SEED				      = 0;
	public const int TERRAIN_Y_POSITION		  = -100;
	public const int TERRAIN_RESOLUTION		  = 45;
	public const int TERRAIN_DETAIL_DISTANCE      = 70;
	/// <summary>
	/// LoadWorld and LoadObjects walk a 5×5 MapList and read Zones[index] with index running 0 to
	/// 24 in row-major order. For example, MapList[2, 3] pairs with Zones[13].
	/// </summary>
	public const int WORLD_ZONES				  = 5;

	private bool OVERIDE_SAVE = false;
	public bool generateObjects = true;

	public Transform SaveDynamicContainer;

	public Zone[] Zones;

	private Zone.BiomeType _currentBiome = Zone.BiomeType.ISLAND;
	/// <summary>
	/// Per-zone save data keyed by zone GameObject name. LoadObjects fills it, SaveZone overwrites
	/// entries and Save serializes it.
	/// </summary>
	private Dictionary<string, JObject> _zoneSavedObjectsLookup = new Dictionary<string, JObject>();
	public ProceduralObjectManager ProceduralObjectsManager;
	#endregion
	#region IZONEDATAPROVIDER
	/// <summary>
	/// Newly created dynamic objects get a parent only during New or Load game states; any other
	/// state yields null.
	/// </summary>
	public Transform GetParent()
	{
		switch (Prinelix.Game.State)
		{
			case GameState.New:
			case GameState.Load:
				return SaveDynamicContainer;
			default:
				return null;
		}
	}
	/// <summary>
	/// Returns null when the zone has no entry, which callers treat as missing data.
	/// </summary>
	public JObject GetZoneData(Zone zone)
	{
		JObject data = null;
		_zoneSavedObjectsLookup.TryGetValue(zone.gameObject.name, out data);
		return data;
	}
	#endregion

	#region ITERRAINPROVIDER
	/// <summary>
	/// Needs a current zone, which is set by InitializeStartingZone or PollZones. The sampled
	/// terrain height is shifted by TERRAIN_Y_POSITION, so it comes out in world space.
	/// </summary>
	public float GetHeight(Vector3 worldPosition)
	{
		if (CurrentZone.Terrain == null)
		{
			return 0;
		}
		return CurrentZone.Terrain.SampleHeight(worldPosition) + TERRAIN_Y_POSITION;
	}
	/// <summary>
	/// Converts the world position to 0–1 terrain coordinates. For example, a point 125 units into
	/// a 250-wide terrain samples at 0.5.
	/// </summary>
	public Vector3 GetNormal(Vector3 worldPosition)
	{
		Terrain terrain = CurrentZone.Terrain;
		Vector3 local = worldPosition - terrain.transform.position;
		return terrain.terrainData.GetInterpolatedNormal(local.x / terrain.terrainData.size.x, local.z / terrain.terrainData.size.z);
	}
	#endregion
	#region IBOUNDSCHECKER
	/// <summary>
	/// Moves the shared _tileBounds onto the current zone at y = 0 before testing. SaveZone also
	/// moves it, so each caller must set the center itself.
	/// </summary>
	public bool InBounds(Vector3 position)
	{
		Vector3 center = _currentZone.WorldPosition;
		center.y = 0;
		_tileBounds.center = center;
		return _tileBounds.Contains(position);
	}
	#endregion
	private Bounds _tileBounds;
	private ZoneLoader _zoneLoader;
	private Zone _currentZone;

	public Zone CurrentZone
	{
		get
		{
			return _currentZone;
		}
	}

	public Zone.BiomeType CurrentBiome
	{
		get
		{
			return _currentBiome;
		}
	}

	public event EmptyEventHandler WorldGenerated;
	protected void OnWorldGenerated()
	{
		WorldGenerated?.Invoke();
	}

	public event EmptyEventHandler BiomeChanged;
	protected void OnBiomeChanged()
	{
		BiomeChanged?.Invoke();
	}
	private void Awake()
	{
		_zoneLoader = new ZoneLoader();
		// The box is 530 × 315 × 530 (250 + 280 wide). That reaches 265 units either side of a
		// zone center on x and z, matching ZONE_LOAD_DISTANCE, and 157.5 units up and down.
		_tileBounds = new Bounds(Vector3.zero, new Vector3(ZONE_TERRAIN_SIZE + 280.0f, ZONE_SIZE_HALF, ZONE_TERRAIN_SIZE + 280.0f));
	}

	/// <summary>
	/// Lets a calling MEC coroutine yield on this value until CreateWorld finishes.
	/// </summary>
	public float CreateWorld_Async()
	{
		return Timing.WaitUntilDone(CreateWorld());
	}

	public CoroutineHandle CreateWorld()
	{
		return Timing.RunCoroutine(CreateWorld_Sequence());
	}

	/// <summary>
	/// New-game path. Terrains come first, then save data, then zone setup. The starting zone is
	/// the one nearest the origin: if its data already carries objects, such as a custom map, they
	/// are loaded, otherwise the zone is generated using its grid index.
	/// </summary>
	private IEnumerator<float> CreateWorld_Sequence()
	{
		EventManager.RaiseEvent(new LoadingProgressChangedEvent("LOADING WORLD"));
		// Yields between stages, so each stage runs on a later coroutine step after its progress
		// event has been raised.
		yield return 0.0f;
		LoadWorld();

		EventManager.RaiseEvent(new LoadingProgressChangedEvent("LOADING OBJECTS"));
		yield return 0.0f;
		LoadObjects();

		EventManager.RaiseEvent(new LoadingProgressChangedEvent("LOADING STARTING ZONE"));
		yield return 0.0f;

		InitializeZones();

		int index = 0;
		Zone startingZone = FindClosestZone(Vector3.zero, out index);
		if (startingZone != null && index != -1)
		{
			InitializeStartingZone(startingZone);

			JObject zoneData = GetZoneData(startingZone);
			if (zoneData != null)
			{
				JObject zoneObjectData = zoneData.GetField("Objects");
				if (zoneObjectData != null && !zoneObjectData.IsNull())
				{
					yield return _zoneLoader.LoadZone_Async(startingZone, zoneData);
				}
				else
				{
					yield return _zoneLoader.GenerateZone_Async(startingZone, index);
				}
			}
			else
			{
				Debug.LogError("StrandedWorld::LoadAsync:: Something went wrong. No starting zone data was found.");
			}
		}
		else
		{
			Debug.LogError("StrandedWorld::LoadAsync:: Something went wrong. No starting zone was found.");
		}

		OnWorldGenerated();
		OnBiomeChanged();

		// Polling starts only after the starting zone is ready, so PollZones never competes with
		// the initial load.
		InvokeRepeating("PollZones", 0f, 0.3f);
	}

	protected override void OnDestroy()
	{
		// Drops all subscribers so listeners are not kept alive past this world.
		WorldGenerated = null;
		BiomeChanged = null;

		base.OnDestroy();
	}

	/// <summary>
	/// Activates every zone and gives it a coarse heightmap pixel error (75) and a basemap distance
	/// of 180 before calling Zone.Initialize.
	/// </summary>
	private void InitializeZones()
	{
		for (int i = 0; i < Zones.Length; i++)
		{
			Zone zone = Zones[i];
			zone.gameObject.SetActive(true);
			zone.Terrain.heightmapPixelError = 75;
			zone.Terrain.basemapDistance = 180;

			zone.Initialize();
		}
	}

	private void InitializeStartingZone(Zone zone)
	{
		if (zone)
		{
			// Only the starting zone gets the finer pixel error of 45; Unity terrain draws the
			// heightmap more closely at lower values.
			zone.Terrain.heightmapPixelError = 45;
			_currentZone = zone;
			_currentBiome = zone.Biome;
			// Island zones get a wave overlay in LoadWorld, but this is the only place one is
			// enabled.
			if (zone.WaveOverlay)
			{
				zone.WaveOverlay.enabled = true;
			}
		}
		else
		{
			Debug.LogError("StrandedWorld::InitializeStartingZone:: Zone was null.");
		}
	}

	/// <summary>
	/// Copies heights and editor metadata from each map into the matching zone. It also creates a
	/// child object at the zone's world position and moves the zone's SaveContainer under it. If
	/// World.LoadWorld fails, only the error is logged and zones keep their prior data.
	/// </summary>
	private void LoadWorld()
	{
		LoadingResult result = Prinelix.Terrain.World.LoadWorld();
		if (result.Succeeded)
		{
			int index = 0;
			for (int i = 0; i < WORLD_ZONES; i++)
			{
				for (int j = 0; j < WORLD_ZONES; j++)
				{
					// Collect zone.
					Zone zone = Zones[index];
					Map map = Prinelix.Terrain.World.MapList[i, j];

					// Load height data.
					zone.Terrain.terrainData.SetHeights(0, 0, map.HeightmapData);

					// Load map defined zone data.
					zone.ZoneName = map.EditorData.Name;
					zone.Id = map.EditorData.Id;
					zone.Version = map.EditorData.VersionNumber;
					zone.Biome = map.EditorData.Biome;
					zone.IsMapEditor = map.IsCustomMap();
					// The zone's seed is just its grid index, 0 to 24.
					zone.Seed = index;

					// Create and setup zone game object.
					GameObject zoneObject = new GameObject(zone.ZoneName);
					// Prefixes the container name with the zone name, e.g. a container of a zone
					// named Alpha becomes "Alpha_" plus the old name.
					zone.SaveContainer.name = string.Format("{0}_{1}", zone.ZoneName, zone.SaveContainer.name);
					zoneObject.transform.parent = zone.gameObject.transform;
					zoneObject.transform.position = zone.WorldPosition;
					zone.SaveContainer.transform.parent = zoneObject.transform;
					zone.SaveContainer.transform.position = zone.WorldPosition;

					Texture2D heightTexture = WorldTools.CreateHeightMapTexture(zone.Terrain.terrainData);
					Texture2D shoreTexture = WorldTools.CreateShoreMaskTexture(zone.Terrain.terrainData);

					// Only the three island biomes get a wave overlay; the height and shore
					// textures built above feed it.
					if (zone.Biome == Zone.BiomeType.ISLAND || zone.Biome == Zone.BiomeType.ISLAND_SMALL || zone.Biome == Zone.BiomeType.ISLAND_ROCK)
						zone.WaveOverlay = AddWaveOverlay(zoneObject, heightTexture, shoreTexture);

					index++;
				}
			}
		}
		else
		{
			Debug.LogError("StrandedWorld:: Error loading world: " + result.Message);
		}
	}

	/// <summary>
	/// Rebuilds the save lookup from scratch. Loaded games take saved zone entries; new games build
	/// one entry per map.
	/// </summary>
	private void LoadObjects()
	{
		_zoneSavedObjectsLookup.Clear();
		if (Prinelix.Game.State == GameState.Load)
		{
			JObject saveData = SaveManager.LoadSaveFile();
			if (saveData != null && !saveData.IsNull())
			{
				// The world's entry in the save file is keyed by the class name, "StrandedWorld".
				JObject worldData = saveData.GetField(typeof(StrandedWorld).Name);
				if (worldData != null && !worldData.IsNull())
				{
					// Handle loading zone object data.
					JObject zoneData = worldData.GetField("Zones");
					if (zoneData.Children != null)
					{
						int index = 0;
						for (int i = 0; i < WORLD_ZONES; i++)
						{
							for (int j = 0; j < WORLD_ZONES; j++)
							{
								Zone zone = Zones[index];
								Map map = Prinelix.Terrain.World.MapList[i, j];
								// Saved zones are read by position, so the nth child is paired
								// with Zones[n] and MapList[i, j].
								JObject zoneDataObject = zoneData.Children[index];
								string id = zoneDataObject.GetField("Id").GetValue<string>();
								int version = zoneDataObject.GetField("Version").GetValue<int>();
								// If the saved Id or Version differs from the current map, the
								// saved entry is dropped. A fresh entry is built from the map,
								// with map objects for custom maps only, and the saved Discovered
								// flag is lost.
								if (map.EditorData.Id != id || !(map.EditorData.VersionNumber == version))
								{
									zoneDataObject = new JObject();

									zoneDataObject.AddField("Name", map.EditorData.Name);

									zoneDataObject.AddField("Id", map.EditorData.Id);

									zoneDataObject.AddField("Version", map.EditorData.VersionNumber);

									if (map.IsCustomMap())
									{
										JObject objs = map.ObjectData;
										zoneDataObject.AddField("Objects", objs);
									}
								}

								// Restores whether the player has visited this zone; entries
								// without the field leave HasVisited unchanged.
								JObject discovered = zoneDataObject.GetField("Discovered");
								if (discovered != null)
								{
									bool hasBeenDiscovered = discovered.GetValue<bool>();
									zone.HasVisited = hasBeenDiscovered;
								}

								JObject objectData = zoneDataObject.GetField("Objects");
								if (objectData != null && !objectData.IsNull())
								{
									zone.HasObjectsForBillboard = true;
								}
								// Dictionary.Add throws on a duplicate key, so every zone
								// GameObject name must be unique.
								_zoneSavedObjectsLookup.Add(zone.gameObject.name, zoneDataObject);
								index++;
							}
						}
					}
					else
					{
						Debug.LogError("StrandedWorld::LoadLevel:: No zones were saved.");
					}
				}
			}
		}
		else if (Prinelix.Game.State == GameState.New)
		{
			int index = 0;
			for (int i = 0; i < WORLD_ZONES; i++)
			{
				for (int j = 0; j < WORLD_ZONES; j++)
				{
					Zone zone = Zones[index];
					Map map = Prinelix.Terrain.World.MapList[i, j];
					JObject zoneData = new JObject();
					zoneData.AddField("Name", map.EditorData.Name);
					zoneData.AddField("Id", map.EditorData.Id);
					zoneData.AddField("Version", map.EditorData.VersionNumber);
					// Only custom maps carry prebuilt objects. Other zones get no Objects field,
					// which later makes LoadZone and CreateWorld_Sequence generate them.
					if (map.IsCustomMap())
					{
						JObject objs = map.ObjectData;
						zoneData.AddField("Objects", objs);
						zone.HasObjectsForBillboard = true;
					}
					_zoneSavedObjectsLookup.Add(zone.gameObject.name, zoneData);
					index++;
				}
			}
		}
	}

	#region SAVING_LOADING
	#region UPDATE
	/// <summary>
	/// Runs every 0.3 seconds through InvokeRepeating and does nothing while ZoneLoader is
	/// generating or a level is loading.
	/// </summary>
	private void PollZones()
	{
		if (_zoneLoader.IsGenerating || LevelLoader.IsLoading)
			return;const float distance = ZONE_LOAD_DISTANCE;
		IPlayer player = PlayerRegistry.LocalPlayer;
		for (int i = 0; i < Zones.Length; i++)
		{
			Zone zone = Zones[i];
			if (zone.Loaded)
			{
				if (player.transform.position.x < zone.WorldPosition.x - ZONE_SIZE_HALF ||
					player.transform.position.x > zone.WorldPosition.x + ZONE_SIZE_HALF ||
					player.transform.position.z < zone.WorldPosition.z - ZONE_SIZE_HALF ||
					player.transform.position.z > zone.WorldPosition.z + ZONE_SIZE_HALF)
				{
					// At most one zone is saved and unloaded per poll. The method returns right
					// away, so the rest of the zones wait for the next call.
					SaveZone(zone);
					return;
				}
			}

			if (player.transform.position.x > zone.WorldPosition.x - ZONE_SIZE_HALF &&
				player.transform.position.x < zone.WorldPosition.x + ZONE_SIZE_HALF &&
				player.transform.position.z > zone.WorldPosition.z - ZONE_SIZE_HALF &&
				player.transform.position.z < zone.WorldPosition.z + ZONE_SIZE_HALF)
			{
				// BiomeChanged is raised whenever the current zone changes, even if the biome
				// value stays the same.
				if (_currentZone != zone)
				{
					_currentBiome = zone.Biome;
					_currentZone = zone;
					OnBiomeChanged();
				}

				if (!zone.Loaded)
				{
					// For example, a player 290 units from a zone center on x is inside that zone
					// (under 315) but outside load range (over 265), so the zone becomes current
					// without loading yet.
					if (player.transform.position.x > zone.WorldPosition.x - distance &&
						player.transform.position.x < zone.WorldPosition.x + distance &&
						player.transform.position.z > zone.WorldPosition.z - distance &&
						player.transform.position.z < zone.WorldPosition.z + distance)
					{
						LoadZone(zone);
					}
					else
					{
						// Player is not within load range of the currently unloaded zone.
						// Possibly the zone is a diagonal away from the player and may be within the 
						// square bounds of the camera area, but due to this zone loading system, do not
						// load it.
						continue;
					}
				}
			}
		}
	}
	#endregion
	#region IPERSISTENTSAVEABLE
	/// <summary>
	/// Writes the seed, player position and current zone Id. Each loaded zone is hard-saved without
	/// being destroyed or unloaded, so play can go on after saving.
	/// </summary>
	public JObject Save()
	{
		JObject worldObject = new JObject();
		worldObject.AddField("WorldSeed", JSerializer.Serialize(WORLD_SEED));
		worldObject.AddField("PlayerPosition", JSerializer.Serialize(PlayerRegistry.LocalPlayer.transform.position));
		worldObject.AddField("PlayerZoneId", JSerializer.Serialize(_currentZone.Id));

		foreach (Zone zone in Zones)
		{
			if (zone.Loaded)
				SaveZone(zone, false, true);
		}

		// Combine zone saves into SaveObject, one for each zone.
		JObject zonesData = new JObject();
		int zoneIndex = 0;
		// Keys run "[0]Zone", "[1]Zone" and so on in dictionary enumeration order. LoadObjects
		// reads them back by position and pairs child n with Zones[n].
		_zoneSavedObjectsLookup.Slinq().ForEach(zone =>
		{
			zonesData.AddField("[" + zoneIndex + "]Zone", zone.Value);
			zoneIndex++;
		});
		worldObject.AddField("Zones", zonesData);

		return worldObject;
	}

	public void Load(JObject data)
	{
	}

	public float LoadWorld_Async(JObject data)
	{
		return Timing.WaitUntilDone(LoadWorld(data));
	}

	private CoroutineHandle LoadWorld(JObject data)
	{
		return Timing.RunCoroutine(LoadWorld_Sequence(data));
	}

	private bool _loaded = false;
	private Vector3 _playerPosition;

	/// <summary>
	/// Load-game path. It mirrors CreateWorld_Sequence, but the starting zone is the one nearest
	/// the saved player position.
	/// </summary>
	public IEnumerator<float> LoadWorld_Sequence(JObject data)
	{
		EventManager.RaiseEvent(new LoadingProgressChangedEvent("LOADING WORLD"));
		yield return 0.0f;
		LoadWorld();

		EventManager.RaiseEvent(new LoadingProgressChangedEvent("LOADING OBJECTS"));
		yield return 0.0f;
		LoadObjects();

		EventManager.RaiseEvent(new LoadingProgressChangedEvent("LOADING CURRENT ZONE"));
		yield return 0.0f;

		InitializeZones();

		// Reads the player position that Save wrote.
		Vector3 playerPosition = JSerializer.Deserialize<Vector3>(data.GetField("PlayerPosition"));
		Zone startingZone = FindClosestZone(playerPosition);
		if (startingZone != null)
		{
			InitializeStartingZone(startingZone);

			JObject zoneData = GetZoneData(startingZone);
			if (zoneData != null)
			{
				JObject zoneObjectData = zoneData.GetField("Objects");
				if (zoneObjectData != null && !zoneObjectData.IsNull())
				{
					yield return _zoneLoader.LoadZone_Async(startingZone, zoneData);
				}
				else
				{
					// Unlike a new game, a starting zone without objects is not generated here;
					// only an error is logged.
					Debug.LogError("StrandedWorld::LoadWorld_Sequence:: Zone [" + startingZone.ZoneName + "] [Objects] field is null or empty.");
				}
			}
			else
			{
				Debug.LogError("StrandedWorld::LoadWorld_Sequence:: Something went wrong. Zone [" + startingZone.ZoneName + "] data is null or empty.");
			}
		}
		else
		{
			Debug.LogError("StrandedWorld::LoadWorld_Sequence:: Something went wrong. No starting zone was found.");
		}

		// The first poll waits 0.3 seconds, where the new-game path polls at once.
		InvokeRepeating("PollZones", 0.3f, 0.3f);
		OnWorldGenerated();
		OnBiomeChanged();
		_loaded = true;
		Debug.Log("StrandedWorld::LoadWorld_Sequence:: Loaded world.");
	}
	#endregion
	#region SAVING
	/// <summary>
	/// Serializes every active SaveablePrefab inside the zone's bounds into a fresh entry in the
	/// lookup. With destroy it removes those objects; without hardSave it also exits and unloads
	/// the zone.
	/// </summary>
	private void SaveZone(Zone zone, bool destroy = true, bool hardSave = false)
	{
		Vector3 center = zone.WorldPosition;
		center.y = 0;
		_tileBounds.center = center;

		// Time is frozen during the save and restored at the end, so physics and timed logic do
		// not advance while objects are collected and reparented.
		float initialTime = Time.timeScale;
		float initialFixedTime = Time.fixedDeltaTime;
		Time.fixedDeltaTime = 0;
		Time.timeScale = 0;

		int savedObjectsCount = 0;
		JObject zoneSaveData = new JObject();
		JObject objects = new JObject();

		SaveablePrefab[] prefabsInZone = zone.SaveContainer.GetComponentsInChildren<SaveablePrefab>(true);
		for (int i = 0; i < prefabsInZone.Length; i++)
		{
			SaveablePrefab prefab = prefabsInZone[i];
			// GetComponentsInChildren was asked to include inactive objects, but objects inactive
			// in the hierarchy are skipped here.
			if (!prefab.gameObject.activeInHierarchy)
			{
				continue;
			}

			if (_tileBounds.Contains(prefab.transform.position))
			{
				ParentObjectToTransform(prefab, zone.SaveContainer);
				JObject saveOnPrefab = SavingUtilities.SavePrefabToJObject(prefab);
				if (saveOnPrefab != null)
				{
					// The running index prefix keeps keys distinct when several prefabs share a
					// name, e.g. "[0]Rock" and "[1]Rock".
					objects.AddField("[" + savedObjectsCount + "]" + prefab.name, saveOnPrefab);
					savedObjectsCount++;
				}
				if (destroy)
				{
					BravaNia.Destroy(prefab.gameObject);
				}
			}
			else
			{
				// Objects that have left the zone's bounds move to the dynamic container, so
				// another zone can claim them later.
				ParentObjectToTransform(prefab, SaveDynamicContainer);
			}
		}

		// A second pass pulls in dynamic objects that now lie inside this zone. Objects moved out
		// in the first pass are outside the bounds and are not saved again.
		SaveablePrefab[] prefabsDynamic = SaveDynamicContainer.GetComponentsInChildren<SaveablePrefab>(true);
		for (int i = 0; i < prefabsDynamic.Length; i++)
		{
			SaveablePrefab prefab = prefabsDynamic[i];
			if (!prefab.gameObject.activeInHierarchy)
			{
				continue;
			}
			if (_tileBounds.Contains(prefab.transform.position))
			{
				ParentObjectToTransform(prefab, zone.SaveContainer);
				JObject saveOnPrefab = SavingUtilities.SavePrefabToJObject(prefab);
				if (saveOnPrefab != null)
				{
					objects.AddField("[" + savedObjectsCount + "]" + prefab.name, saveOnPrefab);
					savedObjectsCount++;
				}
				if (destroy)
				{
					BravaNia.Destroy(prefab.gameObject);
				}
			}
		}

		zoneSaveData.AddField("Name", zone.gameObject.name);
		zoneSaveData.AddField("Id", zone.Id);
		zoneSaveData.AddField("Version", zone.Version);
		zoneSaveData.AddField("Rain", Singleton<AtmosphereStorm>.Instance.Rain);
		zoneSaveData.AddField("Discovered", zone.HasVisited);
		zoneSaveData.AddField("Objects", objects);
		// Adds the key if it is missing, then replaces any earlier entry for this zone with the
		// new data.
		if (!_zoneSavedObjectsLookup.ContainsKey(zone.gameObject.name))
		{
			_zoneSavedObjectsLookup.Add(zone.gameObject.name, null);
		}
		_zoneSavedObjectsLookup[zone.gameObject.name] = zoneSaveData;

		// A hard save keeps the zone loaded and entered. A soft save marks it for billboards and
		// lets PollZones load it again later.
		if (!hardSave)
		{
			zone.Exit();
			zone.HasObjectsForBillboard = true;
			zone.Loaded = false;
		}
		Time.fixedDeltaTime = initialFixedTime;
		Time.timeScale = initialTime;
	}

	/// <summary>
	/// The dictionary indexer throws if the zone has no entry. A zone whose entry has objects is
	/// restored from them; otherwise it is generated with full instances.
	/// </summary>
	private void LoadZone(Zone zone)
	{
		JObject zoneData = _zoneSavedObjectsLookup[zone.gameObject.name];
		JObject zoneObjectData = zoneData.GetField("Objects");
		if (zoneObjectData != null && !zoneObjectData.IsNull())
		{
			_zoneLoader.LoadZone(zone, zoneData);
		}
		else
		{
			GenerateZone(zone, true);
		}
	}

	/// <summary>
	/// Returns false without doing anything while ZoneLoader is already generating. createInstances
	/// chooses full generation, while false builds billboards only.
	/// </summary>
	public bool GenerateZone(Zone zone, bool createInstances)
	{
		if (_zoneLoader.IsGenerating)
		{
			return false;
		}
		if (createInstances)
		{
			_zoneLoader.GenerateZone(zone);
		}
		else
		{
			_zoneLoader.GenerateZoneBillboards(zone);
		}
		return true;
	}
	#endregion
	#region ...
	private Zone FindClosestZone(Vector3 position)
	{
		int temp = 0;
		return FindClosestZone(position, out temp);
	}

	/// <summary>
	/// Linear search by 3D distance to each zone's WorldPosition. Ties keep the earlier zone. With
	/// an empty Zones array it returns null and index stays -1.
	/// </summary>
	private Zone FindClosestZone(Vector3 position, out int index)
	{
		index = -1;
		Zone closestZone = null;
		float distance = Mathf.Infinity;
		for (int i = 0; i < Zones.Length; i++)
		{
			float temp = Vector3.Distance(position, Zones[i].WorldPosition);
			if (temp < distance)
			{
				distance = temp;
				closestZone = Zones[i];
				index = i;
			}
		}

		return closestZone;
	}

	/// <summary>
	/// A BaseObject is reparented through its own Parent call, and only when CanParent is true;
	/// otherwise it is left where it is. Any other SaveablePrefab is reparented directly.
	/// </summary>
	private void ParentObjectToTransform(SaveablePrefab sp, Transform parent)
	{
		BaseObject outObject = sp as BaseObject;
		if (outObject != null)
		{
			if (outObject.CanParent)
			{
				outObject.transform.parent = null;
				outObject.TransformParent = parent;
				outObject.Parent();
			}
		}
		else
		{
			sp.transform.parent = parent;
		}
	}

	/// <summary>
	/// Adds an overlay sized to the 250-unit terrain. It uses the shore texture as the source and
	/// the height texture as the mask for heights, normals and foam, all in WAVES mask mode. The
	/// clip texture uses the shore texture and ignores queries.
	/// </summary>
	private AddWaveOverlay AddWaveOverlay(GameObject zone, Texture2D height, Texture2D shore)
	{
		GameObject gameObject = new GameObject("WaveOverlay");
		gameObject.transform.parent = zone.transform;
		gameObject.transform.localPosition = Vector3.zero;

		AddWaveOverlay overlay = gameObject.AddComponent<AddWaveOverlay>();
		overlay.width = ZONE_TERRAIN_SIZE;
		overlay.height = ZONE_TERRAIN_SIZE;
		overlay.heightTexture = new OverlayHeightTexture();
		overlay.heightTexture.tex = shore;
		overlay.heightTexture.mask = height;
		overlay.heightTexture.alpha = 0.0f;
		overlay.heightTexture.maskMode = OVERLAY_MASK_MODE.WAVES;
		overlay.normalTexture = new OverlayNormalTexture();
		overlay.normalTexture.tex = shore;
		overlay.normalTexture.mask = height;
		overlay.normalTexture.alpha = 0.0f;
		overlay.normalTexture.maskAlpha = 0.4f;
		overlay.normalTexture.maskMode = OVERLAY_MASK_MODE.WAVES;
		overlay.foamTexture = new OverlayFoamTexture();
		overlay.foamTexture.tex = shore;
		overlay.foamTexture.mask = height;
		overlay.foamTexture.alpha = 0.4f;
		overlay.foamTexture.maskMode = OVERLAY_MASK_MODE.WAVES;
		overlay.clipTexture = new OverlayClipTexture();
		overlay.clipTexture.tex = shore;
		overlay.clipTexture.ignoreQuerys = true;

		return overlay;
	}
	#endregion
	#region SEEDING
	/// <summary>
	/// Masking the tick count with int.MaxValue clears the sign bit, so the text has only digits.
	/// Keeping the first eight digits keeps it in int range, e.g. 1234567890 becomes 12345678.
	/// </summary>
	public static int GetRandowWorldSeed()
	{
		string seed = (System.Environment.TickCount & int.MaxValue).ToString();
		return int.Parse(seed.Substring(0, Mathf.Min(seed.Length, 8)));
	}

	public static void SetRandomWorldSeed()
	{
		SetWorldSeed(0);
	}

	public static void SetWorldSeed(int seed)
	{
		if (seed == 0)
		{
			WORLD_SEED = GetRandowWorldSeed();
			Debug.Log("StrandedWorld::SetWorldSeed:: Random [" + WORLD_SEED + "]");
		}
		else
		{
			WORLD_SEED = seed;
			Debug.Log("StrandedWorld::SetWorldSeed:: Custom [" + WORLD_SEED + "]");
		}
	}

	/// <summary>
	/// Input is cut to eight characters, so "123456789" becomes 12345678. Text that fails to parse
	/// leaves seed at 0, and SetWorldSeed then picks a random seed, as it does for "0".
	/// </summary>
	public static void SetWorldSeed(string seedValue)
	{
		if (string.IsNullOrEmpty(seedValue))
		{
			SetWorldSeed(0);
		}
		else
		{
			string value = seedValue.Substring(0, Mathf.Min(seedValue.Length, 8));
			int seed = 0;
			if (!int.TryParse(value, out seed))
			{
				Debug.LogWarning("StrandedWorld::SetWorldSeed:: Could not parse seed value. Seed likely contains invalid characters.");
			}
			SetWorldSeed(seed);
		}
	}

	/// <summary>
	/// Seeds from the object's angle in degrees (-180 to 180) and its horizontal distance from the
	/// origin. For example, (10, y, 10) gives an angle of 45 and a distance of 14; with addedValue
	/// 0, which becomes 1, the seed is WORLD_SEED + 59. Height is ignored.
	/// </summary>
	public System.Random GenerateLocalSeed(Vector3 objectPosition, int addedValue = 0)
	{
		// Offset value
		Vector3 center = Vector3.zero;

		Vector3 offsetCenterPos = new Vector3(objectPosition.x, 0, objectPosition.z);
		float angle = Mathf.Atan2(offsetCenterPos.z - center.z, offsetCenterPos.x - center.x) * 180 / Mathf.PI;
		int magnitude = (int)Vector3.Distance(center, offsetCenterPos); // Not truly magnitude but distance might be somewhat impactful...

		addedValue++;

		return new System.Random(WORLD_SEED + ((int)angle + magnitude) * addedValue);
	}
	#endregion
	#endregion
}
