/*
 * Binds a panel of settings toggles to the general mod settings: each toggle is found by name
 * under this object, set to its stored value, and then writes the player's changes back to the
 * settings. Some toggles also act at once. God mode, quick save and scuba tank enable or disable a
 * component on the mod container, and the HUD-button toggles show or hide their button while a
 * game is running or paused. Two groups of toggles, for shark and snake settings, each store the
 * index of the toggle turned on. All wiring happens once, in Start, and the order of its steps
 * decides which listeners fire during the initial sync.
 */
using StrandedMod.Settings;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Prinelix;

namespace StrandedMod
{
    public class GeneralSettingsPanel : MonoBehaviour
    {
        void Start()
        {
            // Each toggle is located by its child object's name, so renaming an object in the
            // panel layout means changing its string here too.
            var freeCrafting = transform.SearchTransform<Toggle>("FreeCraftingToggle");
            var noHammer = transform.SearchTransform<Toggle>("NoHammerToggle");
            var godMode = transform.SearchTransform<Toggle>("GodModeToggle");
            var quickSave = transform.SearchTransform<Toggle>("QuickSaveToggle");
            var flippers = transform.SearchTransform<Toggle>("FlippersToggle");
            var weather = transform.SearchTransform<Toggle>("WeatherToggle");
            var spawnMenu = transform.SearchTransform<Toggle> ("SpawnMenuToggle");
            var fastTravel = transform.SearchTransform<Toggle> ("FastTravelToggle");
            var playerHud = transform.SearchTransform<Toggle> ("PlayerHudToggle");
            var scubaTank = transform.SearchTransform<Toggle> ("ScubaTankToggle");
            var playerTweaks = transform.SearchTransform<Toggle> ("PlayerTweaksToggle");
            var toolTweaks = transform.SearchTransform<Toggle> ("ToolTweaksToggle");
            var infiniteCampfire = transform.SearchTransform<Toggle>("InfiniteCampfireToggle");

            // These two listeners are added before the toggles are set from the saved values. When
            // that assignment changes a toggle, they fire and enable or disable the GodMode or
            // QuickSave component to match the stored setting at startup.
            godMode.onValueChanged.AddListener(value =>
            {
                StrandedModMain.ModContainer.GetOrAddComponent<GodMode>().enabled = value;
            });

            quickSave.onValueChanged.AddListener(value =>
            {
                StrandedModMain.ModContainer.GetOrAddComponent<QuickSave>().enabled = value;
            });


            // Assigning isOn raises onValueChanged only when the value actually changes, and only
            // for listeners already added. The listeners that write settings are added later, so
            // this sync never writes the loaded values back.
            freeCrafting.isOn = ModSettingsManager.ModSettings.GeneralSettings.FreeCrafting;
            noHammer.isOn = ModSettingsManager.ModSettings.GeneralSettings.NoHammer;
            godMode.isOn = ModSettingsManager.ModSettings.GeneralSettings.GodMode;
            quickSave.isOn = ModSettingsManager.ModSettings.GeneralSettings.QuickSave;
            playerHud.isOn = ModSettingsManager.ModSettings.GeneralSettings.PlayerHud;
            playerTweaks.isOn = ModSettingsManager.ModSettings.GeneralSettings.PlayerTweaks;
            toolTweaks.isOn = ModSettingsManager.ModSettings.GeneralSettings.ToolTweaks;
            fastTravel.isOn = ModSettingsManager.ModSettings.GeneralSettings.FastTravel;
            spawnMenu.isOn = ModSettingsManager.ModSettings.GeneralSettings.SpawnMenu;
            weather.isOn = ModSettingsManager.ModSettings.GeneralSettings.WeatherSettings;
            flippers.isOn = ModSettingsManager.ModSettings.GeneralSettings.Flippers;
            scubaTank.isOn = ModSettingsManager.ModSettings.GeneralSettings.ScubaTank;
            infiniteCampfire.isOn = ModSettingsManager.ModSettings.GeneralSettings.InfiniteCampfire;

            // These calls come after the values are synced, so each one sees the stored state of
            // its toggle.
            freeCrafting.SwitchToggleText();
            noHammer.SwitchToggleText();
            godMode.SwitchToggleText();
            playerHud.SwitchToggleText ();
            playerTweaks.SwitchToggleText ();
            toolTweaks.SwitchToggleText ();
            fastTravel.SwitchToggleText ();
            godMode.SwitchToggleText ();
            quickSave.SwitchToggleText();
            spawnMenu.SwitchToggleText ();
            weather.SwitchToggleText ();
            flippers.SwitchToggleText();
            scubaTank.SwitchToggleText ();
            infiniteCampfire.SwitchToggleText();


            // From here on, every change the player makes is written into the shared settings
            // object.
            freeCrafting.onValueChanged.AddListener(value =>
            {
                ModSettingsManager.ModSettings.GeneralSettings.FreeCrafting = value;
            });

            noHammer.onValueChanged.AddListener(value =>
            {
                ModSettingsManager.ModSettings.GeneralSettings.NoHammer = value;
            });

            // Quick save now has two listeners: the earlier one switches the component and this
            // one stores the setting.
            quickSave.onValueChanged.AddListener(value =>
            {
                ModSettingsManager.ModSettings.GeneralSettings.QuickSave = value;
            });

            // As with quick save, this is god mode's second listener and only stores the setting.
            godMode.onValueChanged.AddListener(value =>
            {
                ModSettingsManager.ModSettings.GeneralSettings.GodMode = value;
            });

            flippers.onValueChanged.AddListener(value =>
            {
                ModSettingsManager.ModSettings.GeneralSettings.Flippers = value;
            });

            infiniteCampfire.onValueChanged.AddListener(value =>
            {
                ModSettingsManager.ModSettings.GeneralSettings.InfiniteCampfire = value;
            });

            playerHud.onValueChanged.AddListener(value =>
            {
                ModSettingsManager.ModSettings.GeneralSettings.PlayerHud = value;
                // The button is shown or hidden only while in game or paused. In any other state,
                // such as the main menu, only the setting changes and the button is left as it is.
                if (Game.State != GameState.InGame && Game.State != GameState.Pause)
                    return;
                ModContainer
                    .PlayerHudButton.SetActive(value);
            });
            playerTweaks.onValueChanged.AddListener (value => {
                ModSettingsManager.ModSettings.GeneralSettings.PlayerTweaks = value;
                if (Game.State != GameState.InGame && Game.State != GameState.Pause)
                    return;
                ModContainer
                    .PlayerTweaksButton.SetActive (value);
            });
            toolTweaks.onValueChanged.AddListener (value => {
                ModSettingsManager.ModSettings.GeneralSettings.ToolTweaks = value;
                if (Game.State != GameState.InGame && Game.State != GameState.Pause)
                    return;
                ModContainer
                    .ToolTweaksButton.SetActive (value);
            });
            fastTravel.onValueChanged.AddListener (value => {
                ModSettingsManager.ModSettings.GeneralSettings.FastTravel = value;
                if (Game.State != GameState.InGame && Game.State != GameState.Pause)
                    return;
                ModContainer
                    .FastTravelButton.SetActive (value);
            });
            spawnMenu.onValueChanged.AddListener (value => {
                ModSettingsManager.ModSettings.GeneralSettings.SpawnMenu = value;
                if (Game.State != GameState.InGame && Game.State != GameState.Pause)
                    return;
                ModContainer
                    .SpawnMenuButton.SetActive (value);
            });
            weather.onValueChanged.AddListener (value => {
                ModSettingsManager.ModSettings.GeneralSettings.WeatherSettings = value;
                if (Game.State != GameState.InGame && Game.State != GameState.Pause)
                    return;
                ModContainer
                    .WeatherButton.SetActive (value);
            });
            scubaTank.onValueChanged.AddListener (value => {
                ModSettingsManager.ModSettings.GeneralSettings.ScubaTank = value;
                // Like GodMode and QuickSave, Testing is added if it is not on the mod container yet.
                StrandedModMain.ModContainer.GetOrAddComponent<Testing> ().enabled = value;
            });

            var sharkSettingsHolder = transform.SearchTransform<RectTransform>("SharkSettingsHolder");

            // GetComponentsInChildren is called again on each use and returns toggles in hierarchy
            // order, so index i always refers to the same toggle in the layout.
            for (var i = 0; i < sharkSettingsHolder.GetComponentsInChildren<Toggle>().Length; i++)
            {
                // The toggle at the stored index is turned on; this repeats on every pass but only
                // changes state the first time. The stored index must be below the toggle count.
                // Example: with three toggles and SharkSettings = 2, the third toggle is on.
                sharkSettingsHolder.GetComponentsInChildren<Toggle>()
                [ModSettingsManager.ModSettings.GeneralSettings.SharkSettings]
                .isOn = true;

                // A copy per pass is needed because all closures share the for loop variable;
                // capturing i directly would make every listener store the final count.
                var toggleIndex = i;
                sharkSettingsHolder.GetComponentsInChildren<Toggle>()[i].onValueChanged
                    .AddListener(value =>
                    {
                        // Only a toggle turning on stores its index, and turning one off stores
                        // nothing. Example: switching the first toggle on stores 0.
                        if (value)
                            ModSettingsManager.ModSettings.GeneralSettings.SharkSettings = toggleIndex;
                    });
            }

            // The snake group uses the same scheme as the shark group, with its own holder and the
            // SnakeSettings index.
            var snakeSettingsHolder = transform.SearchTransform<RectTransform>("SnakeSettingsHolder");

            for (var i = 0; i < snakeSettingsHolder.GetComponentsInChildren<Toggle>().Length; i++)
            {
                snakeSettingsHolder.GetComponentsInChildren<Toggle>()
                [ModSettingsManager.ModSettings.GeneralSettings.SnakeSettings]
                .isOn = true;

                var toggleIndex = i;
                snakeSettingsHolder.GetComponentsInChildren<Toggle>()[i].onValueChanged
                    .AddListener(value =>
                    {
                        if (value)
                            ModSettingsManager.ModSettings.GeneralSettings.SnakeSettings = toggleIndex;
                    });
            }
        }
    }
}
