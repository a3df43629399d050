/*
 * Moves a land animal through idle, explore, hide, flee, chase and attack-stance states. It steers
 * the rigidbody toward a waypoint with a side-to-side sway and feeds speed and head raise to an
 * Animator. Handlers test the nearest player's squared distance and assign CurrentState to switch.
 * FixedUpdate moves the snake from the shared _canMove, _adjustedSpeed and _waypointPosition and
 * advances the attack and rattle timers those handlers check. The SnakeSettings mod value matters:
 * 2 destroys the snake on Awake, 0 allows bites, and any other value keeps the stance and flee
 * without damage.
 */
using System.Collections;
using UnityEngine;
using Prinelix.Utilities;
using StrandedMod.Settings;

namespace Prinelix;

public class Snake : LandAnimal
{
	[SerializeField]
	private Transform _head;

	private const float _exploreRange = 20f;

	private const float _distance_Attack = 2.5f;

	/// <summary>
	/// Within this range Idle switches to AttackStance, and the stance keeps rattling.
	/// </summary>
	private const float _distance_AttackStance = 6.5f;

	/// <summary>
	/// Explore slows to 0.1 inside this range and flees inside _distance_FleePlayer.
	/// </summary>
	private const float _distance_AvoidPlayer = 10f;

	private const float _distance_FleePlayer = 8f;

	private const float walkSpeed = 0.5f;

	private const float fleeSpeed = 2.1f;

	private bool _canMove;

	private float _idleTime;

	private float _idleTimeToWait;

	private float _lastAttackTime;

	/// <summary>
	/// Seconds required between bites. FixedUpdate stops growing _lastAttackTime once it reaches 6
	/// (cooldown + 1).
	/// </summary>
	private float _attackCooldownSeconds = 5f;

	/// <summary>
	/// Target for the Animator's AngerValue, which _headRaiseLerped eases toward.
	/// </summary>
	private float _headRaise;

	private float _headRaiseLerped;

	[SerializeField]
	private AudioClip _clip_Attack;

	[SerializeField]
	private AudioClip[] _clip_Rattle;

	private float _lastRattleNoise;

	/// <summary>
	/// Whole-second gap, 3 to 8, before another rattle may play.
	/// </summary>
	private float _rattleTimer;

	private float _hidingTimer;

	private float _chaseTimer;

	/// <summary>
	/// Grows only in Flee, and is reset when flee ends by its time or distance test.
	/// </summary>
	private float fleeTime;

	private void Awake()
	{
		// Setting value 2 removes the snake from the scene.
		if (ModSettingsManager.ModSettings.GeneralSettings.SnakeSettings == 2)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		base.Setup();
		_rigidbody.mass = 1f;
	}

	private void Start()
	{
		CurrentState = LandAnimalState.Idle;
	}

	private void FixedUpdate()
	{
		_currentSpeed = Mathf.Lerp(_currentSpeed, _adjustedSpeed, Time.deltaTime * 2f);
		if (_canMove)
		{
			_waypointPosition = new Vector3(_waypointPosition.x, base.transform.position.y, _waypointPosition.z);
			CheckBounds();
			SteerAvoidance();
			MatchGroundNormal();
			Vector3 direction = _waypointPosition - base.transform.position;
			direction.Normalize();
			// PingPong over length 2, minus 1, swings between -1 and 1 along transform.right,
			// scaled by 1.5 * deltaTime. At walkSpeed 0.5 the phase advances 0.25 per second, so a
			// full left-right cycle takes 16 seconds. With a 0.02 step the sway peaks at 0.03.
			Vector3 sway = base.transform.right * (Mathf.PingPong(Time.time * (_currentSpeed * 0.5f), 2f) - 1f) * 1.5f * Time.deltaTime;
			Vector3 forwardVelocity = direction * _currentSpeed;
			forwardVelocity.y = 0f;
			Vector3 targetVelocity = forwardVelocity + sway;
			targetVelocity.y = 0f;
			Vector3 deltaVelocity = targetVelocity - _rigidbody.velocity;
			deltaVelocity.y = 0f;
			_rigidbody.AddForce(deltaVelocity, ForceMode.VelocityChange);
		}
		_rigidbody.AddForce(Physics.gravity, ForceMode.Acceleration);
		_controllerVelocity = CalculateTrueVelocity();
		// Both timers stop one second past their thresholds, which keeps them small while the
		// threshold tests stay true.
		if (_lastAttackTime < _attackCooldownSeconds + 1f)
		{
			_lastAttackTime += Time.deltaTime;
		}
		if (_lastRattleNoise < _rattleTimer + 1f)
		{
			_lastRattleNoise += Time.deltaTime;
		}
		if (_animator != null)
		{
			_animator.SetFloat("Speed", _controllerVelocity);
			_headRaiseLerped = Mathf.Lerp(_headRaiseLerped, _headRaise, 3f * Time.deltaTime);
			_animator.SetFloat("AngerValue", _headRaiseLerped);
		}
	}

	private IEnumerator Idle_EnterState()
	{
		_canMove = false;
		_idleTime = 0f;
		_waypointPosition = base.transform.position;
		// Whole seconds from 30 to 119.
		_idleTimeToWait = UnityEngine.Random.Range(30, 120);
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
		// A player within 6.5 interrupts idling with the threat stance.
		if (sqrMagnitude < PrinelixMath.Sqr(_distance_AttackStance))
		{
			CurrentState = LandAnimalState.AttackStance;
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
			// Creeps at 0.1 while keeping away, using avoid waypoints built from 4 and 0.
			_adjustedSpeed = 0.1f;
			if (CheckWaypointDist(0.75f))
			{
				NewAvoidWaypoint(4f, 0f);
			}
			if (sqrMagnitude < PrinelixMath.Sqr(_distance_FleePlayer))
			{
				CurrentState = LandAnimalState.Flee;
				return;
			}
		}
		else if (CheckWaypointDist(0.75f))
		{
			// Same split as other wandering: 25% new explore leg, 20% hide if a spot is found
			// within 40, otherwise idle.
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
			// Arrival is tested on x and z only, within 0.75.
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
		// Clears the spot's HideChild and Occupied before dropping the reference.
		if (_hidingspot)
		{
			_hidingspot.HideChild = null;
			_hidingspot.Occupied = false;
			_hidingspot = null;
		}
		yield break;
	}

	private IEnumerator Chase_EnterState()
	{
		IPlayer player = FindClosestPlayer(base.transform.position);
		NewChaseWaypoint(player.transform.position);
		_canMove = true;
		// Chases at the same 2.1 as fleeing.
		_adjustedSpeed = 2.1f;
		_stuckWaypointTime = 0f;
		_chaseTimer = 0f;
		yield break;
	}

	private void Chase_Update()
	{
		_chaseTimer += Time.deltaTime;
		// Gives up after 20 seconds of chasing and goes back to exploring.
		if (_chaseTimer > 20f)
		{
			CurrentState = LandAnimalState.Explore;
			return;
		}
		MatchGroundNormal();
		IPlayer player = FindClosestPlayer(base.transform.position);
		if (CheckWaypointDist(0.75f))
		{
			// Retargets the player's current position each time the last chase waypoint is
			// reached.
			NewChaseWaypoint(player.transform.position);
		}
		float sqrMagnitude = (player.transform.position - base.transform.position).sqrMagnitude;
		if (sqrMagnitude < PrinelixMath.Sqr(_distance_Attack))
		{
			// Getting within 2.5 switches to the stance, which is where biting happens.
			CurrentState = LandAnimalState.AttackStance;
		}
		CheckIfStuck();
	}

	private IEnumerator Flee_EnterState()
	{
		NewAvoidWaypoint(4f, 0f);
		_canMove = true;
		_adjustedSpeed = fleeSpeed;
		_stuckWaypointTime = 0f;
		yield break;
	}

	private void Flee_Update()
	{
		MatchGroundNormal();
		if (CheckWaypointDist(0.75f))
		{
			NewAvoidWaypoint(4f, 0f);
		}
		fleeTime += Time.deltaTime;
		IPlayer player = FindClosestPlayer(base.transform.position);
		float sqrMagnitude = (player.transform.position - base.transform.position).sqrMagnitude;
		// Flee ends beyond 20 units once 10 seconds have passed, or after 30 seconds regardless.
		// The snake then hides if a spot is found and idles if not.
		if ((sqrMagnitude > PrinelixMath.Sqr(20f) && fleeTime > 10f) || fleeTime > 30f)
		{
			fleeTime = 0f;
			CurrentState = ((!CollectHidingSpot(40f)) ? LandAnimalState.Idle : LandAnimalState.Hide);
		}
		else if (sqrMagnitude < PrinelixMath.Sqr(_distance_AttackStance) && _lastAttackTime > _attackCooldownSeconds && sqrMagnitude < PrinelixMath.Sqr(_distance_AttackStance))
		{
			// Turning back needs the player within 6.5 and the bite cooldown over.
			CurrentState = LandAnimalState.AttackStance;
		}
		CheckIfStuck();
	}

	private IEnumerator AttackStance_EnterState()
	{
		_canMove = false;
		_headRaise = 1f;
		// Because the bite test is a strict greater-than, a timer set exactly at the cooldown
		// blocks a bite until FixedUpdate adds time. The 100 makes the first PlayRattleNoise call
		// play at once.
		_lastAttackTime = _attackCooldownSeconds;
		_lastRattleNoise = 100f;
		PlayRattleNoise();
		MatchGroundNormal();
		yield break;
	}

	private void PlayRattleNoise()
	{
		// A rattle plays only after the previous gap has passed, and then a new gap is drawn.
		if (_lastRattleNoise > _rattleTimer)
		{
			_lastRattleNoise = 0f;
			_rattleTimer = UnityEngine.Random.Range(3, 9);
			_audioSource.PlayOneShot(_clip_Rattle[UnityEngine.Random.Range(0, _clip_Rattle.Length)]);
		}
	}

	private void AttackStance_Update()
	{
		IPlayer player = FindClosestPlayer(base.transform.position);
		float sqrMagnitude = (player.transform.position - base.transform.position).sqrMagnitude;
		if (sqrMagnitude < PrinelixMath.Sqr(_distance_AttackStance))
		{
			PlayRattleNoise();
		}
		// Beyond 20 units the snake relaxes into Idle.
		if (sqrMagnitude > PrinelixMath.Sqr(20f))
		{
			CurrentState = LandAnimalState.Idle;
		}
		// Within 2.5 and off cooldown, the snake bites only when the setting is 0. Either way it
		// restarts the cooldown and flees 0.5 seconds later.
		if (sqrMagnitude < PrinelixMath.Sqr(_distance_Attack) && _lastAttackTime > _attackCooldownSeconds)
		{
			if (ModSettingsManager.ModSettings.GeneralSettings.SnakeSettings == 0)
			{
				Attack_Bite(player);
			}
			StartCoroutine(AttackFleeDelay());
			_lastAttackTime = 0f;
		}
		else if (sqrMagnitude < PrinelixMath.Sqr(10f) && sqrMagnitude > PrinelixMath.Sqr(3f))
		{
			// The head is raised between 3 and 10 units and lowered otherwise, including up close
			// while on cooldown.
			_headRaise = 1f;
		}
		else
		{
			_headRaise = 0f;
		}
	}

	private IEnumerator AttackFleeDelay()
	{
		// Assigns Flee after 0.5 seconds, whatever state is current by then.
		yield return new WaitForSeconds(0.5f);
		CurrentState = LandAnimalState.Flee;
	}

	private IEnumerator AttackStance_ExitState()
	{
		_headRaise = 0f;
		yield break;
	}

	private void Attack_Bite(IPlayer player)
	{
		base.transform.LookAt(player.transform.position);
		// Turns the whole body toward the player, pitch included.
		base.transform.rotation = Quaternion.LookRotation(player.transform.position - base.transform.position);
		_audioSource.PlayOneShot(_clip_Attack);
		_animator.Play("Attack");
		// Range is measured from the head, not the body. Within 3 units the player takes 75 damage
		// and poison.
		float sqrMagnitude = (player.transform.position - _head.position).sqrMagnitude;
		if (sqrMagnitude < PrinelixMath.Sqr(3f))
		{
			player.Statistics.ApplyDamage(75f, base.transform.position, "Snake Bite");
			player.Statistics.ApplyStatusEffect(StatusEffect.POISON);
		}
	}

	public void Kill()
	{
		_rigidbody.mass = 1f;
		_rigidbody.constraints = RigidbodyConstraints.None;
		// Plays Die and leaves CurrentState unchanged.
		_animator.CrossFade("Die", 0.2f);
		BravaNia.Destroy(this);
	}

	public void TakeDamage()
	{
		IPlayer player = FindClosestPlayer(base.transform.position);
		float sqrMagnitude = (player.transform.position - base.transform.position).sqrMagnitude;
		// A hit provokes a chase only when a bite is ready and the player is within 10. Otherwise
		// the snake flees.
		if (_lastAttackTime > _attackCooldownSeconds && sqrMagnitude < PrinelixMath.Sqr(10f))
		{
			CurrentState = LandAnimalState.Chase;
		}
		else
		{
			CurrentState = LandAnimalState.Flee;
		}
	}
}
