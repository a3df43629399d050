namespace Prinelix
{
    /// <summary>
    /// Provides an interface for all objects capable of being set into the user interface, or 'HUD'.
    /// </summary>
    public interface IDisplayableStorable : IStorable
    {
        /// <summary>
        /// Returns the display name of the item.
        /// </summary>
        string GetDisplayName();

        /// <summary>
        /// Returns the desription of the item.
        /// </summary>
        string GetDescription();
    }
}
