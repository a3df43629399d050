using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.Utilities
{
    public static class ListTools
    {
        public static bool DoesntContain<T>(this ICollection<T> collection, T item)
        {
            return !collection.Contains(item);
        }

        // Unlike Linq's First, an empty list gives the default (null) instead of throwing.
        public static T First<T>(this IList<T> list)
        {
            return list.Count > 0 ? list[0] : default(T);
        }

        // Fisher-Yates, in place, with the engine's random generator.
        public static void Shuffle<T>(this IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = Random.Range(0, i + 1);
                T item = list[i];
                list[i] = list[j];
                list[j] = item;
            }
        }
    }
}
