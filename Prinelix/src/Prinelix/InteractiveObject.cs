/*
 * Puts a world item's Rigidbody, colliders and inspector settings behind the interfaces the player
 * code calls. Store and Release are a pair: Store marks the item picked up, ends dragging, freezes
 * the body and turns its colliders off, and Release undoes this. Awake captures the body's own
 * drags and the authored durability, so that IsDragging can swap drags and the wear and health
 * readouts have a scale. UseOnObject goes through DamageObject, which wears the item and can
 * destroy it. Save writes durability, the use flags and the body; Load reads them back over the
 * prefab values.
 */
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using UnityEngine;
using UnityEngine.Events;

namespace Prinelix
{
    // An item of the world: picked up, held, stored and dropped; used (on an object, as a tool that
    // wears with each hit); interacted with; dragged; saved with its durability and body.
    public class InteractiveObject : BaseObject, IInteractable, IUseable, IPickupable, IPhysical, IDraggable, IDisintegratable, ICraftingDisplayableStorable, ISelectable
    {
        [Header("DESCRIPTION")]
        [SerializeField] private InteractiveObjectClassification _classification;
        [SerializeField] private string _description;
        [SerializeField] private string _emptyDisplayName;
        [SerializeField] private string _interactionDescription;
        [SerializeField] private string _usingDescription;

        [Header("USING")]
        [SerializeField] private bool _canInteract = true;
        [SerializeField] private bool _canUse;
        [SerializeField] private bool _canUseOnObjects;
        [SerializeField] private bool _singleUse;
        [SerializeField] private bool _destroyOnEmpty = true;
        [SerializeField] private UsingConstraint _usingConstraints;
        [SerializeField] private bool _canDamage;
        [SerializeField] private float _damage;
        /// <summary>
        /// An invincible item never wears, and its health label reads "Invincible".
        /// </summary>
        [SerializeField] private bool _invincible;
        /// <summary>
        /// Hits left before the item breaks; left at 0, the item never wears.
        /// </summary>
        [SerializeField] private float _durabilityPoints;
        [SerializeField] private AnimationType _idle;
        [SerializeField] private AnimationType _primary;
        [SerializeField] private AnimationType _primaryOnObject;

        [Header("HOLDING")]
        [SerializeField] private bool _canPickUp = true;
        /// <summary>
        /// Local pose under the holder, applied by Hold; the rotation is in Euler degrees.
        /// </summary>
        [SerializeField] private Vector3 _localHoldingPosition;
        [SerializeField] private Vector3 _localHoldingRotation;

        [Header("PHYSICS")]
        [SerializeField] private bool _nonKinematic = true;
        [SerializeField] private bool _canDrag = true;
        /// <summary>
        /// Drags used while dragged; if both are left at 0, Awake copies the body's own drags into
        /// them, so dragging changes nothing.
        /// </summary>
        [SerializeField] private float _currentDrag;
        [SerializeField] private float _currentAngularDrag;
        [PREFAB_PROCESSOR_GetComponent, SerializeField] private Rigidbody _rigidbody;
        [PREFAB_PROCESSOR_GetComponentsInChildren, SerializeField] private Collider[] _colliders;
        [PREFAB_PROCESSOR_GetComponentsInChildren, SerializeField] private Renderer[] _renderers;
        [PREFAB_PROCESSOR_GetComponent, SerializeField] private LODGroup _lodGroup;
        [PREFAB_PROCESSOR_GetComponent, SerializeField] private Selecting _selecting;

        [SerializeField] private UnityEvent _interacted = new UnityEvent();
        [SerializeField] private UnityEvent _onUsed = new UnityEvent();

        /// <summary>
        /// The authored durability, the scale for wear and for GetHealthUnits; 0 means the item
        /// does not wear.
        /// </summary>
        private float _originalDurabilityPoints;
        private float _originalDrag;
        private float _originalAngularDrag;
        private bool _isDragging;
        private MaterialPropertyBlock _propertyBlock;

        public virtual bool CanInteract { get => _canInteract; set => _canInteract = value; }
        public bool CanUse { get => _canUse; set => _canUse = value; }
        public bool CanUseOnObjects { get => _canUseOnObjects; set => _canUseOnObjects = value; }
        public bool SingleUse => _singleUse;
        public bool DestroyOnEmpty => _destroyOnEmpty;
        public UsingConstraint UsingConstraints => _usingConstraints;
        public bool CanDamage { get => _canDamage; set => _canDamage = value; }
        public float damage => _damage;
        public float DurabilityPoints { get => _durabilityPoints; set => _durabilityPoints = value; }
        public float OriginalDurabilityPoints => _originalDurabilityPoints;
        /// <summary>
        /// With no name set, an item called "Bottle" shows "Empty Bottle".
        /// </summary>
        public string EmptyDisplayName => string.IsNullOrEmpty(_emptyDisplayName) ? "Empty " + DisplayName : _emptyDisplayName;
        public AnimationType Idle => _idle;
        public AnimationType Primary => _primary;
        public AnimationType PrimaryOnObject => _primaryOnObject;
        public UnityEvent OnUsed => _onUsed;
        public UnityEvent Interacted => _interacted;

        public bool CanPickUp { get => _canPickUp; set => _canPickUp = value; }
        public bool IsPickedUp { get; set; }
        public Vector3 LocalHoldingPosition => _localHoldingPosition;
        public Vector3 LocalHoldingRotation => _localHoldingRotation;

        public Rigidbody rigidbody
        {
            get
            {
                // Looked up again after the body was removed and re-added (projectiles).
                if (!_rigidbody)
                {
                    _rigidbody = GetComponent<Rigidbody>();
                }
                return _rigidbody;
            }
        }

        public Collider[] colliders
        {
            get
            {
                // An empty serialized array counts as unset; it is then filled from all children,
                // inactive ones included, and cached, so colliders added later are missing from
                // it.
                if (_colliders == null || _colliders.Length == 0)
                {
                    _colliders = GetComponentsInChildren<Collider>(true);
                }
                return _colliders;
            }
        }

        // Every collider under the object now, stuck projectiles and attachments included.
        public Collider[] AllColliders => GetComponentsInChildren<Collider>(true);

        public Renderer[] renderers
        {
            get
            {
                // The same lazy, cached lookup as colliders.
                if (_renderers == null || _renderers.Length == 0)
                {
                    _renderers = GetComponentsInChildren<Renderer>(true);
                }
                return _renderers;
            }
        }

        /// <summary>
        /// Created on first read and reused afterwards.
        /// </summary>
        public MaterialPropertyBlock PropertyBlock => _propertyBlock ?? (_propertyBlock = new MaterialPropertyBlock());
        public LODGroup LodGroup => _lodGroup;
        public Selecting Selecting => _selecting ? _selecting : (_selecting = GetComponent<Selecting>());
        public Burning Burning { get; set; }

        // Whether physics drives the body while it is loose; set, it applies at once unless held.
        public bool NonKinematic
        {
            get => _nonKinematic;
            set
            {
                _nonKinematic = value;
                // A held item stays frozen; Release later applies the stored value through
                // EnablePhysics.
                if (!IsPickedUp)
                {
                    this.InitializeRigidbody(value);
                }
            }
        }

        public bool CanDrag { get => _canDrag; set => _canDrag = value; }
        public float CurrentDrag { get => _currentDrag; set => _currentDrag = value; }
        public float CurrentAngularDrag { get => _currentAngularDrag; set => _currentAngularDrag = value; }

        // The body takes the dragging drags while dragged and its own ones after.
        public bool IsDragging
        {
            get => _isDragging;
            set
            {
                _isDragging = value;
                if (rigidbody)
                {
                    // Restores the drags captured in Awake when dragging ends.
                    rigidbody.drag = value ? _currentDrag : _originalDrag;
                    rigidbody.angularDrag = value ? _currentAngularDrag : _originalAngularDrag;
                }
            }
        }

        protected override void Awake()
        {
            base.Awake();
            _originalDurabilityPoints = _durabilityPoints;
            if (rigidbody)
            {
                _originalDrag = rigidbody.drag;
                _originalAngularDrag = rigidbody.angularDrag;
                // Both at 0 means no dragging drags were set.
                if (_currentDrag == 0f && _currentAngularDrag == 0f)
                {
                    _currentDrag = _originalDrag;
                    _currentAngularDrag = _originalAngularDrag;
                }
            }
            // Applies the loose-body setting from the start.
            this.InitializeRigidbody(_nonKinematic);
        }

        #region Holding and storing

        // Taken into hands or storage: no physics, no collisions, not hit by the player's rays.
        public virtual bool Store()
        {
            // Set first, so NonKinematic changes made while held do not wake the body.
            IsPickedUp = true;
            if (_isDragging)
            {
                // Goes through the setter so the body's own drags come back before it is frozen.
                IsDragging = false;
            }
            DisablePhysics();
            SetCollidersEnabled(false);
            return true;
        }

        // Back into the world as a loose body.
        public virtual void Release()
        {
            IsPickedUp = false;
            // Undoes Store in reverse order; IsPickedUp is cleared first.
            SetCollidersEnabled(true);
            EnablePhysics();
        }

        // The holder zeroes the pose under its hand before calling this; the item's own offset is
        // applied on top.
        public virtual void Hold(bool holding)
        {
            if (holding)
            {
                // Local to the parent, which is the holder's hand.
                transform.localPosition = _localHoldingPosition;
                transform.localRotation = Quaternion.Euler(_localHoldingRotation);
            }
        }

        private void SetCollidersEnabled(bool enabled)
        {
            // Uses the cached colliders, so parts attached later keep their state.
            Collider[] all = colliders;
            for (int i = 0; i < all.Length; i++)
            {
                // Entries destroyed since caching are skipped.
                if (all[i])
                {
                    all[i].enabled = enabled;
                }
            }
        }

        #endregion

        #region Physics

        public virtual void EnablePhysics()
        {
            this.InitializeRigidbody(_nonKinematic);
        }

        public virtual void DisablePhysics()
        {
            this.InitializeRigidbody(false);
            if (rigidbody)
            {
                // Cleared so no earlier motion carries over when physics is turned on again.
                rigidbody.velocity = Vector3.zero;
                rigidbody.angularVelocity = Vector3.zero;
            }
        }

        public virtual void DisableCollisionsWithCollider(Collider collider)
        {
            IgnoreCollisions(collider, true);
        }

        public virtual void EnableCollisionsWithCollider(Collider collider)
        {
            IgnoreCollisions(collider, false);
        }

        private void IgnoreCollisions(Collider collider, bool ignore)
        {
            // A fresh lookup, so stuck projectiles and attachments are included.
            Collider[] all = AllColliders;
            for (int i = 0; i < all.Length; i++)
            {
                // The pair keeps ignoring each other until this is called again with false.
                Physics.IgnoreCollision(all[i], collider, ignore);
            }
        }

        #endregion

        #region Interacting and using

        public virtual string GetInteractionDescription(IBase obj)
        {
            // A null description comes back as an empty string.
            return _interactionDescription ?? string.Empty;
        }

        public virtual bool Interact(IPlayer player)
        {
            _interacted?.Invoke();
            return true;
        }

        public virtual bool InteractWithObject(IPlayer player, IBase obj)
        {
            // The target object plays no part; interacting with it is the same as interacting.
            return Interact(player);
        }

        public virtual string GetUsingDescription(IBase obj)
        {
            return _usingDescription ?? string.Empty;
        }

        // Nothing in the item itself prevents the primary action; subclasses add their conditions.
        public virtual bool ValidatePrimary(IBase obj)
        {
            return true;
        }

        public virtual void Use(IPlayer player)
        {
            _onUsed?.Invoke();
        }

        // A damaging tool hits the object; anything else is simply used.
        public virtual void UseOnObject(IPlayer player, IBase obj)
        {
            if (!_canDamage)
            {
                Use(player);
                return;
            }
            // The damage path fires OnUsed itself instead of calling Use, so the event fires
            // exactly once either way.
            DamageObject(obj);
            _onUsed?.Invoke();
        }

        // Deals this item's damage to the object and wears the item by one durability point; an item
        // with no durability set, or an invincible one, never wears out.
        public virtual void DamageObject(IBase obj)
        {
            // A null or destroyed target causes neither damage nor wear.
            if (obj.IsNullOrDestroyed())
            {
                return;
            }
            if (_canDamage && obj.IsDamageable)
            {
                // A non-damageable target takes no damage, but the item still wears below.
                obj.Damage(_damage);
            }
            // Example: with 3 durability points, the third hit brings it to 0 and the item is
            // destroyed.
            if (!_invincible && _originalDurabilityPoints > 0f)
            {
                DurabilityPoints--;
                if (DurabilityPoints <= 0f)
                {
                    Destroy();
                }
            }
        }

        #endregion

        #region Display

        public virtual string GetDisplayName()
        {
            return DisplayName;
        }

        public string GetDescription()
        {
            return _description;
        }

        public InteractiveObjectClassification GetClassification()
        {
            return _classification;
        }

        // Durability left for items that wear, otherwise health left.
        public virtual float GetHealthUnits()
        {
            if (_originalDurabilityPoints > 0f)
            {
                // E.g. 25 of 100 points left gives 0.25; the result is clamped to the range 0 to
                // 1.
                return Mathf.Clamp01(DurabilityPoints / _originalDurabilityPoints);
            }
            // An item with neither durability nor health reads as full.
            return OriginalHealthPoints > 0f ? Mathf.Clamp01(HealthPoints / OriginalHealthPoints) : 1f;
        }

        public virtual string GetHealth()
        {
            // E.g. 0.254 becomes "25%".
            return _invincible ? "Invincible" : Mathf.RoundToInt(GetHealthUnits() * 100f) + "%";
        }

        #endregion

        #region Saving

        public override JObject Save()
        {
            JObject data = base.Save();
            // Only the current durability is saved; the authored original comes from the prefab.
            data.AddField("durabilityPoints", _durabilityPoints);
            data.AddField("canUse", _canUse);
            data.AddField("canUseOnObjects", _canUseOnObjects);
            if (rigidbody)
            {
                // The body is stored under its type name, "Rigidbody".
                data.AddField(typeof(Rigidbody).Name, JSerializer.Serialize(rigidbody));
            }
            return data;
        }

        public override void Load(JObject data)
        {
            base.Load(data);
            JObject durability = data.GetField("durabilityPoints");
            // The field is read only when present; otherwise the current value stays.
            if (durability)
            {
                _durabilityPoints = durability.GetValue<float>();
            }
            JObject canUse = data.GetField("canUse");
            if (canUse)
            {
                _canUse = canUse.GetValue<bool>();
                // Save writes both flags together, so canUseOnObjects is read along with canUse.
                _canUseOnObjects = data.GetField("canUseOnObjects").GetValue<bool>();
            }
            this.LoadRigidbody(data);
        }

        #endregion
    }
}
