/*
 * Converts 257-by-257 height arrays to and from greyscale textures, and turns map names into save
 * names by replacing spaces with underscores.
 */
using UnityEngine;

namespace Prinelix
{
    public static class MapTools
    {
        public static Texture2D CreateHeightmapTexture(float[,] heightData)
        {
            Texture2D tex = new Texture2D(257, 257, TextureFormat.ARGB32, false, false);

            for (int x = 0; x < 257; x++)
            {
                for (int y = 0; y < 257; y++)
                {
                    float height = heightData[x, y];
                    float depth = 1f;

                    // Height scaled by 150, minus 100, goes negative below about 0.667: a height
                    // of 0.5 gives -25, so that texel becomes black with alpha 0 and reads back as
                    // 0.
                    float waterHeight = height * 150f - Mathf.Abs(-100);

                    if (waterHeight < 0f)
                    {
                        height = 0f;
                        depth = 0f;
                    }

                    Color color = new Color(height, height, height, depth);

                    // The pixel column is the array's second index and the row is its first,
                    // matching how GetHeightsFromTexture reads them back.
                    tex.SetPixel(y, x, color);
                }
            }

            tex.Apply();

            return tex;
        }

        public static float[,] GetHeightsFromTexture(Texture2D heightmap)
        {
            float[,] heights = new float[257, 257];

            // GetPixels is row-major, so index y * 257 + x expects a texture exactly 257 wide; the
            // grayscale of a colour with equal channels is that channel.
            Color[] color = heightmap.GetPixels();

            for (int x = 0; x < 257; x++)
            {
                for (int y = 0; y < 257; y++)
                {
                    Color pixel = color[y * 257 + x];
                    heights[y, x] = pixel.grayscale;
                }
            }

            return heights;
        }

        public static string FormatNameForSave(string mapName)
        {
            return mapName.Replace(" ", "_");
        }
    }
}
