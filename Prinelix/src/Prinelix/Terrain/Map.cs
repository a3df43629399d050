using Prinelix.Serialization.Json;

namespace Prinelix.Terrain
{
    // One zone's terrain: normalized heights (rows along z) and what the map editor records about
    // it. A custom map brings its own objects; a generated one gets them from the zone generator.
    public class Map
    {
        public class MapEditorData
        {
            public string Name;
            public string Id;
            public int VersionNumber;
            public Zone.BiomeType Biome;
        }

        public float[,] HeightmapData;
        public MapEditorData EditorData = new MapEditorData();
        public JObject ObjectData;

        public bool IsCustomMap()
        {
            return ObjectData != null && !ObjectData.IsNull();
        }
    }
}
