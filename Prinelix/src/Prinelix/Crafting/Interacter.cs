/*
 * Turns what the raycaster points at into a list of interaction actions and runs them from the
 * interact button. On each enter, the list is cleared, GetInteractionActions subscribers add their
 * actions, and then the interactable's own hold action is added. CheckInput tells a tap from a
 * hold. A short press raises InteractingFellThrough, which the holder uses for pickups; holding
 * past 0.35 s runs the first action. Leaving an object clears the list and the stored
 * interactable.
 */
using UnityEngine;
using System.Collections.Generic;
using Prinelix.Utilities;

namespace Prinelix.Crafting
{
    /// <summary>
    /// Placeholder interacter whose event is declared but never raised.
    /// </summary>
    public class NullInteracter : NullObject<NullInteracter>, IInteracter
    {
        public event System.Action<IBase> GetInteractionActions;
    }

    public class Interacter : MonoBehaviour, IGameInputHandler, INeedPlayerComponent, IInteracter
    {
        private List<IGameAction> _interactionActions = new List<IGameAction>();

        public IList<IGameAction> InteractionActions => _interactionActions;

        private IPlayer _player;

        IPlayer INeedPlayerComponent.Player => _player;

        private IGameInputController _controller;

        private IInteractable _interactable;

        /// <summary>
        /// One reused action for the interactable's own interaction; its fields are overwritten on
        /// each enter, and DoInteraction reads _interactable when it runs.
        /// </summary>
        GameAction _action = new GameAction();

        /// <summary>
        /// _time is true while a hold is being measured, and _timer counts the seconds since the
        /// press.
        /// </summary>
        private bool _time;
        private float _timer;

        #region Events

        /*
         OnInteractingUpdated(Single: Time Interacted);
        */
        public event FloatEventHandler InteractingUpdated;

        protected virtual void OnInteractingUpdated(float value)
        {
            InteractingUpdated?.Invoke(value);
        }

        /*
         OnInteractingFinished();
        */
        public event EmptyEventHandler InteractingFinished;

        protected virtual void OnInteractingFinished()
        {
            InteractingFinished?.Invoke();
        }

        /*
         OnInteractingFellThrough();
        */
        public event EmptyEventHandler InteractingFellThrough;

        protected virtual void OnInteractingFellThrough()
        {
            InteractingFellThrough?.Invoke();
        }

        /*
         OnGetInteractionActions(IBase: Object Entered);
        */
        public event System.Action<IBase> GetInteractionActions;

        protected virtual void OnGetInteractionActions(IBase obj)
        {
            GetInteractionActions?.Invoke(obj);
        }

        #endregion

        public void Initialize(IGameInputController controller)
        {
            _controller = controller;
            _controller.Raycaster.EnterObject += Raycaster_EnterObject;
            _controller.Raycaster.LeaveObject += Raycaster_LeaveObject;
        }

        public void SetPlayer(IPlayer player)
        {
            _player = player;
        }

        private void OnDestroy()
        {
            _controller.Raycaster.EnterObject -= Raycaster_EnterObject;
            _controller.Raycaster.LeaveObject -= Raycaster_LeaveObject;

            // Drops every subscriber so the destroyed component no longer calls into them.
            InteractingUpdated = null;
            InteractingFinished = null;
            InteractingFellThrough = null;
            GetInteractionActions = null;
        }

        private void Raycaster_EnterObject(IBase obj)
        {
            _interactionActions.Clear();
            // Subscriber actions are added before CheckInteraction adds its own, which decides
            // which action a hold runs.
            OnGetInteractionActions(obj);
            CheckInteraction();
        }

        private void Raycaster_LeaveObject(IBase obj)
        {
            _interactionActions.Clear();
            _interactable = null;
        }

        private void CheckInteraction()
        {
            _interactable = _controller.Raycaster.CurrentObject as IInteractable;
            if (!_interactable.IsNullOrDestroyed() && _interactable.CanInteract)
            {
                string description = _interactable.GetInteractionDescription(_player.Holder.CurrentObject);
                // An interactable that gives no description for the held item offers no action.
                if (string.IsNullOrEmpty(description))
                {
                    return;
                }
                _action.PlayerActionRequiredDescription = "HOLD";
                _action.ResultingActionDescription = description;
                _action.Action = DoInteraction;
                _interactionActions.Add(_action);
            }
        }

        public void CheckInput()
        {
            if(_time)
            {
                _timer += Time.deltaTime;
                OnInteractingUpdated(_timer);
                // Example: released at 0.2 s, this is a tap and raises fall-through and then
                // finished. Held on, the first frame past 0.35 s runs the first action. A release
                // at exactly 0.35 s also counts as a hold.
                if (_timer > .35f || !_player.Input.GetButton((int)RewiredManager.Actions.Interact))
                {
                    _time = false;
                    if(_timer < 0.35f)
                    {
                        OnInteractingFellThrough();
                        OnInteractingFinished();
                    }
                    else
                    {
                        // The first action added wins, so one supplied by a GetInteractionActions
                        // subscriber, such as FireLighter's, comes before the interactable's own.
                        _interactionActions.First()?.DoAction(_player.Holder.CurrentObject);
                        OnInteractingFinished();
                    }
                }
            }
            else if (_player.Input.GetButtonDown((int)RewiredManager.Actions.Interact))
            {

                if (_interactionActions.Count > 0)
                {
                    _timer = 0f;
                    _time = true;
                }
                else
                {
                    // With no actions, a press goes straight to fall-through without timing a
                    // hold.
                    OnInteractingFellThrough();
                }
            }
        }

        public void DoInteraction(IBase obj = null)
        {
            if (!_interactable.IsNullOrDestroyed())
            {
                // Passes the held object to the interactable along with the player.
                IInteractableMixins.Interact_(_interactable, _player, obj);
            }
        }
    }
}
