namespace Prinelix
{
    using System;

    /// <summary>
    /// Provides an easy way of creating mission event broadcasters.
    /// </summary>
    public interface IMissionEventBroadcaster
    {
        /// <summary>
        /// Show, Started and Completed pass the mission; Failed, Ended and the proximity events
        /// carry no data.
        /// </summary>
        event Action<IMissionDetailsProvider> MissionShow;
        event Action<IMissionDetailsProvider> MissionStarted;
        event Action<IMissionDetailsProvider> MissionCompleted;
        event Action MissionFailed;
        event Action MissionEnded;
        event Action EnteredMissionProximity;
        event Action LeftMissionProximity;
    }
}
