namespace Prinelix
{
    /// <summary>
    /// Provides an easy way of defining the wave queries.
    /// </summary>
    public interface IQueryWaves
    {
        /// <summary>
        /// Ceto wave queries whose results this object uses.
        /// </summary>
        System.Collections.Generic.IEnumerable<Ceto.WaveQuery> WaveQueries { get; }
    }
}
