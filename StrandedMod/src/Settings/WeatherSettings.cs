/*
 * Time multipliers and the cycle value for the WeatherSettings section. Keys absent from the file
 * keep the constructor defaults of 36, 36 and 0.
 */
using Newtonsoft.Json;

namespace StrandedMod.Settings
{
    public class WeatherSettings
    {
        [JsonProperty("DayTimeMultiplier")]
        public int DayTimeMultiplier { get; set; }
        [JsonProperty("NightTimeMultiplier")]
        public int NightTimeMultiplier { get; set; }
        [JsonProperty("DayNightCycle")]
        public int DayNightCycle { get; set; }

        public WeatherSettings()
        {
            DayTimeMultiplier = 36;
            NightTimeMultiplier = 36;
            DayNightCycle = 0;
        }
    }
}
