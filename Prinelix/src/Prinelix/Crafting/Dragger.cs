using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Crafting
{
    /// <summary>
    /// Drags what the player looks at while the use button is held with empty hands: the body, with
    /// its dragging drags, is pulled toward a point before the view. It lets go when the button is
    /// released or the body can't be dragged (the player stands on it).
    /// </summary>
    public class Dragger : MonoBehaviour, IDragger, IGameInputHandler, INeedPlayerComponent
    {
        private const float HOLD_DISTANCE = 2f;
        private const float PULL = 8f;

        private IPlayer _player;
        private IGameInputController _controller;
        private IDraggable _draggable;

        IPlayer INeedPlayerComponent.Player => _player;

        public bool CanDrag { get; set; } = true;
        public IDraggable Draggable => _draggable;

        public void SetPlayer(IPlayer player)
        {
            _player = player;
        }

        public void Initialize(IGameInputController controller)
        {
            _controller = controller;
        }

        public void CheckInput()
        {
            bool held = CanDrag && _player.Input.GetButton(ActionType.CTRL_ActionPrimary) && _player.Holder.CurrentObject.IsNullOrDestroyed();
            if (_draggable.IsNullOrDestroyed())
            {
                _draggable = null;
                var target = _controller.Raycaster.CurrentObject as IDraggable;
                if (held && _player.Input.GetButtonDown(ActionType.CTRL_ActionPrimary) && !target.IsNullOrDestroyed()
                    && target.CanDrag && target.rigidbody != null && !target.rigidbody.isKinematic)
                {
                    _draggable = target;
                    _draggable.IsDragging = true;
                }
                return;
            }
            if (!held || !_draggable.CanDrag)
            {
                _draggable.IsDragging = false;
                _draggable = null;
                return;
            }
            Transform view = _player.PlayerCamera.transform;
            Rigidbody body = _draggable.rigidbody;
            body.velocity = (view.position + view.forward * HOLD_DISTANCE - body.position) * PULL;
        }
    }
}
