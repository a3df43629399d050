namespace Prinelix
{
    using UnityEngine.Events;

    /// <summary>
    /// Provides an easy way of defining skinnable game objects.
    /// </summary>
    public interface ISkinnable : IDisintegratable, INeedSkills
    {
        /// <summary>
        /// MeatType is the reward kind for skinning.
        /// </summary>
        SkinningRewardType MeatType { get; }
        bool CanSkin { get; set; }
        /// <summary>
        /// FailedAttempts and Skinned count attempts and successes; the setters let skinning code
        /// update them.
        /// </summary>
        int FailedAttempts { get; set; }
        int Skinned { get; set; }
        int Quantity { get; }
        int LeatherQuantity { get; set; }
        /// <summary>
        /// Listeners run when the object is skinned.
        /// </summary>
        UnityEvent OnSkinned { get; }
    }
}
