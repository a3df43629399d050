namespace Prinelix
{
    /// <summary>
    /// A container for creating cell objects.
    /// </summary>
    /// <typeparam name="T">Be an ICellObject type.</typeparam>
    public interface ICreateCellObjects<T> where T : ICellObject
    {
        /// <summary>
        /// Create a new cell object from the prefab.
        /// </summary>
        /// <param name="prefab">Object prefab.</param>
        T CreateCellObject(T prefab);
    }
}
