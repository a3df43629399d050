namespace Prinelix.UI
{
    // A new objective for the HUD to show.
    public class ObjectiveNotification
    {
        public readonly string Objective;

        public ObjectiveNotification(string objective)
        {
            Objective = objective;
        }
    }
}
