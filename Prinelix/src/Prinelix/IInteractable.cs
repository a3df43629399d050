namespace Prinelix
{
    /// <summary>
    /// Provides an easy way of managing an interactable object.
    /// </summary>
    public interface IInteractable : IBase
    {
        /// <summary>
        /// Interact is for empty hands and InteractWithObject for a held item; both return whether
        /// anything happened.
        /// </summary>
        bool CanInteract { get; set; }
        bool Interact(IPlayer player);
        bool InteractWithObject(IPlayer player, IBase obj);
        /// <summary>
        /// Text shown to the player for interacting with the given object.
        /// </summary>
        string GetInteractionDescription(IBase obj);
    }
}
