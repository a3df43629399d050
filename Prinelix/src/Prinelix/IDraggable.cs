namespace Prinelix
{
    /// <summary>
    /// Provides an easy way of creating and managing draggable objects.
    /// </summary>
    public interface IDraggable : IPhysical
    {
        /// <summary>
        /// CurrentDrag and CurrentAngularDrag hold the rigidbody drag values used while dragging.
        /// </summary>
        bool CanDrag { get; set; }
        bool IsDragging { get; set; }
        float CurrentDrag { get; set; }
        float CurrentAngularDrag { get; set; }
    }
}
