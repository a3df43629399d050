namespace Prinelix
{
    using UnityEngine;

    /// <summary>
    /// Provides an easy way of creating placement settings using normal information.
    /// </summary>
    public interface IPlacementSettings
    {
        /// <summary>
        /// Size of the placed object; placement is held between the two world heights.
        /// </summary>
        Vector3 Size { get; }
        float MinimumWorldHeight { get; }
        float MaximumWorldHeight { get; }
    }
}
