namespace Prinelix
{
    using System;
    using UnityEngine;

    /// <summary>
    /// An object that can be subscribed to cells.
    /// </summary>
    public interface ICellObject : ISaveable
    {
        /// <summary>
        /// Prefab id of this cell object.
        /// </summary>
        string PrefabId { get; }

        /// <summary>
        /// Event triggered when the Cell Object is freed.
        /// </summary>
        event Action<ICellObject> Freed;

        /// <summary>
        /// Event triggered when the Cell Object is destroyed.
        /// </summary>
        event Action<ICellObject> Destroyed;

        /// <summary>
        /// Subscribes the cell object to a cell.
        /// </summary>
        void Subscribe(ICell cell);

        /// <summary>
        /// Unsubscribes the cell object from a cell.
        /// </summary>
        void Unsubscribe(ICell cell);

        /// <summary>
        /// Destroy the object.
        /// </summary>
        void Destroy();

        /// <summary>
        /// Free the object.
        /// </summary>
        void Free();

        /// <summary>
        /// Get the bounding area of the object.
        /// </summary>
        Bounds GetBounds();
    }
}
