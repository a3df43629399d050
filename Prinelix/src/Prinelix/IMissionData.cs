namespace Prinelix
{
    /// <summary>
    /// Provides an easy way of defining mission data.
    /// </summary>
    public interface IMissionData
    {
        /// <summary>
        /// Text for display, plus the provider that grants rewards on completion.
        /// </summary>
        string Name { get; }
        string Description { get; }
        IMissionRewardProvider RewardProvider { get; }
    }
}
