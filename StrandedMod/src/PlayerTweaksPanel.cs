/*
 * Lets the player edit their vital statistics and conditions from a UI panel, and keeps some of
 * those choices in mod settings. When a positive-effect toggle or the underwater slider changes,
 * it writes the new value to a static PlayerTweaks member and also to
 * ModSettingsManager.ModSettings.PlayerTweaks. Their start values come from those same settings.
 * The condition toggles can only remove a condition from the local player's Statistics; switching
 * one on changes nothing. OnEnable copies the player's current conditions onto those toggles, and
 * this can never remove anything, because a toggle is set off only when its condition is already
 * absent.
 */
using UnityEngine;
using UnityEngine.UI;
using Prinelix;
using Newtonsoft.Json.Linq;
using Prinelix.UI;
using UnityEngine.EventSystems;
using Prinelix.Events;
using StrandedMod.Settings;

namespace StrandedMod
{
    /// <summary>
    /// Binds the player-tweak UI to the local player's statistics and to saved mod settings. Awake,
    /// while the window is still open at setup, wires the stat sliders, underwater visibility and
    /// kept-on effects, so a game restores them without the window. The rest is wired once, on the
    /// first Update that finds a world, a local player and statistics.
    /// </summary>
    public class PlayerTweaksPanel : MonoBehaviour
    {
        #region Variables
        /// <summary>
        /// Set once the deferred wiring in Update has finished. From then on, Update returns at once
        /// and OnEnable shows the player's conditions on the toggles.
        /// </summary>
        bool initialized;
        /// <summary>
        /// Section containers found under this object in InitializePhaseOne; every row and toggle
        /// below is searched for inside one of these three.
        /// </summary>
        RectTransform playerStats;
        RectTransform speedStats;
        RectTransform statusEffects;

        /// <summary>
        /// Stat rows under playerStats; each of the first five is passed to InitializePlayer, which
        /// works on the first Slider beneath it. underwaterVisibility's Slider is handled
        /// separately by InitializeUnderwater.
        /// </summary>
        RectTransform playerHealth;
        RectTransform playerCalorie;
        RectTransform playerFluid;
        RectTransform playerBreath;
        RectTransform playerSleep;
        RectTransform underwaterVisibility;

        /// <summary>
        /// Positive-effect toggles, also searched under playerStats, restored from settings in
        /// InitializePositiveStatusEffect.
        /// </summary>
        RectTransform sunblock;
        RectTransform sharkRepellent;
        RectTransform breathBoost;

        /// <summary>
        /// Condition toggles under statusEffects. They are assigned only in the deferred wiring, so
        /// they stay null until Update has found a player, which is why OnEnable checks each one
        /// before use.
        /// </summary>
        RectTransform poison;
        RectTransform illness;
        RectTransform diarrhea;

        RectTransform sunstroke;
        RectTransform brokenBones;
        RectTransform bleeding;

        RectTransform dehydration;
        RectTransform starvation;
        RectTransform tired;

        /// <summary>
        /// Each Has* property asks the local player's Statistics about one condition and
        /// dereferences LocalPlayer and Statistics directly, so a caller must already know that
        /// both are non-null, as OnEnable's early returns ensure.
        /// </summary>
        static bool HasPoison
        {
            get
            {
                return PlayerRegistry.LocalPlayer.Statistics.HasStatusEffect(StatusEffect.POISON);
            }
        }

        static bool HasIllness
        {
            get
            {
                return PlayerRegistry.LocalPlayer.Statistics.HasStatusEffect(StatusEffect.ILLNESS);
            }
        }

        static bool HasDiarrhea
        {
            get
            {
                return PlayerRegistry.LocalPlayer.Statistics.HasStatusEffect(StatusEffect.DIARRHOEA);
            }
        }

        static bool HasSunstroke
        {
            get
            {
                return PlayerRegistry.LocalPlayer.Statistics.HasStatusEffect(StatusEffect.SUNSTROKE);
            }
        }

        static bool HasBrokenBones
        {
            get
            {
                return PlayerRegistry.LocalPlayer.Statistics.HasStatusEffect(StatusEffect.BROKEN_BONES);
            }
        }

        static bool HasBleeding
        {
            get
            {
                return PlayerRegistry.LocalPlayer.Statistics.HasStatusEffect(StatusEffect.BLEEDING);
            }
        }

        static bool HasDehydration
        {
            get
            {
                return PlayerRegistry.LocalPlayer.Statistics.HasStatusEffect(StatusEffect.DEHYDRATION);
            }
        }

        static bool HasStarvation
        {
            get
            {
                return PlayerRegistry.LocalPlayer.Statistics.HasStatusEffect(StatusEffect.STARVATION);
            }
        }

        static bool HasTiredness
        {
            get
            {
                return PlayerRegistry.LocalPlayer.Statistics.HasStatusEffect(StatusEffect.TIRED);
            }
        }
        #endregion
        #region Methods

        void Awake()
        {
            // Runs the setup that needs only the panel hierarchy and saved settings, not a player.
            InitializePhaseOne();
        }

        void InitializePhaseOne()
        {
            // The containers must be found first, because InitializePlayerStats and every call
            // after it search inside them.
            playerStats = this.transform.SearchTransform<RectTransform>("PlayerStats");
            speedStats = this.transform.SearchTransform<RectTransform>("SpeedStats");
            statusEffects = this.transform.SearchTransform<RectTransform>("StatusEffects");
            // Fills the row fields that the following calls read, so it has to come before them.
            InitializePlayerStats();
            InitializePlayer(playerHealth, "_health", "Player Health");
            InitializePlayer(playerCalorie, "_calories", "Player Calorie");
            InitializePlayer(playerFluid, "_fluids", "Player Fluid");
            // Breath is the only row set up with multiplier false; the other four rows keep the
            // default true.
            InitializePlayer(playerBreath, "_oxygen", "Player Breath", false);
            InitializePlayer(playerSleep, "_sleep", "Player Sleep");
            // Underwater and the positive effects are restored here, not in the deferred wiring,
            // so their saved values reach PlayerTweaks without waiting for a player.
            InitializeUnderwater();
            InitializePositiveStatusEffect();
        }

        void OnEnable()
        {
            // Same readiness checks as Update; the Has* getters used below would throw on a
            // missing player or Statistics.
            if (Game.State == GameState.None) return;

            if (PlayerRegistry.LocalPlayer == null) return;

            if (PlayerRegistry.LocalPlayer.Statistics == null) return;

            // Before the deferred wiring has run, the condition toggles are not found and have no
            // listeners, so there is nothing to sync.
            if (!initialized) return;

            if (poison != null)
            {
                // Setting isOn raises onValueChanged when the value differs. The listener removes
                // a condition only when the toggle goes off while that condition is present, and
                // here off is set only when it is absent, so syncing never changes the player.
                poison.GetComponent<Toggle>().isOn = HasPoison;
            }

            if (illness != null)
            {
                illness.GetComponent<Toggle>().isOn = HasIllness;
            }

            if (diarrhea != null)
            {
                diarrhea.GetComponent<Toggle>().isOn = HasDiarrhea;
            }

            if (sunstroke != null)
            {
                sunstroke.GetComponent<Toggle>().isOn = HasSunstroke;
            }

            if (brokenBones != null)
            {
                brokenBones.GetComponent<Toggle>().isOn = HasBrokenBones;
            }

            if (bleeding != null)
            {
                bleeding.GetComponent<Toggle>().isOn = HasBleeding;
            }

            if (dehydration != null)
            {
                dehydration.GetComponent<Toggle>().isOn = HasDehydration;
            }

            if (starvation != null)
            {
                starvation.GetComponent<Toggle>().isOn = HasStarvation;
            }

            if (tired != null)
            {
                tired.GetComponent<Toggle>().isOn = HasTiredness;
            }
        }

        void InitializeStatusEffects()
        {
            poison = statusEffects.SearchTransform<RectTransform>("Poison");
            illness = statusEffects.SearchTransform<RectTransform>("Illness");
            diarrhea = statusEffects.SearchTransform<RectTransform>("Diarrhea");
            sunstroke = statusEffects.SearchTransform<RectTransform>("Sunstroke");
            brokenBones = statusEffects.SearchTransform<RectTransform>("BrokenBones");
            bleeding = statusEffects.SearchTransform<RectTransform>("Bleeding");
            dehydration = statusEffects.SearchTransform<RectTransform>("Dehydration");
            starvation = statusEffects.SearchTransform<RectTransform>("Starvation");
            tired = statusEffects.SearchTransform<RectTransform>("Tired");

            // Each condition toggle removes its condition only when switched off while the player
            // still has it. Switching on, or switching off when the condition is already gone,
            // does nothing, so no condition is ever added from this panel.
            poison.GetComponent<Toggle>().onValueChanged.AddListener
            (
                (value) =>
                {
                    if (!value && HasPoison)
                    {
                        PlayerRegistry.LocalPlayer.Statistics.RemoveStatusEffect(StatusEffect.POISON);
                    }
                }
            );

            illness.GetComponent<Toggle>().onValueChanged.AddListener
            (
                (value) =>
                {
                    if (!value && HasIllness)
                    {
                        PlayerRegistry.LocalPlayer.Statistics.RemoveStatusEffect(StatusEffect.ILLNESS);
                    }
                }
            );

            diarrhea.GetComponent<Toggle>().onValueChanged.AddListener
            (
                (value) =>
                {
                    if (!value && HasDiarrhea)
                    {
                        PlayerRegistry.LocalPlayer.Statistics.RemoveStatusEffect(StatusEffect.DIARRHOEA);
                    }
                }
            );

            sunstroke.GetComponent<Toggle>().onValueChanged.AddListener
            (
                (value) =>
                {
                    if (!value && HasSunstroke)
                    {
                        PlayerRegistry.LocalPlayer.Statistics.RemoveStatusEffect(StatusEffect.SUNSTROKE);

                        // Besides removing the sunstroke condition, this resets the Sunburn
                        // effect's exposure when the player has that effect; a null result skips
                        // the reset.
                        var sun = PlayerRegistry.LocalPlayer.Statistics.GetPlayerEffect<Sunburn>();

                        if (sun != null)
                        {
                            sun.ResetExposure();
                        }
                    }
                }
            );

            brokenBones.GetComponent<Toggle>().onValueChanged.AddListener
            (
                (value) =>
                {
                    if (!value && HasBrokenBones)
                    {
                        PlayerRegistry.LocalPlayer.Statistics.RemoveStatusEffect(StatusEffect.BROKEN_BONES);
                    }
                }
            );

            bleeding.GetComponent<Toggle>().onValueChanged.AddListener
            (
                (value) =>
                {
                    if (!value && HasBleeding)
                    {
                        PlayerRegistry.LocalPlayer.Statistics.RemoveStatusEffect(StatusEffect.BLEEDING);
                    }
                }
            );

            dehydration.GetComponent<Toggle>().onValueChanged.AddListener
            (
                (value) =>
                {
                    if (!value && HasDehydration)
                    {
                        PlayerRegistry.LocalPlayer.Statistics.RemoveStatusEffect(StatusEffect.DEHYDRATION);
                    }
                }
            );

            starvation.GetComponent<Toggle>().onValueChanged.AddListener
            (
                (value) =>
                {
                    if (!value && HasStarvation)
                    {
                        PlayerRegistry.LocalPlayer.Statistics.RemoveStatusEffect(StatusEffect.STARVATION);
                    }
                }
            );

            tired.GetComponent<Toggle>().onValueChanged.AddListener
            (
                (value) =>
                {
                    if (!value && HasTiredness)
                    {
                        PlayerRegistry.LocalPlayer.Statistics.RemoveStatusEffect(StatusEffect.TIRED);
                    }
                }
            );

        }

        void InitializePlayerStats()
        {
            playerHealth = this.playerStats.SearchTransform<RectTransform>("PlayerHealth");
            playerCalorie = this.playerStats.SearchTransform<RectTransform>("PlayerCalorie");
            playerFluid = this.playerStats.SearchTransform<RectTransform>("PlayerFluid");
            playerBreath = this.playerStats.SearchTransform<RectTransform>("PlayerBreath");
            playerSleep = this.playerStats.SearchTransform<RectTransform>("PlayerSleep");
            underwaterVisibility = this.playerStats.SearchTransform<RectTransform>("UnderwaterVisibility");

            sunblock = this.playerStats.SearchTransform<RectTransform>("Sunblock");
            sharkRepellent = this.playerStats.SearchTransform<RectTransform>("SharkRepellent");
            breathBoost = this.playerStats.SearchTransform<RectTransform>("BreathBoost");
        }

        void Update()
        {
            if (Game.State == GameState.None) return;

            if (PlayerRegistry.LocalPlayer == null) return;

            if (PlayerRegistry.LocalPlayer.Statistics == null) return;

            // The wiring runs only once; every later frame returns here.
            if (initialized) return;

            // initialized is set last, so OnEnable does not sync toggles until both calls have
            // completed.
            InitializeStatusEffects();
            InitializeSpeedStats();

            initialized = true;
        }

        void InitializeSpeedStats()
        {
            // GetOrAddComponent reuses a PlayerSpeedStats already on speedStats instead of adding
            // a second one.
            speedStats.GetOrAddComponent<PlayerSpeedStats>();
        }

        /// <summary>
        /// isOn and the PlayerTweaks flag that applies the effect are restored from settings before
        /// any listener is attached, so restoring does not write back to settings or remove effects.
        /// </summary>
        void InitializePositiveStatusEffect()
        {
            // In each chained assignment the saved setting is stored in the PlayerTweaks member
            // first, and that same value then sets the toggle.
            breathBoost.GetComponent<Toggle>().isOn = PlayerTweaks.BreathBoost = ModSettingsManager.ModSettings.PlayerTweaks.BreathBoost;
            sharkRepellent.GetComponent<Toggle>().isOn = PlayerTweaks.SharkRepellent = ModSettingsManager.ModSettings.PlayerTweaks.SharkRepellent;
            sunblock.GetComponent<Toggle>().isOn = PlayerTweaks.SunBlock = ModSettingsManager.ModSettings.PlayerTweaks.SunBlock;

            breathBoost.GetComponent<Toggle>().onValueChanged.AddListener
            (
                (value) =>
                {
                    // Switching on only sets the flag and the setting. Switching off also removes
                    // BOOST_BREATH from the player's Statistics; switching on never adds the
                    // effect from here.
                    PlayerTweaks.BreathBoost = value;
                    ModSettingsManager.ModSettings.PlayerTweaks.BreathBoost = value;

                    if (!value)
                    {
                        PlayerRegistry.LocalPlayer.Statistics.RemoveStatusEffect(StatusEffect.BOOST_BREATH);
                    }
                }
            );

            sharkRepellent.GetComponent<Toggle>().onValueChanged.AddListener
            (
                (value) =>
                {
                    PlayerTweaks.SharkRepellent = value;
                    ModSettingsManager.ModSettings.PlayerTweaks.SharkRepellent = value;

                    if (!value)
                    {
                        PlayerRegistry.LocalPlayer.Statistics.RemoveStatusEffect(StatusEffect.SHARK_REPELLENT);
                    }
                }
            );

            sunblock.GetComponent<Toggle>().onValueChanged.AddListener
            (
                (value) =>
                {
                    PlayerTweaks.SunBlock = value;
                    ModSettingsManager.ModSettings.PlayerTweaks.SunBlock = value;

                    if (!value)
                    {
                        PlayerRegistry.LocalPlayer.Statistics.RemoveStatusEffect(StatusEffect.SUNBLOCK);
                    }
                }
            );
        }

        /// <summary>
        /// Static: it touches nothing but the given row and the components beneath it.
        /// </summary>
        static void InitializePlayer(Transform parent, string fieldName, string labelText, bool multiplier = true)
        {
            // Only this line adds a PlayerTweaksEvent; the following lines fetch that component
            // again to set Parent, LabelText and Multi. InitializeToggle runs last, after all four
            // fields are assigned.
            parent.GetComponentInChildren<Slider>().gameObject.AddComponent<PlayerTweaksEvent>().Input = fieldName;
            parent.GetComponentInChildren<Slider>().gameObject.GetComponent<PlayerTweaksEvent>().Parent = parent;
            parent.GetComponentInChildren<Slider>().gameObject.GetComponent<PlayerTweaksEvent>().LabelText = labelText;
            parent.GetComponentInChildren<Slider>().gameObject.GetComponent<PlayerTweaksEvent>().Multi = multiplier;
            parent.GetComponentInChildren<Slider>().gameObject.GetComponent<PlayerTweaksEvent>().InitializeToggle();
        }

        void InitializeUnderwater()
        {
            // No listener is attached yet, so this does not write back to settings. Unity's Slider
            // clamps the value to its min and max, so the next line reads the clamped value: a
            // saved 5 on a slider with max 2 sets PlayerTweaks to 2, while the setting keeps 5
            // until the slider moves.
            underwaterVisibility.GetComponentInChildren<Slider>().value = ModSettingsManager.ModSettings.PlayerTweaks.UnderwaterVisibility;
            PlayerTweaks.UnderwaterVisibility = underwaterVisibility.GetComponentInChildren<Slider>().value;
            underwaterVisibility.GetComponentInChildren<Slider>().onValueChanged.AddListener
            (
                (value) =>
                {
                    PlayerTweaks.UnderwaterVisibility = value;
                    // Each change updates PlayerTweaks, the label and the saved setting together,
                    // and the label uses two decimals here.
                    underwaterVisibility.GetComponentInChildren<Text>().text = Extensions.ColorUppercase("Underwater Visibility", "FFFFFF") + " : " + value.ToString("0.00");
                    ModSettingsManager.ModSettings.PlayerTweaks.UnderwaterVisibility = value;
                }
            );
            // Startup label with the float's default formatting, so a value of 0.5 reads 0.5 here
            // but 0.50 after the first slider change.
            underwaterVisibility.GetComponentInChildren<Text>().text = Extensions.ColorUppercase("Underwater Visibility", "FFFFFF") + " : " + underwaterVisibility.GetComponentInChildren<Slider>().value;
        }

        #endregion
    }
}
