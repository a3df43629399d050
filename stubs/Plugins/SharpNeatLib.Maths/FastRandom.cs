// Stand-in for SharpNeatLib.Maths.FastRandom: a seeded xorshift128 generator (Marsaglia), so the same
// seed always gives the same sequence.
using System;

namespace SharpNeatLib.Maths
{
    public class FastRandom
    {
        private uint _x, _y, _z, _w;

        public FastRandom() : this(Environment.TickCount) { }

        public FastRandom(int seed) { Reinitialise(seed); }

        public void Reinitialise(int seed)
        {
            // Spreads the seed over the first word; the others start at the paper's values.
            uint s = (uint)seed * 2654435761u + 0x9E3779B9u;
            _x = s ^ (s >> 16);
            _y = 362436069;
            _z = 521288629;
            _w = 88675123;
        }

        private uint NextUInt()
        {
            uint t = _x ^ (_x << 11);
            _x = _y;
            _y = _z;
            _z = _w;
            return _w = _w ^ (_w >> 19) ^ t ^ (t >> 8);
        }

        // [0, 1)
        public double NextDouble() => NextUInt() * (1.0 / 4294967296.0);

        // [0, upperBound)
        public int Next(int upperBound)
        {
            if (upperBound < 0)
                throw new ArgumentOutOfRangeException(nameof(upperBound), upperBound, "upperBound must be >= 0");
            return (int)(NextDouble() * upperBound);
        }

        // [lowerBound, upperBound); lowerBound when both are equal
        public int Next(int lowerBound, int upperBound)
        {
            if (lowerBound > upperBound)
                throw new ArgumentOutOfRangeException(nameof(upperBound), upperBound, "upperBound must be >= lowerBound");
            return lowerBound + (int)(NextDouble() * ((long)upperBound - lowerBound));
        }
    }
}
