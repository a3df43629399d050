/*
 * On each CheckInput, casts a ray up to three units from the player camera and tracks which IBase
 * object it hits, raising EnterObject and LeaveObject when that changes. Interacter and Selecter
 * subscribe to these events. Holder and FireLighter call Reset so the next cast raises a fresh
 * enter. The hit is resolved from the collider, then from its rigidbody, then from a RagdollChild.
 */
using UnityEngine;
using Prinelix.Utilities;

namespace Prinelix.Crafting
{
    public class Raycaster : MonoBehaviour, IGameInputHandler, INeedPlayerComponent
    {
        public const float RAYCASTING_DISTANCE = 3f;

        [SerializeField]
        private LayerMask _raycastingMask;
        public LayerMask RaycastingMask => _raycastingMask;

        private IBase _currentObject;
        public IBase CurrentObject => _currentObject;

        private PrinelixRay _ray;
        public PrinelixRay Ray => _ray;

        private RaycastHit _lastHitInfo;
        public RaycastHit LastHitInfo => _lastHitInfo;

        private IPlayer _player;
        IPlayer INeedPlayerComponent.Player => _player;

        #region Events

        /*
         OnEnterObject(IBase: Object Entered);
        */
        public event RaycasterEventHandler EnterObject;

        protected virtual void OnEnterObject(IBase obj)
        {
            EnterObject?.Invoke(obj);
        }

        /*
         OnLeaveObject(IBase: Object Left);
        */
        public event RaycasterEventHandler LeaveObject;

        private IBase _left;        // helps filter out double calls to OnLeaveObject

        protected virtual void OnLeaveObject(IBase obj)
        {
            // Example: leaving A sets _left to A, and a second leave of A is skipped until some
            // other object, or null, has been left.
            if(_left == obj)
            {
                return;
            }
            LeaveObject?.Invoke(obj);
            _left = obj;
        }

        #endregion

        public void Initialize(IGameInputController controller)
        {

        }

        public void SetPlayer(IPlayer player)
        {
            _player = player;
        }

        private void OnDestroy()
        {
            EnterObject = null;
            LeaveObject = null;
        }

        public void CheckInput()
        {
            _ray = _player.PlayerCamera.GetRay(RAYCASTING_DISTANCE);
            if (Physics.Raycast(_ray.BaseRay, out RaycastHit hit, _ray.Length, _raycastingMask))
            {
                IBase potentialObject = hit.collider.GetInterface<IBase>();
                // Falls back to the rigidbody when the collider has no IBase or asks for rigidbody
                // mode, and then to a ragdoll child's interactive object.
                if (potentialObject.IsNullOrDestroyed() || potentialObject.RaycastMode == RaycastMode.Rigidbody)
                {
                    if (hit.rigidbody != null)
                    {
                        potentialObject = hit.rigidbody.GetInterface<IBase>();
                        if (potentialObject.IsNullOrDestroyed())
                        {
                            var child = hit.rigidbody.GetComponent<RagdollChild>();
                            if (child != null)
                            {
                                potentialObject = child.InteractiveObject;
                            }
                        }
                    }
                }

                if (potentialObject.IsNullOrDestroyed())
                {
                    DeselectCurrentObject();
                    return;
                }

                bool isCurrentObjectNull = _currentObject.IsNullOrDestroyed();

                // Compares by game object instance id; looking at the same object again raises
                // nothing and only updates the hit info.
                if (isCurrentObjectNull || _currentObject.gameObject.GetInstanceID() != potentialObject.gameObject.GetInstanceID())
                {
                    if (!isCurrentObjectNull)
                    {
                        OnLeaveObject(_currentObject);
                    }

                    _currentObject = potentialObject;
                    OnEnterObject(_currentObject);
                }

                _lastHitInfo = hit;
                return;
            }

            // A miss deselects. After the real leave of A, LeaveObject can be raised once more
            // with null, then the _left check suppresses it on later misses.
            DeselectCurrentObject();
        }

        private void DeselectCurrentObject()
        {
            OnLeaveObject(_currentObject);
            _currentObject = null;
        }

        public void Reset()
        {
            // Calls LeaveObject directly, bypassing the _left check, and clears the object so the
            // next cast raises EnterObject even for the same object.
            LeaveObject?.Invoke(_currentObject);
            _currentObject = null;
        }
    }
}
