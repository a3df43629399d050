namespace Prinelix
{
    using System.Collections.Generic;

    /// <summary>
    /// Provides an easy way of managing flocking.
    /// </summary>
    public interface IFlockProvider
    {
        /// <summary>
        /// Returns every flock this provider owns.
        /// </summary>
        IList<FlockData> GetFlocks();
    }
}
