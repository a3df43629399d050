namespace Prinelix
{
    using UnityEngine.Events;

    /// <summary>
    /// Provides an easy interface for managing useable object.
    /// </summary>
    public interface IUseable : IBase, IAnimatablePrimary
    {
        /// <summary>
        /// CanUse gates Use; CanUseOnObjects gates UseOnObject.
        /// </summary>
        bool CanUse { get; set; }
        bool CanUseOnObjects { get; set; }
        /// <summary>
        /// SingleUse marks items consumed by one use.
        /// </summary>
        bool SingleUse { get; }
        /// <summary>
        /// UsingConstraints limit the situations in which the item may be used.
        /// </summary>
        UsingConstraint UsingConstraints { get; }
        void Use(IPlayer player);
        void UseOnObject(IPlayer player, IBase obj);
        string GetUsingDescription(IBase obj);
        /// <summary>
        /// Listeners run after each use.
        /// </summary>
        UnityEvent OnUsed { get; }
    }
}
