// Engine stand-in (UnityEngine): Terrain (holds its settings, samples heights) and TerrainData (a square heightmap
// of normalized heights, rows along z, with bilinear height and normal lookups).
namespace UnityEngine
{
    public class Terrain : Behaviour
    {
        public TerrainData terrainData { get; set; }
        public float heightmapPixelError { get; set; } = 5f;
        public float basemapDistance { get; set; } = 1000f;
        public float detailObjectDistance { get; set; } = 80f;

        public static Terrain activeTerrain => PhysicsWorld.ActiveTerrain();

        // Height at a world position, relative to the terrain's own height.
        public float SampleHeight(Vector3 worldPosition)
        {
            var d = terrainData;
            if (d == null) return 0f;
            var p = worldPosition - transform.position;
            return d.HeightAt(p.x, p.z);
        }
    }

    public class TerrainData : Object
    {
        float[,] _heights = new float[33, 33];

        public Vector3 size { get; set; } = new Vector3(1000f, 600f, 1000f);

        public int heightmapResolution
        {
            get => _heights.GetLength(0);
            // Any value from 33 to 4097 is kept as given; Unity rounds it to a power of two plus
            // one.
            set { int r = Mathf.Clamp(value, 33, 4097); _heights = new float[r, r]; }
        }

        public float[,] GetHeights(int xBase, int yBase, int width, int height)
        {
            var r = new float[height, width];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++) r[y, x] = _heights[yBase + y, xBase + x];
            return r;
        }

        /// <summary>
        /// Rows or columns past the heightmap edge are skipped here; Unity throws for them.
        /// </summary>
        public void SetHeights(int xBase, int yBase, float[,] heights)
        {
            int res = heightmapResolution;
            for (int y = 0; y < heights.GetLength(0) && yBase + y < res; y++)
                for (int x = 0; x < heights.GetLength(1) && xBase + x < res; x++) _heights[yBase + y, xBase + x] = Mathf.Clamp01(heights[y, x]);
        }

        public Vector3 GetInterpolatedNormal(float x, float y) => NormalAt(x * size.x, y * size.z);
        public float GetSteepness(float x, float y) => Vector3.Angle(GetInterpolatedNormal(x, y), Vector3.up);

        // Bilinear height at a terrain-local position, clamped to the edges.
        internal float HeightAt(float lx, float lz)
        {
            int m = heightmapResolution - 1;
            float u = Mathf.Clamp01(lx / Mathf.Max(size.x, 1e-6f)) * m, v = Mathf.Clamp01(lz / Mathf.Max(size.z, 1e-6f)) * m;
            int x0 = Mathf.Min((int)u, m - 1), y0 = Mathf.Min((int)v, m - 1);
            float fx = u - x0, fy = v - y0;
            float a = Mathf.Lerp(_heights[y0, x0], _heights[y0, x0 + 1], fx), b = Mathf.Lerp(_heights[y0 + 1, x0], _heights[y0 + 1, x0 + 1], fx);
            return Mathf.Lerp(a, b, fy) * size.y;
        }

        internal Vector3 NormalAt(float lx, float lz)
        {
            int m = heightmapResolution - 1;
            float ex = size.x / m, ez = size.z / m;
            float dx = (HeightAt(lx + ex, lz) - HeightAt(lx - ex, lz)) / (2f * ex), dz = (HeightAt(lx, lz + ez) - HeightAt(lx, lz - ez)) / (2f * ez);
            return new Vector3(-dx, 1f, -dz).normalized;
        }
    }
}
