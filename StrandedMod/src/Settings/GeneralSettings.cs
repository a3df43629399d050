/*
 * Holds the mod's on/off feature switches plus two integer settings, in a shape Newtonsoft.Json
 * reads and writes under the listed property names. The constructor sets every switch to false and
 * both integers to 0. When Json.NET builds an instance through this public parameterless
 * constructor, any property missing from the JSON keeps that default.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace StrandedMod.Settings;

public class GeneralSettings
{
    public GeneralSettings()
    {
        FreeCrafting = false;
        NoHammer = false;
        GodMode = false;
        PlayerHud = false;
        PlayerTweaks = false;
        ToolTweaks = false;
        FastTravel = false;
        SpawnMenu = false;
        QuickSave = false;
        WeatherSettings = false;
        Flippers = false;
        ScubaTank = false;
        InfiniteCampfire = false;
        // SharkSettings and SnakeSettings are plain ints, and nothing here limits their range, so
        // any number read from JSON is kept as is.
        SharkSettings = 0;
        SnakeSettings = 0;
    }

    [JsonProperty("FreeCrafting")]
    public bool FreeCrafting { get; set; }

    [JsonProperty("NoHammer")]
    public bool NoHammer { get; set; }

    [JsonProperty("GodMode")]
    public bool GodMode { get; set; }

    [JsonProperty("PlayerHud")]
    public bool PlayerHud { get; set; }

    [JsonProperty("PlayerTweaks")]
    public bool PlayerTweaks { get; set; }

    [JsonProperty("ToolTweaks")]
    public bool ToolTweaks { get; set; }

    [JsonProperty("FastTravel")]
    public bool FastTravel { get; set; }

    [JsonProperty("QuickSave")]
    public bool QuickSave { get; set; }

    [JsonProperty("SpawnMenu")]
    public bool SpawnMenu { get; set; }

    [JsonProperty("WeatherSettings")]
    public bool WeatherSettings { get; set; }

    [JsonProperty("Flippers")]
    public bool Flippers { get; set; }

    [JsonProperty("ScubaTank")]
    public bool ScubaTank { get; set; }

    [JsonProperty("SharkSettings")]
    public int SharkSettings { get; set; }

    [JsonProperty("SnakeSettings")]
    public int SnakeSettings { get; set; }

    [JsonProperty("InfiniteCampfire")]
    public bool InfiniteCampfire { get; set; }
}
