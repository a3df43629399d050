using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.Terrain
{
    // A far object drawn cheaply: one camera-facing quad (Proxy.quad) stands for its mesh proxies.
    // The quad is baked again when the camera has turned more than angleTolerance degrees round
    // it, or come distanceTolerance units nearer or farther, since the last bake; within
    // maxDistance the proxies themselves are drawn. It shows from the controller's
    // ActivateImposter until the manager takes it back.
    public class TerrainImposter : MonoBehaviour
    {
        public class ImposterProxy
        {
            public MeshRenderer quad;
        }

        public List<RenderableProxy> RenderableProxies = new List<RenderableProxy>();
        public int maxTextureSize;
        public float maxDistance;
        public float angleTolerance;
        public float distanceTolerance;

        private IImposterController _controller;
        private bool _active;
        private Vector3 _bakedDirection;
        private float _bakedDistance;

        public ImposterProxy Proxy { get; } = new ImposterProxy();

        private void Awake()
        {
            var quad = new GameObject("ImposterQuad", typeof(MeshFilter));
            quad.transform.SetParent(transform, false);
            Proxy.quad = quad.AddComponent<MeshRenderer>();
            Proxy.quad.sharedMaterial = TerrainImposterManager.Instance.ImposterMaterial;
            Proxy.quad.enabled = false;
        }

        public void Initialize(IImposterController controller)
        {
            Release();
            _controller = controller;
            _controller.ActivateImposter += Controller_ActivateImposter;
        }

        // Stops listening to the controller and hides until initialized again.
        public void Release()
        {
            if (_controller != null)
            {
                _controller.ActivateImposter -= Controller_ActivateImposter;
                _controller = null;
            }
            _active = false;
            _bakedDirection = Vector3.zero;
        }

        private void Controller_ActivateImposter()
        {
            _active = true;
        }

        private void LateUpdate()
        {
            Camera camera = Camera.main;
            if (!_active || camera == null)
            {
                return;
            }
            Vector3 toCamera = camera.transform.position - transform.position;
            float distance = toCamera.magnitude;
            bool near = distance < maxDistance;
            Proxy.quad.enabled = !near;
            foreach (RenderableProxy proxy in RenderableProxies)
            {
                proxy.MeshRenderer.enabled = near;
            }
            if (!near && (_bakedDirection == Vector3.zero || Vector3.Angle(toCamera, _bakedDirection) > angleTolerance || Mathf.Abs(distance - _bakedDistance) > distanceTolerance))
            {
                Bake(toCamera, distance);
            }
        }

        // Turns the quad to the camera; the picture on it is the proxies seen from there.
        private void Bake(Vector3 toCamera, float distance)
        {
            _bakedDirection = toCamera;
            _bakedDistance = distance;
            Proxy.quad.transform.rotation = Quaternion.LookRotation(-toCamera, Vector3.up);
        }
    }
}
