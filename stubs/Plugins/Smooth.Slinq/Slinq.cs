// Stand-in for Smooth.Slinq: the allocation-free LINQ of the library, here a thin wrapper that hands
// each operator on to System.Linq.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Smooth.Slinq
{
    public static class Slinqable
    {
        public static Slinq<T> Slinq<T>(this IEnumerable<T> source) => new Slinq<T>(source);
    }

    public readonly struct Slinq<T>
    {
        private readonly IEnumerable<T> _source;

        internal Slinq(IEnumerable<T> source) { _source = source ?? Enumerable.Empty<T>(); }

        public Slinq<T> Where(Func<T, bool> predicate) => new Slinq<T>(_source.Where(predicate));
        public Slinq<U> Select<U>(Func<T, U> selector) => new Slinq<U>(_source.Select(selector));
        public List<T> ToList() => _source.ToList();
        public T FirstOrDefault() => _source.FirstOrDefault();
        public T FirstOrDefault(Func<T, bool> predicate) => _source.FirstOrDefault(predicate);
        public bool Any(Func<T, bool> predicate) => _source.Any(predicate);
        public int Count() => _source.Count();
        public Lookup<K, T> ToLookup<K>(Func<T, K> selector) => new Lookup<K, T>(_source.ToLookup(selector));

        public void ForEach(Action<T> action)
        {
            foreach (var item in _source)
                action(item);
        }
    }

    // Groups keep the order in which their keys first appear.
    public sealed class Lookup<K, T>
    {
        private readonly ILookup<K, T> _lookup;

        internal Lookup(ILookup<K, T> lookup) { _lookup = lookup; }

        public Slinq<Grouping<K, T>> SlinqAndDispose() =>
            new Slinq<Grouping<K, T>>(_lookup.Select(g => new Grouping<K, T>(g.Key)));
    }

    // One group of a lookup; the callers only read its key.
    public readonly struct Grouping<K, T>
    {
        public readonly K key;

        internal Grouping(K key) { this.key = key; }
    }
}
