/*
 * Pairs one MeshRenderer with the MeshFilter holding its mesh; LodController makes one per
 * renderer whose filter has a mesh.
 */
using UnityEngine;

namespace Prinelix.Rendering
{
    // One drawn mesh of an object.
    public class RenderableObject
    {
        public readonly MeshRenderer MeshRenderer;
        public readonly MeshFilter MeshFilter;

        public RenderableObject(MeshRenderer meshRenderer, MeshFilter meshFilter)
        {
            MeshRenderer = meshRenderer;
            MeshFilter = meshFilter;
        }
    }
}
