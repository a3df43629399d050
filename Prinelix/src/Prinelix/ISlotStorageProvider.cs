/*
 * Something that hands out a slot storage of T values.
 */
namespace Prinelix
{
    public interface ISlotStorageProvider<T>
    {
        ISlotStorage<T> GetSlotStorage();
    }
}
