using System;
using Prinelix.Serialization.Json;

namespace Prinelix.Terrain
{
    // The 5 x 5 maps of the world, generated from the world seed: an island in the middle (the
    // starting zone), the others a seeded mix of islands and open sea. A saved game first takes
    // back the seed it was made with, so its maps come out the same.
    public static class World
    {
        public const int MAP_VERSION = 1;

        private static readonly Zone.BiomeType[] BIOMES =
        {
            Zone.BiomeType.ISLAND,
            Zone.BiomeType.ISLAND_SMALL,
            Zone.BiomeType.ISLAND_ROCK,
            Zone.BiomeType.SHALLOW,
            Zone.BiomeType.MEDIUM,
            Zone.BiomeType.DEEP_SEA
        };

        public static Map[,] MapList { get; private set; }

        public static LoadingResult LoadWorld()
        {
            try
            {
                if (Game.State == GameState.Load)
                {
                    JObject seed = SaveManager.LoadSaveFile()?.GetField(nameof(StrandedWorld))?.GetField("WorldSeed");
                    if (seed)
                    {
                        StrandedWorld.WORLD_SEED = seed.GetValue<int>();
                    }
                }

                int size = StrandedWorld.WORLD_ZONES;
                int centre = size / 2;
                var random = new Random(StrandedWorld.WORLD_SEED);
                var maps = new Map[size, size];
                for (int i = 0; i < size; i++)
                {
                    for (int j = 0; j < size; j++)
                    {
                        int index = i * size + j;
                        Zone.BiomeType biome = i == centre && j == centre ? Zone.BiomeType.ISLAND : BIOMES[random.Next(BIOMES.Length)];
                        var map = new Map();
                        map.EditorData.Name = MapNameGenerator.GenerateRandomMapName(index);
                        map.EditorData.Id = "GENERATED_" + StrandedWorld.WORLD_SEED + "_" + index;
                        map.EditorData.VersionNumber = MAP_VERSION;
                        map.EditorData.Biome = biome;
                        // The zone generator rebuilds its soil map from the same seed.
                        map.HeightmapData = WorldTools.GENERATE_ISLAND_HEIGHTMAP(StrandedWorld.WORLD_SEED - index, biome, false);
                        maps[i, j] = map;
                    }
                }
                MapList = maps;
                return new LoadingResult(true, string.Empty);
            }
            catch (Exception e)
            {
                return new LoadingResult(false, e.ToString());
            }
        }
    }
}
