using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix.Crafting {
    /// <summary>
    /// Raft-mounted container that exposes a SlotStorage and fills it lazily the first time it
    /// opens. When save data was loaded, opening applies that data once. Otherwise the starting
    /// prefabs are instantiated and pushed once. Saving writes fresh storage data only if the
    /// storage changed, and otherwise passes the loaded data through unchanged, so an unopened
    /// container keeps its contents across saves.
    /// </summary>
    public class Interactive_RAFT_STORAGE : MonoBehaviour, IBase, ISlotStorageProvider<IPickupable>, ISaveable {
        [SerializeField]
        private string _displayName = string.Empty;
        [PREFAB_PROCESSOR_GetComponentAttribute, SerializeField]
        private Selecting _selecting;
        [SerializeField]
        private SlotStorage _slotStorage;
        [SerializeField]
        private InteractiveObject[] _startingPrefabs;

        private JObject _storageData;
        private bool _createdItems;

        private void Awake() {
            _slotStorage.Name = DisplayName;
            _slotStorage.Opened += SlotStorage_Opened;
            _slotStorage.Initialize();
        }

        private void OnDestroy() {
            _slotStorage.ClearEventSubscribers();
        }

        private void SlotStorage_Opened() {
            // Loaded data is applied only while the storage is not yet loaded. After that the else
            // branch runs but adds nothing, because Load already set _createdItems to true.
            if (_storageData != null && !_storageData.IsNull() && !_slotStorage.Loaded) {
                StorageUtilities.LoadStorage(_slotStorage, _storageData);
            }
            else {
                if (!_createdItems) {
                    for (int i = 0; i < _startingPrefabs.Length; i++) {
                        var prefab = Instantiate(_startingPrefabs[i]);
                        _slotStorage.Push(prefab);
                    }
                    _createdItems = true;
                }
            }
        }

        public ISlotStorage<IPickupable> GetSlotStorage() {
            return _slotStorage;
        }

        public string DisplayName { get { return _displayName; } }
        public Selecting Selecting { get { return _selecting; } }
        public Transform TransformParent { get; set; }
        public CraftingType CraftingType { get {
                return new CraftingType(AttributeType.None, InteractiveType.CONTAINER);
            }
        }

        public void Damage(float damage) { }

        public void Destroy() { }

        public void Parent() {

        }

        public JObject Save() {
            var obj = new JObject();

            // An unmodified storage reuses _storageData. If nothing was loaded that is null, and
            // no Storage field is written.
            var data = _slotStorage.Modified ? _slotStorage.Save() : _storageData;
            if (data != null && !data.IsNull()) {
                obj.AddField("Storage", data);
            }

            return obj;
        }

        public void Load(JObject data) {
            _storageData = data.GetField("Storage");
            // Marking the items as created stops the starting prefabs from being pushed on top of
            // the saved contents.
            if (_storageData != null) {
                _createdItems = true;
            }
        }

        public bool CanParent { get; set; } = false;
        public RaycastMode RaycastMode { get { return RaycastMode.Collider; } }
        public bool IsDamageable { get { return false; } }
    }
}
