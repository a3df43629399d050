using UnityEngine;
using Prinelix;
using System.Collections;

/// <summary>
/// Boss shark behaviour
/// </summary>
public class Boss_Shark : SwimCreature 
{
	#region Serialized Fields
	[SerializeField] private float _attackDamage;
	[SerializeField] private float _attackCriticalDamage;
	[SerializeField] private AudioClip _attackSound;
	[SerializeField] private AudioClip _attackCriticalSound;
	[SerializeField] private AudioClip _raftHit;
	[SerializeField] private float _attackEventChance = 0.3f; 
	[SerializeField] private AudioClip _jumpEnterAudio, _jumpEndAudio, _jumpAttackAudio;
	[SerializeField] private float _aggression = 4f;
	[SerializeField] private float _colliderWidth = 1f;
	[SerializeField] private bool _canRaftAttack = true;
	[SerializeField] private SwimCreature.SwimBehaviour _startState = SwimCreature.SwimBehaviour.Idle;
	[SerializeField] private AudioClip _Intro;
	[SerializeField] private ParticleSystem _IntroBloodParticle;
	#endregion
	#region Private Fields
	private bool setupIntro = false;
	private float _waitingAttackTimer;
	private float _raftAttackTimer = 100f;
	private PiscusBait _currentAttackTarget;
	#endregion
	#region Jump Attack Variables
	private bool _jumped;
	// Set when the shark breaks the surface on the way up, so each jump plays its two sounds once.
	private bool _jumpSurfaced;
	private float _jumpTimer = 0;
	private Vector3 _jumpPosition;
	#endregion

	#region Attack Variables
	[SerializeField] private Transform _mouthPosition;
	[SerializeField] private Transform _mouthPlayerPosition;

	private bool PlayerEngaged;
	private float _attackingTime;
	#endregion

	#region Construction, Initialization & Destruction (Mono)

	/// <summary>
	/// Callback sent to all game objects before they are destroyed.
	/// </summary>
	private void OnDestroy()
	{
		// Releases the player and pursuit flags if the shark is destroyed mid-attack;
		// destroyed=true keeps FinishAttack from switching state on a dying object.
		FinishAttack(false, true);
	}
	
	/// <summary>
	/// Initialize the instance.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();
		CurrentState = _startState;
	}

	#endregion

	#region Damage

	/// <summary>
	/// Applies damage to this fish.
	/// </summary>
	/// <param name="damageTaken">Damage taken.</param>
	public override void ApplyDamage(float damageTaken)
	{
		base.ApplyDamage(damageTaken);

		// Damage taken while waiting motionless in Idle starts the intro on the next Idle_Update
		// instead of fleeing.
		if (CurrentSpeed == 0) {//Idle
			if (CurrentState.Equals(SwimBehaviour.Idle)){
				setupIntro = true;
				return;
			}
		}

		// Flees only when underwater and not busy with a target. It aims away from where the
		// player will be one second ahead.
		if (_currentAttackTarget == null && transform.position.y < 0)
		{
			AdjustedSpeed = MaxSpeed;
			CurrentSpeed = MaxSpeed;
			MovementPosition = Avoid( Player.transform.position + Player.Movement.CharacterController.velocity, 10, 1);
			MovementPosition = ClampToBounds(MovementPosition, true, true);
		}
	}

	#endregion

	#region Intro

	public IEnumerator Idle_EnterState(){

		setupIntro = false;
		AdjustedSpeed = 0;
		CurrentSpeed = 0;
		if(AnimatorController)
		AnimatorController.SetFloat("Speed", 0);

		yield break;
	}

	public void Idle_Update(){
		float distance = Vector3.Distance(Player.transform.position, transform.position);
		// Once set, the intro keeps running every frame until the shark drops below y -2, even if
		// the player leaves the 10 unit range.
		if(!setupIntro && distance < 10f){
			setupIntro = true;
		}

		if(setupIntro){

			// The intro clip plays once, on its first frame, while the shark still waits at speed 0.
			if(_Intro && CurrentSpeed == 0)
				GetComponent<AudioSource>().PlayOneShot(_Intro);

			if(_IntroBloodParticle != null){
				_IntroBloodParticle.Stop();
			}

			// Swims 10 units ahead and 2 down, so the shark dives below y -2 and hands over to
			// circling.
			MovementPosition  = transform.position + transform.forward * 10 + Vector3.down * 2f;
			MovementPosition = ClampToBounds(MovementPosition, true, true);
			AdjustedSpeed = MinSpeed;
			CurrentSpeed = MinSpeed;
			
			UPDATE_MOVEMENT(false);
			if(transform.position.y < -2 ){
				CurrentState = SwimBehaviour.CircleTarget;
				}
		}

	}

	#endregion

	#region Circling Player

	/// <summary>
	/// Circle_State
	/// </summary>
	public IEnumerator CircleTarget_EnterState()
	{
		Vector3 nextWayPoint = transform.position + transform.forward * WaypointDistance;
		Vector2 point = ClampPositionToCircle(new Vector2(Player.transform.position.x, Player.transform.position.z), CircleRadius, new Vector2(nextWayPoint.x, nextWayPoint.z));
		MovementPosition = new Vector3(point.x, nextWayPoint.y, point.y);
		MovementPosition = ClampToBounds(MovementPosition, true, true);

		yield break;
	}
	
	/// <summary>
	/// Circle_Update
	/// </summary>
	public void CircleTarget_Update()
	{
		if (DistanceToWaypoint < WaypointArrivalDist)
		{
			// The meter can overshoot 100 by one frame's increment in CalculateAttack, so it is
			// clamped before being used as a percentage.
			AttackMetre = Mathf.Clamp(AttackMetre, 0f, 100f);
			float playerAreaSpeed = Player.Movement.CharacterController.velocity.magnitude;
			// Clamp01 caps the aggression bonus at 1. For example, Min 2, Max 6 and meter 50 give
			// (4*0.5)=2, which is capped to 1, so the speed is 3 plus the player's speed, limited
			// to Max.
			float fish = Mathf.Clamp01( (MaxSpeed - MinSpeed)  *(AttackMetre/100));
			AdjustedSpeed = Mathf.Clamp( MinSpeed + fish + playerAreaSpeed, MinSpeed, MaxSpeed);

			// If the player has left the bounds, the shark circles the bounds centre instead of
			// following them.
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

		// Within 3 units the shark slows down and steers away so it does not bump into the player
		// while circling.
		if ((transform.position - Player.transform.position).magnitude < 3)
		{
			AdjustedSpeed = MinSpeed;
			MovementPosition = Avoid( Player.transform.position, 5, 1);
			MovementPosition = ClampToBounds(MovementPosition, true, true);
		}
		
		UPDATE_MOVEMENT(true);
	}

	#endregion

	#region Attack Checks
	/// <summary>
	/// Calculates the attack based on aggression and distance.
	/// </summary>
	private void CalculateAttack()
	{
		// A player out of water fills the meter at a quarter of the rate. With the default
		// aggression of 4, the meter takes 25 s to fill in water and 100 s out of it.
		float aggressionModifier = PlayerInWater ? _aggression : _aggression * 0.25f;
		
		if (AttackMetre < 100)
		{
			AttackMetre += Mathf.Clamp(aggressionModifier * Time.deltaTime, 0f, 100f);
		
		}
		else
		{
			if ( PlayerInWater  )
			{
				AttemptAttack();
			}
			else
			{
				_waitingAttackTimer += Time.deltaTime;
				_raftAttackTimer += Time.deltaTime;
				
				// Out of water, the shark tries a raft ram every 10 s. It tries a jump only after
				// 20 s of waiting, and that timer is reset only when a jump actually starts.
				if (_waitingAttackTimer > 20)
				{
					if(AttemptJumpAttack())
					{	
						_waitingAttackTimer = 0;
					}
				}
				else if (_canRaftAttack)
				{
					AttemptRaftAttack();
				}
			}
		}
	}

	/// <summary>
	/// Attempts to establish whether the target of this Fish can be attacked; moves them into attack state if so.
	/// </summary>
	/// <param name="retaliation">Moves away from the target when it is behind, if set to <c>true</c>.</param>
	private void AttemptAttack(bool retaliation = false) 
	{
		//if another creature is on the player
		if (PlayerTarget.beingPursude)
			return;
		
		//if not ready, return
		if (LastAttack < AttackRate)
			return;

		Vector3 targetsVelocity = Player.Movement.CharacterController.velocity;
		Vector3 pos = Player.transform.position + targetsVelocity;

		// Rejects the attack when the predicted player position, one second ahead, is above the
		// surface.
		if (pos.y > 0)
		{
			return;
		}

		float angle = Vector3.Angle(transform.forward, (Player.transform.position - transform.position));
		// The target must be within 100 degrees of the shark's facing. Retaliation makes the shark
		// flee from a target behind it.
		if (angle > 100)
		{
			if (retaliation)
			{
				AdjustedSpeed = MaxSpeed;
				MovementPosition = Avoid( Player.transform.position, 6f,  Random.Range(1, 6));	
				MovementPosition = ClampToBounds(MovementPosition, true, true);
			}
			return;
		}

		//check if something's in the way
		bool clear = true;
		RaycastHit hit;
		Vector3 vel = pos - transform.position;
		if (Physics.SphereCast(transform.position, _colliderWidth, vel, out hit, vel.magnitude, ColisionMask, QueryTriggerInteraction.Ignore))
		{
			// Hits on the player or on the shark itself do not block the path.
			if (hit.collider.gameObject.transform != Player.transform && hit.collider.gameObject.transform != transform)
			{
				clear = false;
			}
		}

		if (clear)
		{
			PlayerTarget.beingPursude = true;
			_currentAttackTarget = PlayerTarget;
			CurrentState = SwimBehaviour.AttackPlayer;
		}
	}

		/// <summary>
	/// Warapper for the the jump attack mechanic to go in to place on player
	/// </summary>
	/// <returns>bool</returns>
	private bool AttemptJumpAttack() 
	{
		//if not ready, return
		if (LastAttack < AttackRate)
		{
			return false;
		}
		
		float ceiling = 7;
		//jumping onto the player
		if (Player.transform.position.y > ceiling)
			return false;
		
		//find a jump position to run along
		Vector3 nextWayPoint = transform.position + transform.forward * WaypointDistance;
		Vector2 point = ClampPositionToCircle(new Vector2(Player.transform.position.x, Player.transform.position.z), CircleRadius * 2, new Vector2(nextWayPoint.x, nextWayPoint.z));
		// Eases the waypoint depth toward -6.5 so the shark gets low before launching.
		MovementPosition = new Vector3(point.x, Mathf.Lerp(MovementPosition.y, - 6.5f, 8f * Time.deltaTime), point.y);
		MovementPosition = ClampToBounds(MovementPosition, true, true);

		//don't attack the player from too close
		Vector3 playerPosition = new Vector3(Player.transform.position.x, 0, Player.transform.position.z);
		Vector3 myPosition = new Vector3(transform.position.x, 0, transform.position.z);
		float dist = Vector3.Distance(playerPosition, myPosition);
		if (dist < CircleRadius)
		{
			return false;
		}

		//depth check
		if(transform.position.y < -8f){
			return false;
			}

		//depth check
		if(transform.position.y > -1f){
			return false;
			}

		//will we miss the player?
		RaycastHit info;
		// NewJumpWaypoint also stores _jumpPosition, which AttackJump_Update uses later.
		Vector3 vel = NewJumpWaypoint() -transform.position;

		if (Physics.SphereCast(transform.position, _colliderWidth, vel, out info, vel.magnitude, 1 << Layers.TERRAIN, QueryTriggerInteraction.Ignore))
		{
			if (info.collider)
			{
				return false;
			}
		}

		CurrentState = SwimBehaviour.AttackJump;
		return true;
	}

	/// <summary>
	/// Attempts the raft attack.
	/// </summary>
	private void AttemptRaftAttack() 
	{

		// check there's a raft to attack
		Transform raft = Player.Movement.activePlatform;
		if (raft == null)
			return;

		if (raft.transform.position.y > 5)
		{
			return;
		}

		// The timer starts at 100, so the first raft attack is not delayed.
		if (_raftAttackTimer < 10) return;
		// Reset before the depth and terrain checks, so a failed attempt still waits another 10 s.
		_raftAttackTimer = 0;
		//find a jump position to run along
		Vector3 nextWayPoint = transform.position + transform.forward * WaypointDistance;
		Vector2 point = ClampPositionToCircle(new Vector2(raft.transform.position.x, raft.transform.position.z), CircleRadius * 2, new Vector2(nextWayPoint.x, nextWayPoint.z));
		MovementPosition = new Vector3(point.x, Mathf.Lerp(MovementPosition.y, - 0.65f, 8f * Time.deltaTime), point.y);
		MovementPosition = ClampToBounds(MovementPosition, true, true);

		if (transform.position.y < raft.position.y -5f)
			return;

		//will we miss the raft?
		RaycastHit info;
		Vector3 vel = raft.position - transform.position;
	
		if (Physics.SphereCast(transform.position, _colliderWidth, vel, out info, vel.magnitude, 1 << Layers.TERRAIN, QueryTriggerInteraction.Ignore))
		{
			if (info.collider)
			{
				return;
			}
		}

		CurrentState = SwimBehaviour.AttackRaft;
	
	}

	/// <summary>
	/// New the jump waypoint.
	/// </summary>
	/// <returns>The jump waypoint.</returns>
	private Vector3 NewJumpWaypoint()
	{
		Vector3 playerPosition = new Vector3(Player.transform.position.x, 0, Player.transform.position.z);
		Vector3 myPosition = new Vector3(transform.position.x, 0, transform.position.z);
		// The apex is halfway between shark and player on the flat plane, 2 units above y 0.
		_jumpPosition = (Vector3.Lerp(playerPosition, myPosition, 0.5f) + Vector3.up * 2f);
		return _jumpPosition;
	}

	#endregion

	#region Attack Jump

	/// <summary>
	/// Attack State
	/// </summary>
	private IEnumerator AttackJump_EnterState()
	{
		PlayerTarget.beingPursude = true;
		_currentAttackTarget = PlayerTarget;
		_jumped = false;
		_jumpSurfaced = false;
		_jumpTimer = 0;

		MovementPosition = NewJumpWaypoint();
		
		yield break;
	}
	
	/// <summary>
	/// Attack_Update
	/// </summary>
	private void AttackJump_Update()
	{

		// The shark swims at double speed so it can clear the water.
		AdjustedSpeed = MaxSpeed * 2;
		UPDATE_MOVEMENT(false);

		float dist = (Player.transform.position - _mouthPosition.transform.position).magnitude;
		if(dist < 4){
			if(AnimatorController != null) {
				AnimatorController.SetTrigger("Attack");
			}
		}

        if (!_jumped && !_jumpSurfaced && transform.position.y > 0)
        {
        	_jumpSurfaced = true;
        	PlayerRegistry.LocalPlayer.Audio.PlaySound(_jumpEnterAudio);
        }
		else if (_jumped && _jumpSurfaced && transform.position.y < 0)
        {
			_jumpSurfaced = false;
			PlayerRegistry.LocalPlayer.Audio.PlaySound(_jumpEndAudio);
        }

		if (DistanceToWaypoint < WaypointArrivalDist)
		{
			// The first phase ends at the apex. The shark then re-aims at one unit above the
			// player.
			if (!_jumped && Vector3.Distance(_jumpPosition, transform.position) < WaypointArrivalDist)
			{
				_jumped = true;
				MovementPosition = Player.transform.position + Vector3.up * 1f;
				return;
			}

			if (dist < 2)
			{
				if(AnimatorController != null) {
					AnimatorController.ResetTrigger("Attack");
					AnimatorController.SetTrigger("Attack");
				}

				PlayerRegistry.LocalPlayer.Audio.PlaySound(_jumpAttackAudio);

				//attack once
				CurrentSpeed = AdjustedSpeed;
				// FinishAttack sets the state to CircleTarget, and the next line overrides it with
				// the hold. The order matters.
				FinishAttack(false, false);
				CurrentState = SwimBehaviour.AttackingPlayer;
				
				//apply damage happens elsewhere...!
			}
			else if (_jumped)
			{
				CurrentSpeed = AdjustedSpeed;
				FinishAttack(false, false);
			}
		}
		_jumpTimer += Time.deltaTime;
		// After 10 s a stalled jump gives up.
		if (_jumpTimer > 10)
			FinishAttack(false, false);
	}

	#endregion
	#region Attack Raft
	/// <summary>
	/// Attack State
	/// </summary>
	private IEnumerator AttackRaft_EnterState()
	{
		Transform raft = Player.Movement.activePlatform;
		if (raft != null)
		{
			Vector3 targetsVelocity = Vector3.zero;
			if (raft.GetComponent<Rigidbody>())
			{
				targetsVelocity = raft.GetComponent<Rigidbody>().velocity;
			}
			MovementPosition = raft.transform.position + targetsVelocity;
			MovementPosition = ClampToBounds(MovementPosition, true, true);

		}
		yield break;
	}
	
	/// <summary>
	/// Attack_Update
	/// </summary>
	private void AttackRaft_Update()
	{
		Transform raft = Player.Movement.activePlatform;
		if(raft == null) {
			FinishAttack(false, false);
			return;
		}

	AdjustedSpeed = MaxSpeed;

		float dist = (_mouthPosition.position - raft.transform.position).magnitude;
		if(dist < 5){
			if(AnimatorController != null) {
				AnimatorController.SetTrigger("Attack");
			}
		}
		if (DistanceToWaypoint < WaypointArrivalDist)
		{
			float distance = (_mouthPosition.position - raft.transform.position).magnitude;
				
			if (distance < 3)
			{
				if (raft.GetComponent<Rigidbody>())
				{
					// VelocityChange applies 10 forward and 2 up to the raft at the mouth,
					// regardless of the raft's mass.
					raft.GetComponent<Rigidbody>().AddForceAtPosition(transform.forward * 10 + Vector3.up * 2, _mouthPosition.position, ForceMode.VelocityChange);
				}
				if (_raftHit)
				{
					AudioManager.Instance.PlaySound(_raftHit, 2f);
				}
			}
			
			// Reaching the waypoint ends the ram whether or not it hit the raft.
			FinishAttack(false, false);
		}

		UPDATE_MOVEMENT(true);
	
	}

	#endregion
	#region Attack Player
	/// <summary>
	/// Attack State
	/// </summary>
	private IEnumerator AttackPlayer_EnterState()
	{
		Vector3 targetsVelocity = Vector3.zero;
		targetsVelocity = Player.Movement.CharacterController.velocity;

		MovementPosition = Player.transform.position + targetsVelocity;
		// Unlike other targets, the waypoint is not clamped on its first axis, so the shark can
		// reach a player near the edge.
		MovementPosition = ClampToBounds(MovementPosition, false, true);

		yield break;
	}
	
	/// <summary>
	/// Attack_Update
	/// </summary>
	private void AttackPlayer_Update()
	{
		float playerSpeed = Player.Movement.CharacterController.velocity.magnitude;
		// The shark adds the player's speed so a fleeing swimmer cannot outrun it.
		AdjustedSpeed = MaxSpeed + playerSpeed;

		if((_mouthPosition.position - Player.transform.position).magnitude < 4f){
			if(AnimatorController != null) {
				AnimatorController.SetTrigger("Attack");
			}
		}			
		
		if (DistanceToWaypoint < WaypointArrivalDist)
		{
			//try to nudge player - momentum or attack
			if ((_mouthPosition.position - Player.transform.position).magnitude < 3)
			{
				float cameraAngle = Vector3.Angle( transform.forward, Player.transform.position - transform.position);
				if (cameraAngle < 90)
				{
					PlayerTarget.BaitAttacked();
					// With the default 0.3, about three bites in ten become holds. The rest are
					// single bleeding bites.
					if (Random.value < _attackEventChance)
					{
						CurrentState = SwimBehaviour.AttackingPlayer;
					}
					else
					{
						AttackPlayerNudge();
					}
					return;
				}	
			}             
			
			FinishAttack(false, false);
		}

		UPDATE_MOVEMENT(true);
	}
	
	/// <summary>
	/// Attack_Exit
	/// </summary>
	private IEnumerator AttackPlayer_ExitState()
	{
		// Moving from AttackPlayer into AttackingPlayer must keep the target flags, so cleanup
		// runs only for other exits.
		if (!CurrentState.Equals(SwimBehaviour.AttackingPlayer))
		{
			FinishAttack(false, false);
		}
		
		yield break;
	}

	/// <summary>
	/// Attacks the player once with a bleeding bite.
	/// </summary>
	private void AttackPlayerNudge()
	{
		PlayerRegistry.LocalPlayer.Statistics.ApplyStatusEffect(StatusEffect.BLEEDING);
		PlayerRegistry.LocalPlayer.Audio.PlaySound(_attackSound);
		PlayerRegistry.LocalPlayer.Statistics.ApplyDamage(_attackDamage, transform.position, "Creature");
		FinishAttack(true, false);
	}

#endregion

	#region Attacking Player
	/// <summary>
	/// Attack State
	/// </summary>
	private IEnumerator AttackingPlayer_EnterState()
	{
		_attackingTime = 0;	
		
		PlayerEngaged = true;
		PlayerTarget.beingPursude = true;
		// IsBusy is a counter, not a flag. Each increment here must be matched by exactly one
		// decrement in FinishAttack while PlayerEngaged is set.
		Player.Movement.IsBusy ++;
		PlayerRegistry.LocalPlayer.PlayerCamera.MouseLook.enabled = false;
		// Places the player half a controller height along the mouth anchor's up axis so the
		// capsule sits in the jaws instead of being centred on the anchor.
		Player.transform.position = _mouthPlayerPosition.position + _mouthPlayerPosition.up * (Player.Movement.CharacterController.height / 2);
		Player.transform.rotation = _mouthPlayerPosition.transform.rotation;
		PlayerRegistry.LocalPlayer.Statistics.ApplyStatusEffect(StatusEffect.BLEEDING);
		
		PlayerRegistry.LocalPlayer.Audio.PlaySound(_attackCriticalSound);
		
		SetCircleWaypoint (Player.transform.position);
		PlayerRegistry.LocalPlayer.Statistics.ApplyDamage(_attackCriticalDamage, transform.position, "Creature");
		yield break;
	}
	
	/// <summary>
	/// Attack_Update
	/// </summary>
	private void AttackingPlayer_Update()
	{
		AdjustedSpeed = MinSpeed;

		//Pin Player to Effector

		Player.transform.position = _mouthPlayerPosition.position + _mouthPlayerPosition.up * (Player.Movement.CharacterController.height / 2);
		
		if (DistanceToWaypoint < WaypointArrivalDist)
		{
			Vector3 nextWayPoint = transform.position + transform.forward * 6;
			Vector2 point = ClampPositionToCircle(new Vector2(Player.transform.position.x, Player.transform.position.z), CircleRadius, new Vector2(nextWayPoint.x, nextWayPoint.z));
			Vector3 offset = new Vector3(point.x, transform.position.y, point.y) - transform.position;
			MovementPosition = transform.position + offset.normalized * 6;
			MovementPosition = ClampToBounds(MovementPosition, true, true);
		}

		//run out of time
		_attackingTime += 1 * Time.deltaTime;
		// The hold lasts a little over 3 s, then ends as a completed attack.
		if(_attackingTime > 3)
		{
			_attackingTime = 0;
			FinishAttack(true, false);
		}
		
		UPDATE_MOVEMENT(true);
	}
	
	/// <summary>
	/// Attack_Exit
	/// </summary>
	private IEnumerator AttackingPlayer_ExitState()
	{
		// Exiting the hold always releases the player. This is the path that undoes IsBusy and
		// re-enables mouse look when another state interrupts the hold.
		FinishAttack();
		yield break;
	}

	#endregion

	#region Attack Helper Methods

	/// <summary>
	/// Finishs the attack.
	/// </summary>
	/// <param name="_completed">If set to <c>true</c> the attack timers are reset.</param>
	private void FinishAttack(bool _completed = false, bool destroyed = false)
	{
		if (_completed)
		{
			LastAttack = 0;
			AttackMetre = 0;
		}
		
		if (PlayerEngaged)
		{
			PlayerTarget.beingPursude = false;
			if (Player.Movement)
			{
				// Skipped when the player's movement component is gone, as during teardown, so the
				// counter is only touched while it exists.
				Player.Movement.IsBusy --;
			}
			PlayerRegistry.LocalPlayer.PlayerCamera.MouseLook.enabled = true;
		}
		
		if (_currentAttackTarget)
		{
			_currentAttackTarget.beingPursude = false;
			_currentAttackTarget = null;
		}

		AdjustedSpeed = MaxSpeed;

		// A death that ends the attack stays; circling would undo it.
		if (destroyed == false && !CurrentState.Equals(SwimBehaviour.Dead))
		{
			CurrentState = SwimBehaviour.CircleTarget;
		}
		
		MovementPosition = transform.position + transform.forward * 6;
		MovementPosition = ClampToBounds(MovementPosition, true, true);
		
		// Cleared again even when PlayerEngaged was false, because AttackPlayer and AttackJump set
		// the flag without engaging.
		PlayerTarget.beingPursude = false;
		if (_completed)
		{
			// Only a completed bite, either a nudge or the end of a hold, destroys the bait.
			PlayerTarget.BaitDestroy();
		}
		// Reset last so the next FinishAttack call does not decrement IsBusy a second time.
		PlayerEngaged = false;
	}
	
	#endregion
}
