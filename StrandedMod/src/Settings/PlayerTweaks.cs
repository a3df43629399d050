/*
 * Player movement values and on/off toggles for the PlayerTweaks section of the settings file.
 * Newtonsoft.Json builds the object through this constructor and then sets only the keys present,
 * so a key missing from the file keeps its default here.
 */
using Newtonsoft.Json;

namespace StrandedMod.Settings
{
    public class PlayerTweaks
    {
        [JsonProperty("WalkSpeed")]
        public float WalkSpeed { get; set; }
        [JsonProperty("WalkBackwardSpeed")]
        public float WalkBackwardSpeed { get; set; }
        [JsonProperty("RunSpeed")]
        public float RunSpeed { get; set; }
        [JsonProperty("SwimSpeed")]
        public float SwimSpeed { get; set; }
        [JsonProperty("SwimBackwardSpeed")]
        public float SwimBackwardSpeed { get; set; }
        [JsonProperty("DiveSpeed")]
        public float DiveSpeed { get; set; }
        [JsonProperty("JumpHeight")]
        public float JumpHeight { get; set; }
        [JsonProperty("UnderwaterVisibility")]
        public float UnderwaterVisibility { get; set; }
        [JsonProperty("HealthFreeze")]
        public bool HealthFreeze { get; set; }
        [JsonProperty("CalorieFreeze")]
        public bool CalorieFreeze { get; set; }
        [JsonProperty("FluidFreeze")]
        public bool FluidFreeze { get; set; }
        [JsonProperty("BreathFreeze")]
        public bool BreathFreeze { get; set; }
        [JsonProperty("SleepFreeze")]
        public bool SleepFreeze { get; set; }
        [JsonProperty("SunBlock")]
        public bool SunBlock { get; set; }
        [JsonProperty("SharkRepellent")]
        public bool SharkRepellent { get; set; }
        [JsonProperty("BreathBoost")]
        public bool BreathBoost { get; set; }

        /// <summary>
        /// All toggles default to off. The speeds, jump height and UnderwaterVisibility below are
        /// the values written to a freshly created file.
        /// </summary>
        public PlayerTweaks()
        {
            WalkSpeed = 3.5f;
            WalkBackwardSpeed = 2.5f;
            RunSpeed = 5.5f;
            SwimSpeed = 2.5f;
            SwimBackwardSpeed = 1.5f;
            DiveSpeed = 2.5f;
            JumpHeight = 5.5f;

            UnderwaterVisibility = 29.98f;

            HealthFreeze = false;
            CalorieFreeze = false;
            FluidFreeze = false;
            BreathFreeze = false;
            SleepFreeze = false;

            SunBlock = false;
            SharkRepellent = false;
            BreathBoost = false;
        }
    }
}
