/*
 * Stack limits per category for the StackSizeSettings section. As with the other sections, keys
 * missing from the file keep the constructor values.
 */
using Newtonsoft.Json;

namespace StrandedMod.Settings
{
    public class StackSizeSettings
    {
        [JsonProperty("StackSize")]
        public int StackSize { get; set; }
        [JsonProperty("Container")]
        public int Container { get; set; }
        [JsonProperty("Log")]
        public int Log { get; set; }
        [JsonProperty("BowArrow")]
        public int BowArrow { get; set; }
        [JsonProperty("SpeargunArrow")]
        public int SpeargunArrow { get; set; }
        [JsonProperty("Leaves")]
        public int Leaves { get; set; }
        [JsonProperty("OtherStackSize")]
        public int OtherStackSize { get; set; }

        /// <summary>
        /// Defaults are 4 for StackSize and OtherStackSize, 1 for Container and Log, and 24 for
        /// both arrow kinds and Leaves.
        /// </summary>
        public StackSizeSettings()
        {
            StackSize = 4;
            Container = 1;
            Log = 1;
            BowArrow = 24;
            SpeargunArrow = 24;
            Leaves = 24;
            OtherStackSize = 4;
        }
    }
}
