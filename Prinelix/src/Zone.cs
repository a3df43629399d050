/*
 * Zone runs one terrain zone. It tracks how far the local player is from the zone and swaps the
 * zone's objects in and out as pooled terrain imposters. Awake records the zone's position, sets
 * terrain quality and deactivates the object. Initialize then starts a coroutine that waits for
 * level loading to finish and begins two repeating polls: distance every 0.06 s, which drives the
 * stipple fade, and imposters every 0.5 s. Imposters are taken from TerrainImposterManager, placed
 * under the proxy container, tracked in _activeImposters and handed back to the pool when the
 * player leaves the band.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using Prinelix;
using Prinelix.Utilities;
using Prinelix.Rendering;
using Prinelix.Terrain;
using Ceto;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Object = UnityEngine.Object;

public class Zone : MonoBehaviour, IImposterController
{
    #region Variables

    /// <summary>
    /// Only holds and exposes the value here, starting at RANDOM.
    /// </summary>
    public enum BiomeType {RANDOM, DEEP_SEA, MEDIUM, SHALLOW, ISLAND, ISLAND_SMALL, ISLAND_ROCK, MISSION }

    [SerializeField]
    private Terrain _terrain;
    public Transform SaveContainer;
    [SerializeField]
    private BiomeType _biome = BiomeType.RANDOM;
    public string ZoneName = string.Empty;
    public string Id;
    public int Version;

    /// <summary>
    /// Not read by any code in this class.
    /// </summary>
    private const float ZONE_FADE_IN_TIME = 5.0f;
    /// <summary>
    /// Together with LOADING_BUFFER this sets the outer edge of the imposter band. Imposters are
    /// built while the distance is under 1040 and returned to the pool at 1040 or more.
    /// </summary>
    private const float VIEW_DISTANCE = 1000.0f;
    private const float LOADING_BUFFER = 40.0f;

    /// <summary>
    /// Set once in Awake, so distance checks keep using the spawn position even if the zone's
    /// transform moves later.
    /// </summary>
    private Vector3 _worldPosition;
    /// <summary>
    /// Objects that get imposters when no saved zone data is used. The Billboardables property
    /// returns this same list, so callers can fill it.
    /// </summary>
    private List<IBillboardController> _billboardables = new List<IBillboardController>();
    private List<TerrainImposter> _activeImposters = new List<TerrainImposter>();
    /// <summary>
    /// Filled only by GenerateGridData and null until that call.
    /// </summary>
    private GenerationPoints[,] _generationPoints;

    [SerializeField]
    private Transform _proxyContainer;
    
    private IZoneDataProvider _zoneDataProvider;
    private Transform _player;

    /// <summary>
    /// Last distance computed by PollDistance. PollImposters and UpdateStippling read it between
    /// polls.
    /// </summary>
    private float _distance;
    #endregion

    #region Properties
    public Terrain Terrain
    {
        get { return _terrain; }
    }
    public BiomeType Biome
    {
        get { return _biome; }
        set { _biome = value; }
    }
    public int Seed { get; set; }
    public bool Loaded { get; set; }
    public bool IsMapEditor { get; set; }
    public bool HasObjectsForBillboard { get; set; }
    public bool Discovered { get; set; }
    public bool HasVisited { get; set; }

    public Vector3 WorldPosition
    {
        get { return _worldPosition; }
    }
    public GenerationPoints[,] GenerationPoints
    {
        get { return _generationPoints; }
    }
    /// <summary>
    /// May be null. Enter and Exit check for null before toggling it.
    /// </summary>
    public AddWaveOverlay WaveOverlay { get; set; }
    public int Rain { get; set; }
    public Transform ProxyContainer
    {
        get { return _proxyContainer; }
    }
    public IList<IBillboardController> Billboardables { get { return _billboardables; } }
    #endregion

    #region Events

    /// <summary>
    /// Raised after each imposter build finishes.
    /// </summary>
    public event EmptyEventHandler ActivateImposter;
    protected virtual void OnActivateImposter()
    {
        if (ActivateImposter != null)
        {
            ActivateImposter();
        }
    }

    /// <summary>
    /// Raised only when imposters that were built get returned to the pool.
    /// </summary>
    public event EmptyEventHandler DeactivateImposter;
    protected virtual void OnDeactivateImposter()
    {
        if (DeactivateImposter != null)
        {
            DeactivateImposter();
        }
    }
    #endregion

    #region Initialization
    /// <summary>
    /// Awake caches the world position before deactivating the object. The zone therefore stays
    /// hidden until other code activates it.
    /// </summary>
    private void Awake()
    {
        _terrain.detailObjectDistance = 70;
        _terrain.heightmapPixelError = 45;
        _worldPosition = transform.position;
        gameObject.SetActive(false);
    }
    /// <summary>
    /// Needs StrandedWorld and the local player to exist already. StartCoroutine only works on an
    /// active GameObject, so this must run after the zone has been activated.
    /// </summary>
    public void Initialize()
    {
        _zoneDataProvider = StrandedWorld.Instance;
        _player = PlayerRegistry.LocalPlayer.Movement.transform;
        StartPolling();
    }

    private void OnDestroy()
    {
        // Drops all subscribers so that destroyed listeners are not kept referenced or called.
        ActivateImposter = null;
        DeactivateImposter = null;
    }
    #endregion

    #region Zone Generation

    public void GenerateGridData()
    {
        _generationPoints = ZoneObjectGenerator.GenerateGridData(this, Seed);
    }
    #endregion

    #region Zone Invoking

    /// <summary>
    /// Stops repeated Initialize calls from starting more coroutines and stacking duplicate
    /// InvokeRepeating schedules.
    /// </summary>
    private bool _polling;

    private void StartPolling()
    {
        if (_polling)
        {
            return;
        }
        _polling = true;
        StartCoroutine(WaitForLoad());
    }

    private IEnumerator WaitForLoad()
    {
        while (LevelLoader.IsLoading)
        {
            yield return null;
        }
        // The methods are invoked by their string names, so renaming PollDistance or PollImposters
        // quietly stops the polling.
        InvokeRepeating("PollDistance", 0.0f, 0.06f);
        InvokeRepeating("PollImposters", 0.0f, 0.5f);
    }

    public void Enter()
    {
        // Full terrain detail while the player is inside the zone. Exit raises the error to 75,
        // which makes the heightmap coarser.
        Terrain.heightmapPixelError = 45;
        if (WaveOverlay != null)
        {
            WaveOverlay.enabled = true;
        }
    }

    public void Exit()
    {
        Terrain.heightmapPixelError = 75;
        if (WaveOverlay != null)
        {
            WaveOverlay.enabled = false;
        }
    }
    #endregion

    #region Billboarding

    #region Variables

    private bool _billboarding;
    

    #endregion

    private void PollDistance()
    {
        // Uses the position captured in Awake, with the distance measured through DistanceOnAxis
        // and the xz mask.
        _distance = _player.position.DistanceOnAxis(_worldPosition, Vector3Tools.xz);
        UpdateStippling();
    }

    private void PollImposters()
    {
        // 205 matches the imposter maxDistance and the start of the stipple ramp, so imposters
        // only appear beyond the range where real objects are expected.
        bool minDist = _distance > 205.0f;
        bool maxDist = _distance < VIEW_DISTANCE;
        bool imposterMaxDist = _distance < VIEW_DISTANCE + LOADING_BUFFER;
        // Takes the build branch for any distance in (205, 1040). For example, 1020 builds
        // imposters if none exist yet, while 1050 returns them to the pool.
        if (minDist && imposterMaxDist)
        {
            if (!_billboarding)
            {
                // There are three sources, tried in order: objects listed in the saved zone JSON,
                // then the registered billboardables, and finally asking the world to generate the
                // zone.
                if (HasObjectsForBillboard)
                {
                    JObject zoneData = _zoneDataProvider.GetZoneData(this);
                    JObject objectsData = zoneData.GetField("Objects");
                    if (objectsData != null && !objectsData.IsNull())
                    {
                        LoadImposters(objectsData);
                    }
                }
                else if (_billboardables.Count > 0)
                {
                    CreateImposters(_billboardables);
                }
                else
                {
                    // If GenerateZone returns false, _billboarding stays false and the next poll
                    // tries again.
                    _billboarding = Singleton<StrandedWorld>.Instance.GenerateZone(this, false);
                }
            }
        }
        else if (!minDist || !maxDist)
        { 
            if (_billboarding)
            {
                // Pooling comes before the event so that listeners see an empty imposter list.
                PoolImposters();
                OnDeactivateImposter();
                _billboarding = false;
            }
        }
    }

    /// <summary>
    /// Builds one imposter per controller that allows terrain billboarding and has something to
    /// render, placed at the controller's own position and rotation.
    /// </summary>
    private void CreateImposters(IList<IBillboardController> billboardControllers)
    {
        for (int i = 0; i < billboardControllers.Count; i++)
        {
            IBillboardController controller = billboardControllers[i];
            if (controller != null && controller.TerrainBillboard)
            {
                IList<RenderableObject> renderables = controller.GetObjectsToBillboard();
                if (renderables != null && renderables.Count > 0)
                {
                    TerrainImposter imposter = CreateImposter(_proxyContainer, controller.Position, controller.Rotation);
                    InitializeImposter(renderables, controller.TextureSize, imposter);
                    _activeImposters.Add(imposter);
                }
            }
            // Once the index passes MIN_BILLBOARDABLES, each step also skips BILLBOARD_DENSITY
            // entries. Long lists are thinned this way rather than fully imposted.
            if (i > TerrainImposterManager.MIN_BILLBOARDABLES)
            {
                i += TerrainImposterManager.BILLBOARD_DENSITY;
            }
        }
        OnActivateImposter();
        _billboarding = true;
    }

    /// <summary>
    /// Does the same work as the private overload, but takes position and rotation from each
    /// generated object instead of its controller.
    /// </summary>
    public void CreateImposters(IList<BillboardGeneratedObject> billboardData)
    {
        for (int i = 0; i < billboardData.Count; i++)
        {
            BillboardGeneratedObject generatedObject = billboardData[i];
            IBillboardController controller = generatedObject.BillboardController;
            if (controller != null && controller.TerrainBillboard)
            {
                IList<RenderableObject> renderables = controller.GetObjectsToBillboard();
                if (renderables != null && renderables.Count > 0)
                {
                    TerrainImposter imposter = CreateImposter(_proxyContainer, generatedObject.Position, generatedObject.Rotation);
                    InitializeImposter(renderables, controller.TextureSize, imposter);
                    _activeImposters.Add(imposter);
                }
            }
            if (i > TerrainImposterManager.MIN_BILLBOARDABLES)
            {
                i += TerrainImposterManager.BILLBOARD_DENSITY;
            }
        }
        OnActivateImposter();
        _billboarding = true;
    }

    /// <summary>
    /// Walks the saved "Objects" array. Prefabs that generate billboardable objects are expanded
    /// into their generated pieces. Other prefabs are looked up as a single billboard controller
    /// and placed from their saved Transform data.
    /// </summary>
    private void LoadImposters(JObject zoneObjectData)
    {
        for (int i = 0; i < zoneObjectData.Children.Count; i++)
        {
            JObject zoneObject = zoneObjectData.Children[i];
            JObject field = zoneObject.GetField("prefab");
            if (field != null)
            {
                string prefabId = field.GetValue<string>();
                IGenerateBillboardableObjects genObjController = Prefabs.GetPrefab(prefabId) as IGenerateBillboardableObjects;
                if (genObjController != null)
                {
                    JObject transformData = zoneObject.GetField(typeof(Transform).Name);
                    Vector3 localPos = JSerializer.Deserialize<Vector3>(transformData.GetField("localPosition"));
                    Quaternion localRot = JSerializer.Deserialize<Quaternion>(transformData.GetField("localRotation"));
                    // Saved positions are local to SaveContainer, so the container's world
                    // position is added to place the generated objects.
                    IList<BillboardGeneratedObject> genObjs = genObjController.GenerateBillboardableObjects(SaveContainer.position + localPos, localRot);
                    // This inner loop over the generated pieces is not thinned. Only the outer
                    // loop over saved objects skips entries.
                    for (int j = 0; j < genObjs.Count; j++)
                    {
                        BillboardGeneratedObject generatedObject = genObjs[j];
                        IBillboardController controller = generatedObject.BillboardController;
                        if (controller != null && controller.TerrainBillboard)
                        {
                            IList<RenderableObject> renderables = controller.GetObjectsToBillboard();
                            if (renderables != null && renderables.Count > 0)
                            {
                                TerrainImposter imposter = CreateImposter(_proxyContainer, generatedObject.Position, generatedObject.Rotation);
                                InitializeImposter(renderables, controller.TextureSize, imposter);
                                _activeImposters.Add(imposter);
                            }
                        }
                    }
                }
                else
                {
                    IBillboardController controller = BillboardPrefabManager.Instance.GetLODControllerFromPrefabId(prefabId);
                    // GetObjectsToBillboard is called here for the check and called again below to
                    // fill the imposter.
                    if (controller != null && controller.TerrainBillboard && controller.GetObjectsToBillboard().Count > 0)
                    {
                        JObject transformData = zoneObject.GetField(typeof(Transform).Name);
                        TerrainImposter imposter = CreateImposter(SaveContainer, transformData);
                        InitializeImposter(controller.GetObjectsToBillboard(), controller.TextureSize, imposter);
                        _activeImposters.Add(imposter);
                    }
                }
            }
            if (i > TerrainImposterManager.MIN_BILLBOARDABLES)
            {
                i += TerrainImposterManager.BILLBOARD_DENSITY;
            }
        }
        OnActivateImposter();
        _billboarding = true;
    }

    /// <summary>
    /// The imposter comes from the pool and is given a world position and rotation under the given
    /// container.
    /// </summary>
    private TerrainImposter CreateImposter(Transform container, Vector3 position, Quaternion rotation)
    {
        TerrainImposter imposter = TerrainImposterManager.Instance.PopImposter();
        imposter.transform.SetParent(container);
        imposter.transform.position = position;
        imposter.transform.rotation = rotation;
        return imposter;
    }

    private TerrainImposter CreateImposter(Transform container, JObject transformData)
    {
        TerrainImposter imposter = TerrainImposterManager.Instance.PopImposter();
        // Parenting first makes the deserialized local Transform values apply relative to the save
        // container.
        imposter.transform.SetParent(container);
        JSerializer.DeserializeInto(transformData, imposter.transform);
        // Moves the imposter under the proxy container, with worldPositionStays true, without
        // changing where it is in the world.
        imposter.transform.SetParent(_proxyContainer, true);
        return imposter;
    }

    /// <summary>
    /// Each proxy copies its renderer's local position, rotation and scale under the imposter root.
    /// This rebuilds the object's layout relative to its parent. Quality settings are applied
    /// before imposter.Initialize.
    /// </summary>
    private void InitializeImposter(IList<RenderableObject> billboardables, int maxTextureSize, TerrainImposter imposter)
    {
        for (int i = 0; i < billboardables.Count; i++)
        {
            RenderableObject renderable = billboardables[i];
            RenderableProxy proxy = TerrainImposterManager.Instance.GetRendererableProxy(renderable);
            proxy.transform.SetParent(imposter.transform);
            proxy.transform.localPosition = renderable.MeshRenderer.transform.localPosition;
            proxy.transform.localRotation = renderable.MeshRenderer.transform.localRotation;
            proxy.transform.localScale = renderable.MeshRenderer.transform.localScale;
            imposter.RenderableProxies.Add(proxy);
        }
        imposter.maxTextureSize = maxTextureSize;
        // Same 205 threshold as PollImposters and UpdateStippling.
        imposter.maxDistance = 205.0f;
        imposter.angleTolerance = 15.0f;
        imposter.distanceTolerance = 30.0f;
        imposter.Initialize(this);
    }

    private void PoolImposters()
    {
        for (int i = 0; i < _activeImposters.Count; i++)
        {
            TerrainImposterManager.Instance.PushImposter(_activeImposters[i]);
        }
        // Clearing the list also stops UpdateStippling from writing to imposters that are now back
        // in the pool.
        _activeImposters.Clear();
    }

    /// <summary>
    /// Only the world's current zone computes a stipple value and sets it as a global shader float.
    /// Every other zone writes 0 to its own imposter materials.
    /// </summary>
    private void UpdateStippling()
    {
        float stipple = 0.0f;

        if (Singleton<StrandedWorld>.Instance.CurrentZone == this)
        {
            // Clamps the distance beyond 205 into 0..30. For example, distance 220 gives 15, 300
            // gives 30, and 100 gives 0.
            float dist = Mathf.Clamp(_distance - 205.0f, 0.0f, 30.0f);
            stipple = 1.0f - dist.Normalize(0, 30.0f);
            Shader.SetGlobalFloat("_ImposterStipple", stipple);
        }

        for (int i = 0; i < _activeImposters.Count; i++)
        {
            TerrainImposter imposter = _activeImposters[i];
            imposter.Proxy.quad.sharedMaterial.SetFloat("_TerrainImposterStipple", stipple);
        }
    }
    #endregion
}
