/*
 * Base for a vehicle with one operator and a set of passenger seats. StartOperating and
 * StartRiding check the player's state, swap the player's input maps from the default category to
 * the vehicle one and disable their character controller, while StopOperating, StopRiding and
 * Eject reverse this. Operate starts two MEC loops: one in Update copies operator input into
 * Throttle and Steering, and one in FixedUpdate calls the subclass's Move. Both loops end once
 * Operator is null. Operated and Using let other components, such as audio and animation, follow
 * the vehicle's state.
 */
using MEC;
using Prinelix.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix
{
    [Serializable]
    public class VehicleSeat
    {
        public Vector3 Position;
        public Quaternion Rotation;
        /// <summary>
        /// -1 marks a free seat, and GetPassengerSeat finds seats by this id; because the field is
        /// not serialized, each seat starts at -1 rather than at a saved value.
        /// </summary>
        [NonSerialized]
        public int PlayerId = -1;
    }

    public abstract class VehicleMovementBase : MonoBehaviour
    {
        /// <summary>
        /// Input map categories are switched in pairs: entering enables the vehicle category and
        /// disables the default one, and leaving does the reverse.
        /// </summary>
        private const int VEHICLE_MAP_CATEGORY = 10;
        private const int DEFAULT_MAP_CATEGORY = 0;

        public IPlayer Operator { get; set; }
        public bool Operating => Operator != null;
        public Transform OperatingPosition => _operatingPosition;
        public VehicleSeat[] PassengerSeats => _passengerSeats;
        public Rigidbody Rigidbody { get; set; }

        public float Throttle { get; protected set; }
        public float Steering { get; protected set; }

        [SerializeField]
        private Transform _operatingPosition = null;
        [SerializeField]
        private VehicleSeat[] _passengerSeats = null;

        public event Action<bool> Operated;
        protected virtual void OnOperated(bool value)
        {
            Operated?.Invoke(value);
        }

        public event Action Using;
        protected virtual void OnUsing()
        {
            Using?.Invoke();
        }

        private CoroutineHandle _inputSequence;
        private CoroutineHandle _movingSequence;

        public abstract void Move();

        protected virtual float GetVerticalInput()
        {
            return Operator.Movement.GetVerticalInput();
        }

        protected virtual float GetHorizontalInput()
        {
            return Operator.Movement.GetHorizontalInput();
        }

        public virtual float GetEngineLoad()
        {
            return Throttle;
        }

        public virtual bool EngineIsRunning()
        {
            return Operating;
        }

        private void TempCollision(IPlayer player, bool state)
        {
            // Passing true disables the CharacterController for the player's time in the vehicle,
            // and passing false restores it.
            player.Movement.CharacterController.enabled = !state;
        }

        public void Operate(IPlayer player, bool operate)
        {
            // Operator is set before the event fires, so handlers that read Operating or
            // EngineIsRunning already see the new state.
            Operator = player;
            OnOperated(operate);

            if (operate)
            {
                // Input is sampled each frame in Update and applied in FixedUpdate, so Move reads
                // the latest Throttle and Steering.
                _inputSequence = Timing.RunCoroutine(Input_Sequence(), Segment.Update);
                _movingSequence = Timing.RunCoroutine(Movement_Sequence(), Segment.FixedUpdate);
            }
            else
            {
                // Killing is immediate; when called from StopOperating, Operator is already null,
                // so the loops would also end on their next tick.
                Timing.KillCoroutines(_inputSequence);
                Timing.KillCoroutines(_movingSequence);
            }
        }

        public virtual bool StartOperating(IPlayer player)
        {
            // Entering needs an empty driver position, a player who is in no vehicle and is on the
            // ground, and a vehicle that is not overturned; otherwise nothing changes and false is
            // returned.
            if (Operator == null && player.Movement.Vehicle == null && player.Movement.grounded && !IsOverturned())
            {
                TempCollision(player, true);

                player.Input.SetAndCacheMapsEnabled(true, VEHICLE_MAP_CATEGORY);
                player.Input.SetAndCacheMapsEnabled(false, DEFAULT_MAP_CATEGORY);

                player.Holder.SetEnabled(false);
                player.Character.CurrentCharacterPosition = OperatingPosition;
                player.Character.CurrentCharacterPosition.rotation = OperatingPosition.rotation;

                player.Character.HideCurrentItem();
                Operate(player, true);
                return true;
            }
            return false;
        }

        public bool StopOperating(IPlayer player)
        {
            // Only the current operator can stop; anyone else gets false with no change, which
            // Eject relies on to fall through to StopRiding.
            if (Operator != null && Operator.Equals(player))
            {
                TempCollision(player, false);

                player.Input.SetAndCacheMapsEnabled(false, VEHICLE_MAP_CATEGORY);
                player.Input.SetAndCacheMapsEnabled(true, DEFAULT_MAP_CATEGORY);

                player.Holder.SetEnabled(true);
                player.Character.ShowCurrentItem();
                player.Movement.Vehicle = null;
                Operate(null, false);
                return true;
            }
            return false;
        }

        public bool StartRiding(IPlayer passenger)
        {
            if (Operator != null && Operator.Equals(passenger))
            {
                return false;
            }

            VehicleSeat seat = null;

            // Does this player already have a seat?
            seat = GetPassengerSeat(passenger.Id);

            if (seat != null)
            {
                return false;
            }

            // Find new seat, if available
            seat = GetPassengerSeat();

            // The search above, with the default id -1, returns the first free seat, or null when
            // all seats are taken.
            if (seat != null)
            {
                TempCollision(passenger, true);

                passenger.Input.SetAndCacheMapsEnabled(true, VEHICLE_MAP_CATEGORY);
                passenger.Input.SetAndCacheMapsEnabled(false, DEFAULT_MAP_CATEGORY);
                // Seat positions are local to the vehicle; the passenger is placed once here, and
                // GetSeatOrientation gives the current world pose afterwards.
                passenger.Movement.transform.position = transform.TransformPoint(seat.Position);
                seat.PlayerId = passenger.Id;
                return true;
            }

            return false;
        }

        public bool StopRiding(IPlayer passenger)
        {
            VehicleSeat seat = GetPassengerSeat(passenger.Id);

            if (seat != null)
            {
                TempCollision(passenger, false);

                passenger.Input.SetAndCacheMapsEnabled(false, VEHICLE_MAP_CATEGORY);
                passenger.Input.SetAndCacheMapsEnabled(true, DEFAULT_MAP_CATEGORY);
                // Resetting to -1 frees the seat for the next StartRiding.
                seat.PlayerId = -1;
                return true;
            }

            return false;
        }

        public void Eject(IPlayer player)
        {
            if (!StopOperating(player))
            {
                StopRiding(player);
            }
        }

        public virtual bool IsOverturned()
        {
            // True once the vehicle's up axis points below horizontal, past 90 degrees of tilt;
            // lying exactly on its side gives 0 and still counts as upright.
            return Vector3.Dot(transform.up, Vector3.down) > 0f;
        }

        protected virtual void OnDestroy()
        {
            // A live operator is let out; the loops end with the vehicle even when he is already
            // gone, as on a scene unload.
            if (!Operator.IsNullOrDestroyed())
            {
                StopOperating(Operator);
            }
            Timing.KillCoroutines(_inputSequence);
            Timing.KillCoroutines(_movingSequence);

            // Clearing the events drops every subscriber, so the destroyed vehicle holds no
            // references to them.
            Operated = null;
            Using = null;
        }

        protected IEnumerator<float> Input_Sequence()
        {
            while (Operating)
            {
                Throttle = GetVerticalInput();
                Steering = GetHorizontalInput();
                yield return 0f;
            }
        }

        protected IEnumerator<float> Movement_Sequence()
        {
            while (Operating)
            {
                Move();
                yield return 0f;
            }
        }

        /// <summary>
        /// A linear scan that returns the first seat whose PlayerId equals id, or null if none
        /// matches.
        /// </summary>
        public VehicleSeat GetPassengerSeat(int id = -1)
        {
            for (int i = 0; i < _passengerSeats.Length; i++)
            {
                VehicleSeat seat = _passengerSeats[i];

                if (seat.PlayerId == id)
                {
                    return seat;
                }
            }

            return null;
        }

        /// <summary>
        /// The operator gets the world pose of OperatingPosition, and a passenger gets the seat's
        /// local pose turned into world space; a player holding neither gets a default-constructed
        /// orientation.
        /// </summary>
        public VehicleSeatOrientation GetSeatOrientation(IPlayer player)
        {
            if (Operator != null && Operator.Equals(player))
            {
                return new VehicleSeatOrientation()
                {
                    Position = OperatingPosition.position,
                    Rotation = OperatingPosition.rotation
                };
            }

            VehicleSeat seat = GetPassengerSeat(player.Id);

            if (seat != null)
            {
                return new VehicleSeatOrientation()
                {
                    Position = transform.TransformPoint(seat.Position),
                    Rotation = transform.rotation * seat.Rotation
                };
            }
            return new VehicleSeatOrientation();
        }
    }
}
