using UnityEngine;

namespace Prinelix
{
    // Draws one fish: the fish hands it the mesh and material of its current LOD and hides it
    // while hooked.
    public class FishRendererBase : MonoBehaviour
    {
        [SerializeField, PREFAB_PROCESSOR_GetComponent] private MeshFilter _meshFilter;
        [SerializeField, PREFAB_PROCESSOR_GetComponent] private MeshRenderer _meshRenderer;

        private bool _active = true;

        public bool Visible => _active && isActiveAndEnabled;

        public virtual void SetActive(bool active)
        {
            _active = active;
            if (_meshRenderer)
                _meshRenderer.enabled = active;
        }

        public virtual void SetMesh(Mesh mesh)
        {
            if (_meshFilter)
                _meshFilter.sharedMesh = mesh;
        }

        public virtual void SetMaterial(Material material)
        {
            if (_meshRenderer)
                _meshRenderer.sharedMaterial = material;
        }
    }
}
