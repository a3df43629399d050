namespace Prinelix
{
    /// <summary>
    /// Provides an easy way of making an object attachable and managing its attachment properties.
    /// </summary>
    public interface IAttachable : IPickupable, IAnimatablePrimary, IPhysical
    {
        /// <summary>
        /// CanAttach gates Attach; AttachingAnchor is the anchor from the last Attach call.
        /// </summary>
        bool CanAttach { get; }
        bool IsAttached { get; }
        IAttachingAnchor AttachingAnchor { get; }
        void Attach(IAttachingAnchor anchor);
        void Detach();
        /// <summary>
        /// Raised with the item as sender when it detaches.
        /// </summary>
        event AttachableEventHandler<IAttachable> Detached;
    }
}
