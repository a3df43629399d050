using Prinelix;
using Prinelix.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// What the scene files held. The engine boots a game by loading scene 0, and no scene files ship, so
/// scene 0's main menu and persistent managers are made at boot, and the world of the game scenes when
/// one of them loads.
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
    }

    private static void SceneManager_SceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.buildIndex == NEW_GAME_SCENE || scene.buildIndex == GAME_SCENE)
        {
            Object.Instantiate(Resources.Load<GameObject>("World")).name = "World";
            Object.Instantiate(Resources.Load<GameObject>("AudioManager")).name = "AudioManager";
            Object.Instantiate(Resources.Load<GameObject>("Missions")).name = "Missions";
        }
    }
}
