/*
 * Holds the mod's key bindings as integers cast from Unity KeyCode values, so they serialize as
 * numbers under the listed JSON names. The constructor sets the defaults: F1 to F7 for the first
 * seven bindings, T for the spawn menu and N for weather.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace StrandedMod.Settings;

public class InputSettings
{
    public InputSettings()
    {
        // Stored as int rather than KeyCode, so reading code must cast back to KeyCode, and an int
        // that matches no KeyCode is not rejected here.
        ModSettingsKey = (int)KeyCode.F1;
        PlayerHudKey = (int)KeyCode.F2;
        ToolTweaksKey = (int)KeyCode.F3;
        PlayerTweaksKey = (int)KeyCode.F4;
        QuickSaveKey = (int)KeyCode.F5;
        FastTravelKey = (int)KeyCode.F6;
        HudColoringKey = (int)KeyCode.F7;
        SpawnMenuKey = (int)KeyCode.T;
        WeatherKey = (int)KeyCode.N;
    }

    [JsonProperty("ModSettingsKey")] public int ModSettingsKey { get; set; }

    [JsonProperty("PlayerHudKey")] public int PlayerHudKey { get; set; }

    [JsonProperty("ToolTweaksKey")] public int ToolTweaksKey { get; set; }

    [JsonProperty("PlayerTweaksKey")] public int PlayerTweaksKey { get; set; }

    [JsonProperty("QuickSaveKey")] public int QuickSaveKey { get; set; }

    [JsonProperty("FastTravelKey")] public int FastTravelKey { get; set; }

    [JsonProperty("HudColoringKey")] public int HudColoringKey { get; set; }

    [JsonProperty("SpawnMenuKey")] public int SpawnMenuKey { get; set; }
    [JsonProperty("WeatherKey")] public int WeatherKey { get; set; }
}
