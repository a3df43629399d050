using UnityEngine;

namespace Prinelix
{
    // A stand-in model: a mesh and material copied from the real thing (a nocked arrow, a hooked
    // fish, a terrain imposter).
    public class RenderableProxy : MonoBehaviour
    {
        [PREFAB_PROCESSOR_GetComponent, SerializeField] private MeshFilter _meshFilter;
        [PREFAB_PROCESSOR_GetComponent, SerializeField] private MeshRenderer _meshRenderer;

        public MeshFilter MeshFilter => _meshFilter ? _meshFilter : (_meshFilter = GetComponent<MeshFilter>());
        public MeshRenderer MeshRenderer => _meshRenderer ? _meshRenderer : (_meshRenderer = GetComponent<MeshRenderer>());
    }
}
