/*
 * Lets the player rebind nine mod actions through a panel of toggles, one toggle per action. Awake
 * reads the stored key codes from ModSettingsManager's InputSettings into two maps:
 * toggleBindings, from toggle to action and code, and the static KeyBindings.AssignedKeys, from
 * action name to KeyCode. It also labels each toggle's button. Turning a toggle on starts capture,
 * and Update takes the next key press, refuses keys already in use, and writes an accepted key
 * into both maps and the label. Save then copies every action back into InputSettings, while OnGUI
 * keeps the latest IMGUI event so Update can check for a keyboard press.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prinelix;
using StrandedMod.Settings;
using UnityEngine;
using UnityEngine.UI;

namespace StrandedMod
{
    public class InputSettingsPanel : MonoBehaviour
    {
        /// <summary>
        /// Maps each action toggle to an inner dictionary that always holds exactly one pair, the
        /// action name and its key code as an int. Update reads that pair to learn which action the
        /// active toggle edits.
        /// </summary>
        private readonly Dictionary<Toggle, Dictionary<string, int>> toggleBindings =
            new Dictionary<Toggle, Dictionary<string, int>>();

        /// <summary>
        /// Indexes 0 to 8 are tied to the nine actions in a fixed order, so the order of the Toggle
        /// children in the hierarchy decides which button edits which action.
        /// </summary>
        private Toggle[] toggles;
        private Event currentEvent;

        private void Awake()
        {
            // GetComponentsInChildren returns only active Toggles, including one on this object,
            // in hierarchy order. At least nine are needed or the indexing below throws
            // IndexOutOfRangeException.
            toggles = GetComponentsInChildren<Toggle>();

            // The action names must match those used for AssignedKeys and in Save exactly, because
            // the three places are joined only by these strings.
            toggleBindings.Add(toggles[0], new Dictionary<string, int>
            {
                {"Mod Settings", ModSettingsManager.ModSettings.InputSettings.ModSettingsKey}
            });
            toggleBindings.Add(toggles[1], new Dictionary<string, int>
            {
                {"Player Hud", ModSettingsManager.ModSettings.InputSettings.PlayerHudKey}
            });
            toggleBindings.Add(toggles[2], new Dictionary<string, int>
            {
                {"Tool Tweaks", ModSettingsManager.ModSettings.InputSettings.ToolTweaksKey}
            });
            toggleBindings.Add(toggles[3], new Dictionary<string, int>
            {
                {"Player Tweaks", ModSettingsManager.ModSettings.InputSettings.PlayerTweaksKey}
            });
            toggleBindings.Add(toggles[4], new Dictionary<string, int>
            {
                {"Quick Save", ModSettingsManager.ModSettings.InputSettings.QuickSaveKey}
            });
            toggleBindings.Add(toggles[5], new Dictionary<string, int>
            {
                {"Fast Travel", ModSettingsManager.ModSettings.InputSettings.FastTravelKey}
            });
            toggleBindings.Add(toggles[6], new Dictionary<string, int>
            {
                {"Hud Coloring", ModSettingsManager.ModSettings.InputSettings.HudColoringKey}
            });
            toggleBindings.Add(toggles[7], new Dictionary<string, int>
            {
                {"Spawn Menu", ModSettingsManager.ModSettings.InputSettings.SpawnMenuKey}
            });
            toggleBindings.Add(toggles[8], new Dictionary<string, int>
            {
                {"Weather", ModSettingsManager.ModSettings.InputSettings.WeatherKey}
            });

            // Dictionary.Add throws ArgumentException if a name is already present, so these calls
            // expect the static map not to hold these action names yet.
            KeyBindings.AssignedKeys.Add("Mod Settings",
                (KeyCode) ModSettingsManager.ModSettings.InputSettings.ModSettingsKey);
            KeyBindings.AssignedKeys.Add("Player Hud",
                (KeyCode) ModSettingsManager.ModSettings.InputSettings.PlayerHudKey);
            KeyBindings.AssignedKeys.Add("Tool Tweaks",
                (KeyCode) ModSettingsManager.ModSettings.InputSettings.ToolTweaksKey);
            KeyBindings.AssignedKeys.Add("Player Tweaks",
                (KeyCode) ModSettingsManager.ModSettings.InputSettings.PlayerTweaksKey);
            KeyBindings.AssignedKeys.Add("Quick Save",
                (KeyCode) ModSettingsManager.ModSettings.InputSettings.QuickSaveKey);
            KeyBindings.AssignedKeys.Add("Fast Travel",
                (KeyCode) ModSettingsManager.ModSettings.InputSettings.FastTravelKey);
            KeyBindings.AssignedKeys.Add("Hud Coloring",
                (KeyCode) ModSettingsManager.ModSettings.InputSettings.HudColoringKey);
            KeyBindings.AssignedKeys.Add("Spawn Menu",
                (KeyCode) ModSettingsManager.ModSettings.InputSettings.SpawnMenuKey);
            KeyBindings.AssignedKeys.Add("Weather", (KeyCode) ModSettingsManager.ModSettings.InputSettings.WeatherKey);


            // Enum.ToString shows the KeyCode name, such as F1 or T, and prints the plain number
            // for a stored int with no matching member.
            toggles[0].transform.SearchTransform("ButtonText").GetComponent<Text>().text =
                KeyBindings.AssignedKeys["Mod Settings"].ToString();
            toggles[1].transform.SearchTransform("ButtonText").GetComponent<Text>().text =
                KeyBindings.AssignedKeys["Player Hud"].ToString();
            toggles[2].transform.SearchTransform("ButtonText").GetComponent<Text>().text =
                KeyBindings.AssignedKeys["Tool Tweaks"].ToString();
            toggles[3].transform.SearchTransform("ButtonText").GetComponent<Text>().text =
                KeyBindings.AssignedKeys["Player Tweaks"].ToString();
            toggles[4].transform.SearchTransform("ButtonText").GetComponent<Text>().text =
                KeyBindings.AssignedKeys["Quick Save"].ToString();
            toggles[5].transform.SearchTransform("ButtonText").GetComponent<Text>().text =
                KeyBindings.AssignedKeys["Fast Travel"].ToString();
            toggles[6].transform.SearchTransform("ButtonText").GetComponent<Text>().text =
                KeyBindings.AssignedKeys["Hud Coloring"].ToString();
            toggles[7].transform.SearchTransform("ButtonText").GetComponent<Text>().text =
                KeyBindings.AssignedKeys["Spawn Menu"].ToString();
            toggles[8].transform.SearchTransform("ButtonText").GetComponent<Text>().text =
                KeyBindings.AssignedKeys["Weather"].ToString();
        }

        /// <summary>
        /// Adds the default bindings, F1 to F7, T and N. Dictionary.Add throws if a toggle is
        /// already a key, so this only works while toggleBindings is empty, which it is not once
        /// Awake has run.
        /// </summary>
        private void LoadDefault()
        {
            toggleBindings.Add(toggles[0], new Dictionary<string, int>
            {
                {"Mod Settings", (int) KeyCode.F1}
            });
            toggleBindings.Add(toggles[1], new Dictionary<string, int>
            {
                {"Player Hud", (int) KeyCode.F2}
            });
            toggleBindings.Add(toggles[2], new Dictionary<string, int>
            {
                {"Tool Tweaks", (int) KeyCode.F3}
            });
            toggleBindings.Add(toggles[3], new Dictionary<string, int>
            {
                {"Player Tweaks", (int) KeyCode.F4}
            });
            toggleBindings.Add(toggles[4], new Dictionary<string, int>
            {
                {"Quick Save", (int) KeyCode.F5}
            });
            toggleBindings.Add(toggles[5], new Dictionary<string, int>
            {
                {"Fast Travel", (int) KeyCode.F6}
            });
            toggleBindings.Add(toggles[6], new Dictionary<string, int>
            {
                {"Hud Coloring", (int) KeyCode.F7}
            });
            toggleBindings.Add(toggles[7], new Dictionary<string, int>
            {
                {"Spawn Menu", (int) KeyCode.T}
            });
            toggleBindings.Add(toggles[8], new Dictionary<string, int>
            {
                {"Weather", (int) KeyCode.N}
            });
        }

        /// <summary>
        /// All toggles share one listener. Turning any toggle on shows the capture prompt in the
        /// Footer, and turning any toggle off clears it, including the switch-off done in code
        /// after a key is assigned or Escape is pressed.
        /// </summary>
        private void Start()
        {
            foreach (var t in toggles)
                t.onValueChanged.AddListener(value =>
                {
                    transform.SearchTransform("Footer").GetComponent<Text>().text = value
                        ? "Press a key to assign it! \nPress (<color=ff><size=16>Escape</size></color>) to cancel."
                        : string.Empty;
                });
        }

        /// <summary>
        /// If several toggles are on at once, the last one met while looping over toggleBindings is
        /// the one that gets the key.
        /// </summary>
        private void Update()
        {
            // Does nothing unless some action toggle is on and some key or mouse button went down
            // this frame.
            if (!toggleBindings.Keys.Any(t => t.isOn) || !Input.anyKeyDown) return;
            Toggle toggle = null;
            Dictionary<string, int> binding = null;
            var actionName = string.Empty;
            foreach (var kv in toggleBindings)
                if (kv.Key.isOn)
                {
                    toggle = kv.Key;
                    binding = kv.Value;
                }

            if (binding == null) return;
            // The inner dictionary holds one pair, so this loop leaves actionName set to that
            // action's name.
            foreach (var kv in binding) actionName = kv.Key;
            if (toggle == null) return;

            // Escape cancels capture and keeps the old binding, and switching the toggle off
            // clears the Footer through the Start listener.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                toggle.isOn = false;
                return;
            }

            // Input.anyKeyDown also fires for mouse buttons, so the event cached by the last OnGUI
            // call must also be a keyboard event.
            if (!currentEvent.isKey) return;
            var key = KeyCode.Escape;
            // Scans every KeyCode for the first one pressed this frame. If none matches, key stays
            // Escape and the press is rejected as unassignable.
            foreach (int i in Enum.GetValues(typeof(KeyCode)))
                if (Input.GetKeyDown((KeyCode) i))
                {
                    key = (KeyCode) i;
                    break;
                }

            // Refuses a key bound to any action, including the one being edited, and also refuses
            // Escape. The toggle stays on, so pressing G while G is bound elsewhere leaves capture
            // waiting for another key.
            if (KeyBindings.AssignedKeys.ContainsValue(key) || key == KeyCode.Escape)
            {
                transform.SearchTransform("Footer").GetComponent<Text>().text =
                    "This key (<color=ff><size=16>" + key + "</size></color>) is already in use or cannot be assigned! " +
                    "\n<size=12>Press a key to assign it! " +
                    "\nPress (<color=ff><size=16>Escape</size></color>) to cancel.</size>";
                return;
            }

            if (KeyBindings.AssignedKeys.ContainsKey(actionName))
                KeyBindings.AssignedKeys[actionName] = key;
            else
                KeyBindings.AssignedKeys.Add(actionName, key);

            // The inner dictionary is replaced rather than edited, which keeps the one-pair shape
            // that Update relies on.
            toggleBindings[toggle] = new Dictionary<string, int>
            {
                {actionName, (int) key}
            };
            toggle.gameObject.transform.SearchTransform("ButtonText").GetComponent<Text>().text = key.ToString();
            // Save runs before the toggle is switched off, so InputSettings already holds the new
            // key when the Footer is cleared.
            Save();
            toggle.isOn = false;
        }

        /// <summary>
        /// Writes all nine actions back as ints. Indexing throws KeyNotFoundException if any action
        /// name is missing from AssignedKeys.
        /// </summary>
        private void Save()
        {
            ModSettingsManager.ModSettings.InputSettings.ModSettingsKey = (int) KeyBindings.AssignedKeys["Mod Settings"];
            ModSettingsManager.ModSettings.InputSettings.PlayerHudKey = (int) KeyBindings.AssignedKeys["Player Hud"];
            ModSettingsManager.ModSettings.InputSettings.ToolTweaksKey = (int) KeyBindings.AssignedKeys["Tool Tweaks"];
            ModSettingsManager.ModSettings.InputSettings.PlayerTweaksKey =
                (int) KeyBindings.AssignedKeys["Player Tweaks"];
            ModSettingsManager.ModSettings.InputSettings.QuickSaveKey = (int) KeyBindings.AssignedKeys["Quick Save"];
            ModSettingsManager.ModSettings.InputSettings.FastTravelKey = (int) KeyBindings.AssignedKeys["Fast Travel"];
            ModSettingsManager.ModSettings.InputSettings.HudColoringKey = (int) KeyBindings.AssignedKeys["Hud Coloring"];
            ModSettingsManager.ModSettings.InputSettings.SpawnMenuKey = (int) KeyBindings.AssignedKeys["Spawn Menu"];
            ModSettingsManager.ModSettings.InputSettings.WeatherKey = (int) KeyBindings.AssignedKeys["Weather"];
        }

        /// <summary>
        /// Unity calls OnGUI after Update and can call it several times per frame, so Update sees
        /// the last event OnGUI handled before it.
        /// </summary>
        private void OnGUI()
        {
            currentEvent = Event.current;
        }
    }
}
