/*
 * A land animal that runs as a state machine over LandAnimalState. Each state has an EnterState
 * coroutine that sets a waypoint, speed and _canMove, and an Update method that decides the next
 * state from timers and the distance to the closest player. FixedUpdate is the one place that
 * turns _waypointPosition and _adjustedSpeed into rigidbody forces, so the states only steer by
 * changing those fields. A boar wanders and idles, backs off from players within 12 units, flees
 * inside 6, hides at a hiding spot, or chases and bites once before fleeing.
 */
using System;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Prinelix
{
	public class Boar : LandAnimal
	{
		//Exploring
		private const float _exploreRange = 15;

		//Angry
		private const float _distance_Attack = 2.5f;
		/// <summary>
		/// Distances are compared squared (Sqr()), so 2.5 becomes 6.25 and 12 becomes 144 against
		/// sqrMagnitude, which avoids square roots.
		/// </summary>
		private const float _distance_AttackChase = 4f;
		private const float _distance_AvoidPlayer = 12f;
		private const float _distance_FleePlayer = 6f;

		//Speed
		private const float walkSpeed = .5f;
		/// <summary>
		/// The states pick one of these as _adjustedSpeed, and FixedUpdate eases the real speed
		/// toward it.
		/// </summary>
		private const float avoidSpeed = 2f;
		private const float fleeSpeed = 5f;

		//States
		public bool _canMove = false;
		/// <summary>
		/// Idle counts _idleTime up to a random _idleTimeToWait and then returns to Explore.
		/// </summary>
		private float _idleTime = 0;
		private float _idleTimeToWait = 0;
		/// <summary>
		/// Grows each physics step until it passes the cooldown plus one second (6 s), then stops.
		/// </summary>
		private float _lastAttackTime = 0;

		[SerializeField] private AudioClip _clip_Attack;

		//Breaking
		public float amount = 0;

		/// <summary>
		/// Hide and Chase each give up after 30 seconds of these timers.
		/// </summary>
		private float _hidingTimer;
		private float _chaseTimer;

		private float _attackCooldownSeconds = 5f;

		void Awake()
		{
			Setup();
			_rigidbody.mass = 1f;
		}

		// Use this for initialization
		void Start()
		{
			CurrentState = LandAnimalState.Explore;
		}

		void FixedUpdate()
		{
			// Eases _currentSpeed toward the target at a rate of 2 per second scaled by the step,
			// so a change of state speeds up or slows down smoothly rather than at once.
			_currentSpeed = Mathf.Lerp(_currentSpeed, _adjustedSpeed * breakingMultiplier, Time.deltaTime * 2);

			if(_canMove)
			{
				//Keep waypoint at same height
				_waypointPosition = new Vector3(_waypointPosition.x, transform.position.y, _waypointPosition.z);

				//Avoid Edge of Map
				CheckBounds();

				//Avoid things
				SteerAvoidance();

				//Match slope
				MatchGroundNormal();

				var playerDistance = _waypointPosition - transform.position;
				var normalWaypoint = playerDistance.normalized;

				var dir = _waypointPosition - transform.position;
				dir.Normalize();

				// PingPong over 0..2 minus 1 swings between -1 and 1. Scaled by 1.5 and deltaTime,
				// this adds a small side-to-side wobble whose rate rises with speed.
				Vector3 steerInfluence = transform.right * (Mathf.PingPong(Time.time * (_currentSpeed * .5f), 2) - 1) * 1.5f * Time.deltaTime;

				Vector3 targetVelocity = (dir * _currentSpeed) + steerInfluence;
				targetVelocity.y = 0;

				// A VelocityChange of the exact horizontal difference makes the horizontal
				// velocity match the target at once. y is zeroed so the gravity force below alone
				// controls vertical motion.
				Vector3 deltaVelocity = targetVelocity - _rigidbody.velocity;
				deltaVelocity.y = 0;
				_rigidbody.AddForce(deltaVelocity, ForceMode.VelocityChange);
			}


			_controllerVelocity = CalculateTrueVelocity();

			//Constant pull down
			_rigidbody.AddForce(Physics.gravity, ForceMode.Force);

			// The cap keeps the float from growing without limit once the cooldown has long
			// passed.
			if(_lastAttackTime < _attackCooldownSeconds + 1f)
			{
				_lastAttackTime += Time.deltaTime;
			}

			if(_animator != null)
			{
				_animator.SetFloat("Speed", _controllerVelocity);
			}
		}

		//-------------------IDLE-------------------


		private System.Collections.IEnumerator Idle_EnterState()
		{
			_canMove = false;
			_idleTime = 0;
			// The int overload of Random.Range excludes the maximum, so the wait is a whole 5 to
			// 24 seconds.
			_idleTimeToWait = Random.Range(5, 25);

			// The int overload gives 0 or 1, which selects one of two idle animations.
			_animator.SetFloat("IdleState", Mathf.Round(Random.Range(0, 2)));

			yield break;
		}

		void Idle_Update()
		{
			MatchGroundNormal();
			_idleTime += Time.deltaTime;

			//Move to waypoint
			if(_idleTime > _idleTimeToWait)
			{
				CurrentState = LandAnimalState.Explore;
			}

			IPlayer closestPlayer = FindClosestPlayer(this.transform.position);
			// FindClosestPlayer's result is used without a null check, so at least one player must
			// exist while in this state.
			var sqrPlayerDistance = (closestPlayer.transform.position - this.transform.position).sqrMagnitude;

			//Player near, become afraid, find new waypoint away from player
			if(sqrPlayerDistance < _distance_AvoidPlayer.Sqr())
			{
				CurrentState = LandAnimalState.Explore;
			}
		}

		//-------------------EXPLORE-------------------

		private System.Collections.IEnumerator Explore_EnterState()
		{
			NewExploreWaypoint(_exploreRange);
			_canMove = true;
			_adjustedSpeed = walkSpeed;
			_stuckWaypointTime = 0;
			yield break;
		}

		void Explore_Update()
		{
			_adjustedSpeed = walkSpeed;
			MatchGroundNormal();

			IPlayer closestPlayer = FindClosestPlayer(this.transform.position);
			var sqrPlayerDistance = (closestPlayer.transform.position - this.transform.position).sqrMagnitude;

			if(sqrPlayerDistance < _distance_AvoidPlayer.Sqr())
			{
				_adjustedSpeed = avoidSpeed;

				// A new avoid waypoint is chosen only once the current one is reached (within
				// 0.75), so the boar keeps a heading instead of re-rolling every frame.
				if(CheckWaypointDist(.75f))
				{
					NewAvoidWaypoint(4f, 4f);
				}

				//If we get within the flee radius, flee
				if(sqrPlayerDistance < _distance_FleePlayer.Sqr())
				{
					CurrentState = LandAnimalState.Flee;
					return;
				}
			}
			else if(CheckWaypointDist(.75f))
			{
				// When the boar reaches the waypoint undisturbed, there is a 25% chance it picks
				// another explore waypoint and a 75% chance it goes Idle.
				var value = Random.value;

				if(value < 0.25f)
				{
					NewExploreWaypoint(_exploreRange);
					// Returns early, so CheckIfStuck is skipped on the frame a fresh waypoint is
					// set.
					return;
				}
				else
				{
					CurrentState = LandAnimalState.Idle;
				}
			}

			CheckIfStuck();
		}

		//-------------------HIDE-------------------

		private System.Collections.IEnumerator Hide_EnterState()
		{
			NewHideWaypoint();
			_canMove = true;
			_adjustedSpeed = fleeSpeed;
			_stuckWaypointTime = 0;
			_hidingTimer = 0;
			yield break;
		}

		void Hide_Update()
		{
			MatchGroundNormal();

			if(_hidingspot)
			{
				//Reached Waypoint
				if((new Vector2(_hidingspot.transform.position.x, _hidingspot.transform.position.z) -
						new Vector2(transform.position.x, transform.position.z)).magnitude < .75f)
				{
					CurrentState = LandAnimalState.Idle;
				}
				else if(CheckWaypointDist(.75f))
				{
					NewHideWaypoint();
				}
			}
			else
			{
				// Losing the hiding spot reference sends the boar back to Explore.
				CurrentState = LandAnimalState.Explore;
			}

			_hidingTimer += Time.deltaTime;

			if(_hidingTimer > 30f)
			{
				CurrentState = LandAnimalState.Explore;
			}

			CheckIfStuck();
		}

		/// <summary>
		/// Releasing the spot here, on every way out of Hide, lets other animals claim it again.
		/// </summary>
		private System.Collections.IEnumerator Hide_ExitState()
		{
			if(_hidingspot)
			{
				_hidingspot.HideChild = null;
				_hidingspot.Occupied = false;
				_hidingspot = null;
			}
			yield break;
		}

		//-------------------Chase-------------------

		private System.Collections.IEnumerator Chase_EnterState()
		{
			IPlayer closestPlayer = FindClosestPlayer(this.transform.position);
			NewChaseWaypoint(closestPlayer.transform.position);

			_canMove = true;
			_adjustedSpeed = fleeSpeed;
			_stuckWaypointTime = 0;

			_chaseTimer = 0;
			yield break;
		}

		void Chase_Update()
		{
			_chaseTimer += Time.deltaTime;

			if(_chaseTimer > 30f)
			{
				CurrentState = LandAnimalState.Explore;
			}
			else
			{
				MatchGroundNormal();

				IPlayer closestPlayer = FindClosestPlayer(this.transform.position);

				if(CheckWaypointDist(.75f))
				{
					NewChaseWaypoint(closestPlayer.transform.position);
				}

				var sqrPlayerDistance = (closestPlayer.transform.position - this.transform.position).sqrMagnitude;
				if(sqrPlayerDistance < _distance_Attack.Sqr())
				{
					Attack_Bite(closestPlayer);
					// Switching to Flee right after the bite means one chase gives at most one
					// bite.
					CurrentState = LandAnimalState.Flee;
				}

				CheckIfStuck();
			}
		}

		//-------------------FLEE-------------------

		private System.Collections.IEnumerator Flee_EnterState()
		{
			NewAvoidWaypoint(4f, 4f);
			_canMove = true;
			_adjustedSpeed = fleeSpeed;
			_stuckWaypointTime = 0;
			yield break;
		}

		/// <summary>
		/// Not reset on entering Flee, only when the exit check below fires.
		/// </summary>
		float fleeTime = 0;

		void Flee_Update()
		{
			MatchGroundNormal();

			if(CheckWaypointDist(.75f))
			{
				NewAvoidWaypoint(4f, 4f);
			}

			fleeTime += Time.deltaTime;
			IPlayer closestPlayer = FindClosestPlayer(this.transform.position);
			var distanceToPlayer = Vector3.Distance(closestPlayer.transform.position, this.transform.position);

			// Ends the flee once the player is over 20 units away after 10 seconds, or after 30
			// seconds whatever the distance. For example, at 25 units and 8 seconds the boar keeps
			// fleeing.
			if((distanceToPlayer > 20f && fleeTime > 10f) || fleeTime > 30f)
			{
				CurrentState = LandAnimalState.Explore;
				fleeTime = 0;
			}

			CheckIfStuck();
		}

		private void Attack_Bite(IPlayer player)
		{
			transform.LookAt(player.transform.position);
			// Overwrites the LookAt result with a rotation toward the player computed from the
			// same positions.
			transform.rotation = Quaternion.LookRotation(player.transform.position - transform.position);

			_audioSource.PlayOneShot(_clip_Attack);
			_animator.Play("Attack");

			player.Statistics.ApplyStatusEffect(StatusEffect.BLEEDING);
			player.Statistics.ApplyDamage(75f, transform.position, "Boar");
		}

		public void Kill()
		{
		}

		public void TakeDamage()
		{
			// Any damage forces Flee, whatever the current state, including in the middle of a
			// chase.
			CurrentState = LandAnimalState.Flee;
			_animator.SetTrigger("TakeDamage");
		}
	}
}
