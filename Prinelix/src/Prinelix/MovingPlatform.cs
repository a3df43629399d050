using UnityEngine;

namespace Prinelix
{
    /// <summary>
    /// A deck that carries the player (a raft). While the player stands on it the body is steadied
    /// with more angular drag, so walking about doesn't rock it; leaving gives its own drag back.
    /// </summary>
    public class MovingPlatform : MonoBehaviour
    {
        [SerializeField]
        private float _angularDragOnBoard = 5f;

        private float _angularDrag;

        public bool Calibrated { get; private set; }

        public void OnEnter()
        {
            var body = GetComponent<Rigidbody>();
            if (body != null)
            {
                _angularDrag = body.angularDrag;
                body.angularDrag = _angularDragOnBoard;
            }
            Calibrated = true;
        }

        public void OnExit()
        {
            var body = GetComponent<Rigidbody>();
            if (Calibrated && body != null)
            {
                body.angularDrag = _angularDrag;
            }
            Calibrated = false;
        }
    }
}
