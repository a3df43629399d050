namespace Prinelix
{
    /// <summary>
    /// Provides an easy way of creating killable objects and giving them a process for dying.
    /// </summary>
    public interface IKillable : IBase, IStorable, IPhysical, IAnimatablePrimary, ICraftingDisplayableStorable, IPickupable
    {
        /// <summary>
        /// IsAlive turns false once Kill has run.
        /// </summary>
        bool IsAlive { get; }
        void Kill();
    }
}
