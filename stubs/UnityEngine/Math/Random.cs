// Engine stand-in (UnityEngine): Random, a seedable xorshift128 generator with the engine's ranges.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static uint _x, _y, _z, _w;

        static Random() => InitState(Environment.TickCount);

        public static void InitState(int seed)
        {
            _x = (uint)seed;
            _y = _x * 1812433253u + 1u;
            _z = _y * 1812433253u + 1u;
            _w = _z * 1812433253u + 1u;
        }

        [Obsolete("Deprecated. Use InitState() function or Random.state property instead.")]
        public static int seed { set => InitState(value); }

        static uint Next()
        {
            uint t = _x ^ (_x << 11);
            _x = _y; _y = _z; _z = _w;
            return _w = _w ^ (_w >> 19) ^ t ^ (t >> 8);
        }

        // 0..1 inclusive of both ends
        public static float value => (Next() & 0x7FFFFFu) / 8388607f;

        public static float Range(float min, float max) => min + (max - min) * value;
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (min < max) return (int)(min + Next() % (uint)((long)max - min));
            return (int)(min - Next() % (uint)((long)min - max));
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f), a = Range(0f, 2f * MathF.PI), r = MathF.Sqrt(MathF.Max(0f, 1f - z * z));
                return new Vector3(r * MathF.Cos(a), r * MathF.Sin(a), z);
            }
        }
        public static Vector3 insideUnitSphere => onUnitSphere * MathF.Cbrt(value);
        public static Vector2 insideUnitCircle
        {
            get
            {
                float a = Range(0f, 2f * MathF.PI), r = MathF.Sqrt(value);
                return new Vector2(r * MathF.Cos(a), r * MathF.Sin(a));
            }
        }
    }

    [Serializable]
    public struct LayerMask
    {
        int _mask;

        /// <summary>
        /// Read-only in this stub, while Unity's LayerMask.value can also be set, so a new mask can
        /// only be assigned here through the implicit int conversion.
        /// </summary>
        public int value => _mask;
        public static implicit operator int(LayerMask m) => m._mask;
        public static implicit operator LayerMask(int i) => new LayerMask { _mask = i };
        public override string ToString() => _mask.ToString();
    }
}
