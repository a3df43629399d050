/*
 * Builds a three-word uppercase map name from fixed word lists, seeded from
 * StrandedWorld.WORLD_SEED plus an offset, so one seed and offset give the same name each run.
 */
using System;

public static class MapNameGenerator
{
    private static readonly string[] _NamePart1 = new string[] { "LITTLE", "GREAT", "UPPER", "LOWER", "ENDLESS", "SOUTHERN", "WESTERN", "TAINTED" };
    private static readonly string[] _NamePart2 = new string[] { "BOTTOM", "RAGING", "END", "DARK", "SECRET", "BOTTOMLESS", "ENDLESS", "FORGOTTEN", "ANCIENT", "TROPICAL" };
    private static readonly string[] _NamePart3 = new string[] { "ISLAND", "ATOLL", "CREST", "CORNER", "SANCTUARY", "ESCAPE" };

    public static string GenerateRandomMapName(int seedEffect)
    {
        // With 8, 10 and 6 words there are 480 index combinations; "ENDLESS" sits in both of the
        // first two lists, so "ENDLESS ENDLESS ISLAND" can come out.
        var random = new Random(StrandedWorld.WORLD_SEED + seedEffect);

        var mapName = new System.Text.StringBuilder();
        // Next(0, Length) returns 0 to Length - 1, always a valid index.
        mapName.Append(_NamePart1[random.Next(0, _NamePart1.Length)]);
        mapName.Append(" ");
        mapName.Append(_NamePart2[random.Next(0, _NamePart2.Length)]);
        mapName.Append(" ");
        mapName.Append(_NamePart3[random.Next(0, _NamePart3.Length)]);

        return mapName.ToString();
    }
}
