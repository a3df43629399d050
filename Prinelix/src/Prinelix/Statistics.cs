/*
 * Each frame, Update drains the needs by the frame's span in game hours and steps breath and
 * stamina. The HourChanged handler sends a clock jump through the same UseNeeds path, counting it
 * as sleep. Status effects live in two dictionaries that ApplyStatusEffect and RemoveStatusEffect
 * keep in step: _effects records which effects are on, and _effectEnds holds end times for timed
 * ones. Both methods raise the matching events. Nothing drains until SetPlayer has supplied a
 * player. Save and Load turn effect end times into hours left and back.
 */
using System;
using System.Collections.Generic;
using Prinelix.Events;
using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix
{
    /// <summary>
    /// The player's condition. Health, calories, fluids and sleep run from 0 to MAX_STAT (the watch
    /// shows them in sevenths); calories, fluids and sleep wear down over game time, and a jump of the
    /// clock counts as sleep. Ailments and empty needs take health, full enough needs give it back,
    /// and the player dies at 0 health. Oxygen is spent under water and drowning follows when it runs
    /// out; stamina is spent sprinting.
    /// </summary>
    public class Statistics : MonoBehaviour, INeedPlayerComponent, ISaveable
    {
        /// <summary>
        /// This is the shared ceiling for health, calories, fluids and sleep; the Percent
        /// properties divide by it, so 350 reads as 0.5.
        /// </summary>
        public const float MAX_STAT = 700f;
        /// <summary>
        /// Oxygen has its own ceiling: at 2.5 a second a full tank lasts 40 seconds under water, or
        /// 80 with BOOST_BREATH.
        /// </summary>
        private const float MAX_OXYGEN = 100f;

        // Per game hour.
        private const float CALORIES_USE = 10f;
        /// <summary>
        /// From full, fluids reach 0 after about 46.7 game hours (700 / 15), or half that with
        /// diarrhoea or sunstroke.
        /// </summary>
        private const float FLUIDS_USE = 15f;
        private const float SLEEP_USE = 15f;
        /// <summary>
        /// Sleeping gains 90 an hour, so an empty sleep stat refills in about 7.8 game hours (700 /
        /// 90).
        /// </summary>
        private const float SLEEP_RESTORE = 90f;
        /// <summary>
        /// Healing per game hour, given only on a span with no ailment damage and with calories and
        /// fluids both above half.
        /// </summary>
        private const float HEALTH_RESTORE = 20f;

        // Per second.
        private const float OXYGEN_USE = 2.5f;
        /// <summary>
        /// Refill runs ten times faster than use, so an empty tank is full after 4 seconds at the
        /// surface.
        /// </summary>
        private const float OXYGEN_RESTORE = 25f;
        /// <summary>
        /// Applied per second once oxygen is at 0; drowning takes a player from full health to 0 in
        /// 20 seconds (700 / 35).
        /// </summary>
        private const float DROWNING_DAMAGE = 35f;
        /// <summary>
        /// Stamina runs from 0 to 1: a full bar lasts 15 seconds of sprinting and refills from
        /// empty in 10.
        /// </summary>
        private const float STAMINA_USE = 1f / 15f;
        private const float STAMINA_RESTORE = 1f / 10f;

        /// <summary>
        /// Taken from both calories and fluids when a meal is vomited, floored at 0.
        /// </summary>
        private const float VOMIT_LOSS = 50f;

        // Health lost per game hour to each ailment.
        private static readonly Dictionary<StatusEffect, float> DAMAGES = new Dictionary<StatusEffect, float>
        {
            { StatusEffect.POISON, 40f }, { StatusEffect.BLEEDING, 60f }, { StatusEffect.ILLNESS, 10f },
            { StatusEffect.STARVATION, 30f }, { StatusEffect.DEHYDRATION, 50f },
        };

        // Game hours an effect lasts; the others last until treated or, for needs, met.
        private static readonly Dictionary<StatusEffect, float> DURATIONS = new Dictionary<StatusEffect, float>
        {
            { StatusEffect.BOOST_BREATH, 2f }, { StatusEffect.SHARK_REPELLENT, 3f }, { StatusEffect.SUNBLOCK, 6f },
            { StatusEffect.POISON, 8f }, { StatusEffect.ILLNESS, 24f }, { StatusEffect.DIARRHOEA, 6f }, { StatusEffect.SUNSTROKE, 8f },
        };

        /// <summary>
        /// A new player starts with every stat full; Load replaces only the values its data
        /// carries.
        /// </summary>
        private float _health = MAX_STAT;
        private float _calories = MAX_STAT;
        private float _fluids = MAX_STAT;
        private float _oxygen = MAX_OXYGEN;
        // Internal: the mod freezes it directly.
        internal float _sleep = MAX_STAT;
        private float _stamina = 1f;
        /// <summary>
        /// Holds the sprint lockout between frames; see UpdateStamina.
        /// </summary>
        private bool _canSprint = true;

        /// <summary>
        /// ApplyStatusEffect adds an entry here for every effect it turns on, and an end time in
        /// _effectEnds only for effects listed in DURATIONS.
        /// </summary>
        private readonly Dictionary<StatusEffect, PlayerEffect> _effects = new Dictionary<StatusEffect, PlayerEffect>();
        /// <summary>
        /// End times in game time; RemoveStatusEffect clears this entry together with the one in
        /// _effects.
        /// </summary>
        private readonly Dictionary<StatusEffect, DateTime> _effectEnds = new Dictionary<StatusEffect, DateTime>();
        /// <summary>
        /// Sunburn is kept apart from _effects, and GetPlayerEffect checks it first.
        /// </summary>
        private readonly Sunburn _sunburn = new Sunburn();

        private IPlayer _player;
        /// <summary>
        /// Holds last frame's state, so UpdateBreath can detect the moment of diving and of
        /// resurfacing.
        /// </summary>
        private bool _underwater;
        /// <summary>
        /// Seconds spent in the current dive, handed to Resurfaced.
        /// </summary>
        private float _underwaterTime;
        /// <summary>
        /// Set by Die; it stops Update, the hour handler and any further damage.
        /// </summary>
        private bool _dead;

        IPlayer INeedPlayerComponent.Player => _player;

        public bool Invincible { get; set; }

        public float HealthPercent => _health / MAX_STAT;
        public float CaloriesPercent => _calories / MAX_STAT;
        public float FluidsPercent => _fluids / MAX_STAT;
        public float SleepPercent => _sleep / MAX_STAT;
        public float Oxygen => _oxygen;
        public float MaxOxygen => MAX_OXYGEN;

        /// <summary>
        /// Eating is allowed when either need has room, though Eat still caps both at MAX_STAT.
        /// </summary>
        public bool CanEat => _calories < MAX_STAT || _fluids < MAX_STAT;

        public event Action Ate;
        public event Action Drank;
        public event Action Dived;
        public event Action<float> Resurfaced;
        /// <summary>
        /// Carries oxygen as a fraction of MAX_OXYGEN and is raised every frame.
        /// </summary>
        public event Action<float> OxygenUpdated;
        public event Action<float> StaminaUpdated;
        public event Action<PlayerEffect> PlayerEffectApplied;
        public event Action<PlayerEffect> PlayerEffectRemoved;

        public void SetPlayer(IPlayer player)
        {
            _player = player;
        }

        private void Start()
        {
            GameTime.Instance.HourChanged += GameTime_HourChanged;
        }

        private void OnDestroy()
        {
            // The instance may already be gone when this object is destroyed, so the handler is
            // removed only if GameTime still exists.
            if (GameTime.Instance != null)
            {
                GameTime.Instance.HourChanged -= GameTime_HourChanged;
            }
        }

        private void Update()
        {
            // No needs drain before SetPlayer, after death, or while a level loads.
            if (_player == null || _dead || LevelLoader.IsLoading)
            {
                return;
            }
            // UseNeeds takes a span in game hours; here it is this frame's share, with the player
            // awake.
            UseNeeds(GameTime.DeltaTimeHour, false, InSun());
            UpdateBreath();
            UpdateStamina();
        }

        // A jump of the clock (a night's sleep) restores sleep and uses the other needs; in a
        // shelter the sun doesn't reach the sleeper.
        private void GameTime_HourChanged(float hours)
        {
            if (_player == null || _dead)
            {
                return;
            }
            // The shelter flag is read and then cleared, so it shields only this one jump.
            bool sheltered = _sunburn.Shelter;
            _sunburn.Shelter = false;
            UseNeeds(hours, true, InSun() && !sheltered);
        }

        private bool InSun()
        {
            // Water and sunblock both keep the player out of the sun even in daytime.
            return Atmosphere.Instance.DayTime && !_player.Movement.inWater && !HasStatusEffect(StatusEffect.SUNBLOCK);
        }

        private void UseNeeds(float hours, bool asleep, bool inSun)
        {
            // Illness doubles calorie use from 10 to 20 an hour, so a full store lasts 35 game
            // hours instead of 70.
            _calories = Mathf.Clamp(_calories - CALORIES_USE * hours * (HasStatusEffect(StatusEffect.ILLNESS) ? 2f : 1f), 0f, MAX_STAT);
            _fluids = Mathf.Clamp(_fluids - FLUIDS_USE * hours * (HasStatusEffect(StatusEffect.DIARRHOEA) || HasStatusEffect(StatusEffect.SUNSTROKE) ? 2f : 1f), 0f, MAX_STAT);
            // Sleep rises by 90 an hour while asleep and falls by 15 while awake; for example, an
            // 8-hour jump from 100 gives 100 + 720, clamped to 700.
            _sleep = Mathf.Clamp(_sleep + (asleep ? SLEEP_RESTORE : -SLEEP_USE) * hours, 0f, MAX_STAT);
            // The need ailments follow the stats on every call: a store at 0 turns its effect on,
            // and any amount above 0 turns it off.
            SetStatusEffect(StatusEffect.STARVATION, _calories <= 0f);
            SetStatusEffect(StatusEffect.DEHYDRATION, _fluids <= 0f);
            SetStatusEffect(StatusEffect.TIRED, _sleep <= 0f);
            // When Expose returns true, SUNSTROKE is applied; ApplyStatusEffect ignores it if it
            // is already on.
            if (_sunburn.Expose(hours, inSun))
            {
                ApplyStatusEffect(StatusEffect.SUNSTROKE);
            }

            // A timed ailment hurts until it ends, also when the clock jumps past its end.
            string cause = null;
            float damage = 0f;
            foreach (KeyValuePair<StatusEffect, float> ailment in DAMAGES)
            {
                if (HasStatusEffect(ailment.Key))
                {
                    // For a timed ailment, damage counts only the hours before its end. Over an
                    // 8-hour span, an end 3 hours ago gives 8 − 3 = 5 hours. An end 2 hours ahead
                    // gives 8 + 2 = 10, clamped to 8. Untimed ailments hurt for the whole span.
                    damage += ailment.Value * (_effectEnds.TryGetValue(ailment.Key, out DateTime end) ? Mathf.Clamp(hours - GameTime.GetHoursSince(end), 0f, hours) : hours);
                    // With several ailments the damage adds up, and the cause reported is the last
                    // ailment enumerated.
                    cause = ailment.Key.ToString();
                }
            }

            // Ended effects are collected first and removed after the loop, because
            // RemoveStatusEffect changes _effectEnds, which the loop is enumerating.
            var expired = new List<StatusEffect>();
            foreach (KeyValuePair<StatusEffect, DateTime> end in _effectEnds)
            {
                if (GameTime.Now >= end.Value)
                {
                    expired.Add(end.Key);
                }
            }
            expired.ForEach(effect => RemoveStatusEffect(effect));

            // Healing happens only on a span with no ailment damage, while calories and fluids are
            // both above 350.
            if (cause != null)
            {
                ApplyDamage(damage, cause);
            }
            else if (CaloriesPercent > 0.5f && FluidsPercent > 0.5f)
            {
                AddHealth(HEALTH_RESTORE * hours);
            }
        }

        private void UpdateBreath()
        {
            bool underwater = _player.Movement.IsUnderwater;
            if (underwater != _underwater)
            {
                _underwater = underwater;
                if (underwater)
                {
                    _underwaterTime = 0f;
                    Dived?.Invoke();
                }
                else
                {
                    Resurfaced?.Invoke(_underwaterTime);
                }
            }
            if (underwater)
            {
                _underwaterTime += Time.deltaTime;
                // BOOST_BREATH halves the use, from 2.5 to 1.25 a second.
                _oxygen -= OXYGEN_USE * Time.deltaTime * (HasStatusEffect(StatusEffect.BOOST_BREATH) ? 0.5f : 1f);
                if (_oxygen <= 0f)
                {
                    ApplyDamage(DROWNING_DAMAGE * Time.deltaTime, "Drowning");
                }
            }
            else
            {
                _oxygen += OXYGEN_RESTORE * Time.deltaTime;
            }
            // The clamp keeps oxygen within 0 to MAX_OXYGEN after both the drain and the refill.
            _oxygen = Mathf.Clamp(_oxygen, 0f, MAX_OXYGEN);
            OxygenUpdated?.Invoke(_oxygen / MAX_OXYGEN);
        }

        // Once spent, sprinting waits until a third of the stamina is back; broken bones stop it.
        private void UpdateStamina()
        {
            _stamina = Mathf.Clamp01(_stamina + (_player.Movement.sprinting ? -STAMINA_USE : STAMINA_RESTORE) * Time.deltaTime);
            // While sprinting is allowed it stays allowed until stamina reaches 0. Once lost, it
            // returns only above 0.33, which is 3.3 seconds of rest at 0.1 a second.
            _canSprint = _stamina > (_canSprint ? 0f : 0.33f);
            // Broken bones block sprinting without touching _canSprint, so the lockout state
            // carries on underneath them.
            _player.Movement.CanSprint = _canSprint && !HasStatusEffect(StatusEffect.BROKEN_BONES);
            StaminaUpdated?.Invoke(_stamina);
        }

        public void AddHealth(float amount)
        {
            _health = Mathf.Clamp(_health + amount, 0f, MAX_STAT);
        }

        public void AddOxygen(float amount)
        {
            _oxygen = Mathf.Clamp(_oxygen + amount, 0f, MAX_OXYGEN);
        }

        public void ApplyDamage(float damage, string cause)
        {
            // The player's own position serves as the source of the damage.
            ApplyDamage(damage, transform.position, cause);
        }

        // Nothing hurts an invincible player or one flying in developer mode.
        public void ApplyDamage(float damage, Vector3 source, string cause)
        {
            if (_dead || Invincible || (_player != null && _player.DeveloperMode.InFlyMode))
            {
                return;
            }
            _health = Mathf.Clamp(_health - damage, 0f, MAX_STAT);
            // Death follows the call that brings health to 0, and _dead then keeps Die from
            // running again.
            if (_health <= 0f)
            {
                Die(cause);
            }
        }

        private void Die(string cause)
        {
            _dead = true;
            // IsBusy is a counter, so death adds one hold on movement rather than replacing holds
            // others have.
            _player.Movement.IsBusy++;
            _player.Input.SetAndCacheMapsEnabled(false);
            // The cause passed in, such as an ailment name or "Drowning", becomes the single entry
            // of the game-over event.
            EventManager.RaiseEvent(new GameOverEvent(new List<string> { cause }));
        }

        // A vomited meal gives nothing and costs some calories and fluids.
        public void Eat(InteractiveType type, int calories, int hydration, float vomitChance, bool diarrhoea)
        {
            // vomitChance is a percentage: 25 gives a 1 in 4 chance of throwing up.
            if (UnityEngine.Random.Range(0f, 100f) < vomitChance)
            {
                _calories = Mathf.Max(0f, _calories - VOMIT_LOSS);
                _fluids = Mathf.Max(0f, _fluids - VOMIT_LOSS);
                EventManager.RaiseEvent(new NewNotificationEvent("You threw up.", 2));
            }
            else
            {
                _calories = Mathf.Min(MAX_STAT, _calories + calories);
                _fluids = Mathf.Min(MAX_STAT, _fluids + hydration);
            }
            // Diarrhoea follows whether or not the meal was kept down.
            if (diarrhoea)
            {
                ApplyStatusEffect(StatusEffect.DIARRHOEA);
            }
            // The meal is named by its larger value: 5 calories and 20 hydration raise Drank,
            // while a tie raises Ate.
            if (hydration > calories)
            {
                Drank?.Invoke();
            }
            else
            {
                Ate?.Invoke();
            }
        }

        public bool HasStatusEffect(StatusEffect effect)
        {
            return _effects.ContainsKey(effect);
        }

        // False when the effect is already on.
        public bool ApplyStatusEffect(StatusEffect effect)
        {
            if (_effects.ContainsKey(effect))
            {
                return false;
            }
            var playerEffect = new PlayerEffect(effect.ToString());
            _effects[effect] = playerEffect;
            // The end is counted from the current game time; for example, POISON applied now ends
            // 8 game hours later.
            if (DURATIONS.TryGetValue(effect, out float hours))
            {
                _effectEnds[effect] = GameTime.Now.AddHours(hours);
            }
            PlayerEffectApplied?.Invoke(playerEffect);
            return true;
        }

        // False when the effect wasn't on.
        public bool RemoveStatusEffect(StatusEffect effect)
        {
            if (!_effects.TryGetValue(effect, out PlayerEffect playerEffect))
            {
                return false;
            }
            _effects.Remove(effect);
            _effectEnds.Remove(effect);
            PlayerEffectRemoved?.Invoke(playerEffect);
            return true;
        }

        /// <summary>
        /// Apply and Remove both ignore a state that is already set, so calling this on every span
        /// raises events only when the state changes.
        /// </summary>
        private void SetStatusEffect(StatusEffect effect, bool on)
        {
            if (on)
            {
                ApplyStatusEffect(effect);
            }
            else
            {
                RemoveStatusEffect(effect);
            }
        }

        public T GetPlayerEffect<T>() where T : PlayerEffect
        {
            // Sunburn is always present and is returned for any T it matches, before the applied
            // effects are searched.
            if (_sunburn is T sunburn)
            {
                return sunburn;
            }
            foreach (PlayerEffect effect in _effects.Values)
            {
                if (effect is T found)
                {
                    return found;
                }
            }
            return null;
        }

        // Effects are saved with the game hours they have left (-1 for no end).
        public JObject Save()
        {
            var data = new JObject();
            data.AddField("Health", _health);
            data.AddField("Calories", _calories);
            data.AddField("Fluids", _fluids);
            data.AddField("Sleep", _sleep);
            data.AddField("Oxygen", _oxygen);
            data.AddField("SunExposure", _sunburn.Exposure);
            var effects = new JObject();
            foreach (StatusEffect effect in _effects.Keys)
            {
                // Hours left is the hours since the end, negated: an end 3 hours ahead saves 3,
                // and an effect with no end saves -1.
                effects.AddField(effect.ToString(), _effectEnds.TryGetValue(effect, out DateTime end) ? GameTime.GetHoursSince(end) * -1f : -1f);
            }
            data.AddField("Effects", effects);
            return data;
        }

        public void Load(JObject data)
        {
            // Each value keeps its current one when its field is absent or null.
            _health = Read(data, "Health", _health);
            _calories = Read(data, "Calories", _calories);
            _fluids = Read(data, "Fluids", _fluids);
            _sleep = Read(data, "Sleep", _sleep);
            _oxygen = Read(data, "Oxygen", _oxygen);
            _sunburn.Exposure = Read(data, "SunExposure", _sunburn.Exposure);
            JObject effects = data.GetField("Effects");
            // Every enum value is looked up by name; a name missing from the data reads as NaN and
            // is skipped.
            foreach (StatusEffect effect in Enum.GetValues(typeof(StatusEffect)))
            {
                float hours = Read(effects, effect.ToString(), float.NaN);
                // If the effect was already on, ApplyStatusEffect returns false and its end is
                // left as it was. A saved -1 keeps whatever end ApplyStatusEffect set; otherwise
                // the end becomes now plus the hours left.
                if (!float.IsNaN(hours) && ApplyStatusEffect(effect) && hours >= 0f)
                {
                    _effectEnds[effect] = GameTime.Now.AddHours(hours);
                }
            }
        }

        private static float Read(JObject data, string name, float value)
        {
            // data may be null, for example when the save has no Effects object, and then every
            // read gives the fallback.
            JObject field = data?.GetField(name);
            return field != null && !field.IsNull() ? field.GetValue<float>() : value;
        }
    }
}
