/*
 * A bird as a state machine whose handlers are named after each FlockChildState. Flying roams to
 * random waypoints round _home and, on arriving, may claim a landing spot from
 * LandingSpotController. Landing flies onto that spot, Idle perches for a random time, and
 * TakingOff frees the spot and climbs before Flying again. Dying frees the spot and silences the
 * bird. The claimed spot is shared with other birds: this bird marks it occupied with itself, and
 * only the bird recorded on it clears it.
 */
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Prinelix
{
    // One bird. It roams the air round where it started, now and then perches on a free landing
    // spot of its species, takes off again after a while, and falls still when killed.
    public class FlockChild : StateMachine<FlockChild>
    {
        /// <summary>
        /// Distance at which a roam or take-off waypoint counts as reached.
        /// </summary>
        private const float ROAM_ARRIVAL = 1f;
        /// <summary>
        /// Inside this distance FlyTo moves along the line to the target rather than along the
        /// facing, so the last few units go straight at it even while the bird is still turning.
        /// </summary>
        private const float STRAIGHT_APPROACH = 3f;

        /// <summary>
        /// Passed to FindLandingSpot to choose a spot for this bird.
        /// </summary>
        [SerializeField] private FlockSpecies _species;
        [SerializeField] private float _speed = 6f;
        [SerializeField] private float _turnSpeed = 2f;
        [SerializeField] private float _roamRadius = 30f;
        [SerializeField] private float _roamHeight = 15f;
        /// <summary>
        /// Tried once per roam arrival: at 0.3, about three arrivals in ten look for a spot.
        /// </summary>
        [SerializeField, Range(0f, 1f)] private float _landingChance = 0.3f;
        [SerializeField] private float _landingSearchDistance = 40f;
        [SerializeField] private float _minPerchSeconds = 5f;
        [SerializeField] private float _maxPerchSeconds = 20f;
        [SerializeField, PREFAB_PROCESSOR_GetComponentInChildren] private FlockChildAudio _audio;

        /// <summary>
        /// Fixed at the first frame's position; every roam waypoint is placed round it.
        /// </summary>
        private Vector3 _home;
        private Vector3 _waypoint;
        /// <summary>
        /// Non-null while this bird has claimed a spot, from the claim until ReleaseLandingSpot.
        /// </summary>
        private LandingSpot _landingSpot;
        private float _perchTime;

        private void Start()
        {
            // Set before entering Flying, whose first waypoint is placed round _home.
            _home = transform.position;
            CurrentState = FlockChildState.Flying;
        }

        private void OnDestroy()
        {
            // Frees a claimed spot so other birds can use it after this one is gone.
            ReleaseLandingSpot();
        }

        public void Kill()
        {
            CurrentState = FlockChildState.Dying;
        }

        private IEnumerator Flying_EnterState()
        {
            NewRoamWaypoint();
            if (_audio)
                _audio.Play();
            yield break;
        }

        private void Flying_Update()
        {
            // Nothing else happens until the bird reaches its waypoint.
            if (!FlyTo(_waypoint, ROAM_ARRIVAL))
                return;

            if (Random.value < _landingChance)
            {
                LandingSpotController controller = Singleton<LandingSpotController>.Instance;
                // With no controller there is no spot, and the bird simply roams on.
                LandingSpot spot = controller ? controller.FindLandingSpot(_species, transform.position, _landingSearchDistance, null) : null;
                if (spot)
                {
                    // The spot is claimed before the bird flies to it and records this bird, which
                    // ReleaseLandingSpot checks before clearing it.
                    spot.Occupied = true;
                    spot.FlockChild = this;
                    _landingSpot = spot;
                    CurrentState = FlockChildState.Landing;
                    return;
                }
            }

            NewRoamWaypoint();
        }

        private void Landing_Update()
        {
            // The spot was destroyed on the way, so the bird climbs away instead.
            if (!_landingSpot)
            {
                CurrentState = FlockChildState.TakingOff;
                return;
            }

            // An arrival distance of 0 puts the bird exactly on the spot.
            if (FlyTo(_landingSpot.transform.position, 0f))
            {
                CurrentState = FlockChildState.Idle;
                _landingSpot.Land();
            }
        }

        // Perched: upright, quiet, for a random while.
        private IEnumerator Idle_EnterState()
        {
            // The heading is flattened so the perched bird sits level; a bird facing nearly
            // straight up or down keeps its rotation, since that vector is too short to look
            // along.
            Vector3 forward = transform.forward;
            forward.y = 0f;
            if (forward.sqrMagnitude > 0.0001f)
                transform.rotation = Quaternion.LookRotation(forward);

            // Float range, e.g. between 5 and 20 seconds with the defaults.
            _perchTime = Random.Range(_minPerchSeconds, _maxPerchSeconds);
            if (_audio)
                _audio.Stop();
            yield break;
        }

        private void Idle_Update()
        {
            _perchTime -= Time.deltaTime;
            // A spot destroyed under the bird also ends the perch.
            if (_perchTime <= 0f || !_landingSpot)
            {
                CurrentState = FlockChildState.TakingOff;
            }
        }

        // Climbs away from the spot before roaming again.
        private IEnumerator TakingOff_EnterState()
        {
            ReleaseLandingSpot();
            // A horizontal direction of length 5 plus 5 up gives a climb of about 7.07 units at 45
            // degrees; a zero sample gives a point straight above.
            Vector2 away = Random.insideUnitCircle.normalized * 5f;
            _waypoint = transform.position + new Vector3(away.x, 5f, away.y);
            if (_audio)
                _audio.Play();
            yield break;
        }

        private void TakingOff_Update()
        {
            if (FlyTo(_waypoint, ROAM_ARRIVAL))
            {
                CurrentState = FlockChildState.Flying;
            }
        }

        private IEnumerator Dying_EnterState()
        {
            ReleaseLandingSpot();
            if (_audio)
                _audio.Stop();
            yield break;
        }

        private void NewRoamWaypoint()
        {
            // With the defaults the point lies up to 30 units from home across and 0 to 15 units
            // above it.
            Vector2 offset = Random.insideUnitCircle * _roamRadius;
            _waypoint = _home + new Vector3(offset.x, Random.Range(0f, _roamHeight), offset.y);
        }

        // Flies forward while turning toward the target, straight at it once close; true on
        // arrival, which an arrival distance of 0 makes exact.
        private bool FlyTo(Vector3 target, float arrival)
        {
            Vector3 toTarget = target - transform.position;
            float distance = toTarget.magnitude;
            // Distance covered this frame, e.g. 6 × 0.02 = 0.12 units.
            float step = _speed * Time.deltaTime;

            // A target closer than one step counts as reached, so the bird never overshoots it.
            if (distance <= Mathf.Max(step, arrival))
            {
                if (arrival <= 0f)
                    transform.position = target;
                return true;
            }

            // The bird turns a fraction of the remaining angle each frame, e.g. 2 × 0.02 = 4%;
            // toTarget is not zero here because the distance is greater than both the step and the
            // arrival distance.
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(toTarget), _turnSpeed * Time.deltaTime);
            // Dividing by distance is sound here, because the arrival test above returned whenever
            // it was 0.
            Vector3 direction = distance < STRAIGHT_APPROACH ? toTarget / distance : transform.forward;
            transform.position += direction * step;
            return false;
        }

        private void ReleaseLandingSpot()
        {
            // The spot is cleared only if this bird still holds it, so a spot another bird has
            // since claimed stays taken.
            if (_landingSpot && _landingSpot.FlockChild == this)
            {
                _landingSpot.Occupied = false;
                _landingSpot.FlockChild = null;
            }
            _landingSpot = null;
        }
    }
}
