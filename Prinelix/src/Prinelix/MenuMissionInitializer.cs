/*
 * Connects the mission to the menu UI: wiring registers the mission with the mission event
 * broadcaster and subscribes it to the mission accepter's MissionAccepted event, and unwiring
 * undoes both steps in the same order.
 */
using UnityEngine;
using Prinelix.UI;

namespace Prinelix
{
    public class MenuMissionInitializer : MissionInitializerBase
    {
        protected override void WireMission()
        {
            var missionEventBroadcaster = MissionEventBroadcasterRelay.GetMissionEventListener();
            missionEventBroadcaster.ListenToBroadcaster(Mission);
            var missionAccepter = MissionAccepterPresenter.GetMissionAccepter();
            missionAccepter.MissionAccepted += Mission.MissionAccepter_MissionAccepted;
        }

        protected override void UnwireMission()
        {
            var missionEventBroadcaster = MissionEventBroadcasterRelay.GetMissionEventListener();
            missionEventBroadcaster.UnlistenToBroadcaster(Mission);
            var missionAccepter = MissionAccepterPresenter.GetMissionAccepter();
            // The accepter is fetched again here, so this unsubscribe removes the handler only if
            // the call returns the same instance it did during wiring.
            missionAccepter.MissionAccepted -= Mission.MissionAccepter_MissionAccepted;
        }
    }
}
