namespace Prinelix
{
    /// <summary>
    /// Provides an easy way of creating displayable storables.
    /// </summary>
    public interface ICraftingDisplayableStorable : IDisplayableStorable
    {
        /// <summary>
        /// Returns a float value representing the health of an item.
        /// </summary>
        float GetHealthUnits();

        /// <summary>
        /// Returns a string representing the health of an item.
        /// </summary>
        string GetHealth();

        /// <summary>
        /// Returns the classification of an item.
        /// </summary>
        InteractiveObjectClassification GetClassification();
    }
}
