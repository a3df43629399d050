using Prinelix.UI;

namespace Prinelix.Events
{
    // Asks the notification system to show a message.
    public class NewNotificationEvent : IEvent
    {
        public readonly Notification Notification;

        public NewNotificationEvent(Notification notification)
        {
            Notification = notification;
        }

        public NewNotificationEvent(string message, int seconds) : this(new Notification(message, seconds, false))
        {
        }
    }

    // Asks the HUD to show a new objective.
    public class NewObjectiveNotificationEvent : IEvent
    {
        public readonly ObjectiveNotification Notification;

        public NewObjectiveNotificationEvent(ObjectiveNotification notification)
        {
            Notification = notification;
        }
    }
}
