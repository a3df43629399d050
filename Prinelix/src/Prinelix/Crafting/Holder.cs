/*
 * Manages the item in the player's hands and the slot storage behind it. CheckInput switches,
 * drops or empties the hands. A tap of interact that the interacter lets fall through picks up the
 * object under the raycaster. A pickup animates, then either selects the item into empty hands or
 * pushes it into storage, and may reload the held item. Storage events call back into Select and
 * SelectHands. Most changes to the held item reset the raycaster so interaction actions are
 * rebuilt. Awake and Initialize must have run before OnDestroy, since it uses both _storage and
 * _controller.
 */
using UnityEngine;
using System.Collections;
using System;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using Prinelix.Serialization;
using Prinelix.Events;
using Prinelix.Utilities.UGUI;
using Prinelix.UI;
using FullInspector;

namespace Prinelix.Crafting
{
    /// <summary>
    /// Placeholder holder whose events are declared but never raised.
    /// </summary>
    public class NullHolder : IHolder
    {
        public event Action<IPickupable> Dropped;

        public event Action<IPickupable> PickedUp;
    }

    public class Holder : BaseBehavior, IHolder, INeedPlayerComponent, IGameInputHandler, ISaveable
    {
        [SerializeField]
        private Transform _holdingContainer;
        [SerializeField]
        private ISlotStorageProvider<IPickupable> _storageProvider;

        private ISlotStorage<IPickupable> _storage;
        private IPickupable _currentObject;

        [SerializeField]
        private EventItemProxies _proxies;

        private IPlayer _player;
        private IDynamicParentProvider _dynamicParenter;

        private IGameInputController _controller;

        /// <summary>
        /// When false, CheckInput and the fall-through pickup do nothing; SetEnabled sets it.
        /// </summary>
        private bool _poll = true;

        public ISlotStorage<IPickupable> Storage => _storage;

        public IPickupable CurrentObject => _currentObject;

        public EventItemProxies Proxies => _proxies;

        IPlayer INeedPlayerComponent.Player => _player;

        public event Action<IPickupable> PickedUp;

        protected virtual void OnPickedUp(IPickupable pickupable)
        {
            PickedUp?.Invoke(pickupable);
        }

        public event Action<IPickupable> Dropped;

        protected virtual void OnDropped(IPickupable pickupable)
        {
            Dropped?.Invoke(pickupable);
        }

        protected override void Awake()
        {
            base.Awake();
            // The storage is made once from the serialized provider and its events are hooked
            // here; OnDestroy unhooks them.
            _storage = _storageProvider.GetSlotStorage();
            _storage.SelectionChanged += Storage_SelectionChanged;
            _storage.Popped += Storage_Popped;
            _storage.Pushed += Storage_Pushed;
        }

        private void Start()
        {
            // Null when no StrandedWorld exists; Drop then gets a null TransformParent through the
            // ?. call.
            _dynamicParenter = FindObjectOfType<StrandedWorld>();
        }

        public void Initialize(IGameInputController controller)
        {
            _controller = controller;
            _controller.Interacter.InteractingFellThrough += Interacter_InteractingFellThrough;
        }

        public void SetPlayer(IPlayer player)
        {
            _player = player;
            _player.GameInput.Subscribe(this);
        }

        public void SetEnabled(bool enabled)
        {
            _poll = enabled;
        }

        private void OnDestroy()
        {
            _player?.GameInput?.Unsubscribe(this);
            _storage.SelectionChanged -= Storage_SelectionChanged;
            _storage.Popped -= Storage_Popped;
            _storage.Pushed -= Storage_Pushed;
            _controller.Interacter.InteractingFellThrough -= Interacter_InteractingFellThrough;
        }

        public void CheckInput()
        {
            if (!_poll)
            {
                return;
            }

            // At most one of switch, drop and hands is handled per frame, checked in that order.
            if (_player.Input.GetButtonDown((int)RewiredManager.Actions.Switch_Item))
            {
                SwitchCurrent();
            }
            else if (_player.Input.GetButtonDown((int)RewiredManager.Actions.Drop))
            {
                DropCurrent();
            }
            else if (_player.Input.GetButtonDown((int)RewiredManager.Actions.Hands))
            {
                SelectHands();
            }
        }

        private void Interacter_InteractingFellThrough()
        {
            if (!_poll)
            {
                return;
            }

            // A tap of interact with nothing to run becomes an animated pickup of the object under
            // the ray.
            Pickup(null, true);
        }

        private void Pickup(Action onSuccess = null, bool animate = true)
        {
            IPickupable pickupable = _controller.Raycaster.CurrentObject as IPickupable;

            if (IsValidPickupable(pickupable))
            {
                Pickup(pickupable, onSuccess, animate);
            }
        }

        // returns true if pickupable can be picked up
        public bool Pickup(IPickupable pickupable, Action onSuccess = null, bool animate = true)
        {
            // Accepted when the hands are empty, or else when storage has room. The item only
            // moves later in the coroutine, so true means the pickup has started, not that it is
            // done.
            bool canPickupableBePickedUp = _currentObject == null || _storage.CanPush(pickupable);

            if (canPickupableBePickedUp)
            {
                StartCoroutine(Pickup_Sequence(pickupable, onSuccess, animate));
            }

            return canPickupableBePickedUp;
        }

        private IEnumerator Pickup_Sequence(IPickupable pickupable, Action onSuccess, bool animate)
        {
            // Holds the controller's current handler through the 0.3 s animation delay and any
            // reload, then clears it.
            _controller.CurrentHandler = this;

            if (animate)
            {
                _player.Character.Animater.PlayPickupAnimation();
                yield return new WaitForSeconds(0.3f);
            }

            // onSuccess runs before the item is placed in the hands or in storage.
            onSuccess?.Invoke();
            PickupCallback(pickupable);
            // Waits for a reload that the new item allows on the held one; when none starts,
            // Reload returns null and this waits a single frame.
            yield return Reload(pickupable);

            _controller.CurrentHandler = null;
        }

        private void PickupCallback(IPickupable pickupable)
        {
            // Empty hands take the item directly; otherwise it goes into storage and the held item
            // stays.
            if (_currentObject.IsNullOrDestroyed())
            {
                Select(pickupable);
            }
            else
            {
                _storage.Push(pickupable);
            }

            OnPickedUp(pickupable);
        }

        public void DropCurrent()
        {
            DropAndPop(ref _currentObject);
        }

        /// <summary>
        /// Takes a ref so that dropping _currentObject clears that field. The item is copied before
        /// Drop nulls the reference, so PopNext still gets it.
        /// </summary>
        private void DropAndPop(ref IPickupable pickupable)
        {
            if (pickupable.IsNullOrDestroyed())
            {
                return;
            }

            IPickupable previousItem = pickupable;
            Drop(ref pickupable);
            _storage.PopNext(previousItem);
            _controller.Raycaster.Reset();
        }

        private void Drop(ref IPickupable pickupable)
        {
            if (pickupable.IsNullOrDestroyed())
            {
                return;
            }
            pickupable.Release();
            // Unparents the item, then parents it under the world parent (or none) and releases
            // the hold pose on both the item and the animator.
            pickupable.transform.parent = null;
            pickupable.TransformParent = _dynamicParenter?.GetParent();
            pickupable.Parent();
            pickupable.Hold(false);
            _player.Character.Animater.Hold(null);
            OnDropped(pickupable);
            // Clears the caller's variable through ref; called with _currentObject, this empties
            // the hands.
            pickupable = null;
        }

        /// <summary>
        /// Swaps the held item for the one under the ray. Dropping first leaves _currentObject
        /// null, so the Pickup without animation is accepted and selects the new item straight into
        /// the hands instead of storing it.
        /// </summary>
        private void SwitchCurrent()
        {
            if (_currentObject.IsNullOrDestroyed())
            {
                return;
            }

            IPickupable pickupable = _controller.Raycaster.CurrentObject as IPickupable;

            if (IsValidPickupable(pickupable))
            {
                Drop(ref _currentObject);
                Pickup(pickupable, null, false);
            }
        }

        private bool IsValidPickupable(IPickupable pickupable)
        {
            // Valid means the object exists, allows pickup, and is not the one already held.
            return !pickupable.IsNullOrDestroyed() && pickupable.CanPickUp && _currentObject != pickupable;
        }

        public void HideCurrent()
        {
            if (!_currentObject.IsNullOrDestroyed() && _currentObject.gameObject.activeSelf)
            {
                _currentObject.gameObject.SetActive(false);
            }
        }

        public void ShowCurrent()
        {
            if (!_currentObject.IsNullOrDestroyed() && !_currentObject.gameObject.activeSelf)
            {
                _currentObject.gameObject.SetActive(true);
            }
        }

        public bool CheckCurrent()
        {
            // Also true when only a proxy is showing, such as the kindling model FireLighter turns
            // on.
            return _currentObject != null || _proxies.CheckProxiesActive();
        }

        public void ReleaseAndDestroy(IPickupable pickupable)
        {
            // A held item is dropped first, which also calls PopNext and resets the raycaster; a
            // stored one is only popped from storage. Both are then destroyed.
            if (_currentObject == pickupable)
            {
                DropCurrent();
            }
            else
            {
                _storage.Pop(pickupable);
            }

            pickupable.transform.CheckForProjectilesInChildren();
            pickupable.gameObject.Destroy();
        }

        public bool Select(IPickupable pickupable)
        {
            // Takes the target out of storage before it goes into the hands.
            _storage.Pop(pickupable);
            if (!_currentObject.IsNullOrDestroyed())
            {
                // If storage refuses the held item, the target is pushed back and false is
                // returned with the hands unchanged.
                if (!_storage.Push(_currentObject))
                {
                    _storage.Push(pickupable);
                    _storage.CanPush(_currentObject);
                    return false;
                }
            }
            _currentObject = pickupable;
            _currentObject.Store();
            _currentObject.transform.CheckForProjectilesInChildren();
            // Unparents the item, then parents it under the holding container with zero local
            // position and rotation, so it sits exactly at the hand point.
            _currentObject.transform.parent = null;
            _currentObject.TransformParent = _holdingContainer;
            _currentObject.Parent();
            _currentObject.transform.localRotation = Quaternion.identity;
            _currentObject.transform.localPosition = Vector3.zero;
            _currentObject.Hold(true);
            _player.Character.Animater.Hold(_currentObject);
            // manual=true skips CanReloadWith, so a held reloadable that is not yet reloaded
            // starts reloading as soon as it is selected.
            Reload(null, true);
            _controller.Raycaster.Reset();

            return true;
        }

        private void SelectHands()
        {
            if (!_currentObject.IsNullOrDestroyed())
            {
                // The hands are emptied only if storage accepts the item; with full storage
                // nothing changes.
                if (_storage.Push(_currentObject))
                {
                    _player.Character.Animater.Hold(null);
                    _controller.Raycaster.Reset();
                    _currentObject = null;
                }
            }
        }

        /// <summary>
        /// A null selection from storage means empty hands; anything else is taken into the hands
        /// through Select.
        /// </summary>
        public void Storage_SelectionChanged(IPickupable pickupable)
        {
            if (pickupable.IsNullOrDestroyed())
            {
                SelectHands();
            }
            else
            {
                Select(pickupable);
            }
        }

        private void Storage_Pushed(IPickupable pickupable, bool success)
        {
            // A failed push leaves the item as it was.
            if (!success)
            {
                return;
            }

            pickupable.Hold(false);
        }

        private void Storage_Popped(IPickupable pickupable)
        {
            pickupable.Hold(false);
        }

        private Coroutine Reload(IPickupable pickupable, bool manual = false)
        {
            // Example: holding an unloaded reloadable and picking up something it CanReloadWith
            // starts Reload_Sequence; picking up anything else returns null. An already reloaded
            // or non-reloadable held item never starts one.
            IReloadable reloadable = _currentObject as IReloadable;
            if (!reloadable.IsNullOrDestroyed() && !reloadable.Reloaded && (manual || reloadable.CanReloadWith(pickupable)))
            {
                return StartCoroutine(Reload_Sequence(reloadable));
            }

            return null;
        }

        private IEnumerator Reload_Sequence(IReloadable reloadable)
        {
            _controller.CurrentHandler = this;

            // Passes Reload to the animater with the reload animation and waits on the result
            // before giving up the handler.
            yield return _player.Character.Animater.Play(reloadable.ReloadAnimation, reloadable.Reload);

            _controller.CurrentHandler = null;
        }

        public JObject Save()
        {
            JObject data = new JObject();
            // Writes only the held item; with empty hands, or when saving the prefab fails, the
            // result is an empty object.
            if (!_currentObject.IsNullOrDestroyed())
            {
                JObject prefab = SavingUtilities.SavePrefabToJObject(_currentObject);
                if (prefab != null)
                {
                    data.AddField("CurrentObject", prefab);
                }
                else
                {
                    Debug.LogError("Holder::Save:: Error saving current object.\n\nName: " + _currentObject.gameObject.name + "\nReference Id: " + _currentObject.ReferenceId);
                }
            }

            return data;
        }

        public void Load(JObject data)
        {
            JObject currentObject = data.GetField("CurrentObject");
            if (currentObject != null)
            {
                SaveablePrefab prefab = SavingUtilities.LoadPrefabFromJData(currentObject);
                if (prefab != null)
                {
                    // The loaded prefab goes into the hands through Select, the same path a normal
                    // pickup uses.
                    IPickupable obj = prefab.GetComponent<BaseObject>() as IPickupable;
                    Select(obj);
                }
                else
                {
                    Debug.LogError("Holder::Load:: Error loading saved holding object.");
                }
            }
        }
    }

}
