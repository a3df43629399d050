/*
 * Listens for scene loads and sets each one up according to the current Game.State and the loaded
 * scene's build index. New games at index 1 and shipwreck or loaded games at index 2 create the
 * players; the shipwreck case also spawns a raft with a paddle on its hook, lines the players up
 * on it and starts a delayed tutorial. Countdown at index 3 sets and pauses the clock and raises
 * the active terrain's heightmap pixel error. Any other combination does nothing.
 */
using System.Collections;
using Prinelix;
using Prinelix.Crafting;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneCallbacks : MonoBehaviour
{
    [SerializeField]
    private Tutorial _tutorial;
    [SerializeField]
    private InteractiveObject_LIFERAFT _raftPrefab;
    [SerializeField]
    private Interactive_PADDLE _paddlePrefab;

    private void Awake()
    {
        SceneManager.sceneLoaded += SceneManager_SceneLoaded;
    }

    private void OnDestroy()
    {
        // sceneLoaded is a static event, so without this it would keep calling into a destroyed
        // component.
        SceneManager.sceneLoaded -= SceneManager_SceneLoaded;
    }

    private void SceneManager_SceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (Game.State == GameState.New && scene.buildIndex == 1)
        {
            GameTime.Instance.MilitaryTime_NoEvents = 20f;
            GameTime.Instance.Paused = true;
            PlayerRegistry.CreatePlayers();
        }
        else if (Game.State == GameState.SHIPWRECK && scene.buildIndex == 2)
        {
            GameTime.Instance.MilitaryTime_NoEvents = 9f;
            PlayerRegistry.CreatePlayers();

            InteractiveObject_LIFERAFT raft = Instantiate(_raftPrefab, new Vector3(60, 0.2f, -60f), Quaternion.identity);
            Interactive_PADDLE paddle = Instantiate(_paddlePrefab);
            raft.PaddleHook.Attach(paddle, null);

            for (int i = 0; i < PlayerRegistry.AllPlayers.Count; i++)
            {
                IPlayer player = PlayerRegistry.AllPlayers[i];
                // Each player sits 0.7 units further along x than the one before and 0.2 units
                // above the raft, so the third player (i = 2) lands at the raft position plus
                // (1.4, 0.2, 0).
                player.Movement.transform.position = raft.transform.position + new Vector3(0f + (i * 0.7f), 0.2f, 0f);
            }

            DoTutorial();
        }
        else if (Game.State == GameState.Load && scene.buildIndex == 2)
        {
            PlayerRegistry.CreatePlayers();
        }
        else if (Game.State == GameState.COUNTDOWN && scene.buildIndex == 3)
        {
            GameTime.Instance.MilitaryTime_NoEvents = 11f;
            GameTime.Instance.Paused = true;
            Terrain.activeTerrain.heightmapPixelError = 25;
        }
    }

    private void DoTutorial()
    {
        StartCoroutine(DoTutorial_Sequence());
    }

    private IEnumerator DoTutorial_Sequence()
    {
        // Waits until loading has ended, then three more seconds, before the tutorial sequence
        // starts.
        while (LevelLoader.IsLoading)
        {
            yield return null;
        }

        yield return new WaitForSeconds(3f);

        _tutorial.ExecuteSequence();
    }
}
