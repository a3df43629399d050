/*
 * Offers an "open" action whenever the interacter queries a slot-storage object, and opening it
 * puts the player into a menu mode. When the action runs, Open takes the raycaster's current
 * object, opens its storage, swaps the gameplay input maps for the menu ones, freezes the camera,
 * frees the cursor and shows the view. While the menu is open, CheckInput must be called every
 * frame: it closes the menu or redraws the slots. Slot and store button clicks move items between
 * the storage and the player's holder. Close undoes Open's steps. Initialize and SetPlayer must
 * both run before the action can fire.
 */
using Prinelix.Crafting;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.UI
{
    // A container the player opens by holding interact on it: one button per slot shows what the slot
    // holds and a click takes one of it into the hands (the held item goes to the backpack); the store
    // button puts the held item in. Cancel or walking away closes it. The menu maps replace the
    // gameplay ones while it is open.
    public class StorageMenuPresenter : ControllerBase, IGameInputHandler, INeedPlayerComponent
    {
        private const float MAX_DISTANCE = 3f;

        [SerializeField] private ViewAdapterBase _view;
        [SerializeField] private TMPLabelViewAdapter _nameLabel;
        [SerializeField] private TMPLabelButtonViewAdapter[] _slotButtons;
        [SerializeField] private UButtonViewAdapter _storeButton;

        /// <summary>
        /// The single action added for every storage provider; its callback is set in Initialize
        /// because it needs the controller's raycaster, and the held argument is ignored.
        /// </summary>
        private readonly GameAction _openAction = new GameAction { PlayerActionRequiredDescription = "HOLD", ResultingActionDescription = "OPEN" };
        private IPlayer _player;
        private IGameInputController _controller;
        /// <summary>
        /// Non-null exactly while the menu is open; every public entry point tests it before
        /// acting.
        /// </summary>
        private ISlotStorage<IPickupable> _storage;
        /// <summary>
        /// Null when the provider is not a Component, in which case CheckInput closes the menu on
        /// its first call.
        /// </summary>
        private Component _container;
        /// <summary>
        /// Cursor state from before Open, restored by Close.
        /// </summary>
        private CursorLockMode _cursorLockMode;
        private bool _cursorVisible;

        IPlayer INeedPlayerComponent.Player => _player;

        public ISlotStorage<IPickupable> Storage => _storage;

        public override void SetView(ViewAdapterBase view)
        {
            _view = view;
        }

        public void SetPlayer(IPlayer player)
        {
            _player = player;
        }

        public void Initialize(IGameInputController controller)
        {
            _controller = controller;
            // If the raycaster's object is no provider, the cast gives null and Open returns at
            // its first check.
            _openAction.Action = held => Open(_controller.Raycaster.CurrentObject as ISlotStorageProvider<IPickupable>);
            _controller.Interacter.GetInteractionActions += Interacter_GetInteractionActions;
            for (int i = 0; i < _slotButtons.Length; i++)
            {
                // A for loop shares one variable across iterations, so without this copy every
                // lambda would read its final value, _slotButtons.Length, and Take would always
                // ignore the click.
                int slot = i;
                _slotButtons[i].Click += sender => Take(slot);
            }
            _storeButton.Click += sender => Store();
        }

        private void OnDestroy()
        {
            // Initialize may never have run, and then there is no subscription to remove.
            if (_controller != null)
            {
                _controller.Interacter.GetInteractionActions -= Interacter_GetInteractionActions;
            }
        }

        private void Interacter_GetInteractionActions(IBase obj)
        {
            if (obj is ISlotStorageProvider<IPickupable>)
            {
                _controller.Interacter.InteractionActions.Add(_openAction);
            }
        }

        public void Open(ISlotStorageProvider<IPickupable> provider)
        {
            // A second Open while one storage is open is ignored, so another container cannot
            // replace it before Close.
            if (provider.IsNullOrDestroyed() || _storage != null)
            {
                return;
            }
            _container = provider as Component;
            _storage = provider.GetSlotStorage();
            _storage.Open();
            // Gameplay maps go off before menu maps go on; Close does the mirror order.
            _player.Input.SetAndCacheMapsEnabled(false, (int)ControllerMapPriority.Default);
            _player.Input.SetAndCacheMapsEnabled(true, (int)RewiredUtilities.ActionCategory.Menu);
            _player.PlayerCamera.Freeze(true);
            // Saved before the changes below so that Close can put them back.
            _cursorLockMode = Cursor.lockState;
            _cursorVisible = Cursor.visible;
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.Confined;
            _view.Show();
            Refresh();
        }

        public void Close()
        {
            if (_storage == null)
            {
                return;
            }
            _storage.Close();
            // Clearing marks the menu closed, so a repeated Close does nothing and Open can run
            // again.
            _storage = null;
            _container = null;
            _player.Input.SetAndCacheMapsEnabled(false, (int)RewiredUtilities.ActionCategory.Menu);
            _player.Input.SetAndCacheMapsEnabled(true, (int)ControllerMapPriority.Default);
            _player.PlayerCamera.Freeze(false);
            Cursor.visible = _cursorVisible;
            Cursor.lockState = _cursorLockMode;
            _view.Hide();
        }

        // Saved contents load a frame after opening, so the slots are shown afresh each frame.
        public void CheckInput()
        {
            if (_storage == null)
            {
                return;
            }
            // For example, a container 3.2 units away (over MAX_DISTANCE), a destroyed container,
            // or Quit or Cancel_Inventory pressed this frame closes the menu.
            if (_container == null || Vector3.Distance(_container.transform.position, _player.Movement.transform.position) > MAX_DISTANCE
                || _player.Input.GetButtonDown((int)RewiredManager.Actions.Quit) || _player.Input.GetButtonDown((int)RewiredManager.Actions.Cancel_Inventory))
            {
                Close();
                return;
            }
            Refresh();
        }

        private void Refresh()
        {
            _nameLabel.Text = _storage.Name;
            for (int i = 0; i < _slotButtons.Length; i++)
            {
                // With 8 buttons and 5 slots, buttons 5 to 7 are hidden.
                _slotButtons[i].gameObject.SetActive(i < _storage.SlotData.Count);
                var items = i < _storage.SlotData.Count ? _storage.SlotData[i].Objects : null;
                // A slot with three items reads "Name x3", one item just "Name", and an empty slot
                // shows no text.
                _slotButtons[i].Text = items == null || items.Count == 0 ? string.Empty : items[0].GetDisplayName() + (items.Count > 1 ? " x" + items.Count : string.Empty);
            }
        }

        // What the hands can't take goes back into its slot.
        private void Take(int slot)
        {
            if (_storage == null || slot >= _storage.SlotData.Count || _storage.SlotData[slot].Objects.Count == 0)
            {
                return;
            }
            // The item is popped before Pickup so that it is never in both the slot and the hands.
            IPickupable item = _storage.SlotData[slot].Objects[0];
            _storage.Pop(item);
            if (!_player.Holder.Pickup(item, null, false))
            {
                _storage.Push(item);
            }
            Refresh();
        }

        private void Store()
        {
            // CanPush decides whether the held item, if there is one, may go in.
            IPickupable held = _player.Holder.CurrentObject;
            if (_storage != null && _storage.CanPush(held))
            {
                // The item leaves the hands before it enters the storage.
                _player.Holder.DropCurrent();
                _storage.Push(held);
                Refresh();
            }
        }
    }
}
