using Prinelix.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// This script attaches to an object and makes sure it's destroyed at the next load
/// You can use it to remove persistent objects when we expect them to be
/// created in the next scene being loaded, or if they are no longer necessary
/// </summary>
public class DestroyOnLoad : MonoBehaviour
{
    /// <summary>
    /// The handler is added on each enable and removed only on destroy, so enabling the object
    /// twice registers it twice.
    /// </summary>
    void OnEnable()
    {
        // When a scene is loaded, trigger a check to see if we should destory
        SceneManager.sceneLoaded += SceneManager_SceneLoaded;
    }

    void OnDestroy()
    {
        SceneManager.sceneLoaded -= SceneManager_SceneLoaded;
    }

    /// <summary>
    /// Check to see if the scene being loaded is not the 0 persistent scene
    /// If not, destory the attached object
    /// </summary>
    /// <param name="scene">The scene being loaded</param>
    /// <param name="mode">The scene load mode</param>
    void SceneManager_SceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Build index 0 is treated as the persistent scene, so loading any other scene destroys
        // this object.
        if (scene.buildIndex != 0)
        {
            BravaNia.Destroy(gameObject);
        }
    }
}
