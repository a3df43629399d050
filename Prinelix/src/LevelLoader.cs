/*
 * Loads a Unity scene by build index through one persistent loader object, then builds a new world
 * or restores a save depending on Game.State, announcing each stage with a
 * LoadingProgressChangedEvent. Load restarts the MEC coroutine LoadScene_Sequence, which publishes
 * this loader as the static CurrentLoader for the whole load so other code can queue actions into
 * DeferredLoading and PostLoading. LoadGame_Sequence runs those queues after the world and
 * persistent objects are restored, and the sequence clears them before CurrentLoader is reset.
 * Input maps and audio are switched off during loading, then sound ramps back up alongside a
 * three-second fade-in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prinelix;
using Prinelix.Crafting;
using Prinelix.Events;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.UI;
using Prinelix.Utilities;
using LE_LevelEditor;
using MEC;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Handles loading scenes and worlds.
/// </summary>
public class LevelLoader : MonoBehaviour, ILoader
{
    private static LevelLoader _Instance;

    public static LevelLoader Instance
    {
        get
        {
            // Creates the loader lazily on first access; while the game is quitting nothing is
            // created, so this can return null during shutdown.
            if (_Instance == null && !Game.IsQuitting)
            {
                // AddComponent runs Awake immediately, which also assigns _Instance and marks the
                // object DontDestroyOnLoad.
                _Instance = new GameObject("~LevelLoader").AddComponent<LevelLoader>();
                _Instance.transform.SetAsFirstSibling();
                _Instance.transform.position = Vector3.zero;
                _Instance.transform.rotation = Quaternion.identity;
            }

            return _Instance;
        }
    }

    public static ILoader CurrentLoader { get; set; }

    /// <summary>
    /// Reads false whenever no load is in progress, because CurrentLoader is null outside
    /// LoadScene_Sequence.
    /// </summary>
    public static bool IsLoading => CurrentLoader == null ? false : CurrentLoader.IsLoading;

    /// <summary>
    /// Explicit interface implementation, reachable only through an ILoader reference, which is why
    /// the sequence sets it via CurrentLoader.
    /// </summary>
    bool ILoader.IsLoading { get; set; }

    public IList<Action> DeferredLoading { get { return _deferredLoading; } }
    public IList<Action> PostLoading { get { return _postLoading; } }
    public IList<Action> PhysicalLoading { get { return _physicalLoading; } }

    public Transform LoadingContainer {  get { return _loadingContainer; } }

    private Transform _loadingContainer;

    private CoroutineHandle _loadingSequence;

    private List<Action> _deferredLoading = new List<Action>();
    private List<Action> _postLoading = new List<Action>();
    private List<Action> _physicalLoading = new List<Action>();

    void Awake()
    {
        // A second LevelLoader hands its own GameObject to BravaNia.Destroy and stops, so
        // _Instance keeps pointing at the first one.
        if (_Instance)
        {
            BravaNia.Destroy(gameObject);
            return;
        }

        _Instance = this;

        DontDestroyOnLoad(gameObject);

        // Child container at the origin under the persistent loader, exposed as LoadingContainer,
        // so it survives scene changes with it.
        var loadingContainer = new GameObject("LoadingContainer");
        loadingContainer.transform.parent = _Instance.transform;
        loadingContainer.transform.position = Vector3.zero;

        _loadingContainer = loadingContainer.transform;
    }

    public static void LoadLevel(int level, LoadSceneMode mode, Action OnStart, Action OnComplete)
    {
        Instance.Load(level, mode, OnStart, OnComplete);
    }

    public void Load(int level, LoadSceneMode mode, Action OnStart, Action OnComplete)
    {
        // Stops any sequence already running so a new call replaces rather than overlaps it; the
        // new sequence sets CurrentLoader again itself.
        Timing.KillCoroutines(_loadingSequence);

        _loadingSequence = Timing.RunCoroutine(LoadScene_Sequence(level, mode, OnStart, OnComplete));
    }

    IEnumerator<float> LoadScene_Sequence(int level, LoadSceneMode mode, Action OnStart, Action OnComplete)
    {
        CurrentLoader = this;
        // IsLoading is true only when restoring a save; new games and the main menu load with it
        // false.
        CurrentLoader.IsLoading = Game.State == GameState.Load;

        OnStart?.Invoke();

        RewiredUtilities.SetAndCacheMapsEnabled(RewiredUtilities.Players, false);

        AudioListener.volume = 0f;

        EventManager.RaiseEvent(new LoadingProgressChangedEvent("INITIALISING OBJECTS"));
        // Each yield of 0f waits one frame so the progress text can show before the next blocking
        // initialisation step.
        yield return 0f;

        Prefabs.Initialize();

        EventManager.RaiseEvent(new LoadingProgressChangedEvent("INITIALISING CRAFTING"));
        yield return 0f;

        CraftingCombinations.Initialize();

        EventManager.RaiseEvent(new LoadingProgressChangedEvent("LOADING SCENE"));
        yield return 0f;

        var op = SceneManager.LoadSceneAsync(level, mode);

        // Polls the async operation every frame until the scene has fully loaded.
        while (!op.isDone)
            yield return 0f;
        AudioListener.volume = 0f;

        // New builds a fresh world and Load restores a save; any other state, such as MainMenu,
        // skips both.
        if (Game.State == GameState.New)
            yield return CreateGame_Async();

        if (Game.State == GameState.Load)
            yield return LoadGame_Async();

        EventManager.RaiseEvent(new LoadingProgressChangedEvent("CLEANING UP"));
        yield return 0f;


        Resources.UnloadUnusedAssets();
        Shader.WarmupAllShaders();
        GC.Collect();

        // OnComplete runs while CurrentLoader is still set and its queues still hold this load's
        // callbacks.
        OnComplete?.Invoke();

        // Emptied so callbacks queued for this load never carry into the next one.
        CurrentLoader.DeferredLoading.Clear();
        CurrentLoader.PostLoading.Clear();
        CurrentLoader.PhysicalLoading.Clear();
        CurrentLoader.IsLoading = false;
        CurrentLoader = null;

        Singleton<Fader>.Instance.FadeIn(3f, null, FadeType.Black);

        float timer = 0;
        // Volume rises by one third per second, matching the 3-second fade: with a 0.02 s frame it
        // gains about 0.0067 per frame and reaches roughly 1 after 150 frames, then is set to
        // exactly 1.
        while (timer < 3f)
        {
            timer += PrinelixTime.DeltaTime;
            AudioListener.volume += (1f / 3f) * PrinelixTime.DeltaTime;
            yield return 0f;
        }
        AudioListener.volume = 1f;

        // Unpauses time, which LoadGame_Sequence paused, clears the busy conditions on player
        // movement and camera, then applies the disable overload with 9 before enabling all maps.
        if (Game.State == GameState.New || Game.State == GameState.Load)
        {
            Singleton<GameTime>.Instance.Paused = false;
            PlayerRegistry.LocalPlayer.Movement.IsBusy = default(Condition);
            PlayerRegistry.LocalPlayer.PlayerCamera.CameraMovement.IsBusy = default(Condition);
            RewiredUtilities.SetAndCacheMapsEnabled(RewiredUtilities.Players, false, 9);
            RewiredUtilities.SetAndCacheMapsEnabled(RewiredUtilities.Players, true);
        }
        else if (Game.State == GameState.MainMenu)
        {
            RewiredUtilities.SetAndCacheMapsEnabled(RewiredUtilities.Players, true, 9);
        }
    }

    /// <summary>
    /// WaitUntilDone returns a value that, yielded from an MEC coroutine, suspends the caller until
    /// the given coroutine handle finishes.
    /// </summary>
    float CreateGame_Async()
    {
        return Timing.WaitUntilDone(CreateGame());
    }

    float LoadGame_Async()
    {
        return Timing.WaitUntilDone(LoadGame());
    }

    CoroutineHandle CreateGame()
    {
        return Timing.RunCoroutine(CreateGame_Sequence());
    }

    CoroutineHandle LoadGame()
    {
        return Timing.RunCoroutine(LoadGame_Sequence());
    }

    IEnumerator<float> CreateGame_Sequence()
    {
        yield return Singleton<StrandedWorld>.Instance.CreateWorld_Async();
    }

    IEnumerator<float> LoadGame_Sequence()
    {
        // If the save root is null or empty, only an error is logged and loading carries on to
        // cleanup with nothing restored.
        var persistentData = SaveManager.LoadSaveFile();

        if (persistentData != null && !persistentData.IsNull())
        {
            // Time and calendar are restored first and time is paused so it cannot advance while
            // the world loads.
            var timeData = persistentData.GetField(nameof(GameTime));
            SavingUtilities.Load(Singleton<GameTime>.Instance, timeData);

            var dayData = persistentData.GetField(nameof(GameCalendar));
            SavingUtilities.Load(Singleton<GameCalendar>.Instance, dayData);

            Singleton<GameTime>.Instance.Paused = true;

            LegacyUtilities.LoadPlayer(persistentData);

            var worldData = persistentData.GetField(nameof(StrandedWorld));

            // The world load is awaited before the generic pass over other saveable components
            // below.
            yield return Singleton<StrandedWorld>.Instance.LoadWorld_Async(worldData);

            // Covers every active MonoBehaviour implementing IPersistentSaveable except the three
            // handled above; each looks up its data by runtime class name, so a component of class
            // Foo reads field "Foo", and two components of one class read the same field.
            UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()
                .Where(behaviour => behaviour is IPersistentSaveable && !(behaviour is GameTime) && !(behaviour is GameCalendar) && !(behaviour is StrandedWorld))
                .Cast<IPersistentSaveable>()
                .ToList()
                .ForEach(saveableObject =>
                {
                    var thisTypeName = saveableObject.GetType().Name;
                    var childData = persistentData.GetField(thisTypeName);
                    if (childData != null)
                    {
                        if (!SavingUtilities.Load(saveableObject, childData))
                        {
                            Debug.LogError("LevelLoader:: Error loading persistent object [" + saveableObject.GetType().Name + "].");
                        }
                    }
                    else
                    {
                        Debug.LogWarning("LevelLoader:: No data was saved for persistent object [" + saveableObject.GetType().Name + "].");
                    }
                });

            // Deferred callbacks run before post-loading ones, each list in insertion order; this
            // needs CurrentLoader set, so it only works inside LoadScene_Sequence.
            foreach (var callback in LevelLoader.CurrentLoader.DeferredLoading)
                callback.Invoke();

            foreach (var callback in LevelLoader.CurrentLoader.PostLoading)
                callback.Invoke();
        }
        else
        {
            Debug.LogError("LevelLoader:: [Persistent] node is null or empty.");
        }
    }
}
