namespace Prinelix
{
    using UnityEngine;

    /// <summary>
    /// Provides an easy way of defining disintegratable objects.
    /// </summary>
    public interface IDisintegratable : IBase
    {
        /// <summary>
        /// Lower-case name; these are the renderers affected when the object disintegrates.
        /// </summary>
        Renderer[] renderers { get; }
    }
}
