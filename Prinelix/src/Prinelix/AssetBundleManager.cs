/*
 * Caches loaded bundles by name and shares one in-flight file load per bundle, so two coroutines
 * asking for the same bundle step the same operation. Each asset load is a fresh operation, driven
 * until it is done. Results and failures reach the caller only through its callbacks, never
 * through a return value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix
{
    // Loads asset bundles from FilePath.ASSET_BUNDLES_FOLDER once each and assets out of them.
    // LoadAssetAsync is yielded from a coroutine: it ends when the asset is handed over or the
    // load failed.
    public class AssetBundleManager : Singleton<AssetBundleManager>
    {
        private readonly Dictionary<string, AssetBundle> _bundles = new Dictionary<string, AssetBundle>();
        /// <summary>
        /// In-flight bundle loads by name; an entry is removed once its load ends, whether it
        /// worked or not.
        /// </summary>
        private readonly Dictionary<string, LoadAssetBundleFromFileOperation> _loading = new Dictionary<string, LoadAssetBundleFromFileOperation>();

        // Null until the bundle has loaded.
        public AssetBundle GetAssetBundle(string assetBundleName)
        {
            // A cached entry whose bundle has been destroyed also gives null, so the next
            // LoadAssetAsync loads it again.
            return _bundles.TryGetValue(assetBundleName, out AssetBundle bundle) && bundle != null ? bundle : null;
        }

        public IEnumerator LoadAssetAsync<T>(string assetName, string assetBundleName, Action<T> loaded, Action failed) where T : UnityEngine.Object
        {
            if (GetAssetBundle(assetBundleName) == null)
            {
                if (!_loading.TryGetValue(assetBundleName, out LoadAssetBundleFromFileOperation bundleOperation))
                {
                    _loading[assetBundleName] = bundleOperation = new LoadAssetBundleFromFileOperation(assetBundleName);
                }
                // DoUpdate returns true while the file load is still running.
                while (bundleOperation.DoUpdate())
                {
                    yield return null;
                }
                // Removed even on failure, so a later call starts a fresh attempt instead of
                // reusing the failed operation.
                _loading.Remove(assetBundleName);
                if (bundleOperation.AssetBundle != null)
                {
                    _bundles[assetBundleName] = bundleOperation.AssetBundle;
                }
                if (GetAssetBundle(assetBundleName) == null)
                {
                    Debug.LogError("AssetBundleManager::LoadAssetAsync:: Could not load bundle [" + assetBundleName + "].");
                    failed?.Invoke();
                    yield break;
                }
            }

            var assetOperation = new LoadAssetOperation(assetName, assetBundleName);
            // Keeps yielding while DoUpdate reports work or IsDone is still false.
            while (assetOperation.DoUpdate() || !assetOperation.IsDone())
            {
                yield return null;
            }
            T asset = assetOperation.GetAsset<T>();
            if (asset == null)
            {
                Debug.LogError("AssetBundleManager::LoadAssetAsync:: No asset [" + assetName + "] in bundle [" + assetBundleName + "].");
                failed?.Invoke();
                yield break;
            }
            loaded?.Invoke(asset);
        }

        // Frees the bundle and what was loaded from it.
        public void UnloadAssetBundle(string assetBundleName)
        {
            if (_bundles.TryGetValue(assetBundleName, out AssetBundle bundle))
            {
                _bundles.Remove(assetBundleName);
                // A destroyed bundle is only dropped from the cache; unknown names do nothing.
                if (bundle != null)
                {
                    bundle.Unload(true);
                }
            }
        }
    }
}
