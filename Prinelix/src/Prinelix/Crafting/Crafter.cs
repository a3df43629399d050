/*
 * Construct checks the recipe, makes an instance of its result and either finishes at once or
 * calls StartPlacing. While placing, Update moves the ghost each frame and works out _placeable,
 * and CheckInput turns a place or cancel press into Place or Cancel. Both of those end in
 * StopPlacing, which clears the placing fields and gives the input back. FindMaterials runs when
 * Construct starts and again in Place, because the held item and the backpack can change while the
 * ghost is aimed.
 */
using System.Collections.Generic;
using System.Linq;
using Prinelix.Events;
using Prinelix.Serialization;
using Prinelix.UI;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Crafting
{
    // Builds recipes for its player from the held item and the backpack. A placeable result is first
    // aimed as a ghost along the player's view (its own Placing decides the pose and whether the spot
    // is valid) and built with the use button; anything else goes straight into the player's hands.
    // Materials are spent when the result is built.
    public class Crafter : MonoBehaviour, INeedPlayerComponent, IGameInputHandler, ICraftingMaterialsProvider
    {
        // The highlight colour of things the crafter offers.
        public static readonly Color CRAFTING_COLOR = new Color(0.3f, 0.85f, 1f, 1f);

        // Rewired actions: use (place) and cancel.
        private const int PLACE_ACTION = 7;
        private const int CANCEL_ACTION = 39;

        [SerializeField] private Ghost _ghost;
        [SerializeField] private LayerMask _placingMask = (1 << Layers.TERRAIN) | (1 << Layers.TERRAIN_OBJECTS) | (1 << Layers.CONSTRUCTIONS) | (1 << Layers.CONSTRUCTIONS_RAFTS);

        private IPlayer _player;
        private IGameInputController _controller;
        private bool _isPlacing;
        private bool _placeable;
        private bool _ghostShown;
        private CraftingCombination _combination;
        private BaseObject _placing;
        private ICraftable _craftable;
        private Transform _ghostTransform;
        private Transform _plainGhost;
        private MaterialPropertyBlock _ghostBlock;

        IPlayer INeedPlayerComponent.Player => _player;

        public void SetPlayer(IPlayer player)
        {
            _player = player;
            // Paired with the Unsubscribe in OnDestroy.
            _player.GameInput.Subscribe(this);
        }

        public void Initialize(IGameInputController controller)
        {
            _controller = controller;
        }

        private void OnDestroy()
        {
            _player?.GameInput?.Unsubscribe(this);
            // Cancel destroys a result that is still being aimed, which would otherwise stay in
            // the scene disabled, and then releases the input; the reused marker object is
            // destroyed separately below.
            Cancel();
            if (_plainGhost)
            {
                Destroy(_plainGhost.gameObject);
            }
        }

        // The held item first, then the backpack's.
        public IEnumerable<IBase> GetCraftingMaterials()
        {
            var materials = new List<IBase>();
            // Without a player the list is empty, so FindMaterials finds nothing and every recipe
            // reads as lacking materials.
            if (_player == null)
            {
                return materials;
            }
            if (!_player.Holder.CurrentObject.IsNullOrDestroyed())
            {
                materials.Add(_player.Holder.CurrentObject);
            }
            // Null or destroyed backpack slots are skipped, so they can't count as materials.
            materials.AddRange(_player.Holder.Storage.Storage.Where(item => !item.IsNullOrDestroyed()));
            return materials;
        }

        // A recipe's prefab: the catalogue holds the saveable items, the resources any other prefab.
        public static BaseObject FindPrefab(string path)
        {
            // A catalogue entry that is missing, or that is not a BaseObject, falls back to
            // Resources.Load.
            return Prefabs.GetPrefab(path) as BaseObject ?? Resources.Load<BaseObject>(path);
        }

        public void Construct(CraftingCombination combination)
        {
            // A null recipe, a locked or limited one, and any call made while a ghost is already
            // out are ignored without a notice.
            if (_isPlacing || combination == null || combination.IsLocked || combination.IsLimited)
            {
                return;
            }
            // This is only a check; nothing is spent until the result is built.
            if (FindMaterials(combination) == null)
            {
                EventManager.RaiseEvent(new NewNotificationEvent("Not enough materials for " + combination.Name + ".", 2));
                return;
            }
            BaseObject prefab = FindPrefab(combination.PrefabAssetPath);
            if (prefab == null)
            {
                Debug.LogError("Crafter::Construct:: No prefab at [" + combination.PrefabAssetPath + "] for [" + combination.Name + "].");
                return;
            }
            // The menu left the screen hidden; it shows again once the crafter or the hands let go of the input.
            _player.PlayerUI.Refresh(RefreshUIMode.Clear);
            PrefabProcessor.Process(prefab.gameObject);
            // The instance exists from here on: a placeable one waits, disabled, for Place or
            // Cancel, and anything else is kept at once.
            BaseObject instance = Instantiate(prefab);
            instance.name = prefab.name;

            var craftable = instance as ICraftable;
            if (craftable != null && craftable.CanPlace)
            {
                StartPlacing(combination, instance, craftable);
                return;
            }

            // A result that can't be placed is paid for immediately and put one unit in front of
            // the camera; if it can't be picked up, it stays there in the world.
            Consume(FindMaterials(combination));
            Crafted(combination, craftable);
            instance.transform.position = _player.PlayerCamera.transform.position + _player.PlayerCamera.transform.forward;
            var pickupable = instance as IPickupable;
            if (pickupable != null && pickupable.CanPickUp)
            {
                _player.Holder.Pickup(pickupable, null, false);
            }
        }

        private void StartPlacing(CraftingCombination combination, BaseObject instance, ICraftable craftable)
        {
            _isPlacing = true;
            // Starts false, so nothing can be placed before Update has checked a spot.
            _placeable = false;
            _combination = combination;
            _placing = instance;
            _craftable = craftable;
            // Hidden while aiming so that only the ghost shows; Place moves it and turns it back
            // on.
            instance.gameObject.SetActive(false);

            // The preview ghost needs the item's ghost mesh; without one an empty marker is aimed.
            _ghostShown = _ghost && craftable.GhostRenderer && craftable.GhostMesh;
            if (_ghostShown)
            {
                _ghost.Enable();
                _ghost.Initialize(craftable);
                _ghostTransform = _ghost.transform;
            }
            else
            {
                // The plain marker is made once and reused by later placements; OnDestroy removes
                // it.
                _plainGhost = _plainGhost ? _plainGhost : new GameObject("CraftingGhost").transform;
                _ghostTransform = _plainGhost;
            }
            if (_controller != null)
            {
                // Taking the input sends presses to CheckInput until StopPlacing hands the input
                // back.
                _controller.CurrentHandler = this;
            }
        }

        private void Update()
        {
            if (!_isPlacing)
            {
                return;
            }
            // If the held instance was destroyed somewhere else, placing ends without spending
            // anything.
            if (!_placing)
            {
                StopPlacing();
                return;
            }
            float yRotation = _player.PlayerCamera.transform.eulerAngles.y;
            PrinelixRay ray = _player.PlayerCamera.GetRay(_craftable.PlacingDistance);
            // The ghost sits where the view ray first hits terrain or a construction within the
            // item's PlacingDistance, or at the ray's far end when nothing is hit.
            _ghostTransform.position = Physics.Raycast(ray.BaseRay, out RaycastHit hit, ray.Length, _placingMask) ? hit.point : ray.EndPoint;
            // Building pieces add the yaw themselves; other items face the way the player looks.
            _ghostTransform.rotation = _placing is Constructing ? Quaternion.identity : Quaternion.Euler(0f, yRotation, 0f);
            // A spot is valid only when the item's Placing accepts it, the proximity check finds
            // nothing nearby and, if a mesh ghost is shown, that ghost overlaps nothing; the plain
            // marker has no collision test.
            _placeable = _craftable.Placing(_ghostTransform, ray, yRotation) && !_craftable.CheckProximity(_ghostTransform) && !(_ghostShown && _ghost.Colliding);
            if (_ghostShown)
            {
                ShowPlaceable(_placeable);
            }
        }

        public void CheckInput()
        {
            if (!_isPlacing)
            {
                return;
            }
            // A place press on a blocked spot does nothing and falls through to the cancel check.
            if (_player.Input.GetButtonDown(PLACE_ACTION) && _placeable)
            {
                Place();
            }
            else if (_player.Input.GetButtonDown(CANCEL_ACTION))
            {
                Cancel();
            }
        }

        private void Place()
        {
            // Checked again because materials may have changed while the ghost was aimed; if one
            // is gone, the placement is dropped with a notice.
            List<IPickupable> materials = FindMaterials(_combination);
            if (materials == null)
            {
                EventManager.RaiseEvent(new NewNotificationEvent("Not enough materials for " + _combination.Name + ".", 2));
                Cancel();
                return;
            }
            Consume(materials);
            // The result takes the ghost's last pose, the one Update checked.
            _placing.transform.position = _ghostTransform.position;
            _placing.transform.rotation = _ghostTransform.rotation;
            _placing.gameObject.SetActive(true);
            _craftable.Place();
            Crafted(_combination, _craftable);
            StopPlacing();
        }

        private void Cancel()
        {
            if (_isPlacing && _placing)
            {
                Destroy(_placing.gameObject);
            }
            StopPlacing();
        }

        private void StopPlacing()
        {
            _isPlacing = false;
            _placing = null;
            _craftable = null;
            _combination = null;
            // Only the mesh ghost is disabled; the plain marker stays for reuse.
            if (_ghostShown && _ghost)
            {
                _ghost.Disable();
            }
            _ghostShown = false;
            // The input is released only if this crafter still holds it, so a handler that has
            // taken over since keeps it.
            if (_controller != null && _controller.CurrentHandler == (IGameInputHandler)this)
            {
                _controller.CurrentHandler = null;
            }
        }

        private static void Crafted(CraftingCombination combination, ICraftable craftable)
        {
            // One count per build, for placed results and handheld ones alike; OnCrafted may be
            // unset.
            combination.CraftedCount++;
            craftable?.OnCrafted?.Invoke();
        }

        // One distinct item for each material of the recipe; null when one is missing.
        private List<IPickupable> FindMaterials(CraftingCombination combination)
        {
            var found = new List<IPickupable>();
            List<IPickupable> available = GetCraftingMaterials().OfType<IPickupable>().ToList();
            foreach (CraftingType material in combination.Materials)
            {
                // found.Contains stops one item from filling two slots, so a recipe of two planks
                // needs two separate plank items. Because the held item comes first in the list,
                // it is used before backpack items of the same type.
                IPickupable item = available.FirstOrDefault(candidate => !found.Contains(candidate) && material.Equals(candidate.CraftingType));
                if (item == null)
                {
                    return null;
                }
                found.Add(item);
            }
            return found;
        }

        private void Consume(List<IPickupable> materials)
        {
            foreach (IPickupable material in materials)
            {
                // Every material is released from the holder and destroyed, whether it was held or
                // in the backpack.
                _player.Holder.ReleaseAndDestroy(material);
            }
        }

        // The ghost's shader shows a free spot and a blocked one differently.
        private void ShowPlaceable(bool placeable)
        {
            _ghostBlock = _ghostBlock ?? new MaterialPropertyBlock();
            foreach (Renderer renderer in _ghost.GetComponentsInChildren<Renderer>())
            {
                // Reading the renderer's block first keeps its other per-renderer values; only
                // _Placeable is overwritten, 1 for a free spot and 0 for a blocked one.
                renderer.GetPropertyBlock(_ghostBlock);
                _ghostBlock.SetFloat("_Placeable", placeable ? 1f : 0f);
                renderer.SetPropertyBlock(_ghostBlock);
            }
        }
    }
}
