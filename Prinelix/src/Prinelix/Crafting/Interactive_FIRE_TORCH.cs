/*
 * A burnable torch whose fuel is counted in game hours. Ignite starts the Burn coroutine, which
 * each frame subtracts fuel, refreshes the burnt texture blend, and puts the flame out when fuel
 * runs out or the torch drops below height zero. While lit, each HourChanged event also subtracts
 * the hours it reports. A lit torch held to an ignitable object lights it, and an unlit one held
 * to a burning flammable object lights itself. Save records fuel, the burning flag and the game
 * time, so Load can charge the hours that have passed since.
 */
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using System.Collections;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class Interactive_FIRE_TORCH : ConstructionObject, IIgnitable, IBase, IFlammable, IAttachable, IHaveAttribute
    {
        [Header("ATTRIBUTE")]
        [SerializeField]
        private IconType _type;

        #region Fuel
        [SerializeField]
        private Light _light;
        [SerializeField]
        private ParticleSystem[] _particles;
        [SerializeField]
        private AudioSource _burningAudio;
        /// <summary>
        /// Remaining fuel in game hours. The serialized value also serves as full fuel when nothing
        /// else has set _originalFuelHours.
        /// </summary>
        [SerializeField]
        private float _fuelHours;

        [Header("ATTACHING")]
        [SerializeField]
        private bool _canAttach;
        [SerializeField]
        private StaticAttachingAnchor _attachingAnchor;

        private bool _isBurning;
        private bool _isAttached;

        /// <summary>
        /// Captured in Start, or in Load if that runs first, as the full-fuel reference for the
        /// fuel percentage and the texture blend.
        /// </summary>
        private float _originalFuelHours;
        #endregion

        #region Health
        public override string GetInteractionDescription(IBase obj)
        {
            if (_isBurning)
            {
                return "EXTINGUISH";
            }
            return string.Empty;
        }

        public override string GetHealth()
        {
            // Fuel near zero reports 0 without dividing. Otherwise the ratio is clamped to 0..1
            // and truncated, so 3 of 12 hours shows 25% FUEL and 0.999 shows 99%.
            float value = Mathf.Approximately(_fuelHours, 0f) ? 0f : Mathf.Clamp01(_fuelHours / _originalFuelHours);
            return string.Format("{0}% FUEL", (int)(value * 100f));
        }

        public override float GetHealthUnits()
        {
            float value = Mathf.Approximately(_fuelHours, 0f) ? 0f : Mathf.Clamp01(_fuelHours / _originalFuelHours);
            return value;
        }

        IconType IHaveAttribute.Type
        {
            get { return _type; }
        }

        float IHaveAttribute.GetValue()
        {
            // Unlike GetHealthUnits, this ratio is neither clamped nor guarded against near-zero
            // fuel.
            return _fuelHours / _originalFuelHours;
        }
        #endregion

        #region Attaching
        public bool CanAttach
        {
            get { return _canAttach; }
            set { _canAttach = value; }
        }

        public IAttachingAnchor AttachingAnchor
        {
            get { return _attachingAnchor; }
        }

        public bool IsBurning
        {
            get { return _isBurning; }
        }

        public bool IsAttached
        {
            get { return _isAttached; }
        }

        public event AttachableEventHandler<IAttachable> Detached;

        protected virtual void OnDetached(IAttachable sender)
        {
            if (Detached != null)
            {
                Detached(sender);
            }
            Detached = null;
        }
        #endregion

        #region Update and Destroy
        protected override void Start()
        {
            base.Start();

            // Load may run before Start and set the reference already; this check keeps Start from
            // overwriting it.
            if (_originalFuelHours <= 0f)
            {
                _originalFuelHours = _fuelHours;
            }

            // During level loading, Initialize runs from Load or OnCustomMapLoaded instead.
            if (LevelLoader.IsLoading)
            {
                return;
            }

            Initialize();
        }

        public override void OnCustomMapLoaded()
        {
            base.OnCustomMapLoaded();
            Initialize();
        }

        private void Initialize()
        {
            UpdateTexture();
            GameTime.Instance.HourChanged += GameTime_HourChanged;
        }

        private void OnDestroy()
        {
            if (GameTime.Instance)
            {
                GameTime.Instance.HourChanged -= GameTime_HourChanged;
            }
            Detached = null;
        }

        private void GameTime_HourChanged(float hours)
        {
            // An unlit torch burns no fuel as hours pass.
            if (!_isBurning)
                return;

            BurnManual(hours);
        }
        #endregion

        #region Storage
        public override bool Store()
        {
            Detach();
            // The torch is put out only when the local player's holder storage already reports it;
            // otherwise Store leaves the flame as it is.
            if (PlayerRegistry.LocalPlayer.Holder.Storage.Has(this))
            {
                Extinguish();
            }
            return base.Store();
        }
        #endregion

        #region Attaching
        public void Attach(IAttachingAnchor anchor)
        {
            if (!_isAttached)
            {
                _isAttached = true;

                DisablePhysics();
            }
        }

        public void Detach()
        {
            if (_isAttached)
            {
                _isAttached = false;
                OnDetached(this);
            }
        }
        #endregion

        #region Interacting
        /// <summary>
        /// Interacting only extinguishes. An unlit torch is not relit this way, yet the call still
        /// reports true.
        /// </summary>
        public override bool Interact(IPlayer player)
        {
            if (_isBurning)
            {
                Extinguish();
            }

            return true;
        }

        public override bool InteractWithObject(IPlayer player, IBase obj)
        {
            if (_isBurning)
            {
                IIgnitable ignitable = obj as IIgnitable;

                if (!ignitable.IsNullOrDestroyed())
                {
                    ignitable.Ignite();
                    return true;
                }
            }
            else
            {
                IFlammable flammable = obj as IFlammable;

                // Lighting from another source needs a live IFlammable that is burning; anything
                // else falls through to return false.
                if (!flammable.IsNullOrDestroyed() && flammable.IsBurning)
                {
                    Ignite();
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region IIgnitable
        public void Ignite()
        {
            // The burning check prevents a second Burn coroutine, and a torch with no fuel cannot
            // be lit.
            if (!_isBurning && _fuelHours > 0f)
            {
                StartCoroutine(Burn());
            }
        }
        #endregion

        #region Burning
        private void BurnManual(float hours)
        {
            _fuelHours -= hours;
            // Clamping at zero means a large elapsed time, such as the hours charged after
            // loading, cannot leave negative fuel.
            _fuelHours = Mathf.Max(0f, _fuelHours);
        }
        private IEnumerator Burn()
        {
            _isBurning = true;
            _light.gameObject.SetActive(true);

            for (int i = 0; i < _particles.Length; i++)
            {
                _particles[i].Play();
            }
            _burningAudio.Play();

            // The loop ends on the frame after Extinguish clears _isBurning, and only then is the
            // burning audio stopped; Extinguish itself does not touch the audio.
            while (_isBurning)
            {
                RemoveFuel();

                if (transform.position.y < 0f)
                {
                    Extinguish();
                }

                yield return null;
            }

            _burningAudio.Stop();
        }

        private void RemoveFuel()
        {
            // Subtracts GameTime.DeltaTimeHour each frame, then checks for empty before updating
            // the texture.
            _fuelHours -= 1 * GameTime.DeltaTimeHour;
            CheckFuel();
            UpdateTexture();
        }

        private void CheckFuel()
        {
            if (_fuelHours <= 0f)
            {
                // Extinguish returns early on an unlit torch, so an empty unlit torch just gets
                // the prefix.
                DisplayNamePrefixes = "Empty ";
                Extinguish();
            }
        }

        private void Extinguish()
        {
            if (!_isBurning)
                return;

            _isBurning = false;
            _light.gameObject.SetActive(false);

            for (int i = 0; i < _particles.Length; i++)
            {
                _particles[i].Stop();
            }
        }

        private void UpdateTexture()
        {
            // The blend runs opposite to fuel: full fuel gives 0, empty gives 1, and 6 of 12 hours
            // gives 0.5.
            float wetness = 1f - PrinelixMath.Normalize(_fuelHours, 0f, _originalFuelHours);
            renderers[0].material.SetFloat("_Blend", wetness);
        }
        #endregion

        #region Save / Load
        public override JObject Save()
        {
            JObject data = base.Save();
            data.AddField("FuelHours", JSerializer.Serialize(_fuelHours));
            data.AddField("IsBurning", JSerializer.Serialize(_isBurning));
            // Although stored under TimeLeft, this is the game time at saving, and Load measures
            // elapsed hours from it.
            data.AddField("TimeLeft", JSerializer.Serialize(GameTime.Now));
            return data;
        }

        public override void Load(JObject data)
        {
            base.Load(data);
            // The reference is captured before the saved fuel overwrites _fuelHours, so it holds
            // the torch's starting fuel rather than what was left.
            if (_originalFuelHours <= 0f)
            {
                _originalFuelHours = _fuelHours;
            }
            _fuelHours = data.GetField("FuelHours").GetValue<float>();
            _isBurning = data.GetField("IsBurning").GetValue<bool>();

            if (_isBurning)
            {
                JObject timeLeftData = data.GetField("TimeLeft");
                System.DateTime timeLeft = JSerializer.Deserialize<System.DateTime>(timeLeftData);
                // Elapsed hours are measured at Load time but charged only after loading finishes,
                // through PostLoading. With 5 hours saved and 2 elapsed, 3 remain and Burn
                // restarts; with 7 elapsed, fuel clamps to 0 and the torch is extinguished and
                // marked empty.
                float elapsed = GameTime.GetHoursSince(timeLeft);

                LevelLoader.CurrentLoader.PostLoading.Add(delegate
                {
                    BurnManual(elapsed);

                    if (_fuelHours > 0f)
                    {
                        StartCoroutine(Burn());
                    }
                    else
                    {
                        CheckFuel();
                    }
                });
            }

            // This immediate check catches a torch saved with no fuel, even while the PostLoading
            // step is still pending.
            CheckFuel();

            Initialize();
        }
        #endregion

        #region IBase
        GameObject IBase.gameObject { get { return base.gameObject; } }
        #endregion
    }
}
