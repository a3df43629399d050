namespace Prinelix
{
    /// <summary>
    /// Provides an easy way of defining a custom interactive object classification.
    /// </summary>
    public enum InteractiveObjectClassification
    {
        /// <summary>
        /// NONE is zero, meaning no classification.
        /// </summary>
        NONE,
        Tool,
        Craftable,
        Medical,
        Food,
        Awesome
    }
}
