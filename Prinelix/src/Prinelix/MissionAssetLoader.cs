/*
 * Loads a mission's environment and goal prefabs from an asset bundle and places them under this
 * object. Load starts a coroutine that requests the ENVIRONMENT asset and then the GOAL asset,
 * each with a success callback that instantiates and positions the prefab, and with a shared
 * failure callback. A loaded goal is announced through LoadedGoal, and Loaded is raised when the
 * sequence finishes; a failure tears everything down and raises LoadFailed.
 * UnloadAndDestroyAssets, which also runs on destroy, stops the sequence, destroys both instances
 * and unloads the bundle.
 */
using UnityEngine;
using MEC;
using System.Collections;
using Prinelix.Utilities;

namespace Prinelix
{
    public class MissionAssetLoader : MonoBehaviour
    {
        public string MissionAssetBundleName { get { return _missionAssetBundleName; } }
        [SerializeField]
        private string _missionAssetBundleName;
        [SerializeField]
        private Transform _environmentSpawnPosition;
        [SerializeField]
        private Transform _goalSpawnPosition;
        private const string ENVIRONMENT_ASSET_NAME = "ENVIRONMENT";
        private const string GOAL_ASSET_NAME = "GOAL";
        private GameObject _environment;
        private GameObject _goal;

        public event System.Action Loaded;
        protected virtual void OnLoaded()
        {
            Loaded?.Invoke();
        }

        public event System.Action<IMissionGoal> LoadedGoal;
        protected virtual void OnLoadedGoal(IMissionGoal goal)
        {
            LoadedGoal?.Invoke(goal);
        }

        public event System.Action LoadFailed;
        protected virtual void OnLoadFailed()
        {
            LoadFailed?.Invoke();
        }

        private Coroutine _loadSequence;
        public void Load()
        {
            // The handle is kept so UnloadAndDestroyAssets can stop a load that is still in
            // progress.
            _loadSequence = StartCoroutine(Load_Sequence());
        }

        private IEnumerator Load_Sequence()
        {
            yield return Singleton<AssetBundleManager>.Instance.LoadAssetAsync<GameObject>(ENVIRONMENT_ASSET_NAME, _missionAssetBundleName, CreateEnvironment, LoadingFailed);
            // The goal request starts only after the environment request's yield has completed.
            yield return Singleton<AssetBundleManager>.Instance.LoadAssetAsync<GameObject>(GOAL_ASSET_NAME, _missionAssetBundleName, CreateGoal, LoadingFailed);

            OnLoaded();
        }

        private void LoadingFailed()
        {
            Debug.LogError($"MissionAssetLoader::LoadingFailed:: [{gameObject.name}] failed to load! Unloading and destroying any loaded assets.");
            // Removes whatever was already created, such as an environment from the first step,
            // before listeners are told of the failure.
            UnloadAndDestroyAssets();
            OnLoadFailed();
        }

        private void CreateEnvironment(GameObject prefab)
        {
            if(prefab == null)
            {
                return;
            }
            _environment = Instantiate(prefab);
            // Passing false keeps the prefab's local transform values; the world position is then
            // set to the spawn point, while the rotation stays as it is in the prefab.
            _environment.transform.SetParent(transform, false);
            _environment.transform.position = _environmentSpawnPosition.position;
        }

        private void CreateGoal(GameObject prefab)
        {
            if(prefab == null)
            {
                return;
            }
            var goal = Instantiate(prefab).GetComponent<MissionGoalBase>();
            // A prefab without a MissionGoalBase returns here, so _goal stays unset and LoadedGoal
            // is not raised.
            if(goal == null)
            {
                return;
            }
            _goal = goal.gameObject;
            _goal.transform.SetParent(transform, false);
            _goal.transform.position = _goalSpawnPosition.position;
            _goal.transform.rotation = _goalSpawnPosition.rotation;
            OnLoadedGoal(goal);
        }

        public void UnloadAndDestroyAssets()
        {
            if((object)_loadSequence != null)
            {
                StopCoroutine(_loadSequence);
                // Cleared so that a later call does not try to stop the same coroutine again.
                _loadSequence = null;
            }
            BravaNia.Destroy(_environment);
            BravaNia.Destroy(_goal);
            Singleton<AssetBundleManager>.Instance?.UnloadAssetBundle(_missionAssetBundleName);
        }

        private void OnDestroy()
        {
            UnloadAndDestroyAssets();
            // Clearing the events drops every subscriber once this object is gone.
            Loaded = null;
            LoadedGoal = null;
            LoadFailed = null;
        }

    }
}
