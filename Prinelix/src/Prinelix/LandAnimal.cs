/*
 * Setup must run first, because it fills the component references and fixes the home point that
 * all bounds checks use. Each New*Waypoint helper writes the one shared _waypointPosition.
 * CheckBounds, SteerAvoidance and CheckIfStuck then correct it, and MatchGroundNormal and
 * CheckWaypointDist read it. CheckIfStuck compares _controllerVelocity, which nothing here writes,
 * so the subclass has to keep it current. A hiding spot is claimed through its Occupied and
 * HideChild fields and is given back on a new claim or on destroy.
 */
using System.Collections.Generic;
using Ceto;
using Prinelix.Utilities;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Prinelix
{
    // Base of the land wildlife. The subclass drives a rigidbody toward _waypointPosition in its
    // FixedUpdate and picks waypoints through these helpers; waypoints stay on land above the
    // ocean and within a radius of where the animal started.
    [RequireComponent(typeof(Rigidbody))]
    public abstract class LandAnimal : StateMachine<LandAnimal>
    {
        /// <summary>
        /// Only the terrain layer, used both for the ground under the animal and for the land test.
        /// </summary>
        private const int TERRAIN_MASK = 1 << Layers.TERRAIN;
        /// <summary>
        /// Terrain itself is left out, so rising ground never counts as a blocking obstacle.
        /// </summary>
        private const int OBSTACLE_MASK = (1 << Layers.TERRAIN_OBJECTS) | (1 << Layers.INTERACTIVE_TREES) | (1 << Layers.CONSTRUCTIONS) | (1 << Layers.CONSTRUCTIONS_SMALL) | (1 << Layers.CONSTRUCTIONS_RAFTS);
        /// <summary>
        /// The number of random points tried before falling back to a step toward home.
        /// </summary>
        private const int WAYPOINT_ATTEMPTS = 8;
        /// <summary>
        /// This is the Slerp fraction per second. At 60 fps each frame closes about 0.083 of the
        /// remaining turn.
        /// </summary>
        private const float TURN_SPEED = 5f;
        /// <summary>
        /// This is the radius of the fresh waypoint after getting stuck, and the length of the step
        /// home that CheckBounds takes.
        /// </summary>
        private const float STUCK_RANGE = 4f;

        // Directions tried when fleeing, straight away first, then swinging round to side-on.
        private static readonly float[] _avoidAngles = { 0f, 45f, -45f, 90f, -90f };

        /// <summary>
        /// The radius is measured on the ground plane from _homePosition, so height is ignored.
        /// </summary>
        [SerializeField] private float _boundsRadius = 60f;
        /// <summary>
        /// This is the length of the obstacle ray. Avoidance waypoints land at least twice this far
        /// away.
        /// </summary>
        [SerializeField] private float _avoidanceDistance = 1.5f;
        [SerializeField] private float _stuckSeconds = 3f;

        protected Rigidbody _rigidbody;
        protected Animator _animator;
        protected AudioSource _audioSource;
        protected float _currentSpeed;
        protected float _adjustedSpeed;
        protected float breakingMultiplier = 1f;
        protected Vector3 _waypointPosition;
        protected float _controllerVelocity;
        /// <summary>
        /// Seconds spent too slow; it resets whenever speed recovers.
        /// </summary>
        protected float _stuckWaypointTime;
        protected HidingSpot _hidingspot;

        /// <summary>
        /// Set once in Setup; this is the centre of the allowed area.
        /// </summary>
        private Vector3 _homePosition;
        /// <summary>
        /// Only CalculateTrueVelocity moves this forward.
        /// </summary>
        private Vector3 _lastPosition;

        // Called from the subclass's Awake.
        protected void Setup()
        {
            // RequireComponent guarantees the Rigidbody. The Animator and AudioSource stay null if
            // no child has one.
            _rigidbody = GetComponent<Rigidbody>();
            _animator = GetComponentInChildren<Animator>();
            _audioSource = GetComponentInChildren<AudioSource>();
            // The animal turns itself (MatchGroundNormal); physics only moves it.
            _rigidbody.constraints = RigidbodyConstraints.FreezeRotation;

            _homePosition = transform.position;
            _lastPosition = transform.position;
            // Starting at its own position makes CheckWaypointDist true at once, so the first
            // state can pick a real waypoint.
            _waypointPosition = transform.position;
        }

        protected virtual void OnDestroy()
        {
            // Frees the spot so that other animals can claim it.
            ReleaseHidingSpot();
        }

        // A waypoint off the land or too far from home is replaced by a step back toward home.
        protected void CheckBounds()
        {
            if (!InBounds(_waypointPosition))
            {
                // For example, 10 m from home the waypoint becomes 4 m toward home. Within 4 m it
                // becomes home itself, at the animal's current height.
                _waypointPosition = StepTowardHome(STUCK_RANGE);
            }
        }

        // When something blocks the way to the waypoint, the waypoint swings to the open side.
        protected void SteerAvoidance()
        {
            Vector3 toWaypoint = Flat(_waypointPosition - transform.position);
            // Within 0.1 m of the waypoint there is nothing to steer around.
            if (toWaypoint.sqrMagnitude < 0.01f)
                return;

            // Raising the ray 0.3 m keeps it from hitting the ground at the animal's feet.
            Vector3 origin = transform.position + Vector3.up * 0.3f;
            Vector3 direction = toWaypoint.normalized;
            if (!Blocked(origin, direction))
                return;

            // Every angle is tried on both sides. The side only decides whether +45/+90 or -45/-90
            // comes first.
            float side = Random.value < 0.5f ? 1f : -1f;
            // Starts at 1 because index 0, straight ahead, is the direction already found blocked.
            for (int i = 1; i < _avoidAngles.Length; i++)
            {
                Vector3 turned = Quaternion.Euler(0f, _avoidAngles[i] * side, 0f) * direction;
                if (!Blocked(origin, turned))
                {
                    // For example, with the waypoint 1 m off and _avoidanceDistance 1.5, the new
                    // waypoint is 3 m along the open direction. A farther waypoint keeps its
                    // distance.
                    _waypointPosition = transform.position + turned * Mathf.Max(toWaypoint.magnitude, _avoidanceDistance * 2f);
                    return;
                }
            }

            // Every direction is blocked, so the animal backs off twice the avoidance distance.
            _waypointPosition = transform.position - direction * _avoidanceDistance * 2f;
        }

        // Stands on the slope below and turns, over a few frames, to face the waypoint.
        protected void MatchGroundNormal()
        {
            Vector3 up = Vector3.up;
            // The ray runs from 0.5 m above the pivot and is 2 m long, so ground up to 1.5 m below
            // counts. Otherwise the animal stands upright to world up.
            if (Physics.Raycast(transform.position + Vector3.up * 0.5f, Vector3.down, out RaycastHit hit, 2f, TERRAIN_MASK, QueryTriggerInteraction.Ignore))
            {
                up = hit.normal;
            }

            Vector3 forward = Vector3.ProjectOnPlane(_waypointPosition - transform.position, up);
            // If the waypoint is straight above or below, the animal keeps its current heading. If
            // that heading is parallel to the normal too, the rotation is left alone.
            if (forward.sqrMagnitude < 0.0001f)
            {
                forward = Vector3.ProjectOnPlane(transform.forward, up);
                if (forward.sqrMagnitude < 0.0001f)
                    return;
            }

            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(forward, up), Time.deltaTime * TURN_SPEED);
        }

        // Ground speed actually covered since the last call, once per physics step.
        protected float CalculateTrueVelocity()
        {
            // Flattened, so that climbing or falling doesn't count as speed.
            Vector3 moved = Flat(transform.position - _lastPosition);
            _lastPosition = transform.position;
            // A zero deltaTime, as when paused, gives 0 instead of dividing by zero.
            return Time.deltaTime > 0f ? moved.magnitude / Time.deltaTime : 0f;
        }

        protected IPlayer FindClosestPlayer(Vector3 position)
        {
            // Because the comparison below is strict, the local player wins a tie. With no local
            // player the search starts from float.MaxValue.
            IPlayer closest = PlayerRegistry.LocalPlayer;
            float closestSqrDistance = closest != null ? (closest.transform.position - position).sqrMagnitude : float.MaxValue;

            var players = PlayerRegistry.AllPlayers;
            for (int i = 0; i < players.Count; i++)
            {
                IPlayer player = players[i];
                if (player == null)
                    continue;

                float sqrDistance = (player.transform.position - position).sqrMagnitude;
                if (sqrDistance < closestSqrDistance)
                {
                    closest = player;
                    closestSqrDistance = sqrDistance;
                }
            }

            // Null when there is no local player and every listed player is null.
            return closest;
        }

        // True once the waypoint is within distance, measured on the ground plane.
        protected bool CheckWaypointDist(float distance)
        {
            // Comparing squared lengths avoids taking a square root.
            return Flat(_waypointPosition - transform.position).sqrMagnitude < distance.Sqr();
        }

        protected void NewExploreWaypoint(float range)
        {
            for (int i = 0; i < WAYPOINT_ATTEMPTS; i++)
            {
                // Points are drawn in a disc of radius range around the animal, not around home.
                Vector2 offset = Random.insideUnitCircle * range;
                Vector3 candidate = transform.position + new Vector3(offset.x, 0f, offset.y);
                if (InBounds(candidate))
                {
                    _waypointPosition = candidate;
                    return;
                }
            }

            // All eight tries failed, so the animal walks back toward home by up to range.
            _waypointPosition = StepTowardHome(range);
        }

        // A point distance away from the closest player, shifted sideways by up to zigzag.
        protected void NewAvoidWaypoint(float distance, float zigzag)
        {
            IPlayer player = FindClosestPlayer(transform.position);
            // With no player, the animal flees along the way it already faces.
            Vector3 away = player != null ? Flat(transform.position - player.transform.position) : Flat(transform.forward);
            // A player standing exactly on the animal leaves no direction, so world forward is
            // used.
            away = away.sqrMagnitude > 0.0001f ? away.normalized : Vector3.forward;

            for (int i = 0; i < _avoidAngles.Length; i++)
            {
                Vector3 direction = Quaternion.Euler(0f, _avoidAngles[i], 0f) * away;
                // Cross(up, direction) is the horizontal perpendicular, scaled by a random value
                // from -zigzag to zigzag.
                Vector3 sideways = Vector3.Cross(Vector3.up, direction) * Random.Range(-zigzag, zigzag);
                Vector3 candidate = transform.position + direction * distance + sideways;
                if (InBounds(candidate))
                {
                    _waypointPosition = candidate;
                    return;
                }
            }

            _waypointPosition = StepTowardHome(distance);
        }

        protected void NewHideWaypoint()
        {
            // With no claimed spot, the animal stays where it is.
            _waypointPosition = _hidingspot ? _hidingspot.transform.position : transform.position;
        }

        protected void NewChaseWaypoint(Vector3 target)
        {
            // Not checked against the bounds until CheckBounds runs.
            _waypointPosition = target;
        }

        // Barely moving for a few seconds while meant to move: try a fresh waypoint nearby.
        protected void CheckIfStuck()
        {
            // The threshold is 20% of _adjustedSpeed with a floor of 0.05. A speed of 2 gives 0.4;
            // a speed of 0 still counts standing still toward being stuck.
            if (_controllerVelocity < Mathf.Max(0.05f, _adjustedSpeed * 0.2f))
            {
                _stuckWaypointTime += Time.deltaTime;
            }
            else
            {
                _stuckWaypointTime = 0f;
            }

            if (_stuckWaypointTime > _stuckSeconds)
            {
                // Reset so that the next retry needs another full period.
                _stuckWaypointTime = 0f;
                NewExploreWaypoint(STUCK_RANGE);
            }
        }

        // Claims the nearest free hiding spot within range.
        protected bool CollectHidingSpot(float range)
        {
            HidingSpot closest = null;
            float closestSqrDistance = range.Sqr();

            IList<HidingSpot> spots = HidingSpot.Spots;
            for (int i = 0; i < spots.Count; i++)
            {
                // The spot this animal already holds is Occupied too, so it is skipped. A claim
                // made while hiding takes a different spot and gives the old one back.
                if (spots[i].Occupied)
                    continue;

                float sqrDistance = (spots[i].transform.position - transform.position).sqrMagnitude;
                if (sqrDistance < closestSqrDistance)
                {
                    closest = spots[i];
                    closestSqrDistance = sqrDistance;
                }
            }

            if (!closest)
                return false;

            // Released before the claim so that only one spot is held at a time.
            ReleaseHidingSpot();
            closest.Occupied = true;
            closest.HideChild = this;
            _hidingspot = closest;
            return true;
        }

        private void ReleaseHidingSpot()
        {
            // Cleared only if the spot still names this animal, so another animal's claim
            // survives.
            if (_hidingspot && _hidingspot.HideChild == this)
            {
                _hidingspot.HideChild = null;
                _hidingspot.Occupied = false;
            }
            _hidingspot = null;
        }

        private bool InBounds(Vector3 position)
        {
            if (Flat(position - _homePosition).sqrMagnitude > _boundsRadius.Sqr())
                return false;

            // Land is terrain above the ocean's level.
            return Physics.Raycast(new Vector3(position.x, position.y + 50f, position.z), Vector3.down, out RaycastHit hit, 100f, TERRAIN_MASK, QueryTriggerInteraction.Ignore)
                && hit.point.y > Ocean.Instance.level;
        }

        private Vector3 StepTowardHome(float distance)
        {
            Vector3 toHome = Flat(_homePosition - transform.position);
            // ClampMagnitude cuts the step to distance but never overshoots home.
            return transform.position + Vector3.ClampMagnitude(toHome, distance);
        }

        private bool Blocked(Vector3 origin, Vector3 direction)
        {
            return Physics.Raycast(origin, direction, _avoidanceDistance, OBSTACLE_MASK, QueryTriggerInteraction.Ignore);
        }

        private static Vector3 Flat(Vector3 vector)
        {
            // Vector3 is a struct, so the caller's vector is unchanged.
            vector.y = 0f;
            return vector;
        }
    }
}
