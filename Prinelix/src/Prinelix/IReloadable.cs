namespace Prinelix
{
    /// <summary>
    /// Provides an easy way of defining and managing reloadable objects.
    /// </summary>
    public interface IReloadable
    {
        /// <summary>
        /// Reloaded reports whether the item holds a load; check CanReloadWith before Reload.
        /// </summary>
        AnimationType ReloadAnimation { get; }
        bool Reloaded { get; }
        bool CanReloadWith(IPickupable pickupable);
        void Reload();
    }
}
