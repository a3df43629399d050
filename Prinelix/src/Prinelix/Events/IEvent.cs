namespace Prinelix.Events
{
    // Something raised through EventManager.
    public interface IEvent
    {
    }
}
