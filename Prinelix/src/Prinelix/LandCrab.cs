/*
 * Moves a small land animal through explore, idle, hide and flee behaviour. It pushes the
 * rigidbody toward a waypoint with forces and plays legacy animations that follow its measured
 * speed. Each state's enter method sets the waypoint, the speed and whether the crab may move.
 * Each update method checks the nearest player's distance and assigns CurrentState to switch
 * states. FixedUpdate reads the shared _canMove, _adjustedSpeed and _waypointPosition, so movement
 * follows whichever state last wrote them. The crab bites a player who comes within one unit, and
 * it does so only while fleeing.
 */
using System.Collections;
using UnityEngine;
using Prinelix.Utilities;

namespace Prinelix;

public class LandCrab : LandAnimal
{
	[SerializeField]
	public Animation anim;

	/// <summary>
	/// Radius handed to NewExploreWaypoint for each wandering leg.
	/// </summary>
	private const float _exploreRange = 5f;

	/// <summary>
	/// Players nearer than this make the crab speed up and steer away, and nearer than
	/// _distance_FleePlayer it switches to Flee. Distances are compared squared, so 5 is tested as
	/// 25.
	/// </summary>
	private const float _distance_AvoidPlayer = 5f;

	private const float _distance_FleePlayer = 3.5f;

	private const float walkSpeed = 0.35f;

	private const float avoidSpeed = 0.6f;

	private const float fleeSpeed = 1.1f;

	/// <summary>
	/// False in Idle, so FixedUpdate applies only gravity. Explore, Hide and Flee set it true.
	/// </summary>
	public bool _canMove;

	private float _idleTime;

	private float _idleTimeToWait;

	[SerializeField]
	private AudioClip[] _attackSounds;

	private float _hidingTimer;

	/// <summary>
	/// Seconds since the last bite in Flee, and a new bite needs more than 0.5.
	/// </summary>
	private float _lastAttack;

	private void Awake()
	{
		Setup();
		if (anim)
		{
			// Walk and Idle loop by default, while Death and Attack play once. Attack sits on
			// layer 2 so it can play over the looping clips on lower layers without stopping them.
			anim.wrapMode = WrapMode.Loop;
			anim["Death"].wrapMode = WrapMode.Once;
			anim["Attack"].wrapMode = WrapMode.Once;
			anim["Attack"].layer = 2;
		}
	}

	private void Start()
	{
		CurrentState = LandAnimalState.Explore;
	}

	private void FixedUpdate()
	{
		// While a level is loading, no force is applied (gravity included) and animation is left
		// as is.
		if (LevelLoader.IsLoading)
		{
			return;
		}
		// Eases speed toward the state's target. With a 0.02 fixed step, each step closes 4% of
		// the remaining gap.
		_currentSpeed = Mathf.Lerp(_currentSpeed, _adjustedSpeed, Time.deltaTime * 2f);
		if (_canMove)
		{
			// Flattens the waypoint to the crab's own height so the steering direction stays
			// horizontal.
			_waypointPosition = new Vector3(_waypointPosition.x, base.transform.position.y, _waypointPosition.z);
			CheckBounds();
			SteerAvoidance();
			MatchGroundNormal();
			Vector3 direction = _waypointPosition - base.transform.position;
			direction.Normalize();
			Vector3 targetVelocity = direction * _currentSpeed;
			targetVelocity.y = 0f;
			// Applying the difference as a VelocityChange makes horizontal velocity equal the
			// target in one step. The y part is zeroed so only gravity controls falling.
			Vector3 deltaVelocity = targetVelocity - _rigidbody.velocity;
			deltaVelocity.y = 0f;
			_rigidbody.AddForce(deltaVelocity, ForceMode.VelocityChange);
		}
		_rigidbody.AddForce(Physics.gravity, ForceMode.Acceleration);
		_controllerVelocity = CalculateTrueVelocity();
		if (anim != null)
		{
			// Walk playback scales with speed, so at walkSpeed 0.35 the clip runs at 1.75. Below
			// 0.2 it blends to Idle.
			if (_controllerVelocity >= 0.2f)
			{
				anim["Walk"].speed = 5f * _controllerVelocity;
				anim.CrossFade("Walk");
			}
			else
			{
				anim.CrossFade("Idle");
			}
		}
	}

	private IEnumerator Idle_EnterState()
	{
		_canMove = false;
		_idleTime = 0f;
		_waypointPosition = base.transform.position;
		// Integer Range, so the wait is a whole 5 to 24 seconds.
		_idleTimeToWait = UnityEngine.Random.Range(5, 25);
		yield break;
	}

	private void Idle_Update()
	{
		MatchGroundNormal();
		_idleTime += Time.deltaTime;
		if (_idleTime > _idleTimeToWait)
		{
			CurrentState = LandAnimalState.Explore;
		}
		IPlayer player = FindClosestPlayer(base.transform.position);
		float sqrMagnitude = (player.transform.position - base.transform.position).sqrMagnitude;
		// A nearby player ends idling early and sends the crab to Explore, where its avoid logic
		// takes over.
		if (sqrMagnitude < PrinelixMath.Sqr(_distance_AvoidPlayer))
		{
			CurrentState = LandAnimalState.Explore;
		}
	}

	private IEnumerator Explore_EnterState()
	{
		NewExploreWaypoint(_exploreRange);
		_canMove = true;
		_adjustedSpeed = walkSpeed;
		_stuckWaypointTime = 0f;

		yield break;
	}

	private void Explore_Update()
	{
		_adjustedSpeed = walkSpeed;
		MatchGroundNormal();
		IPlayer player = FindClosestPlayer(base.transform.position);
		float sqrMagnitude = (player.transform.position - base.transform.position).sqrMagnitude;
		if (sqrMagnitude < PrinelixMath.Sqr(_distance_AvoidPlayer))
		{
			_adjustedSpeed = avoidSpeed;
			// Inside avoid range, a new avoid waypoint is picked only after the current one is
			// reached (within 0.75).
			if (CheckWaypointDist(0.75f))
			{
				NewAvoidWaypoint(2f, 1f);
			}
			if (sqrMagnitude < PrinelixMath.Sqr(_distance_FleePlayer))
			{
				CurrentState = LandAnimalState.Flee;
				return;
			}
		}
		else if (CheckWaypointDist(0.75f))
		{
			// At a reached waypoint, a value under 0.25 (25%) starts another explore leg. From
			// 0.25 to 0.45 (20%) the crab hides if CollectHidingSpot succeeds with 40. Otherwise
			// it idles.
			float value = UnityEngine.Random.value;
			if (value < 0.25f)
			{
				NewExploreWaypoint(_exploreRange);
				return;
			}
			if (value < 0.45f && CollectHidingSpot(40f))
			{
				CurrentState = LandAnimalState.Hide;
				return;
			}
			CurrentState = LandAnimalState.Idle;
		}
		CheckIfStuck();
	}

	private IEnumerator Hide_EnterState()
	{
		NewHideWaypoint();
		_canMove = true;
		_adjustedSpeed = fleeSpeed;
		_stuckWaypointTime = 0f;
		_hidingTimer = 0f;
		yield break;
	}

	private void Hide_Update()
	{
		MatchGroundNormal();
		if (_hidingspot)
		{
			// Arrival at the hiding spot is measured on x and z only, within 0.75.
			if ((new Vector2(_hidingspot.transform.position.x, _hidingspot.transform.position.z) - new Vector2(base.transform.position.x, base.transform.position.z)).magnitude < 0.75f)
			{
				CurrentState = LandAnimalState.Idle;
			}
			else if (CheckWaypointDist(0.75f))
			{
				NewHideWaypoint();
			}
		}
		else
		{
			CurrentState = LandAnimalState.Explore;
		}
		_hidingTimer += Time.deltaTime;
		// Hiding ends after 30 seconds even if the spot was never reached.
		if (_hidingTimer > 30f)
		{
			CurrentState = LandAnimalState.Explore;
		}
		CheckIfStuck();
	}

	private IEnumerator Hide_ExitState()
	{
		// Clears the spot's HideChild and Occupied before dropping the reference, so the spot is
		// no longer marked as taken.
		if (_hidingspot)
		{
			_hidingspot.HideChild = null;
			_hidingspot.Occupied = false;
			_hidingspot = null;
		}
		yield break;
	}

	private IEnumerator Flee_EnterState()
	{
		NewAvoidWaypoint(2f, 1f);
		_canMove = true;
		// Starting above 0.5 allows a bite on the very first update in range.
		_lastAttack = 100f;
		_adjustedSpeed = fleeSpeed;
		_stuckWaypointTime = 0f;
		yield break;
	}

	private void Flee_Update()
	{
		MatchGroundNormal();
		if (CheckWaypointDist(0.75f))
		{
			NewAvoidWaypoint(2f, 1f);
		}
		IPlayer player = FindClosestPlayer(base.transform.position);
		float sqrMagnitude = (player.transform.position - base.transform.position).sqrMagnitude;
		// Bites at most every 0.5 seconds while the nearest player is within 1 unit, for 5 damage.
		if (sqrMagnitude < PrinelixMath.Sqr(1f) && _lastAttack > 0.5f)
		{
			_lastAttack = 0f;
			// Damage goes to the nearest player checked above.
			player.Statistics.ApplyDamage(5f, base.transform.position, "Crab");
			Singleton<AudioManager>.Instance.PlaySound(_attackSounds[UnityEngine.Random.Range(0, _attackSounds.Length)], 0.7f);
			if (anim != null)
			{
				anim.CrossFade("Attack", 0.01f);
			}
		}
		_lastAttack += Time.deltaTime;
		// Beyond 5 units the crab stops fleeing: it hides if a spot is found, and idles if not.
		if (sqrMagnitude > PrinelixMath.Sqr(5f))
		{
			CurrentState = ((!CollectHidingSpot(40f)) ? LandAnimalState.Idle : LandAnimalState.Hide);
		}
		CheckIfStuck();
	}

	public void Kill()
	{
		// Releasing every constraint at mass 1 lets the body tumble freely once dying.
		_rigidbody.mass = 1f;
		_rigidbody.constraints = RigidbodyConstraints.None;
		CurrentState = LandAnimalState.Dying;
		anim.CrossFade("Death");
		BravaNia.Destroy(this);
	}

	/// <summary>
	/// Only plays the Death clip. Unlike Kill, it changes no state, physics or object.
	/// </summary>
	public void TakeDamage()
	{
		anim.CrossFade("Death");
	}
}
