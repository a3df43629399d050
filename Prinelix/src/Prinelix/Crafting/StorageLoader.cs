/*
 * Loads a slot storage from saved data once any level load has finished, checking again each frame
 * from a coroutine until then. While it loads, it installs a fresh loader as the current one so
 * that the actions queued during the load collect there. It then runs the deferred, post and
 * physical queues in that order and puts the previous loader back.
 */
using System;
using System.Collections.Generic;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using MEC;

namespace Prinelix.Crafting
{
    public static class StorageUtilities
    {
        #region Public
        #region SlotStorage

        public static void LoadStorage(SlotStorage storage, JObject data)
        {
            Timing.RunCoroutine(Load_Sequence(storage, data));
        }

        #endregion
        #endregion
        #region Private

        private static IEnumerator<float> Load_Sequence(SlotStorage storage, JObject data)
        {
            while (LevelLoader.IsLoading)
            {
                yield return 0;
            }
            Load(storage, data);
        }

        private static void Load(SlotStorage storage, JObject data)
        {
            // Keeping the previous loader lets the current one be restored after this load, so
            // code running later sees the same loader as before.
            var previousLoader = LevelLoader.CurrentLoader;
            var loader = new StorageLoader();
            LevelLoader.CurrentLoader = loader;

            storage.Load(data);
            foreach (var deferred in loader.DeferredLoading)
            {
                // Null entries in each queue are skipped by the null-conditional call.
                deferred?.Invoke();
            }
            foreach (var post in loader.PostLoading)
            {
                post?.Invoke();
            }
            foreach (var physical in loader.PhysicalLoading)
            {
                physical?.Invoke();
            }

            LevelLoader.CurrentLoader = previousLoader;
        }

        #endregion
    }

    /// <summary>
    /// Holds the three action queues filled during one storage load; each list starts empty and
    /// lasts as long as the loader.
    /// </summary>
    public class StorageLoader : ILoader
    {
        #region Fields
        private List<Action> _deferredLoading = new List<Action>();
        private List<Action> _postLoading = new List<Action>();
        private List<Action> _physicalLoading = new List<Action>();
        #endregion
        #region ILoader Members

        public IList<Action> DeferredLoading { get { return _deferredLoading; } }
        public IList<Action> PostLoading { get { return _postLoading; } }
        public IList<Action> PhysicalLoading { get { return _physicalLoading; } }
        public bool IsLoading { get; set; }

        #endregion
    }
}
