namespace Prinelix
{
    /// <summary>
    /// Provides an easy way of creating mission data providers.
    /// </summary>
    public interface IMissionDetailsProvider
    {
        /// <summary>
        /// Pairs a mission's data with its goal.
        /// </summary>
        IMissionData MissionData { get; }
        IMissionGoal MissionGoal { get; }
    }
}
