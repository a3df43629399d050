namespace Prinelix
{
    /// <summary>
    /// A container for freeing cell objects.
    /// </summary>
    /// <typeparam name="T">Be an ICellObject type.</typeparam>
    public interface IFreeCellObjects<in T> where T : ICellObject
    {
        /// <summary>
        /// Free a cell object.
        /// </summary>
        /// <param name="obj">Object to free.</param>
        void FreeCellObject(T obj);
    }
}
