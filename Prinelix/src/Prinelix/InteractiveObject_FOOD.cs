/*
 * Models edible objects with servings, spoilage, attachment to an anchor and optional cooking,
 * smoking and splitting parts, and defines the Smoking and Splitting components those parts use.
 * Eating goes through ValidatePrimary and then Use. Use picks a vomit chance from cooking,
 * smoking, poison and spoilage and passes per-serving calories and hydration to the player's
 * statistics. Spoilage is measured from TimePicked, which Awake, Kill and Detach reset and Load
 * restores. It is checked lazily from Hold, GetDisplayName, Use and Load. Smoking counts down game
 * hours and makes food unspoilable when done, while Splitting replaces the object with a ring of
 * spawned prefabs.
 */
using System;
using System.Linq;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using Prinelix.Crafting;
using UnityEngine;

namespace Prinelix
{
    public class InteractiveObject_FOOD : InteractiveObject, ISmokable, IAttachable, IPickupable, IAnimatablePrimary, ICraftingDisplayableStorable, IDisplayableStorable, IStorable, IBase, global::ISaveablePrefab, global::ISaveableReference, global::ISaveable, IPhysical, ISplittable
    {
        /// <summary>
        /// Game days after TimePicked past which food spoils in CheckSpoiled.
        /// </summary>
        protected const float DAYS_TO_SPOIL = 1f;

        /// <summary>
        /// Game days after TimePicked past which saved spoiled food is removed in Load.
        /// </summary>
        protected const float DAYS_TO_DESTROY = 5f;

        /// <summary>
        /// Only Raw causes diarrhoea, and only when the food has no Cooking part or is not cooked.
        /// </summary>
        private enum DiarrhoeaType
        {
            None,
            Raw
        }

        [SerializeField]
        private int _calories;

        [SerializeField]
        private int _hydration;

        [SerializeField]
        private int _servings;

        [SerializeField]
        private bool _destroyOnEmptyServings = true;

        /// <summary>
        /// Awake overwrites this with integer division when calories and servings are both
        /// positive. For example, 250 calories over 3 servings gives 83 per serve, and the
        /// remainder is dropped.
        /// </summary>
        [SerializeField]
        private int _caloriesPerServe;

        [SerializeField]
        private int _hydrationPerServe;

        /// <summary>
        /// This is applied after the per-serve values are computed, so food that starts empty still
        /// knows its per-serve amounts if its servings are set later.
        /// </summary>
        [SerializeField]
        private bool _startWithEmptyServings;

        [SerializeField]
        private AudioClip _pickSound;

        /// <summary>
        /// This is only the starting chance passed to Eat. Use replaces it with the cooking
        /// progress, with 0 when smoked, or with 100 when poisonous or spoiled.
        /// </summary>
        [SerializeField]
        private float _vomitChance;

        [SerializeField]
        private DiarrhoeaType _diarrhoeaType;

        [SerializeField]
        private bool _isPoisonous;

        [Header("ATTACHING")]
        [SerializeField]
        private bool _isAttached;

        [SerializeField]
        private bool _canAttach;

        [SerializeField]
        private StaticAttachingAnchor _attachingAnchor;

        [PREFAB_PROCESSOR_GetComponent]
        [SerializeField]
        private Cooking _cooking;

        [PREFAB_PROCESSOR_GetComponent]
        [SerializeField]
        private Smoking _smoking;

        [PREFAB_PROCESSOR_GetComponent]
        [SerializeField]
        private Splitting _splitting;

        /// <summary>
        /// At runtime only Spoil sets this flag, and nothing in this class clears it.
        /// </summary>
        [SerializeField]
        private bool _spoiled;

        [SerializeField]
        private bool _spoilable;

        public int Calories
        {
            get
            {
                return _calories;
            }
            set
            {
                _calories = value;
            }
        }

        public int Hydration
        {
            get
            {
                return _hydration;
            }
            set
            {
                _hydration = value;
            }
        }

        public int Servings
        {
            get
            {
                return _servings;
            }
            set
            {
                _servings = value;
            }
        }

        public int HydrationPerServe => _hydrationPerServe;

        public AudioClip PickSound => _pickSound;

        public bool IsAttached
        {
            get
            {
                return _isAttached;
            }
            protected set
            {
                _isAttached = value;
            }
        }

        public bool CanAttach
        {
            get
            {
                return _canAttach;
            }
            set
            {
                _canAttach = value;
            }
        }

        public IAttachingAnchor AttachingAnchor => _attachingAnchor;

        public Cooking Cooking => _cooking;

        public Smoking Smoking => _smoking;

        Splitting ISplittable.Splitting => _splitting;

        public bool Spoiled => _spoiled;

        public bool Spoilable
        {
            get
            {
                return _spoilable;
            }
            set
            {
                _spoilable = value;
            }
        }

        /// <summary>
        /// Captured in Awake before an empty start zeroes the servings; GetHealthUnits divides by
        /// it.
        /// </summary>
        public int OriginalServings { get; private set; }

        public string OriginalDisplayName { get; private set; }

        /// <summary>
        /// Starts the spoilage clock. Awake, Kill and Detach set it to the current game time, and
        /// Load restores the saved value.
        /// </summary>
        public DateTime TimePicked { get; set; }

        public event AttachableEventHandler<IAttachable> Detached;

        protected virtual void OnDetached(IAttachable sender)
        {
            this.Detached?.Invoke(sender);
            // Handlers are removed right after they run, so each subscription hears at most one
            // detach.
            this.Detached = null;
        }

        protected override void Awake()
        {
            base.Awake();
            OriginalDisplayName = DisplayName;
            OriginalServings = _servings;
            // Both totals must be positive, which avoids dividing by zero. Otherwise the
            // serialized per-serve values stay as they are.
            if (_calories > 0 && _servings > 0)
            {
                _caloriesPerServe = _calories / _servings;
            }
            if (_hydration > 0 && _servings > 0)
            {
                _hydrationPerServe = _hydration / _servings;
            }
            if (_startWithEmptyServings)
            {
                _servings = 0;
            }
            // Every new instance starts its spoil clock now; Load later replaces it with the saved
            // time.
            TimePicked = GameTime.Now;
        }

        private void Selecting_Selected()
        {
            CheckSpoiled();
            // Food with servings left shows its original name. Empty food that is kept rather than
            // destroyed shows EmptyDisplayName. Empty food set to be destroyed keeps whatever name
            // it had.
            if (Servings > 0)
            {
                DisplayName = OriginalDisplayName;
            }
            else if (!_destroyOnEmptyServings)
            {
                DisplayName = EmptyDisplayName;
            }
        }

        public override void Hold(bool holding)
        {
            if (holding)
            {
                CheckSpoiled();
            }
            base.Hold(holding);
        }

        public override bool Interact(IPlayer player)
        {
            // Only attached food reacts, and it is picked up by the local player's holder, not by
            // the player argument. Loose food returns false.
            if (_isAttached && PlayerRegistry.LocalPlayer.Holder.Pickup(this, Holder_Pickup, true))
            {
                return true;
            }
            return false;
        }

        private void Holder_Pickup()
        {
            if (_pickSound)
            {
                AudioManager.Instance.PlaySound(_pickSound, 1f);
            }
        }

        protected virtual void CheckSpoiled()
        {
            // Attached food never spoils, and food that is not spoilable or already spoiled skips
            // the check. For example, food picked 1.5 game days ago spoils, while food picked
            // exactly 1 day ago does not, because the test is strict.
            if (!_isAttached && _spoilable && !_spoiled)
            {
                float daysSince = GameTime.GetDaysSince(TimePicked);
                if (daysSince > DAYS_TO_SPOIL)
                {
                    Spoil();
                }
            }
        }

        public void Spoil()
        {
            if (!_spoiled)
            {
                // The prefix is added only on the first call, so repeated Spoil calls never stack
                // "Spoiled Spoiled".
                DisplayNamePrefixes = "Spoiled " + DisplayNamePrefixes;
            }
            _spoiled = true;
        }

        public override bool ValidatePrimary(IBase obj)
        {
            // Items of type MEDICAL_ALOE validate only when the player has a Sunburn effect. Its
            // exposure is reset during validation, before and regardless of the base check's
            // result.
            if (CraftingType.InteractiveType == InteractiveType.MEDICAL_ALOE)
            {
                Sunburn playerEffect = PlayerRegistry.LocalPlayer.Statistics.GetPlayerEffect<Sunburn>();
                if (playerEffect != null)
                {
                    playerEffect.ResetExposure();
                    return base.ValidatePrimary(obj);
                }
            }
            else if (_servings > 0 && PlayerRegistry.LocalPlayer.Statistics.CanEat)
            {
                return base.ValidatePrimary(obj);
            }
            return false;
        }

        public override void Use(IPlayer player)
        {
            if (_servings > 0)
            {
                CheckSpoiled();
                float vomitChance = _vomitChance;
                // Each later check overrides the earlier ones: cooking progress replaces the base
                // chance, smoking forces 0, and poison or spoilage forces 100. So food that is
                // both smoked and spoiled still gets 100.
                if (Cooking != null)
                {
                    vomitChance = Cooking.GetCookingProgress();
                }
                if (_smoking != null && _smoking.Smoked)
                {
                    vomitChance = 0f;
                }
                if (_isPoisonous || _spoiled)
                {
                    vomitChance = 100f;
                }
                if (_isPoisonous)
                {
                    player.Statistics.ApplyStatusEffect(StatusEffect.POISON);
                }
                bool diarrhoea = false;
                if (_diarrhoeaType != DiarrhoeaType.None)
                {
                    diarrhoea = _diarrhoeaType == DiarrhoeaType.Raw && (Cooking == null || !Cooking.Cooked);
                }
                // Per-serve values are floored at 0, so a negative setting never takes calories or
                // hydration away through Eat.
                player.Statistics.Eat(CraftingType.InteractiveType, Mathf.Max(0, _caloriesPerServe), Mathf.Max(0, _hydrationPerServe), vomitChance, diarrhoea);
                base.Use(player);
                // The serving is removed after base.Use. The object is released and destroyed only
                // when this use brings servings to exactly 0 and destroy-on-empty is set.
                // Otherwise it stays with 0 servings, and later Use calls do nothing.
                _servings--;
                if (_servings == 0 && _destroyOnEmptyServings)
                {
                    player.Holder.ReleaseAndDestroy(this);
                }
            }
        }

        /// <summary>
        /// Killing only restarts the spoil clock.
        /// </summary>
        public virtual void Kill()
        {
            TimePicked = GameTime.Now;
        }

        public override bool Store()
        {
            // Stored food is detached first, which also fires Detached and restarts its spoil
            // clock.
            Detach();
            return base.Store();
        }

        public virtual void Attach(IAttachingAnchor anchor)
        {
            // Attaching twice is a no-op. Attached food has physics off and can't be dragged until
            // it is detached.
            if (!_isAttached)
            {
                _isAttached = true;
                DisablePhysics();
                CanDrag = false;
            }
        }

        public virtual void Detach()
        {
            if (_isAttached)
            {
                _isAttached = false;
                // Detached fires before dragging is allowed again and the clock restarts. Plain
                // Detach leaves physics off; only DetachFromImpact turns it back on.
                OnDetached(this);
                CanDrag = true;
                TimePicked = GameTime.Now;
            }
        }

        public void DetachFromImpact()
        {
            Detach();
            EnablePhysics();
        }

        public override void Damage(float damage)
        {
            // Hitting attached food knocks it loose with physics and plays the pick sound instead
            // of damaging it.
            if (_isAttached)
            {
                DetachFromImpact();
                AudioManager.Instance.PlaySound(_pickSound, 1f);
            }
            else
            {
                base.Damage(damage);
            }
        }

        public override void Destroy()
        {
            // If there is a Splitting part and it accepts the split, Split destroys this object
            // itself after spawning the pieces. If there is no part, or Split returns false, the
            // base destroy runs.
            if (!(_splitting != null) || !_splitting.Split())
            {
                base.Destroy();
            }
        }

        private void OnDestroy()
        {
            // Drops every remaining subscriber so the destroyed object holds no handler
            // references.
            Detached = null;
        }

        public override string GetDisplayName()
        {
            CheckSpoiled();
            return base.GetDisplayName();
        }

        public override string GetHealth()
        {
            return $"{_servings} SERVINGS";
        }

        public override float GetHealthUnits()
        {
            // Gives the fraction of the original servings, clamped to 0..1. For example, 2 of 4
            // servings gives 0.5.
            return Mathf.Clamp01((float)_servings / OriginalServings);
        }

        public override JObject Save()
        {
            JObject jObject = base.Save();
            jObject.AddField("servings", JSerializer.Serialize(_servings));
            jObject.AddField("isAttached", JSerializer.Serialize(_isAttached));
            jObject.AddField("TimePicked", JSerializer.Serialize(TimePicked));
            jObject.AddField("Spoilable", JSerializer.Serialize(_spoilable));
            jObject.AddField("Spoiled", JSerializer.Serialize(_spoiled));
            if (_cooking != null)
            {
                JObject cookingData = _cooking.Save();
                jObject.AddField("Cooking", cookingData);
            }
            if (_smoking != null)
            {
                JObject smokingData = _smoking.Save();
                jObject.AddField("Smoking", smokingData);
            }
            return jObject;
        }

        public override void Load(JObject data)
        {
            // Attachment is restored first with a fresh anchor at the current pose, so the spoil
            // check below sees the object as attached and skips it. Load expects the isAttached,
            // Spoilable and servings fields to be present.
            bool isAttached = data.GetField("isAttached").GetValue<bool>();
            if (isAttached)
            {
                Attach(new StaticAttachingAnchor(transform.position, transform.rotation));
            }
            JObject spoilable = data.GetField("Spoilable");
            _spoilable = spoilable.GetValue<bool>();
            JObject timePicked = data.GetField("TimePicked");
            if (timePicked)
            {
                TimePicked = JSerializer.Deserialize<DateTime>(timePicked);
                // The spoil check runs against the restored TimePicked before base.Load. Spoiled
                // food older than DAYS_TO_DESTROY is destroyed once deferred loading runs, unless
                // it has been picked up by then.
                CheckSpoiled();
                if (_spoiled && GameTime.GetDaysSince(TimePicked) > DAYS_TO_DESTROY)
                {
                    LevelLoader.CurrentLoader.DeferredLoading.Add(delegate
                    {
                        if (!IsPickedUp)
                        {
                            BravaNia.Destroy(base.gameObject);
                        }
                    });
                }
            }
            base.Load(data);
            int servings = data.GetField("servings").GetValue<int>();
            _servings = servings;
            JObject spoiled = data.GetField("Spoiled");
            // When the Spoiled field exists, a saved true reapplies the prefix through Spoil. When
            // it is absent, the spoil clock restarts now and overwrites any TimePicked restored
            // above.
            if (spoiled != null)
            {
                bool isSpoiled = spoiled.GetValue<bool>();
                if (isSpoiled)
                {
                    Spoil();
                }
            }
            else
            {
                TimePicked = GameTime.Now;
            }
            JObject tree = data.GetField("tree");
            if (tree != null)
            {
                // A tree reference reattaches the fruit to the palm with that reference id. If no
                // palm is found, an error is logged and the fruit stays where it is.
                InteractiveObject_PALM palm = SavingUtilities.FindObjectByReferenceIdOfType<InteractiveObject_PALM>(tree.GetValue<string>());
                if (palm)
                {
                    palm.AttachFruit(this, transform);
                }
                else
                {
                    Debug.LogError("InteractiveObject_FOOD::Load:: Error finding tree.");
                }
            }
            // Items of type FOOD_COCONUT_GREEN are always made usable with exactly one serving,
            // which overrides the saved count.
            if (CraftingType.InteractiveType == InteractiveType.FOOD_COCONUT_GREEN)
            {
                CanUse = true;
                _servings = 1;
            }
            // Cooking and Smoking data are loaded only when the part exists, and whatever the
            // field lookup returns is passed on, including null.
            if (_cooking != null)
            {
                JObject cookingData = data.GetField("Cooking");
                _cooking.Load(cookingData);
            }
            if (_smoking != null)
            {
                JObject smokingData = data.GetField("Smoking");
                _smoking.Load(smokingData);
            }
        }
    }
    /// <summary>
    /// Counts down a set number of game hours of smoke on its food and mirrors the progress into
    /// the _Smoked shader property of every food renderer.
    /// </summary>
    public class Smoking : MonoBehaviour
    {
        [PREFAB_PROCESSOR_GetComponent]
        [SerializeField]
        private InteractiveObject_FOOD _food;

        [SerializeField]
        private float _smokingHours;

        /// <summary>
        /// This is the full duration, captured in Awake. It is both the clamp ceiling and the
        /// divisor for shader progress.
        /// </summary>
        private float _originalSmokingHours;

        private bool _smoked;

        public InteractiveObject_FOOD Food
        {
            get
            {
                return _food;
            }
        }

        public bool Smoked
        {
            get
            {
                return _smoked;
            }
        }

        private void Awake()
        {
            _originalSmokingHours = _smokingHours;
        }

        public void Smoke()
        {
            // Each call advances by the game-time hours of the current step, so calling it every
            // tick smokes the food in game time.
            SmokeManual(GameTime.DeltaTimeHour);
        }

        public void SmokeManual(float hours)
        {
            if (_smoked)
            {
                return;
            }
            // For example, with 6 hours in total, 2 hours of smoke leave 4. Clamping keeps the
            // counter within 0 and the original duration even for negative input.
            _smokingHours -= hours;
            _smokingHours = Mathf.Clamp(_smokingHours, 0f, _originalSmokingHours);
            SetSmokingInShader();
            if (_smokingHours <= 0f)
            {
                // Once smoking completes, the food can no longer start to spoil, but an existing
                // spoiled flag stays. The _smoked guard above makes the prefix and the sound
                // happen only once.
                _smoked = true;
                _food.Spoilable = false;
                Food.DisplayNamePrefixes = "Smoked " + Food.DisplayNamePrefixes;
                AudioManager.Instance.PlaySoundAtPosition(AudioManager.Instance.SOUNDEFFECT_SMOKING_COMPLETED, base.transform.position, 1f);
            }
        }

        private void SetSmokingInShader()
        {
            // The value runs from 0 for raw food to 1 for fully smoked food: 4 of 6 hours left
            // gives 1 - 4/6 ≈ 0.33. Each renderer's block is read first, so other properties
            // already on it are kept.
            float value = (_smoked ? 1f : Mathf.Clamp01(1f - _smokingHours / _originalSmokingHours));
            for (int i = 0; i < _food.renderers.Length; i++)
            {
                _food.renderers[i].GetPropertyBlock(_food.PropertyBlock);
                _food.PropertyBlock.SetFloat("_Smoked", value);
                _food.renderers[i].SetPropertyBlock(_food.PropertyBlock);
            }
        }

        private void OnApplicationFocus(bool focus)
        {
            if (focus)
            {
                // Regaining focus writes the current smoking value to the renderers again.
                SetSmokingInShader();
            }
        }

        public JObject Save()
        {
            JObject jObject = new JObject();
            // Only the remaining hours are saved; Load derives the smoked state from them.
            jObject.AddField("SmokingHours", _smokingHours);
            return jObject;
        }

        public void Load(JObject data)
        {
            _smokingHours = data.GetField("SmokingHours").GetValue<float>();
            // A saved value at or below zero marks the food smoked and adds the prefix. Spoilable
            // is not touched here, because the food's own Load already restored it from the save.
            if (_smokingHours <= 0f)
            {
                Food.DisplayNamePrefixes = "Smoked " + Food.DisplayNamePrefixes;
                _smoked = true;
            }
            SetSmokingInShader();
        }
    }
    /// <summary>
    /// Breaks its object into a ring of prefab pieces around a splitting axis, either on a hard
    /// enough collision or when Split() is called, then destroys the original.
    /// </summary>
    public class Splitting : MonoBehaviour
    {
        [Serializable]
        public sealed class SplittingPrefab
        {
            public int Quantity;

            public InteractiveObject Prefab;
        }

        /// <summary>
        /// Manual ignores collisions, Force refuses Split(), and Any allows both.
        /// </summary>
        private enum SplittingMode
        {
            Manual,
            Force,
            Any
        }

        private enum SplittingType
        {
            Radial,
            Stack
        }

        private enum SplittingAxisSpace
        {
            Local,
            World
        }

        private enum SplittingPrefabForward
        {
            Parent,
            Radius
        }

        [PREFAB_PROCESSOR_GetComponent]
        [SerializeField]
        private Rigidbody _rigidbody;

        [SerializeField]
        private SplittingMode _splittingMode;

        [UnityEngine.Serialization.FormerlySerializedAs("_splittingRadius")]
        [SerializeField]
        private float _splittingDistance = 0.5f;

        [SerializeField]
        private Vector3 _splittingAxis = new Vector3(0f, 1f, 0f);

        [SerializeField]
        private SplittingAxisSpace _splittingAxisSpace = SplittingAxisSpace.Local;

        [SerializeField]
        private SplittingPrefabForward _splittingPrefabForward = SplittingPrefabForward.Parent;

        [SerializeField]
        private float _splittingImpactForce;

        [SerializeField]
        private bool _logAxisFix;

        [SerializeField]
        private AudioClip _splitSound;

        [SerializeField]
        private bool _splittingExplosion = true;

        [SerializeField]
        private SplittingPrefab[] _splittingPrefabs;

        private float _explosionRadius = 0.5f;

        private float _impulse;

        /// <summary>
        /// This is cleared at the start of the first split, so an object splits at most once, even
        /// if Split finds no prefabs.
        /// </summary>
        public bool CanSplit { get; private set; } = true;
            

        private void OnCollisionEnter(Collision collision)
        {
            if (_splittingMode != SplittingMode.Manual && CanSplit)
            {
                _impulse = collision.relativeVelocity.magnitude;
                // The impact speed must exceed _splittingImpactForce. The push uses its square
                // root, so a 16 m/s hit gives an impulse of 4.
                if (!(_impulse <= _splittingImpactForce))
                {
                    Split(Mathf.Sqrt(_impulse));
                }
            }
        }

        public bool Split()
        {
            if (_splittingMode == SplittingMode.Force || !CanSplit)
            {
                return false;
            }
            // Splits triggered from code use a fixed impulse of 3.
            Split(3f);
            return true;
        }

        private void Split(float impulse)
        {
            CanSplit = false;
            // With no prefab array set, the object stays in the scene with no sound played, but it
            // can no longer split.
            if (_splittingPrefabs == null)
            {
                return;
            }
            // The count covers every prefab group, so angles are shared evenly across all pieces.
            // Quantities of 2 and 1 place the pieces at 0, 120 and 240 degrees.
            int pieceCount = _splittingPrefabs.Sum((SplittingPrefab prefab) => prefab.Quantity);
            Quaternion axisRotation = ((_splittingAxisSpace == SplittingAxisSpace.Local) ? base.transform.rotation : Quaternion.identity);
            // Each axis component, clamped to 0..1, is subtracted from 1. For the default axis (0,
            // 1, 0) this gives (1, 0, 1), which is spun about the axis and scaled by
            // _splittingDistance.
            Vector3 radialOffset = new Vector3(1f - Mathf.Clamp01(_splittingAxis.x), 1f - Mathf.Clamp01(_splittingAxis.y), 1f - Mathf.Clamp01(_splittingAxis.z));
            int pieceIndex = 0;
            for (int i = 0; i < _splittingPrefabs.Length; i++)
            {
                for (int j = 0; j < _splittingPrefabs[i].Quantity;j++)
                {
                    float angle = 360f / pieceCount * pieceIndex++;
                    // In Local space the ring is also turned by the object's rotation; in World
                    // space it stays aligned to world axes.
                    Vector3 offset = axisRotation * (Quaternion.AngleAxis(angle, _splittingAxis) * radialOffset * _splittingDistance);
                    Vector3 spawnPosition = base.transform.position + offset;
                    InteractiveObject interactiveObject = UnityEngine.Object.Instantiate(_splittingPrefabs[i].Prefab, spawnPosition, Quaternion.identity);
                    // Parent copies the original's forward, while Radius points each piece back at
                    // the original's centre.
                    interactiveObject.transform.forward = ((_splittingPrefabForward == SplittingPrefabForward.Parent) ? base.transform.forward : (base.transform.position - spawnPosition).normalized);
                    if (_logAxisFix)
                    {
                        // Rotating the forward vector onto the up vector leaves each piece facing
                        // the original's up direction, which overrides the choice above.
                        interactiveObject.transform.forward = Quaternion.FromToRotation(base.transform.forward, base.transform.up) * base.transform.forward;
                    }
                    if (interactiveObject.rigidbody != null)
                    {
                        // Velocity is zeroed before any push, so pieces start from rest.
                        interactiveObject.rigidbody.velocity = Vector3.zero;
                        if (_splittingExplosion)
                        {
                            if (pieceCount > 1)
                            {
                                Vector3 fromCentre = interactiveObject.transform.position - base.transform.position;
                                Vector3 pushDirection = (Vector3.up + fromCentre).normalized;
                                float distance = fromCentre.magnitude;
                                // Only pieces within _explosionRadius of the centre are pushed,
                                // with linear falloff. A piece 0.25 from the centre gets half the
                                // impulse, aimed up and outward.
                                if (distance < _explosionRadius)
                                {
                                    interactiveObject.rigidbody.AddForce(pushDirection * impulse * (1f - distance / _explosionRadius), ForceMode.Impulse);
                                }
                            }
                            else
                            {
                                // A lone piece is pushed straight up with the full impulse.
                                interactiveObject.rigidbody.AddForce(Vector3.up * impulse, ForceMode.Impulse);
                            }
                        }
                    }
                }
            }
            AudioManager.Instance.PlaySound(_splitSound, 1f);
            // The original is destroyed only after all its pieces have been spawned.
            BravaNia.Destroy(base.gameObject);
        }
    }
}
