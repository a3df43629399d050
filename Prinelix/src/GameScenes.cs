using Prinelix;
using Prinelix.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// What the scene files held. The engine boots a game by loading scene 0, and no scene files ship, so
/// scene 0's main menu and persistent managers are made at boot, and the intro or the world of the game
/// scenes when one of them loads.
/// </summary>
public static class GameScenes
{
    private const int NEW_GAME_SCENE = 1;
    private const int GAME_SCENE = 2;

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    private static void CreateSceneZero()
    {
        // Subscribed before SceneCallbacks, so the world stands when it creates the players.
        SceneManager.sceneLoaded += SceneManager_SceneLoaded;

        Object.Instantiate(Resources.Load<GameObject>("MainMenu"));
        Object.DontDestroyOnLoad(Object.Instantiate(Resources.Load<GameObject>("SoundtrackManager")));
        // The shipwreck start's raft and paddle are catalogue prefabs, so the catalogue is read first.
        Prefabs.Initialize();
        Object.DontDestroyOnLoad(Object.Instantiate(Resources.Load<GameObject>("SceneCallbacks")));
        Object.DontDestroyOnLoad(new GameObject("RewiredSceneHelper", typeof(RewiredSceneHelper)));
        SceneManager.sceneLoaded += SceneManager_ShipwreckLoaded;
    }

    private static void SceneManager_SceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (Game.State == GameState.Intro)
        {
            Object.Instantiate(Resources.Load<GameObject>("IntroScene"));
            // The intro's ocean, sky and notifications; the game scene's load removes them, as its world brings its own.
            new GameObject("IntroWorld", typeof(Ceto.Ocean), typeof(Atmosphere), typeof(AtmosphereStorm), typeof(NotificationSystem), typeof(DestroyOnLoad));
            PlayerRegistry.CreatePlayers();
        }
        else if (scene.buildIndex == NEW_GAME_SCENE || scene.buildIndex == GAME_SCENE)
        {
            Object.Instantiate(Resources.Load<GameObject>("World")).name = "World";
            Object.Instantiate(Resources.Load<GameObject>("AudioManager")).name = "AudioManager";
            Object.Instantiate(Resources.Load<GameObject>("Missions")).name = "Missions";
        }
    }

    // Once SceneCallbacks has set up the shipwreck start, its world is built, and play begins, as a new game's.
    private static void SceneManager_ShipwreckLoaded(Scene scene, LoadSceneMode mode)
    {
        if (Game.State == GameState.SHIPWRECK)
        {
            Game.State = GameState.New;
            GameTime.Instance.Paused = true;
        }
    }
}
