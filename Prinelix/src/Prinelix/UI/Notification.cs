namespace Prinelix.UI
{
    // A message for the notification line, shown for Duration seconds. An Immediate one replaces
    // whatever is showing instead of waiting its turn.
    public class Notification
    {
        public readonly string Message;
        public readonly float Duration;
        public readonly bool Immediate;

        public Notification(string message, float duration, bool immediate)
        {
            Message = message;
            Duration = duration;
            Immediate = immediate;
        }
    }
}
