/*
 * Gathers wave queries from registered objects into one shared list and, on every physics step,
 * passes the whole list to the ocean in a single QueryWaves call.
 */
using Ceto;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix
{
    public class BuoyancyManager : Singleton<BuoyancyManager>
    {
        private readonly List<WaveQuery> _waveQueries = new List<WaveQuery>();

        public void Add(IQueryWaves obj)
        {
            _waveQueries.AddRange(obj.WaveQueries);
        }

        public void Remove(IQueryWaves obj)
        {
            foreach (var query in obj.WaveQueries)
            {
                // List.Remove drops only the first matching entry, so a query added twice needs
                // two Remove calls to be cleared.
                _waveQueries.Remove(query);
            }
        }

        private void FixedUpdate()
        {
            Ocean.Instance.QueryWaves(_waveQueries);
        }
    }
}
