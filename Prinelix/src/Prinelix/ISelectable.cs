namespace Prinelix
{
    /// <summary>
    /// Provides an easy way of defining selectable objects.
    /// </summary>
    public interface ISelectable : IBase
    {
        /// <summary>
        /// Component that handles selection of this object.
        /// </summary>
        Selecting Selecting { get; }
    }
}
