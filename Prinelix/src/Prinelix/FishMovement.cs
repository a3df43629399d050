/*
 * Swims a fish toward random waypoints inside a sphere around its cell on each fixed tick from
 * FixedTicker. Movement stops while the fish is hooked or its renderer is not visible. When
 * FishBase raises Subscribed, the bounds are set from the cell and a first waypoint is chosen. LOD
 * 0 adds the fish to player proximity tracking and any other LOD removes it. Each tick it turns
 * toward the waypoint, moves forward, steers away from raycast hits, and picks a new waypoint on
 * arrival or after enough time stuck.
 */
using System.Collections.Generic;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix
{
	[RequireComponent(typeof(FishBase))]
	public class FishMovement : MonoBehaviour, IFixedTick, IPlayerProximityHandler
	{
		private const float MIN_DISTANCE = 0.02f;
		private const int MAX_WAYPOINT_ATTEMPTS = 12;

		[SerializeField] private FishBase _fish;
		[SerializeField] private float _minSpeed = 1f;
		[SerializeField] private float _maxSpeed = 2f;
		[SerializeField] private float _minSteer = 1f;
		[SerializeField] private float _maxSteer = 2f;
		[SerializeField] private float _minWorldHeight;
		[SerializeField] private float _maxWorldHeight;
		[SerializeField] private float _waypointForwardBias = 0.5f;
		[SerializeField] private float _avoidanceRayLength = 0.7f;
		[SerializeField] private LayerMask _avoidanceMask;

		private float _speed;
		private float _steer;
		private float _stuck;
		private float _waypointDistance = 3f;
		private Vector3 _waypoint;
		private Vector3 _boundsCenter;
		private float _boundsRadius;
		private bool _hooked;

		bool IFixedTick.Active => gameObject.activeInHierarchy;

		Vector3 IPlayerProximityHandler.Position => transform.position;
		float IPlayerProximityHandler.ProximityDistance => 2f;
		bool IPlayerProximityHandler.InProximity { get; set; }

		[SerializeField] private UnityEngine.Events.UnityEvent _waypointFailed;

		private void Awake()
		{
			// A single random value drives both speed and steer, so faster fish also turn faster.
			// With the defaults, 0.5 gives a speed of 1.5 and a steer of 1.5.
			var randomModifier = Random.value;
			_speed = Mathf.Lerp(_minSpeed, _maxSpeed, randomModifier);
			_steer = Mathf.Lerp(_minSteer, _maxSteer, randomModifier);

			_fish.Subscribed += Fish_Subscribed;
			_fish.LodChanged += Fish_LodChanged;
			_fish.Hooked += Fish_Hooked;

			FixedTicker.Instance?.Add(this);
		}

		private void OnDestroy()
		{
			_fish.Subscribed -= Fish_Subscribed;
			_fish.LodChanged -= Fish_LodChanged;
			_fish.Hooked -= Fish_Hooked;

			FixedTicker.Instance?.Remove(this);
			PlayerProximityManager.Instance?.Unsubscribe(this);
		}

		void IFixedTick.FixedTick()
		{
			if(_hooked || !_fish.Renderer.Visible)
				return;

			DoMovement();
			DoAvoidance();
			CheckIfReachedWaypoint();
		}

		private void Fish_Subscribed(ICell cell)
		{
			_boundsCenter = cell.Position;
			// Half the cell's x size is the radius used for the pull back toward the center.
			_boundsRadius = cell.Size.x / 2f;

			GetValidWaypoint();
		}

		private void Fish_LodChanged(int lod)
		{
			if(lod == 0)
			{
				PlayerProximityManager.Instance?.Subcribe(this);
			}
			else
			{
				PlayerProximityManager.Instance?.Unsubscribe(this);
			}
		}

		private void Fish_Hooked(bool hooked)
		{
			_hooked = hooked;
		}

		void IPlayerProximityHandler.OnEnteredPlayerProximity(PlayerData player)
		{

		}

		void IPlayerProximityHandler.OnLeftPlayerProximity(PlayerData player)
		{

		}

		private void DoMovement()
		{
			var direction = (_waypoint - transform.position).normalized;
			if(direction != Vector3.zero)
			{
				var rotation = Quaternion.LookRotation(direction);
				// Slerp by deltaTime times _steer turns the fish gradually. The move below always
				// follows the current facing, not the direct line to the waypoint.
				transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * _steer);
			}

			transform.position += transform.forward * _speed * Time.deltaTime;
		}

		private void DoAvoidance()
		{
			var euler = transform.rotation.eulerAngles;
			var rotation = transform.rotation;

			bool front = Physics.Raycast(transform.position, transform.forward, _avoidanceRayLength, _avoidanceMask.value);
			// This ray goes forward-left, and a hit on it raises yaw, turning right. The ray named
			// left goes forward-right and turns the fish left.
			bool right = Physics.Raycast(transform.position, (transform.forward - transform.right).normalized, _avoidanceRayLength, _avoidanceMask.value);
			bool left = Physics.Raycast(transform.position, (transform.forward + transform.right).normalized, _avoidanceRayLength, _avoidanceMask.value);
			// Angled downward by the fish's bounds height, so a taller fish looks more steeply
			// toward the floor.
			bool down = Physics.Raycast(transform.position, (transform.forward - transform.up * _fish.GetBounds().size.y).normalized, _avoidanceRayLength, _avoidanceMask.value);
			
			if(front && left && right)
			{
				// When blocked ahead and on both sides, it turns seven times faster than for a
				// single side hit (2800 against 400).
				euler.y -= 2800f * Time.deltaTime * _steer;
				rotation.eulerAngles = euler;
				transform.rotation = rotation;
			}
			else if(left)
			{
				euler.y -= 400f * Time.deltaTime * _steer;
				rotation.eulerAngles = euler;
				transform.rotation = rotation;
			}
			else if(right)
			{
				euler.y += 400f * Time.deltaTime * _steer;
				rotation.eulerAngles = euler;
				transform.rotation = rotation;
			}

			if(down)
			{
				// Lowering euler.x pitches the nose up, and the fish is lifted by 1 unit per
				// second (100 × 0.01).
				euler.x -= 100f * Time.deltaTime * _steer;
				rotation.eulerAngles = euler;
				transform.rotation = rotation;

				var position = transform.position;
				position.y += 100f * Time.deltaTime * 0.01f;
				transform.position = position;
			}
		}

		private void CheckIfReachedWaypoint()
		{
			float distance = (transform.position - _waypoint).sqrMagnitude;

			// The arrival radius grows with the time spent without arriving. After 1 second it is
			// 1.02 instead of 0.02, so an unreachable waypoint is eventually accepted and
			// replaced.
			if(distance < (MIN_DISTANCE + _stuck).Sqr())
			{
				_stuck = 0f;
				GetValidWaypoint();
			}
			else
			{
				_stuck += Time.deltaTime;
			}
		}

		private void GetValidWaypoint()
		{
			// Later attempts are built with a larger alpha, which moves the candidate further from
			// the current heading. The first candidate that CheckWaypoint accepts is kept,
			// possibly with its height changed.
			for(int attempts = 0; attempts < MAX_WAYPOINT_ATTEMPTS; attempts++)
			{
				GenerateWaypoint(attempts);

				if(CheckWaypoint(ref _waypoint))
					return;
			}

			// If all 12 candidates are rejected, _waypoint stays at the last rejected one and the
			// event is raised.
			_waypointFailed?.Invoke();
		}

		private void GenerateWaypoint(int attempts = 0)
		{
			float directionModifier = Random.value < 0.5f ? 1 : -1;

			var towardsCenter = _boundsCenter - transform.position;
			// (d²/r²)² equals (d/r)⁴. At the cell edge the pull toward the center has weight 1,
			// and at half the radius only 0.0625, so the pull matters mainly near the edge.
			float sqrDistanceModifier = towardsCenter.sqrMagnitude / _boundsRadius.Sqr();
			sqrDistanceModifier = sqrDistanceModifier * sqrDistanceModifier;

			// alpha is the attempt number normalized against the 0..MAX_WAYPOINT_ATTEMPTS range.
			// It moves the base direction from forward toward backward and reduces the random
			// share from _waypointForwardBias toward 0.
			float alpha = PrinelixMath.Normalize(attempts, 0, MAX_WAYPOINT_ATTEMPTS);
			float forwardInfluence = Mathf.Lerp(_waypointForwardBias, 0f, alpha);

			var randomTarget = Vector3.Lerp(transform.forward, -transform.forward, alpha);

			var randomDirection = Vector3.Lerp(randomTarget, Random.insideUnitSphere * directionModifier, forwardInfluence);
			randomDirection += towardsCenter.normalized * sqrDistanceModifier;
			randomDirection.Normalize();
			// The result is normalized and scaled, so every waypoint starts _waypointDistance (3)
			// units away before the height clamp.
			randomDirection *= _waypointDistance;

			_waypoint = transform.position + randomDirection;
			ClampHeightToRange(ref _waypoint);
		}

		private void ClampHeightToRange(ref Vector3 point)
		{
			point.y = Mathf.Clamp(point.y, _minWorldHeight, _maxWorldHeight);
		}

		private bool CheckWaypoint(ref Vector3 position)
		{
			// The ray length is the waypoint's distance from world height 0. The cast starts |y|
			// above the waypoint and ends at it, so for a waypoint at y = -5 the span from 0 down
			// to -5 is tested.
			var ray = new Vector3(0f, Mathf.Abs(0f - position.y), 0f);

			RaycastHit hit;
			if(Physics.Raycast(new Ray(position + Vector3.up * ray.y, Vector3.down), out hit, ray.y, _avoidanceMask.value))
			{
				// When the downward ray hits, the waypoint is accepted only if the hit height plus
				// the fish's height is below _minWorldHeight, and then y is moved to that value.
				// Otherwise it is rejected. With no hit, including y = 0 where the ray has zero
				// length, it is accepted unchanged.
				var heightAdjustment = hit.point.y + _fish.GetBounds().size.y;
				if(heightAdjustment < _minWorldHeight)
				{
					position.y = heightAdjustment;
					return true;
				}

				return false;
			}
			return true;
		}
	}
}
