using System.Collections;
using Prinelix;
using Prinelix.Utilities;
using UnityEngine;

/// <summary>
/// Boss state machine: Idle until woken, then circles the player, lunges at a swimmer
/// (AttackPlayer), holds them in the mouth (AttackingPlayer), and swipes the tentacle when the
/// player is out of the water.
/// </summary>
public class Boss_Squid : SwimCreature

{
	//?AI Settings
	[SerializeField] private float _aggression = 4;//aggression is the additional rate of atack per second
	[SerializeField] private float _attackDamage;
	[SerializeField] private float _colliderWidth = 1;
	[SerializeField] private AudioClip _attackSound;
	[SerializeField] private AudioClip _attackCriticalSound;
	[SerializeField] private AudioClip _raftHit;
	[SerializeField] private AudioClip _grabAttackAudio;
	[SerializeField] private AudioClip _SquidAwaken;
	[SerializeField] private Transform _mouthPosition;
	[SerializeField] private Transform _mouthPlayerPosition;

	//AI STATE
	[SerializeField] private SwimBehaviour _startState = SwimBehaviour.Idle;
	private bool _setupIntro = false;

	//Attacking
	private float _waitingAttackTimer = 0;
	private PiscusBait _currentAttackTarget;
	[SerializeField] private Boss_Squid_Tentacle _tentacle;
	
	private void OnDestroy()
	{
		// Passes destroyed=true so the state is not changed on a dying object, while the player's
		// busy count, mouse look and bait pursuit are still released.
		FinishAttack(false, true);
	}

	bool attackAnimation = false;
	bool PlayerEngaged = false;
	
	//Raft Attack
	private float _raftAttackTimer = 100;

	//Damage Reaction
	public override void Initialize()
	{
		base.Initialize();
		CurrentState = _startState;
	}
	
	public override void ApplyDamage(float damageTaken)
	{
		base.ApplyDamage(damageTaken);
		// A hit while the squid is still asleep wakes it; once it is moving, hits make the
		// tentacle let go instead.
		if(CurrentSpeed == 0 && !_setupIntro)
		{
			Engage_Player();
		}else
		{
			_tentacle.TakeDamage();	
		}
	}
	

	//?INTRO-------------------------------------------------
	public IEnumerator Idle_EnterState()
	{
		_setupIntro = false;
		if (AnimatorController)
		{
			CurrentSpeed = 0;
			AnimatorController.SetFloat("Speed", CurrentSpeed);
		}
		// Points the body straight up so the sleeping squid rests vertically until woken.
		transform.LookAt(transform.position + Vector3.up);
		AnimationModel.LookAt(transform.position + Vector3.up);
		yield break;
	}

	private float _attackingTime = 0;
	private void Engage_Player()
	{
		if (!_setupIntro)
		{
			_setupIntro = true;
			// Two waypoints in a row: first an upward step to rise, then a point 25 units to the
			// side so it swims off to start circling.
			MovementPosition = transform.position + Vector3.up;
			MovementPosition = ClampToBounds(MovementPosition);
			UPDATE_MOVEMENT();
		
		
			MovementPosition = transform.position + transform.forward * WaypointDistance + transform.right * 25;
			MovementPosition = ClampToBounds(MovementPosition);
			AdjustedSpeed = MaxSpeed;
			if (_SquidAwaken)
			{
				GetComponent<AudioSource>().PlayOneShot(_SquidAwaken);
			}
		}
	}
	public void Idle_Update()
	{
		if (!_setupIntro)
		{
			float distanceToPlayer = Vector3.Distance(Player.transform.position, transform.position);
			// Wakes when the player comes within 12 units.
			if (distanceToPlayer < 12)
			{
				Engage_Player();
			}
		}else
		{
			UPDATE_MOVEMENT();
			if (DistanceToWaypoint < WaypointArrivalDist)
			{
				CurrentState = SwimBehaviour.CircleTarget;
			}
		}
	}
	//?CIRCLE-------------------------------------------------
	public IEnumerator CircleTarget_EnterState()
	{
		yield break;
	}
	public void CircleTarget_Update()
	{
		if (DistanceToWaypoint < WaypointArrivalDist)
		{
			// Clamped first so the speed bonus below never goes past its full share.
			AttackMetre = Mathf.Clamp(AttackMetre, 0, 100);
			Vector3 input = Player.Movement.CharacterController.velocity;
			float inputMag = input.magnitude;
			// Clamp01 caps the bonus at 1, so with MinSpeed 2, MaxSpeed 10 and the metre at 50 the
			// bonus is 1, not 4; the player's own speed is added on top.
			float addiSpeed = Mathf.Clamp01((MaxSpeed - MinSpeed) * (AttackMetre / 100));
			AdjustedSpeed = Mathf.Clamp(MinSpeed + addiSpeed + inputMag, MinSpeed, MaxSpeed);
			
			// A player beyond the bounds makes the squid circle the bounds centre instead of
			// following them out.
			if ((Player.transform.position - BoundsCenter).magnitude > BoundsSize)
			{
				SetCircleWaypoint(BoundsCenter);
			}
			else
			{
				SetCircleWaypoint(Player.transform.position);
			}
		}
		CalculateAttack();
		UPDATE_MOVEMENT();
	}

	void CalculateAttack()
	{
		// Out of the water the metre fills at a quarter rate, e.g. aggression 4 gives 1 per second
		// instead of 4.
		float aggressionFactor = PlayerInWater ? _aggression : _aggression * 0.25f;
		if (AttackMetre < 100)
		{
			AttackMetre += Mathf.Clamp(aggressionFactor * Time.deltaTime, 0, 100);
		}
		else
		{
			//Attacks
			if (PlayerInWater)
			{
				AttemptAttack();
			}
			else
			{
				// On land the full metre only allows a tentacle swipe once every AttackRate
				// seconds.
				_waitingAttackTimer += Time.deltaTime;
				if (_waitingAttackTimer > AttackRate)
				{
					_waitingAttackTimer = 0;
					AttemptGrabAttack();
				}
			}
		}
	}
	private void AttemptAttack(bool retaliation = false)
	{
		// Another attacker already chasing this bait blocks a new lunge.
		if (PlayerTarget.beingPursude)
			return;
		if (LastAttack < AttackRate)
			return;


		Vector3 playerInput = Player.Movement.CharacterController.velocity;
		// Predicts where the player will be one second ahead; a prediction above the surface (y >
		// 0) cancels the lunge.
		Vector3 projectedFuturePosition = Player.transform.position + playerInput;
		if (projectedFuturePosition.y > 0)
			return;


		float angleFromSqiudForward = Vector3.Angle(transform.forward, Player.transform.position - transform.position);
		// A player more than 100 degrees off the nose is behind the squid; a retaliation then
		// makes it swim away to turn around.
		if (angleFromSqiudForward > 100)
		{
			if (retaliation)
			{
				AdjustedSpeed = MaxSpeed;
				MovementPosition = Avoid(Player.transform.position, 6, Random.Range(1, 6));
				MovementPosition = ClampToBounds(MovementPosition);
			}
			return;
		}
		else
		{
			bool TargetUnimpeded = true;
			RaycastHit hit;
			Vector3 toPlayer = projectedFuturePosition - transform.position;
			if (Physics.SphereCast(transform.position, _colliderWidth, toPlayer, out hit, toPlayer.magnitude, ColisionMask, QueryTriggerInteraction.Ignore))
			{
				// Anything hit other than the player or the squid itself blocks the path.
				if (hit.collider.gameObject.transform != Player.transform && hit.collider.gameObject.transform != transform)
				{
					TargetUnimpeded = false;
				}
			}

			if (TargetUnimpeded)
			{
				// Set before the state change so AttackPlayer_ExitState and FinishAttack can clear
				// it again.
				PlayerTarget.beingPursude = true;
				_currentAttackTarget = PlayerTarget;
				CurrentState = SwimBehaviour.AttackPlayer;
			}

		}
	}
	
	private bool AttemptGrabAttack()
	{
		if (LastAttack < AttackRate)
			return false;
		
		Vector3 targetPos = new Vector3(Player.transform.position.x, 0, Player.transform.position.z);
		Vector3 myPos = new Vector3(transform.position.x, 0, transform.position.z);
		
		//Determine horizontal distance
		float distanceToPlayer = Vector3.Distance(targetPos, myPos);
		// The swipe needs a horizontal distance between 5 and 40 units.
		if (distanceToPlayer > 40)
			return false;
		if (distanceToPlayer < 5)
			return false;


		//angle from squid
		float angleFromSqiudForward = Vector3.Angle(-transform.forward, Player.transform.position - transform.position);
		if (angleFromSqiudForward > 110)
			return false;

		//Determine Depth
		if (transform.position.y < -5)
			return false;
		
		//Sightlines
		RaycastHit hit;
		Vector3 toPlayer = Player.transform.position - transform.position;
		if (Physics.SphereCast(transform.position, _colliderWidth, toPlayer, out hit, toPlayer.magnitude, 1 << Layers.TERRAIN, QueryTriggerInteraction.Ignore))
		{
			if (hit.collider)
			{
				return false;
			}
		}
		
		_tentacle.AttackTarget(Player.transform);
		return true;
	}
	
	void AttemptRaftAttack()
	{
		Transform platform = Player.Movement.activePlatform;
		  if (platform == null)
		  {
		  	return; //"There is no platform";
		  }
		  if (platform.transform.position.y > 5)
		  {
		  	return; //"Raft withdrawn";
		  }
		  if (_raftAttackTimer < 10)
		  	return; //"Raft not ready"
		  
		  // Resets the raft cooldown, which needs 10 seconds to build again before the next
		  // attempt.
		  _raftAttackTimer = 0;
		  
		  Vector2 point = new Vector2(platform.transform.position.x, platform.transform.position.z);
		  Vector3 waypoint = transform.position + transform.forward * WaypointDistance;
		  point = ClampPositionToCircle(point, CircleRadius * 2, new Vector2(waypoint.x, waypoint.z));

		  // The height eases toward just below the surface over several frames instead of jumping.
		  MovementPosition = new Vector3(point.x, Mathf.Lerp(MovementPosition.y, -0.65f, 8*Time.deltaTime), point.y);
		  MovementPosition = ClampToBounds(MovementPosition);
		  
		  if (transform.position.y < platform.position.y - 5)
		  	return; //"To deep to attack"
		  
		  //Sightlines
		  RaycastHit hit;
		  Vector3 toTarget = platform.position - transform.position;
		  if (Physics.SphereCast(transform.position, _colliderWidth, toTarget, out hit, toTarget.magnitude, 1 << Layers.TERRAIN, QueryTriggerInteraction.Ignore))
		  {
		  	if (hit.collider)
		  	{
		  		return; //"Target obscured"
		  	}
		  }
		  _tentacle.AttackTarget(platform);
	}

	private IEnumerator AttackPlayer_EnterState()
	{
		Vector3 targetsVelocity = Vector3.zero;
		targetsVelocity = Player.Movement.CharacterController.velocity;
		MovementPosition = Player.transform.position + targetsVelocity;
		// The lunge aims one second ahead of the player.
		MovementPosition = ClampToBounds(MovementPosition, false);
		
		attackAnimation = false;
		yield break;
	}

	private void AttackPlayer_Update()
	{
		Vector3 input = Player.Movement.CharacterController.velocity;
		float inputMag = input.magnitude;

		AdjustedSpeed = MaxSpeed + inputMag;
		
		// The bite animation starts once at 14 units so it plays out before the mouth reaches the
		// player at 5.
		if (!attackAnimation && (_mouthPosition.position - Player.transform.position).magnitude < 14f)
		{
			attackAnimation = true;
			if (AnimatorController)
			{
				AnimatorController.SetTrigger("Attack");
			}
		}
		

		if (DistanceToWaypoint < WaypointArrivalDist)
		{
			if ((_mouthPosition.position - Player.transform.position).magnitude < 5f)
			{
				float angle = Vector3.Angle(transform.forward, Player.transform.position - transform.position);
				// The player must be in front of the squid when it arrives; otherwise the lunge
				// ends as a miss.
				if (angle < 90)
				{
					PlayerTarget.BaitAttacked();
					CurrentState = SwimBehaviour.AttackingPlayer;
					return;
				}else
				{
					FinishAttack();
				}
			}
			else
			{
				FinishAttack();
			}
		}
		UPDATE_MOVEMENT();
	}

	private IEnumerator AttackPlayer_ExitState()
	{
		// Going on to hold the player keeps the attack open; every other exit ends it.
		if (CurrentState.Equals(SwimBehaviour.AttackingPlayer))
		{
			
		}else
		{
			FinishAttack();
		}
		yield break;
	}
	private IEnumerator AttackingPlayer_EnterState()
	{
		_attackingTime = 0;
		PlayerEngaged = true;
		
		PlayerTarget.beingPursude = true;	
		// Counts up, so the matching decrement in FinishAttack must run exactly once per grab.
		Player.Movement.IsBusy++;
		PlayerRegistry.LocalPlayer.PlayerCamera.MouseLook.enabled = false;
		
		// Puts the player's feet, not their centre, on the mouth anchor by rising half the capsule
		// height.
		Player.transform.position = _mouthPlayerPosition.position + _mouthPlayerPosition.up * (Player.Movement.CharacterController.height / 2);
		Player.transform.rotation = _mouthPlayerPosition.transform.rotation;
		
		PlayerRegistry.LocalPlayer.Statistics.ApplyStatusEffect(StatusEffect.BLEEDING);
		PlayerRegistry.LocalPlayer.Audio.PlaySound(_attackCriticalSound);
		
		SetCircleWaypoint(Player.transform.position);
		PlayerRegistry.LocalPlayer.Statistics.ApplyDamage(_attackDamage , transform.position, "Giant Squid");
		yield break;
	}

	private void AttackingPlayer_Update()
	{
		AdjustedSpeed = MinSpeed;
		Player.transform.position = _mouthPlayerPosition.position + _mouthPlayerPosition.up * (Player.Movement.CharacterController.height / 2);
		PlayerRegistry.LocalPlayer.PlayerCamera.MouseLook.transform.rotation = Quaternion.LookRotation(_mouthPlayerPosition.forward);

		if (DistanceToWaypoint < WaypointArrivalDist)
		{
			Vector3 waypoint = transform.position + transform.forward * WaypointDistance;
			Vector2 point = new Vector2(Player.transform.position.x, Player.transform.position.z);
			point = ClampPositionToCircle(point, CircleRadius, new Vector2(waypoint.x, waypoint.z));

			Vector3 circlePos = new Vector3(point.x, transform.position.y, point.y) - transform.position;
			MovementPosition = transform.position + circlePos.normalized * WaypointDistance;
			MovementPosition = ClampToBounds(MovementPosition);
		}
		
		_attackingTime += 1 * Time.deltaTime;
		// The player is held for 3 seconds before the attack completes.
		if (_attackingTime > 3f)
		{
			_attackingTime = 0;
			FinishAttack(true);
		}
		UPDATE_MOVEMENT();
	}

	private IEnumerator AttackingPlayer_ExitState()
	{
		FinishAttack();
		yield break;
	}
	
	void FinishAttack(bool _completed = false, bool destroyed = false)
	{
		if (_completed)
		{
			LastAttack = 0;
			AttackMetre = 0;
		}
		else
		{
			// A failed or cut-short attack only half resets the cooldown, so the next attempt
			// comes sooner than after a full bite.
			LastAttack = AttackRate * 0.5f;
		}

		// Only undo the grab's player lock when a grab really began, to keep IsBusy balanced.
		if (PlayerEngaged)
		{
			PlayerTarget.beingPursude = false;
			if (Player.Movement)
				Player.Movement.IsBusy--;
			PlayerRegistry.LocalPlayer.PlayerCamera.MouseLook.enabled = true;
		}
		if (_currentAttackTarget)
		{
			_currentAttackTarget.beingPursude = false;
			_currentAttackTarget = null;
		}
		AdjustedSpeed = MaxSpeed;

		// A death that ends the attack stays; circling would undo it.
		if (!destroyed && !CurrentState.Equals(SwimBehaviour.Dead))
			CurrentState = SwimBehaviour.CircleTarget;
		MovementPosition = transform.position + transform.forward * 6;
		MovementPosition = ClampToBounds(MovementPosition);

		PlayerTarget.beingPursude = false;
		if (_completed)
			PlayerTarget.BaitDestroy();
			
		PlayerEngaged = false;

	}

}
