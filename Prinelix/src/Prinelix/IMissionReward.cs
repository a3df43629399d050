namespace Prinelix
{
    using UnityEngine;

    /// <summary>
    /// Provides an easy way of defining mission rewards.
    /// </summary>
    public interface IMissionReward
    {
        /// <summary>
        /// Quantity is the number awarded.
        /// </summary>
        string Name { get; }
        int Quantity { get; }
        /// <summary>
        /// DoReward grants the reward.
        /// </summary>
        Sprite GetIcon();
        void DoReward();
    }
}
