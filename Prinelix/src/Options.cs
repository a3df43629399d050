/*
 * Keeps four settings groups as static objects that live for the whole run. Each group is stored
 * under its own top-level field of one JSON object (Input, Graphics, Audio, General). Load fills
 * the groups in place, and Save serializes them anew. The key bindings sit inside Input as a
 * nested JSON object, not as an escaped string.
 */
using System;
using System.IO;
using Prinelix.Events;
using Prinelix.Serialization.Json;
using UnityEngine;

/// <summary>
/// The player's settings, kept in Options.json in the data folder. Load reads them, raises Loaded
/// with the file's data and applies them; Save raises PreSave first, so others can put their part
/// in, then writes them.
/// </summary>
public static class Options
{
    public class InputOptions
    {
        public Quality_OFF_ON CrouchToggle = Quality_OFF_ON.OFF;
        public Quality_OFF_ON SprintToggle = Quality_OFF_ON.OFF;
        public Quality_OFF_ON AutoWalk = Quality_OFF_ON.ON;

        // The key bindings as JSON; saved as the "RewiredData" object.
        public string RewiredJsonData { get; set; }
    }

    public class GraphicsOptions
    {
        public Quality_OFF_ON Grass = Quality_OFF_ON.ON;
    }

    public class AudioOptions
    {
        public float MasterVolume = 1f;
        public float MusicVolume = 1f;
        public float EnvironmentVolume = 1f;
        public float EffectsVolume = 1f;
        public float VoiceVolume = 1f;
        public float UIVolume = 1f;
    }

    public class GeneralOptions
    {
        public Temperature Temperature;
    }

    private const string INPUT_FIELD = "Input";
    private const string REWIRED_FIELD = "RewiredData";

    private static string FilePath => Path.Combine(Application.dataPath, "Options.json");

    public static event Action PreSave;
    public static event Action<JObject> Loaded;

    public static InputOptions InputSettings { get; } = new InputOptions();
    public static GraphicsOptions GraphicsSettings { get; } = new GraphicsOptions();
    public static AudioOptions AudioSettings { get; } = new AudioOptions();
    public static GeneralOptions GeneralSettings { get; } = new GeneralOptions();

    // Without a file the defaults stay and nothing is raised.
    public static void Load()
    {
        if (!File.Exists(FilePath))
        {
            return;
        }
        JObject data;
        // Any exception while parsing or filling a group is logged and ends Load before Loaded and
        // OptionsAppliedEvent are raised; groups filled before the failure keep their new values,
        // the rest keep what they had.
        try
        {
            data = new JObject(File.ReadAllText(FilePath));
            Read(data, INPUT_FIELD, InputSettings);
            Read(data, "Graphics", GraphicsSettings);
            Read(data, "Audio", AudioSettings);
            Read(data, "General", GeneralSettings);
        }
        catch (Exception e)
        {
            Debug.LogError("Options::Load:: Error reading the options.\n" + e);
            return;
        }
        // Listeners get the whole parsed file, so they can read fields of their own out of it
        // beyond the four groups.
        Loaded?.Invoke(data);
        EventManager.RaiseEvent(new OptionsAppliedEvent());
    }

    public static void Save()
    {
        // Runs first so handlers can update the settings objects, such as RewiredJsonData, before
        // they are serialized.
        PreSave?.Invoke();
        var data = new JObject();
        JObject input = JSerializer.Serialize(InputSettings);
        // A null or empty bindings string is written as JSON null; otherwise the string is parsed
        // and nested as an object.
        input.AddField(REWIRED_FIELD, string.IsNullOrEmpty(InputSettings.RewiredJsonData) ? null : new JObject(InputSettings.RewiredJsonData));
        data.AddField(INPUT_FIELD, input);
        data.AddField("Graphics", JSerializer.Serialize(GraphicsSettings));
        data.AddField("Audio", JSerializer.Serialize(AudioSettings));
        data.AddField("General", JSerializer.Serialize(GeneralSettings));
        File.WriteAllText(FilePath, data.ToString());
    }

    private static void Read(JObject data, string field, object settings)
    {
        // A missing or null group field is skipped, leaving that group's current values as they
        // were.
        JObject fields = data.GetField(field);
        if (fields != null && !fields.IsNull())
        {
            JSerializer.DeserializeInto(fields, settings);
        }
    }
}
