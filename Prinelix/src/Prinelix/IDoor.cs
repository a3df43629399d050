namespace Prinelix
{
    using UnityEngine;

    /// <summary>
    /// Provides an easy way of defining and managing doors.
    /// </summary>
    public interface IDoor : IBase
    {
        /// <summary>
        /// A single entity may drive several Door parts together.
        /// </summary>
        Door[] Doors { get; }
        bool IsOpened { get; set; }
        /// <summary>
        /// IsOpening is tracked apart from IsOpened for a door still moving.
        /// </summary>
        bool IsOpening { get; set; }
        AudioClip OpenSound { get; }
        AudioClip CloseSound { get; }
    }
}
