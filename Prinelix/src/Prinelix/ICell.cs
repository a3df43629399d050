namespace Prinelix
{
    using System;
    using UnityEngine;

    /// <summary>
    /// Contains details about a cell.
    /// </summary>
    public interface ICell
    {
        /// <summary>
        /// Id of the cell.
        /// </summary>
        int Id { get; }

        /// <summary>
        /// World position of the cell.
        /// </summary>
        Vector3 Position { get; }

        /// <summary>
        /// Size of the cell.
        /// </summary>
        Vector3 Size { get; }

        /// <summary>
        /// Event triggered when this cell's LOD is changed.
        /// </summary>
        event Action<int> LodChanged;
    }
}
