/*
 * Fixed pose used as an attaching anchor. The Transform constructor copies the world position and
 * rotation once. Because IsKinematic returns true, the paddle never starts a follow coroutine for
 * this anchor.
 */
using UnityEngine;

namespace Prinelix.Crafting {
    [System.Serializable]
    public struct StaticAttachingAnchor : IAttachingAnchor {
        [SerializeField]
        private Vector3 _position;
        [SerializeField, EulerAngles]
        private Quaternion _rotation;
        public StaticAttachingAnchor(Vector3 position, Quaternion rotation) {
            _position = position;
            _rotation = rotation;
        }

        public StaticAttachingAnchor(Transform transform) {
            _position = transform.position;
            _rotation = transform.rotation;
        }

        public Vector3 GetPosition() {
            return _position;
        }

        public Quaternion GetRotation() {
            return _rotation;
        }

        public bool IsKinematic() {
            return true;
        }
    }
}
