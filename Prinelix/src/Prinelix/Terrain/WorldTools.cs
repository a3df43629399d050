using UnityEngine;

namespace Prinelix.Terrain
{
    public static class WorldTools
    {
        private const float SHORE_BAND = 8f;

        // A zone's normalized heightmap (ZONE_HEIGHTMAP_SIZE square, rows along z): seeded fractal
        // noise over the biome's floor, raised towards its peak by a smooth radial falloff for the
        // islands. With soilmap it is instead the seed's finer noise alone, 0 to below 1, that the
        // generator reads as soil strength.
        public static float[,] GENERATE_ISLAND_HEIGHTMAP(int seed, Zone.BiomeType biome, bool soilmap)
        {
            int size = StrandedWorld.ZONE_HEIGHTMAP_SIZE;
            var random = new System.Random(seed);
            float offsetX = (float)random.NextDouble() * 1000f;
            float offsetZ = (float)random.NextDouble() * 1000f;
            GetShape(biome, out float radius, out float floor, out float peak, out float roughness);

            var heights = new float[size, size];
            for (int z = 0; z < size; z++)
            {
                for (int x = 0; x < size; x++)
                {
                    float u = x / (float)(size - 1);
                    float v = z / (float)(size - 1);
                    if (soilmap)
                    {
                        heights[z, x] = Mathf.Min(Noise(u * 12f + offsetX, v * 12f + offsetZ, 3), 0.999f);
                        continue;
                    }
                    // 0 in the middle, 1 at the middle of an edge.
                    float distance = Mathf.Sqrt((u - 0.5f) * (u - 0.5f) + (v - 0.5f) * (v - 0.5f)) * 2f;
                    float shape = radius > 0f ? SmoothStep(1f - distance / radius) : 0f;
                    float height = Mathf.Lerp(floor, peak, shape) + (Noise(u * 4f + offsetX, v * 4f + offsetZ, 4) - 0.5f) * roughness * (0.4f + shape);
                    heights[z, x] = Mathf.Clamp01((height - StrandedWorld.TERRAIN_Y_POSITION) / StrandedWorld.ZONE_HEIGHTMAP_HEIGHT);
                }
            }
            return heights;
        }

        // Radius in half-tiles; floor, peak and roughness in world units (sea level is 0).
        private static void GetShape(Zone.BiomeType biome, out float radius, out float floor, out float peak, out float roughness)
        {
            switch (biome)
            {
                case Zone.BiomeType.ISLAND_SMALL:
                    radius = 0.5f; floor = -30f; peak = 8f; roughness = 8f;
                    break;
                case Zone.BiomeType.ISLAND_ROCK:
                    radius = 0.35f; floor = -45f; peak = 30f; roughness = 14f;
                    break;
                case Zone.BiomeType.SHALLOW:
                case Zone.BiomeType.MISSION:
                    radius = 0f; floor = -12f; peak = -12f; roughness = 8f;
                    break;
                case Zone.BiomeType.MEDIUM:
                    radius = 0f; floor = -45f; peak = -45f; roughness = 12f;
                    break;
                case Zone.BiomeType.DEEP_SEA:
                    radius = 0f; floor = -90f; peak = -90f; roughness = 10f;
                    break;
                default:
                    radius = 0.9f; floor = -25f; peak = 8f; roughness = 4f;
                    break;
            }
        }

        private static float SmoothStep(float t)
        {
            t = Mathf.Clamp01(t);
            return t * t * (3f - 2f * t);
        }

        // Octaves of Perlin noise, each twice as fine and half as strong; 0 to 1.
        private static float Noise(float x, float z, int octaves)
        {
            float sum = 0f, weight = 0f, amplitude = 1f, frequency = 1f;
            for (int i = 0; i < octaves; i++)
            {
                sum += amplitude * Mathf.PerlinNoise(x * frequency, z * frequency);
                weight += amplitude;
                amplitude *= 0.5f;
                frequency *= 2f;
            }
            return sum / weight;
        }

        // Grey levels of the normalized heights, one pixel per height sample.
        public static Texture2D CreateHeightMapTexture(TerrainData terrainData)
        {
            int size = terrainData.heightmapResolution;
            float[,] heights = terrainData.GetHeights(0, 0, size, size);
            var texture = new Texture2D(size, size) { name = "HeightMap" };
            for (int z = 0; z < size; z++)
            {
                for (int x = 0; x < size; x++)
                {
                    float height = heights[z, x];
                    texture.SetPixel(x, z, new Color(height, height, height, 1f));
                }
            }
            texture.Apply();
            return texture;
        }

        // White where the ground is within SHORE_BAND units of sea level, fading to black away
        // from it (the terrain sits at TERRAIN_Y_POSITION).
        public static Texture2D CreateShoreMaskTexture(TerrainData terrainData)
        {
            int size = terrainData.heightmapResolution;
            float[,] heights = terrainData.GetHeights(0, 0, size, size);
            var texture = new Texture2D(size, size) { name = "ShoreMask" };
            for (int z = 0; z < size; z++)
            {
                for (int x = 0; x < size; x++)
                {
                    float height = heights[z, x] * terrainData.size.y + StrandedWorld.TERRAIN_Y_POSITION;
                    float shore = 1f - Mathf.Clamp01(Mathf.Abs(height) / SHORE_BAND);
                    texture.SetPixel(x, z, new Color(shore, shore, shore, shore));
                }
            }
            texture.Apply();
            return texture;
        }
    }
}
