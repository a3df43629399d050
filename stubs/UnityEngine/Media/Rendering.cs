// Engine stand-in (UnityEngine): renderers, materials, shaders, meshes, textures, cameras, lights, LOD
// groups, quality settings and gizmos. They hold their state (materials and their properties, mesh
// data, pixels, camera settings) and draw nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Renderer
    {
        Material[] _materials = new Material[0];
        bool _ownMaterials;
        MaterialPropertyBlock _block;

        public bool enabled { get; set; } = true;
        public bool castShadows { get; set; } = true;
        public bool receiveShadows { get; set; } = true;

        public Material sharedMaterial
        {
            get => _materials.Length > 0 ? _materials[0] : null;
            set
            {
                var m = _materials.Length > 0 ? (Material[])_materials.Clone() : new Material[1];
                m[0] = value;
                _materials = m;
                _ownMaterials = false;
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])_materials.Clone();
            set { _materials = value != null ? (Material[])value.Clone() : new Material[0]; _ownMaterials = false; }
        }

        // Reading material(s) gives this renderer its own copies of the shared materials, as the engine does.
        public Material[] materials
        {
            get
            {
                if (!_ownMaterials)
                {
                    _materials = _materials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
                    _ownMaterials = true;
                }
                return (Material[])_materials.Clone();
            }
        }

        /// <summary>
        /// Read-only in this stub, while Unity's Renderer.material can also be assigned.
        /// </summary>
        public Material material { get { var m = materials; return m.Length > 0 ? m[0] : null; } }

        public void GetPropertyBlock(MaterialPropertyBlock dest) => dest.CopyFrom(_block);

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            _block = properties == null ? null : new MaterialPropertyBlock();
            _block?.CopyFrom(properties);
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class TrailRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] _positions = new Vector3[0];

        public int positionCount
        {
            get => _positions.Length;
            set => Array.Resize(ref _positions, Math.Max(0, value));
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index >= 0 && index < _positions.Length) _positions[index] = position;
            else Debug.LogError("LineRenderer.SetPosition index out of bounds!");
        }

        public Vector3 GetPosition(int index) => index >= 0 && index < _positions.Length ? _positions[index] : Vector3.zero;
    }

    public sealed class MeshFilter : Component
    {
        Mesh _mesh;

        public Mesh sharedMesh { get => _mesh; set => _mesh = value; }
        /// <summary>
        /// This stub has only the setter, while reading MeshFilter.mesh in Unity gives the filter
        /// its own instance of the shared mesh.
        /// </summary>
        public Mesh mesh { set => _mesh = value; }
    }

    public sealed partial class Mesh
    {
        Vector3[] _vertices = new Vector3[0], _normals = new Vector3[0];
        Vector2[] _uv = new Vector2[0];
        List<int[]> _subMeshes = new List<int[]> { new int[0] };

        static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();

        public Bounds bounds { get; set; }
        public int subMeshCount => _subMeshes.Count;
        /// <summary>
        /// This stub gives vertices, uv and triangles only setters, while Unity's Mesh lets each of
        /// them be read back.
        /// </summary>
        public Vector3[] vertices { set { _vertices = Copy(value); RecalculateBounds(); } }
        public Vector3[] normals { get => Copy(_normals); set => _normals = Copy(value); }
        public Vector2[] uv { set => _uv = Copy(value); }

        // Setting the triangles makes a single submesh.
        public int[] triangles
        {
            set { _subMeshes = new List<int[]> { Copy(value) }; RecalculateBounds(); }
        }

        public int[] GetTriangles(int submesh) => Copy(_subMeshes[submesh]);

        public void SetTriangles(int[] triangles, int submesh)
        {
            while (_subMeshes.Count <= submesh) _subMeshes.Add(new int[0]);
            _subMeshes[submesh] = Copy(triangles);
            RecalculateBounds();
        }

        public void RecalculateBounds()
        {
            var b = new Bounds();
            if (_vertices.Length > 0)
                b.SetMinMax(_vertices.Aggregate(Vector3.Min), _vertices.Aggregate(Vector3.Max));
            bounds = b;
        }
    }

    public partial class Material
    {
        Dictionary<string, object> _props = new Dictionary<string, object>();

        Material() { }
        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            _props = new Dictionary<string, object>(source._props);
        }

        public Shader shader { get; set; }

        /// <summary>
        /// This stub has only the setter, while Unity's Material.color also has a getter.
        /// </summary>
        public Color color { set => _props["_Color"] = value; }

        public void SetFloat(string name, float value) => _props[name] = value;
        public float GetFloat(string name) => _props.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public void SetTexture(string name, Texture value) => _props[name] = value;
        public Texture GetTexture(string name) => _props.TryGetValue(name, out var v) ? v as Texture : null;
        public void SetTextureOffset(string name, Vector2 value) => _props[name + "_Offset"] = value;
    }

    public sealed class MaterialPropertyBlock
    {
        Dictionary<string, float> _floats = new Dictionary<string, float>();

        public void SetFloat(string name, float value) => _floats[name] = value;
        public float GetFloat(string name) => _floats.TryGetValue(name, out var v) ? v : 0f;

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            _floats.Clear();
            if (other != null) foreach (var p in other._floats) _floats[p.Key] = p.Value;
        }
    }

    public sealed class Shader : Object
    {
        internal static readonly Dictionary<string, object> s_globals = new Dictionary<string, object>();
        static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

        // Every shader name is known: the stand-in draws nothing, so a shader is just its name.
        public static Shader Find(string name)
        {
            // Unity's Shader.Find gives null for a name it cannot find, so a null check after a
            // call never fires here.
            if (!s_shaders.TryGetValue(name, out var shader) || shader == null) s_shaders[name] = shader = new Shader { name = name };
            return shader;
        }

        public static void SetGlobalFloat(string name, float value) => s_globals[name] = value;
        public static void SetGlobalColor(string name, Color value) => s_globals[name] = value;

        // Nothing is compiled for a GPU in the stand-in, so there is nothing to warm up.
        public static void WarmupAllShaders() { }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public partial class Texture
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public partial class Texture2D
    {
        internal static Texture2D s_black;
        Color[] _pixels;

        Texture2D() { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true, false) { }

        /// <summary>
        /// This stub ignores the format, mip chain and linear arguments, while Unity uses them to
        /// choose the pixel storage and whether mipmaps exist.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            this.width = width;
            this.height = height;
        }

        public static Texture2D blackTexture => s_black ??= new Texture2D(4, 4) { name = "BlackTexture" };

        // Row-major, bottom row first; sized to width x height when first used.
        Color[] Pixels => _pixels != null && _pixels.Length == width * height ? _pixels : (_pixels = new Color[width * height]);

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) Pixels[y * width + x] = color;
        }

        public Color[] GetPixels() => (Color[])Pixels.Clone();

        // The pixels live in memory only; there is no GPU copy to upload them to.
        public void Apply() { }
    }

    public class RenderTexture : Texture { }

    public sealed class Camera : Behaviour
    {
        internal static readonly List<Camera> s_all = new List<Camera>();

        // The first enabled camera, on an active object, tagged "MainCamera".
        public static Camera main => s_all.FirstOrDefault(c => c && c.isActiveAndEnabled && c.CompareTag("MainCamera"));

        public float fieldOfView { get; set; } = 60f;
        /// <summary>
        /// Get-only and always null in this stub, while Unity's Camera.targetTexture can be set so
        /// the camera renders into that texture.
        /// </summary>
        public RenderTexture targetTexture { get; }
    }

    public sealed class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public class LODGroup : Component
    {
        // -1: the level follows the distance to the camera.
        internal int _forcedLod = -1;

        public void ForceLOD(int index) => _forcedLod = index;
    }

    public static class QualitySettings
    {
        public static int pixelLightCount { get; set; } = 4;
    }

    // Gizmos are editor drawings; the stand-in has no view, so they draw nothing.
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
