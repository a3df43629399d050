namespace Prinelix
{
    using System.Collections.Generic;

    using Prinelix.Crafting;

    /// <summary>
    /// Provides an easy way of managing a slot storage data provider.
    /// </summary>
    public interface ISlotStorage<TStoredType> : IStorage<TStoredType>
    {
        /// <summary>
        /// Slot view over the same stored items; SlotCount is the number of slots available.
        /// </summary>
        IList<StorageSlot<TStoredType>> SlotData { get; }
        int SlotCount { get; }
    }
}
