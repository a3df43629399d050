using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.Rendering
{
    // An object's drawn meshes (every MeshRenderer with a mesh below it, inactive ones too), for
    // billboards; Initialize collects them again after the object was built or loaded.
    public class LodController : MonoBehaviour, IBillboardController
    {
        [SerializeField] private bool _terrainBillboard = true;
        [SerializeField] private int _textureSize = 256;

        private List<RenderableObject> _renderables;

        public bool TerrainBillboard => _terrainBillboard;
        public Vector3 Position => transform.position;
        public Quaternion Rotation => transform.rotation;
        public int TextureSize => _textureSize;

        public void Initialize()
        {
            _renderables = new List<RenderableObject>();
            foreach (MeshRenderer meshRenderer in GetComponentsInChildren<MeshRenderer>(true))
            {
                MeshFilter meshFilter = meshRenderer.GetComponent<MeshFilter>();
                if (meshFilter != null && meshFilter.sharedMesh != null)
                {
                    _renderables.Add(new RenderableObject(meshRenderer, meshFilter));
                }
            }
        }

        public IList<RenderableObject> GetObjectsToBillboard()
        {
            if (_renderables == null)
            {
                Initialize();
            }
            return _renderables;
        }
    }
}
