namespace Prinelix
{
    /// <summary>
    /// Provides an easy way of defining and managing smokable abilities.
    /// </summary>
    public interface ISmokable
    {
        /// <summary>
        /// Component handling smoking of this object.
        /// </summary>
        Smoking Smoking { get; }
    }
}
