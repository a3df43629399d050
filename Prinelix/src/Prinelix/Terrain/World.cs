using System;
using System.Collections.Generic;
using System.IO;
using Prinelix.Serialization.Json;
using UnityEngine;
using Random = System.Random;

namespace Prinelix.Terrain
{
    // The 5 x 5 maps of the world, generated from the world seed: an island in the middle (the
    // starting zone), the others a seeded mix of islands and open sea. A saved game first takes
    // back the seed it was made with, so its maps come out the same. A map made in the editor
    // (Resources/Maps in the data folder) takes the place of the generated one at its Index and
    // brings its own objects.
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

                Dictionary<int, JObject> customMaps = LoadCustomMaps();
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
                        if (customMaps.TryGetValue(index, out JObject custom))
                        {
                            map.EditorData.Name = custom.GetField("Name").GetValue<string>();
                            map.EditorData.Id = custom.GetField("Id").GetValue<string>();
                            map.EditorData.VersionNumber = custom.GetField("Version").GetValue<int>();
                            map.EditorData.Biome = custom.GetField("Biome").GetValue<Zone.BiomeType>();
                            map.ObjectData = custom.GetField("Objects");
                        }
                        // The zone generator rebuilds its soil map from the same seed.
                        map.HeightmapData = WorldTools.GENERATE_ISLAND_HEIGHTMAP(StrandedWorld.WORLD_SEED - index, map.EditorData.Biome, false);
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

        private static Dictionary<int, JObject> LoadCustomMaps()
        {
            var maps = new Dictionary<int, JObject>();
            string folder = Path.Combine(Application.dataPath, "Resources", "Maps");
            if (Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder, "*.json"))
                {
                    var map = new JObject(File.ReadAllText(file));
                    maps[map.GetField("Index").GetValue<int>()] = map;
                }
            }
            return maps;
        }
    }
}
