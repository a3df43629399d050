namespace Prinelix
{
    /// <summary>
    /// The user's stats as an IStatsProvider hands them on. Nothing reads a stat yet.
    /// </summary>
    public class Stats
    {
    }
}
