using Prinelix;


/// <summary>
/// Provides an easy way of updating and managing the user stats.
/// </summary>
public interface IStatsProvider
{
    /// <summary>
    /// StatsReceived fires after stats arrive, so read Stats in its handler rather than right after
    /// UpdateLocalStats.
    /// </summary>
    Stats Stats { get; }
    void UpdateLocalStats();
    event EmptyEventHandler StatsReceived;
}
