using System;
using Ceto;
using UnityEngine;

namespace Prinelix
{
    /// <summary>
    /// The player's view: its camera, the mouse look that turns it and the movement that places it.
    /// ToggleUnderwater is raised as the view goes below or above the ocean's surface.
    /// </summary>
    public class PlayerCamera : MonoBehaviour
    {
        [SerializeField]
        private Camera _camera;
        [SerializeField]
        private MouseLook _mouseLook;
        [SerializeField]
        private CameraMovement _cameraMovement;

        private bool _underwater;

        public Camera Camera => _camera;
        public MouseLook MouseLook => _mouseLook;
        public CameraMovement CameraMovement => _cameraMovement;

        public event Action<bool> ToggleUnderwater;

        private void Awake()
        {
            Cameras.AllCameras.Add(this);
            _camera.fieldOfView = Cameras.DefaultFOV;
        }

        private void OnDestroy()
        {
            Cameras.AllCameras.Remove(this);
            ToggleUnderwater = null;
        }

        private void LateUpdate()
        {
            Vector3 position = transform.position;
            bool underwater = position.y < Ocean.Instance.QueryWaves(position.x, position.z);
            if (underwater != _underwater)
            {
                _underwater = underwater;
                ToggleUnderwater?.Invoke(underwater);
            }
        }

        // A frozen view no longer follows the mouse.
        public void Freeze(bool freeze)
        {
            _mouseLook.Freeze(freeze);
        }

        public PrinelixRay GetRay(float length)
        {
            return new PrinelixRay(transform.position, transform.forward, length);
        }
    }
}
