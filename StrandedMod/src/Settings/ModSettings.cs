/*
 * Root of the JSON settings file, one object per section, with JsonProperty fixing each key.
 * FromJson leaves any section absent from the text null, and ModSettingsManager.Load replaces it
 * with defaults. The indented formatting only affects ToJson output.
 */
using Newtonsoft.Json;

namespace StrandedMod.Settings
{
    public class ModSettings
    {
        [JsonProperty("GeneralSettings")]
        public GeneralSettings GeneralSettings { get; set; }
        [JsonProperty("InputSettings")]
        public InputSettings InputSettings { get; set; }
        [JsonProperty("PlayerTweaks")]
        public PlayerTweaks PlayerTweaks { get; set; }
        [JsonProperty("WeatherSettings")]
        public WeatherSettings WeatherSettings { get; set; }
        [JsonProperty("StackSizeSettings")]
        public StackSizeSettings StackSizeSettings { get; set; }

        public static ModSettings FromJson(string json) => JsonConvert.DeserializeObject<ModSettings>(json, new JsonSerializerSettings() { Formatting = Formatting.Indented });
        public static string ToJson(ModSettings self) => JsonConvert.SerializeObject(self, new JsonSerializerSettings() { Formatting = Formatting.Indented });
    }
}
