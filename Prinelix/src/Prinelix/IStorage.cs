namespace Prinelix
{
    using System;
    using System.Collections.Generic;

    using Prinelix.Crafting;

    /// <summary>
    /// Provides an interface for all data providers capable of storing items for later retrieval.
    /// </summary>
    /// <typeparam name="TStoredType">The type of item that will be stored.</typeparam>
    public interface IStorage<TStoredType>
    {
        /// <summary>
        /// Name labels the container.
        /// </summary>
        string Name { get; }
        IList<TStoredType> Storage { get; }

        /// <summary>
        /// Open and Close raise the Opened and Closed events.
        /// </summary>
        void Open();
        void Close();

        /// <summary>
        /// CanPush checks whether obj can be added; Push returns whether it was added.
        /// </summary>
        bool CanPush(TStoredType obj);
        bool Push(TStoredType obj);

        /// <summary>
        /// Pop removes the given object; PopNext works on the next item for the given object.
        /// </summary>
        void Pop(TStoredType obj);

        void PopNext(TStoredType obj);

        /// <summary>
        /// Has checks whether obj is held.
        /// </summary>
        bool Has(TStoredType obj);

        /// <summary>
        /// Select changes the current selection and raises SelectionChanged.
        /// </summary>
        void Select(TStoredType obj);

        /// <summary>
        /// Returns the first stored item of type T, optionally of a given crafting type; T must be
        /// a class.
        /// </summary>
        T Get<T>() where T : class, IPickupable;

        T Get<T>(CraftingType craftingType) where T : class, IPickupable;

        event Action<TStoredType> SelectionChanged;

        event Action<TStoredType> Popped;

        /// <summary>
        /// The bool in Pushed is passed along with each pushed item.
        /// </summary>
        event Action<TStoredType, bool> Pushed;

        event Action Opened;

        event Action Closed;
    }
}
