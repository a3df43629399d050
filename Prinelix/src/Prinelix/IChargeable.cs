namespace Prinelix
{
    using UnityEngine;

    /// <summary>
    /// Provides an easy way of defining and managing a chargeable object.
    /// </summary>
    public interface IChargeable : IUseable, IReloadable, IAnimatableSecondary
    {
        /// <summary>
        /// Secondary use runs in three steps: PreSecondary, then UseSecondary, then PostSecondary.
        /// </summary>
        bool CanUseSecondary { get; set; }
        /// <summary>
        /// ChargeClip plays while charging, UseClip on release.
        /// </summary>
        AudioClip SecondaryChargeClip { get; }
        AudioClip SecondaryUseClip { get; }
        void PreSecondary();
        void UseSecondary();
        void PostSecondary();
    }
}
