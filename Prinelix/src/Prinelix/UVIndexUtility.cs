/*
 * Turns a UV index reading into the band word the watch shows.
 */
namespace Prinelix
{
    public static class UVIndexUtility
    {
        // The usual exposure bands: 0-2 low, 3-5 moderate, 6-7 high, 8-10 very high, 11+ extreme.
        public static string GetFormattedUVIndex(float uvIndex)
        {
            // Adding 0.5 rounds halves up: 2.5 gives 3 (MODERATE) and 2.4 gives 2 (LOW); a
            // negative reading such as -0.7 truncates to 0.
            int index = (int)(uvIndex + 0.5f);
            if (index <= 2)
            {
                return "LOW";
            }
            if (index <= 5)
            {
                return "MODERATE";
            }
            if (index <= 7)
            {
                return "HIGH";
            }
            return index <= 10 ? "VERY HIGH" : "EXTREME";
        }
    }
}
