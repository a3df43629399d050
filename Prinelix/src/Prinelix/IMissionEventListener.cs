/*
 * Pairs seven UnityEvent properties with seven handlers whose signatures match
 * IMissionEventBroadcaster's events one for one, so each handler can be subscribed directly to the
 * matching broadcaster event.
 */
namespace Prinelix
{
    /// <summary>
    /// Provides an easy way of creating mission event listeners.
    /// </summary>
    public interface IMissionEventListener
    {
        /// <summary>
        /// Show, Started and Completed carry an IMissionDetailsProvider, so they use
        /// MissionDetailsUnityEvent; the other four events take no argument.
        /// </summary>
        MissionDetailsUnityEvent MissionShow { get; }
        MissionDetailsUnityEvent MissionStarted { get; }
        MissionDetailsUnityEvent MissionCompleted { get; }
        UnityEngine.Events.UnityEvent MissionFailed { get; }
        UnityEngine.Events.UnityEvent MissionEnded { get; }
        UnityEngine.Events.UnityEvent EnteredMissionProximity { get; }
        UnityEngine.Events.UnityEvent LeftMissionProximity { get; }

        void MissionEventBroadcaster_MissionShow(IMissionDetailsProvider missionData);
        void MissionEventBroadcaster_MissionStarted(IMissionDetailsProvider missionData);
        void MissionEventBroadcaster_MissionCompleted(IMissionDetailsProvider missionData);
        void MissionEventBroadcaster_MissionFailed();
        void MissionEventBroadcaster_MissionEnded();

        void MissionEventBroadcaster_EnteredMissionProximity();
        void MissionEventBroadcaster_LeftMissionProximity();
    }
}
