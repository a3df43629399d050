/*
 * Builds a 256 by 256 grid of terrain sample points for a zone, indexed [z, x], that ZoneLoader's
 * procedural placement walks and filters by height, soil strength and steepness. Each point stores
 * a world position, a rotation built from the terrain normal, a steepness and a soil value, and
 * starts unoccupied. The Occupied flag is the only per-point state that placement changes.
 */
using UnityEngine;

namespace Prinelix.Terrain {
    /// <summary>
    /// One sample point; the fields are public and mutable so placement can mark a point Occupied
    /// after putting an object there.
    /// </summary>
    public class GenerationPoints {
        public Vector3 Position;
        public Quaternion Rotation;
        public bool Occupied;
        /// <summary>
        /// Holds the value from TerrainData.GetSteepness, which is in degrees.
        /// </summary>
        public float steepNess;
        /// <summary>
        /// Soil strength read from the regenerated heightmap at the same [z, x] cell.
        /// </summary>
        public float Soilmap;

        public GenerationPoints(Vector3 pos,
                                Quaternion rot,
                                bool occupied,
                                float steepness,
                                float soilmap) {
            Position = pos;
            Rotation = rot;
            Occupied = occupied;
            steepNess = steepness;
            Soilmap = soilmap;
        }
    }

    public static class ZoneObjectGenerator {
        private const int INDEX_SIZE = 256;

        /// <summary>
        /// Returns a new array each call and stores nothing on the zone; the seed only affects the
        /// soil values.
        /// </summary>
        public static GenerationPoints[,] GenerateGridData(this Zone zone,
                                                           int seed) {
            // Spreads 256 points across a 250 unit terrain, roughly 0.977 units apart.
            var scale = 250f / INDEX_SIZE;

            var points = new GenerationPoints[INDEX_SIZE, INDEX_SIZE];

            var terrain = zone.Terrain;
            var terrainData = zone.Terrain.terrainData;
            // 257 samples per side are read, but only indices 0 to 255 are used, so the last row
            // and column are ignored.
            var heightMap = zone.Terrain.terrainData.GetHeights(0,
                                                                0,
                                                                257,
                                                                257);

            // Soil strength comes from a heightmap regenerated from the same seed, indexed with
            // the same z, x order as the terrain heights.
            var denseTerrainData = WorldTools.GENERATE_ISLAND_HEIGHTMAP(StrandedWorld.WORLD_SEED - seed,
                                                                        zone.Biome,
                                                                        true);

            for (var z = 0; z < INDEX_SIZE; z++) {
                for (var x = 0; x < INDEX_SIZE; x++) {
                    // Maps the normalized height, 0 to 1, onto a world height from -100 to 50.
                    var posY = 150f * heightMap[z,
                                                x] +
                               -100f;

                    // For x = 10, the point sits 10 × 0.977 ≈ 9.77 units east of the terrain
                    // origin.
                    var position = new Vector3(terrain.transform.position.x +
                                               scale * x,
                                               posY,
                                               terrain.transform.position.z +
                                               scale * z);

                    // Normalized 0 to 1 coordinates, the form GetInterpolatedNormal and
                    // GetSteepness expect.
                    var normalX = (position.x - terrain.transform.position.x) / 250f;
                    var normalZ = (position.z - terrain.transform.position.z) / 250f;

                    // The normal vector's components are passed in as Euler angles, and the
                    // resulting rotation is what TerrainSnapBias blends toward.
                    var normal = Quaternion.EulerAngles(terrainData.GetInterpolatedNormal(normalX,
                                                                                          normalZ));

                    var steepness = terrainData.GetSteepness(normalX,
                                                             normalZ);

                    points[z,
                           x] = new GenerationPoints(position,
                                                     normal,
                                                     false,
                                                     steepness,
                                                     denseTerrainData[z,
                                                                      x]);
                }
            }

            denseTerrainData = null;

            return points;
        }
    }
}
