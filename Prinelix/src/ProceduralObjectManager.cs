/*
 * Data-only behaviour listing, per biome type, the zone objects used for procedural generation.
 */
using FullInspector;
using System.Collections.Generic;
using static Zone;

public class BiomeCategory
{
    public BiomeType Biome;

    public List<ZoneObjects> ProceduralObjects;
}

public class ProceduralObjectManager : BaseBehavior
{
    public List<BiomeCategory> BiomeGeneration;
}
