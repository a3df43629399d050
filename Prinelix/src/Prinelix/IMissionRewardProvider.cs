namespace Prinelix
{
    /// <summary>
    /// Provides an easy way of managing mission rewards.
    /// </summary>
    public interface IMissionRewardProvider
    {
        /// <summary>
        /// DoRewards grants everything GetRewards returns.
        /// </summary>
        IMissionReward[] GetRewards();
        void DoRewards();
    }
}
