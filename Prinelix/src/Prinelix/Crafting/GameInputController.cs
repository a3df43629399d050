using System.Collections.Generic;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Crafting
{
    public interface IGameInputHandler
    {
        void Initialize(IGameInputController controller);
        void CheckInput();
    }

    public interface IGameInputController
    {
        Raycaster Raycaster { get; }
        Interacter Interacter { get; }
        IDragger Dragger { get; }
        // A handler running a sequence claims the input; null gives it back to all.
        IGameInputHandler CurrentHandler { get; set; }
        void Subscribe(IGameInputHandler handler);
        void Unsubscribe(IGameInputHandler handler);
    }

    public interface IDragger
    {
        bool CanDrag { get; set; }
        IDraggable Draggable { get; }
    }

    /// <summary>
    /// Runs the player's input handlers each frame in the order they subscribed (the raycaster
    /// first, so the others see what the player looks at), or only the one that has claimed the
    /// input. A handler is initialized when it subscribes.
    /// </summary>
    public class GameInputController : MonoBehaviour, IGameInputController
    {
        private readonly List<IGameInputHandler> _handlers = new List<IGameInputHandler>();
        private Raycaster _raycaster;
        private Interacter _interacter;
        private IDragger _dragger;

        public Raycaster Raycaster => _raycaster ? _raycaster : _raycaster = GetComponentInChildren<Raycaster>(true);
        public Interacter Interacter => _interacter ? _interacter : _interacter = GetComponentInChildren<Interacter>(true);
        public IDragger Dragger => _dragger ?? (_dragger = GetComponentInChildren<IDragger>(true));

        public IGameInputHandler CurrentHandler { get; set; }

        public void Subscribe(IGameInputHandler handler)
        {
            if (handler != null && !_handlers.Contains(handler))
            {
                _handlers.Add(handler);
                handler.Initialize(this);
            }
        }

        public void Unsubscribe(IGameInputHandler handler)
        {
            _handlers.Remove(handler);
            if (CurrentHandler == handler)
            {
                CurrentHandler = null;
            }
        }

        private void Update()
        {
            if (CurrentHandler.IsNullOrDestroyed())
            {
                CurrentHandler = null;
            }
            if (CurrentHandler != null)
            {
                CurrentHandler.CheckInput();
                return;
            }
            foreach (IGameInputHandler handler in _handlers.ToArray())
            {
                if (!handler.IsNullOrDestroyed())
                {
                    handler.CheckInput();
                }
            }
        }
    }
}
