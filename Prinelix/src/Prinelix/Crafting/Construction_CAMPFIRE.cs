/*
 * A fuel-burning campfire that can be refilled, lit, used to light other things and put out, and
 * that cooks registered foods while it burns. Refilling keeps fuel between zero and twelve hours.
 * While the fire is lit, a per-frame coroutine drains fuel and cooks, and each game-hour change
 * applies a span of burned hours in one step. The interaction prompt and the interaction itself
 * choose their action in the same order, based on what the player holds. Saving stores the fuel,
 * the burning state, the game time and the cookable references, and loading catches up the hours
 * that have passed before it restarts the fire.
 */
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.Crafting
{
    public partial class Construction_CAMPFIRE : Constructing, IInteractable, IBase, IIgnitable, IFlammable, IHaveAttribute
    {
        /// <summary>
        /// Fuel cap in game hours. It is also the denominator for the attribute value and for the
        /// stick height.
        /// </summary>
        private const float MAXIMUM_FUEL_HOURS = 12f;

        [Header("INTERACTING")]
        [SerializeField]
        private bool _canInteract;
        [Header("ATTRIBUTE")]
        [SerializeField]
        private IconType _type;

        private bool _isBurning = false;

        // Visuals
        [SerializeField]
        private Transform[] _sticksTransforms;
        [SerializeField]
        private ParticleSystem[] _particles;
        [SerializeField]
        private GameObject _light;

        // Sound
        [SerializeField]
        private AudioSource _cookingAudio;
        [SerializeField]
        private AudioSource _burningAudio;

        // Cooking
        [SerializeField]
        private float _fuelHours;
        /// <summary>
        /// Fuel burned per game hour. At 0.6, a full 12 hours of fuel lasts 20 game hours.
        /// </summary>
        private float _efficiency = 0.6f;
        /// <summary>
        /// Cooking amount passed to each cookable per call. The manual path multiplies it by the
        /// hours burned.
        /// </summary>
        private float _burningPerHour = 4f;
        private float _emptyFuelStickPosition;
        private string _originalDisplayName;
        private string _emptyDisplayName;
        private List<Cooking> _cookables = new List<Cooking>();

        public UnityEngine.Events.UnityEvent OnIgnited;

        #region IInteractable Properties
        public bool CanInteract
        {
            get { return _canInteract; }
            set { _canInteract = value; }
        }
        #endregion

        /// <summary>
        /// Fallback prompt when no held item matches: extinguish while burning, otherwise nothing.
        /// </summary>
        private string GetInteractionDescription()
        {
            if (_isBurning)
                return "EXTINGUISH";
            return string.Empty;
        }

        #region IInteractable
        /// <summary>
        /// Mirrors InteractWithObject check for check, so the prompt names the action that will
        /// actually run. Refilling is checked first, so a held item that is both burning and
        /// refillable is used as fuel rather than to light the fire.
        /// </summary>
        string IInteractable.GetInteractionDescription(IBase obj)
        {
            var interactiveObject = obj as InteractiveObject;
            if (BravaNia.IsNullOrDestroyed(obj))
            {
                return GetInteractionDescription();
            }

            if (_fuelHours < MAXIMUM_FUEL_HOURS &&
                IsRefillable(interactiveObject))
            {
                return "REFILL";
            }
            if (_isBurning)
            {
                var ignitable = obj as IIgnitable;
                if (!BravaNia.IsNullOrDestroyed(ignitable))
                {
                    return "IGNITE";
                }
            }
            else
            {
                var flammable = obj as IFlammable;
                if (!BravaNia.IsNullOrDestroyed(flammable) &&
                    flammable.IsBurning)
                {
                    return "LIGHT";
                }
            }

            return GetInteractionDescription();
        }
        #endregion

        #region IHaveAttribute
        IconType IHaveAttribute.Type => _type;

        /// <summary>
        /// Fuel as a fraction of the cap, so 6 fuel hours gives 0.5.
        /// </summary>
        float IHaveAttribute.GetValue()
        {
            return _fuelHours / Construction_CAMPFIRE.MAXIMUM_FUEL_HOURS;
        }
        #endregion

        #region IFlammable
        public bool IsBurning
        {
            get { return _isBurning; }
        }
        #endregion

        #region Events
        public event EmptyEventHandler FireStarted;
        public event EmptyEventHandler FireStopped;
        public event FloatEventHandler FireBurned;

        protected virtual void OnFireStarted()
        {
            FireStarted?.Invoke();
            OnIgnited?.Invoke();
        }

        protected virtual void OnFireStopped()
        {
            FireStopped?.Invoke();
        }

        protected virtual void OnFireBurned(float hours)
        {
            FireBurned?.Invoke(hours);
        }
        #endregion

        #region Prinelix Lifecycle
        protected override void Awake()
        {
            base.Awake();
            // Both names are built once from the starting display name, so switching between them
            // later never stacks the prefix.
            _originalDisplayName = DisplayName;
            _emptyDisplayName = "Empty " + DisplayName;
        }

        protected override void Start()
        {
            base.Start();
            // During a level load, Load calls Initialize itself. Skipping it here keeps the hour
            // handler from being subscribed twice.
            if (LevelLoader.IsLoading)
                return;
            Initialize();
        }

        private void Selecting_Selected()
        {
            if (_fuelHours > 0f)
                DisplayName = _originalDisplayName;
            else
            {
                DisplayName = _emptyDisplayName;
            }
        }

        private void Initialize()
        {
            GameTime.Instance.HourChanged += GameTime_HourChanged;
        }

        private void OnDestroy()
        {
            // The GameTime instance may already be gone during teardown, so the handler is removed
            // only if it still exists. The event fields are cleared so no listeners are kept.
            if (GameTime.Instance)
                GameTime.Instance.HourChanged -= GameTime_HourChanged;
            FireStarted = null;
            FireStopped = null;
            FireBurned = null;
        }
        #endregion

        #region Interacting
        /// <summary>
        /// With no held item, the only action is putting out a burning fire. A false result means
        /// nothing happened.
        /// </summary>
        public bool Interact(IPlayer player)
        {
            if (_isBurning)
            {
                Extinguish();
                return true;
            }

            return false;
        }

        public bool InteractWithObject(IPlayer player, IBase obj)
        {
            if (BravaNia.IsNullOrDestroyed(obj))
            {
                return Interact(player);
            }

            var interactiveObject = obj as InteractiveObject;
            // A refill needs fuel below the cap. The held item is consumed even when part of its
            // fuel is clamped away.
            if (_fuelHours < MAXIMUM_FUEL_HOURS &&
                IsRefillable(interactiveObject))
            {
                AddFuel(interactiveObject.Burning.FuelHours);
                player.Holder.ReleaseAndDestroy(interactiveObject);
                return true;
            }
            // A burning fire lights a held ignitable item. An unlit fire is lit by a held
            // flammable item that is already burning.
            if (_isBurning)
            {
                var ignitable = obj as IIgnitable;
                if (!BravaNia.IsNullOrDestroyed(ignitable))
                {
                    ignitable.Ignite();
                    return true;
                }
            }
            else
            {
                var flammable = obj as IFlammable;
                if (!BravaNia.IsNullOrDestroyed(flammable) &&
                    flammable.IsBurning)
                {
                    Ignite();
                    return true;
                }
            }

            return Interact(player);
        }
        #endregion

        #region Public Methods
        public void Ignite()
        {
            // Nothing happens if the fire is already burning or has no fuel, which also keeps a
            // second Burn coroutine from starting through this path.
            if (_isBurning ||
                _fuelHours <= 0f)
                return;

            StartCoroutine(Burn());
        }

        /// <summary>
        /// Runs once per frame until Extinguish clears the burning flag. The light and particles
        /// are turned off in Extinguish, while the audio is stopped here after the loop ends.
        /// </summary>
        private IEnumerator Burn()
        {
            _isBurning = true;
            OnFireStarted();
            _light.SetActive(true);

            for(int i = 0; i < _particles.Length; i++)
                _particles[i].Play();
            _burningAudio.Play();

            while(_isBurning)
            {
                if(_cookables.Count > 0)
                {
                    if(!_cookingAudio.isPlaying)
                    {
                        _cookingAudio.Play();
                    }

                    // Foods the player has picked up are dropped from the list. Stepping the index
                    // back after RemoveAt keeps the next entry from being skipped.
                    for(int i = 0; i < _cookables.Count; i++)
                    {
                        if(_cookables[i].Food.IsPickedUp)
                        {
                            _cookables.RemoveAt(i);
                            i--;
                        }
                    }

                    for(int i = 0; i < _cookables.Count; i++)
                    {
                        _cookables[i].Burn(_burningPerHour);
                    }
                }
                else
                {
                    if(_cookingAudio.isPlaying)
                    {
                        _cookingAudio.Stop();
                    }
                }

                // This frame's drain can call Extinguish, which ends the loop at the next check.
                RemoveFuel();

                yield return null;
            }

            _burningAudio.Stop();
            _cookingAudio.Stop();
        }

        private void AddFuel(float hours)
        {
            _fuelHours += hours;
            // For example, 10 fuel hours plus 4 is clamped to 12, and the extra 2 are lost.
            _fuelHours = Mathf.Clamp(_fuelHours, 0, Construction_CAMPFIRE.MAXIMUM_FUEL_HOURS);
            RepositionSticks();
        }

        private void RemoveFuel()
        {

            // With the infinite campfire setting on, fuel is never drained here and the sticks are
            // not moved.
            if (StrandedMod.Settings.ModSettingsManager.ModSettings.GeneralSettings.InfiniteCampfire)
                return;
        
            // Drain scaled by the game hours that passed this frame. Fuel can end slightly below
            // zero, and RepositionSticks clamps the sticks for that case.
            _fuelHours -= _efficiency * GameTime.DeltaTimeHour;
            if (_fuelHours <= 0)
                Extinguish();
            RepositionSticks();
        }

        // Applies a span of burned hours in one step: fuel as in RemoveFuel, cooking at the
        // per-hour rate, then FireBurned for the spit and smoker.
        private void BurnManual(float hours)
        {
            // Unlike RemoveFuel, this clamps fuel at zero and never extinguishes the fire. The
            // post-loading step checks the fuel itself. For example, 3 hours take 1.8 fuel hours
            // and give each cookable 12.
            if (!StrandedMod.Settings.ModSettingsManager.ModSettings.GeneralSettings.InfiniteCampfire)
                _fuelHours = Mathf.Max(0f, _fuelHours - _efficiency * hours);
            for (int i = 0; i < _cookables.Count; i++)
                _cookables[i].BurnManual(_burningPerHour * hours);
            OnFireBurned(hours);
        }

        public bool AddCookable(Cooking cookable)
        {
            // A duplicate is rejected, and the result is false.
            if (_cookables.DoesntContain(cookable))
            {
                _cookables.Add(cookable);
                return true;
            }

            return false;
        }

        public bool RemoveCookable(Cooking cookable)
        {
            return _cookables.Remove(cookable);
        }

        private void GameTime_HourChanged(float hours)
        {
            // Hour changes burn fuel and cook only while the fire is lit.
            if (!_isBurning)
                return;
            BurnManual(hours);
        }

        private void Extinguish()
        {
            // Only a burning fire is stopped, so FireStopped is raised once per burn. Clearing the
            // flag lets the Burn loop exit and stop the audio.
            if (!_isBurning)
                return;

            _isBurning = false;
            OnFireStopped();
            _light.SetActive(false);

            for (int i = 0; i < _particles.Length; i++)
                _particles[i].Stop();
        }

        private void RepositionSticks()
        {
            foreach(var stick in _sticksTransforms)
            {
                var localPosition = stick.localPosition;
                // Sticks sink linearly with fuel. With an empty position of -0.4 and 6 fuel hours,
                // 12 / 6 = 2 and 0.4 / 2 = 0.2, so y = -0.2. At zero fuel the division gives
                // infinity, the offset becomes zero, and the sticks rest at the empty position.
                localPosition.y = _emptyFuelStickPosition + (Mathf.Abs(_emptyFuelStickPosition) / (Construction_CAMPFIRE.MAXIMUM_FUEL_HOURS / _fuelHours));
                // Keeps the sticks between the empty position and 0. This also covers negative
                // fuel, which would otherwise give a negative offset.
                localPosition.y = Mathf.Clamp(localPosition.y, _emptyFuelStickPosition, 0);
                stick.localPosition = localPosition;
            }
        }
        #endregion

        #region Private Methods
        private bool IsRefillable(InteractiveObject io)
        {
            return
                io != null &&
                io.Burning != null &&
                io.Burning.FuelHours > 0f &&
                !(io is InteractiveObject_FOOD); // Foods are cooked not refilled
        }
        #endregion

        #region Damage
        public override void Damage(float damage)
        {
            // Any invalid connector blocks all damage, and only a notification is shown.
            foreach(var connector in MyConnectors)
            {
                if(!connector.IsValid)
                {
                    Singleton<NotificationSystem>.Instance.KillCurrentNotification();
                    Singleton<NotificationSystem>.Instance.NewNotification("I can't destroy this. Another crafted item depends on it.", 2f);
                    return;
                }
            }

            base.Damage(damage);
        }
        #endregion

        #region Save & Load
        public override JObject Save()
        {
            var data = base.Save();
            data.AddField("FuelHours", JSerializer.Serialize(_fuelHours));
            data.AddField("IsBurning", JSerializer.Serialize(_isBurning));
            // The current game time is saved so that Load can work out how many hours have passed
            // since.
            data.AddField("TimeLeft", JSerializer.Serialize(GameTime.Now));

            if(_cookables.Count > 0)
            {
                var jCookables = new JObject();
                for(int i = 0; i < _cookables.Count; i++)
                {
                    // Each cookable is stored by its food's reference id, keyed by its position in
                    // the list.
                    jCookables.AddField("[" + i + "]Cookable", _cookables[i].Food.ReferenceId);
                }

                data.AddField("Cookables", jCookables);
            }

            return data;
        }

        public override void Load(JObject data)
        {
            base.Load(data);
            var jFuelHours = data.GetField("FuelHours");
            if (jFuelHours)
            {
                _fuelHours = jFuelHours.GetValue<float>();
            }
            var jIsBurning = data.GetField("IsBurning");
            if (jIsBurning)
            {
                _isBurning = jIsBurning.GetValue<bool>();
            }
            // Elapsed time and cookables are restored only for a fire that was burning when it was
            // saved.
            if (_isBurning)
            {
                var jTimeLeft = data.GetField("TimeLeft");
                if (jTimeLeft)
                {
                    var leftAt = JSerializer.Deserialize<DateTime>(jTimeLeft);
                    var elapsed = GameTime.GetHoursSince(leftAt);

                    // Foods are looked up by reference id in a deferred step, and ids with no
                    // matching food are skipped.
                    LevelLoader.CurrentLoader.DeferredLoading.Add(() =>
                    {
                        var jCookables = data.GetField("Cookables");
                        if(jCookables != null && !jCookables.IsNull())
                        {
                            for(int i = 0; i < jCookables.Children.Count; i++)
                            {
                                var reference = jCookables.Children[i].GetValue<string>();
                                var io = SavingUtilities.FindObjectByReferenceIdOfType<InteractiveObject_FOOD>(reference);
                                if(io)
                                {
                                    AddCookable(io.Cooking);
                                }
                            }
                        }
                    });

                    LevelLoader.CurrentLoader.PostLoading.Add(() =>
                    {
                        // Catches up the elapsed hours in one step, then either leaves the fire
                        // out or restarts the coroutine directly. Ignite would return early here
                        // because the loaded burning flag is already true.
                        BurnManual(elapsed);

                        if (_fuelHours <= 0)
                        {
                            Extinguish();
                            RepositionSticks();
                        }
                        else if (_fuelHours > 0)
                            StartCoroutine(Burn());
                    });
                }
            }

            // Runs on every load, including for unlit fires, so hour changes are handled after
            // loading too.
            Initialize();
            RepositionSticks();
        }
        #endregion
    }
}
