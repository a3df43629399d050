/*
 * Waits for level loading to finish, then asks AssetBundleManager for the Intro_Assets prefab from
 * the intro bundle, passing success and failure callbacks. On success the prefab is instantiated
 * under this loader's parent and the props are enabled; a null prefab is ignored. Failure and
 * destruction share one cleanup that stops the load, destroys the instance and unloads the bundle.
 */
using System.Collections;
using Prinelix;
using Prinelix.Utilities;
using UnityEngine;

public class PrivateJet_Assetloader : MonoBehaviour
{
    [SerializeField]
    private GameObject _props;

    private Coroutine _loadSequence;

    private GameObject _introAssets;

    private string BUNDLE_NAME = "scenes/introscene.unity3d";

    private IEnumerator Start()
    {
        while (LevelLoader.IsLoading)
        {
            yield return null;
        }
        _loadSequence = StartCoroutine(Load_Sequence());
        yield return _loadSequence;
        // Cleared once the load finishes, so cleanup does not try to stop a coroutine that has
        // already ended.
        _loadSequence = null;
    }

    private IEnumerator Load_Sequence()
    {
        yield return Singleton<AssetBundleManager>.Instance.LoadAssetAsync<GameObject>("Intro_Assets", BUNDLE_NAME, CreateObjects, LoadingFailed);
    }

    private void CreateObjects(GameObject prefab)
    {
        if (!(prefab == null))
        {
            _introAssets = UnityEngine.Object.Instantiate(prefab);
            _introAssets.transform.parent = base.transform.parent;
            _props.SetActive(value: true);
        }
    }

    private void LoadingFailed()
    {
        UnityEngine.Debug.LogError("WatchLoader::LoadingFailed:: Failed to load intro assets! Unloading and destroying any loaded assets.");
        UnloadAndDestroyAssets();
    }

    private void UnloadAndDestroyAssets()
    {
        if (_loadSequence != null)
        {
            StopCoroutine(_loadSequence);
            _loadSequence = null;
        }
        BravaNia.Destroy(_introAssets);
        Singleton<AssetBundleManager>.Instance?.UnloadAssetBundle(BUNDLE_NAME);
    }

    private void OnDestroy()
    {
        UnloadAndDestroyAssets();
    }
}
