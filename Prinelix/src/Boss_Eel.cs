using System.Collections;
using Prinelix;
using UnityEngine;

public class Boss_Eel : SwimCreature
{
    [SerializeField] private float _attackDamage;
    [SerializeField] private float _attackCriticalDamage;
    [SerializeField] private float _attackEventChance = 0.3f;
    [SerializeField] private float _aggression = 4f;
    [SerializeField] private float _colliderWidth = 1f;
    [SerializeField] private AudioClip _attackSound;
    [SerializeField] private AudioClip _attackCriticalSound;
    [SerializeField] private AudioClip _raftHit;
    [SerializeField] private AudioClip _jumpEnterAudio;
    [SerializeField] private AudioClip _jumpEndAudio;
    [SerializeField] private AudioClip _jumpAttackAudio;
    [SerializeField] private AudioClip _EelAwaken;

    [SerializeField] private bool _canJumpAttack = true;
    [SerializeField] private bool _canRaftAttack = true;
    private float _waitingAttackTimer;
    /// <summary>
    /// Starts high so the first raft ram is not held back by the 10 s gap.
    /// </summary>
    private float _raftAttackTimer = 100f;
    private PiscusBait _currentAttackTarget;
    private bool _jumped;
    // Set when the eel breaks the surface on the way up, so each jump plays its two sounds once.
    private bool _jumpSurfaced;
    private float _jumpTimer;
    private Vector3 _jumpPosition;
    [SerializeField] private Transform _mouthPosition;
    [SerializeField] private Transform _mouthPlayerPosition;

    [SerializeField] private SwimBehaviour _startState = SwimBehaviour.Idle;
    private bool setupIntro = false;
    private float setupTimer = 0f;

    private bool PlayerEngaged;
    private float _attackingTime;

    private void OnDestroy()
    {
        // Releases a held player and clears the pursuit flag if the eel is removed mid-attack.
        FinishAttack(false, true);
    }

    // Use this for initialization
    public override void Initialize()
    {
        base.Initialize();
        CurrentState = _startState;
    }

    public override void ApplyDamage(float damageTaken)
    {
        base.ApplyDamage(damageTaken);
        // A still, idle eel that is hit starts its wake-up sequence instead of dodging.
        // Idle_Update then rises after its 2 second timer without replaying the awaken sound.
        if (CurrentSpeed == 0f)
        {
            if (CurrentState.Equals(SwimBehaviour.Idle))
            {
                setupIntro = true;
                return;
            }
        }
        // Only dodges when not committed to a target and while underwater. The dodge point is led
        // by one second of the player's velocity.
        if (_currentAttackTarget == null && transform.position.y < 0)
        {
            AdjustedSpeed = MaxSpeed;
            CurrentSpeed = MaxSpeed;
            MovementPosition = Avoid(Player.transform.position + Player.Movement.CharacterController.velocity, 10f, 1);
            MovementPosition = ClampToBounds(MovementPosition);
        }
    }

    public IEnumerator Idle_EnterState()
    {
        setupIntro = false;
        setupTimer = 0f;
        if (AnimatorController)
        {
            AnimatorController.SetFloat("Speed", 0);
        }
        // Points the eel straight up, so the first waypoint is directly above it, WaypointDistance
        // away.
        transform.LookAt(transform.position + (Vector3.up * 10));
        MovementPosition = transform.position + transform.forward * (WaypointDistance);
        MovementPosition = ClampToBounds(MovementPosition);

        yield break;
    }

    public void Idle_Update()
    {
        var distance = Vector3.Distance(Player.transform.position, transform.position);
        
        if (!setupIntro && distance < 10f)
        {
            if (_EelAwaken)
            {
                GetComponent<AudioSource>().PlayOneShot(_EelAwaken);
            }
            if (AnimatorController && !setupIntro)
            {
                AnimatorController.SetTrigger("Attack");
            }

            setupIntro = true;
        }
        setupTimer += Time.deltaTime;
        // The rise begins only after the intro has run for more than 2 seconds. Because setupTimer
        // keeps counting from the moment Idle starts, a wake-up triggered late fires on the very
        // next frame.
        if (setupIntro && setupTimer > 2f)
        {
            MovementPosition = transform.position + Vector3.up * (WaypointDistance);
            MovementPosition = ClampToBounds(MovementPosition);
            AdjustedSpeed = MaxSpeed;
            CurrentSpeed = MaxSpeed;
            UPDATE_MOVEMENT(false);
            // The eel starts circling once it has climbed above 5 units below the surface.
            if (transform.position.y > -5f)
            {
                CurrentState = SwimBehaviour.CircleTarget;
            }
        }
    }

    public IEnumerator Idle_ExitState()
    {
        transform.LookAt(transform.position + (Vector3.up * 10));
        MovementPosition = transform.position + transform.forward * (WaypointDistance);
        MovementPosition = ClampToBounds(MovementPosition);
        yield break;
    }
    
    public IEnumerator CircleTarget_EnterState()
    {
        Vector3 WayPointPos = transform.position + transform.forward * (WaypointDistance);
        Vector2 WayPointNewPos =
            ClampPositionToCircle(new Vector2(Player.transform.position.x, Player.transform.position.z), CircleRadius,
                new Vector2(WayPointPos.x, WayPointPos.z));
        MovementPosition = new Vector3(WayPointNewPos.x, WayPointPos.y, WayPointNewPos.y);
        MovementPosition = ClampToBounds(MovementPosition);
        yield break;
    }

    public void CircleTarget_Update()
    {
         if(DistanceToWaypoint < WaypointArrivalDist)
         {     
             AttackMetre = Mathf.Clamp(AttackMetre, 0f, 100f);
             float swimSpeed = Player.Movement.CharacterController.velocity.magnitude;
             // Clamp01 caps the aggression bonus at 1 unit/s whatever the speed range. For
             // example, MinSpeed 2, MaxSpeed 8 and a metre of 50 give 6 × 0.5 = 3, clamped to 1.
             // The player's swim speed is then added and the total kept within Min..Max.
             float aggressionSpeed = Mathf.Clamp01((MaxSpeed - MinSpeed) * (AttackMetre / 100f));
             AdjustedSpeed = Mathf.Clamp(MinSpeed + aggressionSpeed + swimSpeed, MinSpeed, MaxSpeed);

            // If the player is outside the bounds radius, the eel circles the bounds centre
            // instead of following them out.
            if((Player.transform.position - BoundsCenter).magnitude > BoundsSize)
            {
                SetCircleWaypoint(BoundsCenter);
             }
            else
            {
                 SetCircleWaypoint(Player.transform.position);
             }

         }

        CalculateAttack();

        //Avoid going too close to player when circling
        if((transform.position - Player.transform.position).magnitude < 3)
        {
            AdjustedSpeed = MinSpeed;
            MovementPosition = Avoid(Player.transform.position, 5f, 1);
            MovementPosition = ClampToBounds(MovementPosition);
        }

        UPDATE_MOVEMENT(true);
    }


    private void CalculateAttack()
    {
        // The metre fills four times slower while the player is out of the water. With aggression
        // 4 it takes 25 s in water and 100 s on the raft to reach 100.
        float attackSpeed = (PlayerInWater) ? _aggression : _aggression * 0.25f;

        if (AttackMetre < 100f)
        {
            AttackMetre += Mathf.Clamp(attackSpeed * Time.deltaTime, 0f, 100f);
        }
        else
        {
            if (PlayerInWater)
            {
                AttemptAttack();
            }
            else
            {
                _waitingAttackTimer += Time.deltaTime;
                _raftAttackTimer += Time.deltaTime;
                // On the raft, a jump attack is tried only after more than 20 s of waiting at a
                // full metre. In between, raft rams are tried, and AttemptRaftAttack limits them
                // to one every 10 s.
                if (_waitingAttackTimer > 20f && _canJumpAttack)
                {
                    if (AttemptJumpAttack())
                    {
                        _waitingAttackTimer = 0f;
                    }
                }
                else if (_canRaftAttack)
                {
                    AttemptRaftAttack();
                }
            }
        }
    }

    private void AttemptAttack(bool retaliation = false)
    {
        // Only one creature pursues the bait at a time.
        if (PlayerTarget.beingPursude)
            return;

        if (LastAttack < AttackRate)
        {
            return;
        }

        Vector3 targetsVelocity = Player.Movement.CharacterController.velocity;
        //This is going to be Lead target
        Vector3 attackTargetPos = Player.transform.position + (targetsVelocity);
        //Make sure not too high
        if (attackTargetPos.y > 0)
        {
            return;
        }
        float angleToTarget = Vector3.Angle(transform.forward, Player.transform.position - transform.position);
        //too much to attack
        if (angleToTarget > 100)
        {
            if (retaliation)
            {
                //then move but just behind, no attack, just dodge
                AdjustedSpeed = MaxSpeed;
                MovementPosition = Avoid(Player.transform.position, 6f, UnityEngine.Random.Range(1, 6));
                MovementPosition = ClampToBounds(MovementPosition);
            }
            return;
        }

        RaycastHit rayHitInfo;
        bool canSeePlayer = true;
        //shoot forward to player, see if we would hit something if we attacked them
        Vector3 testRay = attackTargetPos - transform.position;
        // This cast uses the eel's body width, so a thin gap that a ray would pass through still
        // blocks the attack. Hits on the player or on the eel itself are ignored.
        if (Physics.SphereCast(transform.position, _colliderWidth, testRay, out rayHitInfo, testRay.magnitude, ColisionMask, QueryTriggerInteraction.Ignore))
        {
            if (rayHitInfo.collider.gameObject.transform != Player.transform && rayHitInfo.collider.gameObject.transform != transform)
            {
                canSeePlayer = false;
            }
        }

        if (canSeePlayer)
        {
            PlayerTarget.beingPursude = true;
            _currentAttackTarget = PlayerTarget;

            CurrentState = SwimBehaviour.AttackPlayer;
        }
    }

    private bool AttemptJumpAttack()
    {
        if (LastAttack < AttackRate)
        {
            return false;
        }
        //Make sure not too high
        if (Player.transform.position.y > 5f)
        {
            return false;
        }

        Vector3 WayPointPos = transform.position + transform.forward * (WaypointDistance);
        Vector2 WayPointNewPos =
            ClampPositionToCircle(new Vector2(Player.transform.position.x, Player.transform.position.z), CircleRadius * 2f,
                new Vector2(WayPointPos.x, WayPointPos.z));
        // While lining up, the eel sinks toward a depth of -6.5 and keeps a ring of twice
        // CircleRadius around the player. The jump is only committed once the eel is outside
        // CircleRadius and between -8 and -1 deep.
        MovementPosition = new Vector3(WayPointNewPos.x, Mathf.Lerp(MovementPosition.y, -6.5f, 8f * Time.deltaTime), WayPointNewPos.y);
        MovementPosition = ClampToBounds(MovementPosition);

        Vector3 playerHorizontalPos = new Vector3(Player.transform.position.x, 0f, Player.transform.position.z);
        Vector3 jumpHorizontalPos = new Vector3(transform.position.x, 0f, transform.position.z);
        float distanceToTarget = Vector3.Distance(playerHorizontalPos, jumpHorizontalPos);
        if (distanceToTarget < CircleRadius)
        {
            return false;
        }
        if (transform.position.y < -8f)
        {
            return false;
        }
        if (transform.position.y > -1f)
        {
            return false;
        }
        //to avoid going down into terrain
        RaycastHit rayHitInfo;
        // Also sets _jumpPosition, which AttackJump_Update uses to detect the apex.
        Vector3 testRay = NewJumpWaypoint() - transform.position;
        if (Physics.SphereCast(transform.position, _colliderWidth, testRay, out rayHitInfo, testRay.magnitude, 1 << Layers.TERRAIN, QueryTriggerInteraction.Ignore))
        {
            //dont continue anyway if we hit terrain
            if (rayHitInfo.collider)
            {
                return false;
            }
        }

        CurrentState = SwimBehaviour.AttackJump;
        return true;
    }

    private void AttemptRaftAttack()
    {
        Transform raft = Player.Movement.activePlatform;
        if (raft == null)
        {
            return;
        }
        //Make sure not too high
        if (raft.transform.position.y > 5f)
        {
            return;
        }
        // The 10 s gap starts counting as soon as the raft checks pass, even if the ram is
        // abandoned below.
        if (_raftAttackTimer < 10f) return;
        _raftAttackTimer = 0f;
        Vector3 WayPointPos = transform.position + transform.forward * (WaypointDistance);
        Vector2 WayPointNewPos =
            ClampPositionToCircle(new Vector2(raft.transform.position.x, raft.transform.position.z), CircleRadius * 2f,
                new Vector2(WayPointPos.x, WayPointPos.z));
        // Lines up just under the surface at -0.65 depth so the ram meets the raft at hull level.
        MovementPosition = new Vector3(WayPointNewPos.x, Mathf.Lerp(MovementPosition.y, -0.65f, 8f * Time.deltaTime), WayPointNewPos.y);
        MovementPosition = ClampToBounds(MovementPosition);

        //is Boss level with raft
        if (transform.position.y < raft.position.y - 5f) return;

        //to avoid going down into terrain
        RaycastHit rayHitInfo;
        Vector3 testRay = raft.position - transform.position;
        if (Physics.SphereCast(transform.position, _colliderWidth, testRay, out rayHitInfo, testRay.magnitude, 1 << Layers.TERRAIN, QueryTriggerInteraction.Ignore))
        {
            //dont continue anyway if we hit terrain
            if (rayHitInfo.collider)
            {
                return;
            }
        }

        CurrentState = SwimBehaviour.AttackRaft;
    }

    private Vector3 NewJumpWaypoint()
    {
        Vector3 playerHorizontalPos = new Vector3(Player.transform.position.x, 0f, Player.transform.position.z);
        Vector3 jumpHorizontalPos = new Vector3(transform.position.x, 0f, transform.position.z);
        float distanceToTarget = Vector3.Distance(playerHorizontalPos, jumpHorizontalPos);

        // The apex is halfway between the eel and the player horizontally, 2 units above the
        // surface. For example, with the eel at x=0 and the player at x=20, the apex is at (10,
        // 2).
        _jumpPosition = Vector3.Lerp(playerHorizontalPos, jumpHorizontalPos, 0.5f) + Vector3.up * 2f;
        return _jumpPosition;
    }

    private IEnumerator AttackJump_EnterState()
    {
        PlayerTarget.beingPursude = true;
        _currentAttackTarget = PlayerTarget;
        _jumped = false;
        _jumpSurfaced = false;
        _jumpTimer = 0f;
        MovementPosition = NewJumpWaypoint();
        yield break;
    }

    private void AttackJump_Update()
    {
        AdjustedSpeed = MaxSpeed * 2f;
        UPDATE_MOVEMENT(false);

        float distance = (Player.transform.position - _mouthPosition.transform.position).magnitude;

        if (distance < 4f)
        {
            if (AnimatorController)
            {
                AnimatorController.SetTrigger("Attack");
            }
        }
        if (!_jumped && !_jumpSurfaced && transform.position.y > 0f)
        {
            _jumpSurfaced = true;
            PlayerRegistry.LocalPlayer.Audio.PlaySound(_jumpEnterAudio);

        }
        else if (_jumped && _jumpSurfaced && transform.position.y < 0f)
        {
            _jumpSurfaced = false;
            PlayerRegistry.LocalPlayer.Audio.PlaySound(_jumpEndAudio);

        }


        if (DistanceToWaypoint < WaypointArrivalDist)
        {
            // The first arrival at the apex re-aims the eel one unit above the player. Arrivals
            // after that either bite or end the jump.
            if (!_jumped && Vector3.Distance(_jumpPosition, transform.position) < WaypointArrivalDist)
            {
                _jumped = true;
                MovementPosition = Player.transform.position + Vector3.up * 1f;
                return;
            }

            if (distance < 2f)
            {
                if (AnimatorController)
                {
                    AnimatorController.ResetTrigger("Attack");
                    AnimatorController.SetTrigger("Attack");
                }

                PlayerRegistry.LocalPlayer.Audio.PlaySound(_jumpAttackAudio);

                CurrentSpeed = AdjustedSpeed;
                FinishAttack(false);
                // FinishAttack sets CircleTarget first; this line then overrides it, so the jump
                // turns into a hold.
                CurrentState = SwimBehaviour.AttackingPlayer;
            }
            else if (_jumped)
            {
                CurrentSpeed = AdjustedSpeed;
                FinishAttack(false);
            }
        }

        // Safety timeout for a jump that never arrives; the timer restarts with each jump.
        _jumpTimer += Time.deltaTime;
        if (_jumpTimer > 10f)
        {
            FinishAttack(false);
        }
    }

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
            MovementPosition = raft.transform.position + (targetsVelocity);
            MovementPosition = ClampToBounds(MovementPosition);
        }
        yield break;
    }

    private void AttackRaft_Update()
    {
        Transform raft = Player.Movement.activePlatform;
        if (raft == null)
        {
            FinishAttack(false);
            return;
        }
        AdjustedSpeed = MaxSpeed;

        if ((_mouthPosition.position - raft.transform.position).magnitude < 5f)
        {
            if (AnimatorController)
            {
                AnimatorController.SetTrigger("Attack");
            }
        }


        if (DistanceToWaypoint < WaypointArrivalDist)
        {
            if ((_mouthPosition.position - raft.transform.position).magnitude < 3f)
            {
                //its going to attack
                //shove the raft
                if (raft.GetComponent<Rigidbody>())
                {
                    // Shoves the raft along the eel's facing with a slight upward lift, applied at
                    // the mouth so the raft also turns.
                    raft.GetComponent<Rigidbody>().AddForceAtPosition(transform.forward * 10f + Vector3.up * 2f, _mouthPosition.position, ForceMode.Impulse);
                }

                if (_raftHit)
                {
                    AudioManager.Instance.PlaySound(_raftHit, 2f);
                }
            }
            FinishAttack(false);
        }
        UPDATE_MOVEMENT(true);
    }

    private IEnumerator AttackPlayer_EnterState()
    {
        Vector3 targetsVelocity = Vector3.zero;
        targetsVelocity = Player.Movement.CharacterController.velocity;

        MovementPosition = Player.transform.position + (targetsVelocity);
        MovementPosition = ClampToBounds(MovementPosition, false, true);

        yield break;
    }

    private void AttackPlayer_Update()
    {
        float playerSpeed = Player.Movement.CharacterController.velocity.magnitude;
        AdjustedSpeed = MaxSpeed + playerSpeed;
        if ((_mouthPosition.position - Player.transform.position).magnitude < 4f)
        {
            if (AnimatorController)
            {
                AnimatorController.SetTrigger("Attack");
            }
        }

        if (DistanceToWaypoint < WaypointArrivalDist)
        {

            if ((_mouthPosition.position - Player.transform.position).magnitude < 3f)
            {
                float angleToTarget = Vector3.Angle(transform.forward, Player.transform.position - transform.position);
                if (angleToTarget < 90f)
                {
                    PlayerTarget.BaitAttacked();

                    // By default, 30% of successful bites become a hold and the rest a
                    // bleed-and-release nudge.
                    if (UnityEngine.Random.value < _attackEventChance)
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
            FinishAttack(false);
        }
        UPDATE_MOVEMENT(true);
    }

    /// <summary>
    /// Moving on to AttackingPlayer must keep the pursuit and target intact, so cleanup runs only
    /// for the other exits.
    /// </summary>
    private IEnumerator AttackPlayer_ExitState()
    {
        if (!CurrentState.Equals(SwimBehaviour.AttackingPlayer))
        {
            FinishAttack(false);
        }
        yield break;
    }

    private void AttackPlayerNudge()
    {
        //set some bleeding
        PlayerRegistry.LocalPlayer.Statistics.ApplyStatusEffect(StatusEffect.BLEEDING);

        //Play Sound Affect IT HURT
        PlayerRegistry.LocalPlayer.Audio.PlaySound(_attackSound);

        PlayerRegistry.LocalPlayer.Statistics.ApplyDamage(_attackDamage,
            transform.position,
            "Creature");
        FinishAttack(true);
    }

    private IEnumerator AttackingPlayer_EnterState()
    {
        _attackingTime = 0f;
        PlayerEngaged = true;
        PlayerTarget.beingPursude = true;

        // IsBusy is a counter, not a flag. FinishAttack lowers it only when PlayerEngaged is true,
        // so this increment and PlayerEngaged = true must stay together or the player is left
        // locked.
        PlayerRegistry.LocalPlayer.Movement.IsBusy++;
        PlayerRegistry.LocalPlayer.PlayerCamera.MouseLook.enabled = false;

        // Snaps the player into the jaw socket, raised by half the controller height so the
        // capsule's centre sits on the socket rather than its feet. The update repeats this every
        // frame while held.
        Player.transform.position = _mouthPlayerPosition.position + _mouthPlayerPosition.up * (Player.Movement.CharacterController.height / 2);
        Player.transform.rotation = _mouthPlayerPosition.transform.rotation;

        PlayerRegistry.LocalPlayer.Statistics.ApplyStatusEffect(StatusEffect.BLEEDING);

        //Play Sound Affect CRITICAL HIT
        PlayerRegistry.LocalPlayer.Audio.PlaySound(_attackCriticalSound);

        //Update CIRCLE TO AROUND PLAYER WHILE ATACKING
        SetCircleWaypoint(Player.transform.position);

        PlayerRegistry.LocalPlayer.Statistics.ApplyDamage(_attackCriticalDamage, transform.position, "Creature");
        yield break;
    }

    private void AttackingPlayer_Update()
    {
        AdjustedSpeed = MinSpeed;

        Player.transform.position = _mouthPlayerPosition.position + _mouthPlayerPosition.up *
                                    (Player.Movement.CharacterController.height / 2);


        if (DistanceToWaypoint < WaypointArrivalDist)
        {
            // While holding the player, the eel keeps stepping 6 units along the circle around
            // them, at the height it already has.
            Vector3 WayPointPos = transform.position + transform.forward * (6f);
            Vector2 WayPointNewPos =
                ClampPositionToCircle(new Vector2(Player.transform.position.x, Player.transform.position.z), CircleRadius,
                    new Vector2(WayPointPos.x, WayPointPos.z));
            Vector3 WayPointNewPos3D = new Vector3(WayPointNewPos.x, transform.position.y, WayPointNewPos.y);
            Vector3 delta = WayPointNewPos3D - transform.position;

            MovementPosition = transform.position + delta.normalized * 6f;
            MovementPosition = ClampToBounds(MovementPosition);
        }

        //do attack for amount of time
        _attackingTime += 1f * Time.deltaTime;
        // The player is released after 3 seconds in the jaws.
        if (_attackingTime > 3f)
        {
            _attackingTime = 0f;
            FinishAttack(true);
        }

        UPDATE_MOVEMENT(true);
    }

    /// <summary>
    /// Leaving the held state for any reason releases the player. The timed release in the update
    /// also switches to CircleTarget, so that path runs FinishAttack twice, with the second call
    /// adding nothing because PlayerEngaged is already false.
    /// </summary>
    private IEnumerator AttackingPlayer_ExitState()
    {
        FinishAttack(false);
        yield break;
    }

    /// <summary>
    /// Tears down any attack from any state, and is safe to call more than once: the IsBusy
    /// decrement and mouse-look restore are guarded by PlayerEngaged, which is cleared at the end.
    /// A completed attack resets LastAttack and AttackMetre and destroys the bait; a failed one
    /// keeps the metre full, so CalculateAttack retries at once.
    /// </summary>
    private void FinishAttack(bool _completed = false, bool destroyed = false)
    {
        if (_completed)
        {
            LastAttack = 0f;
            AttackMetre = 0f;
        }
        //end player control!
        if (PlayerEngaged)
        {
            PlayerTarget.beingPursude = false;
            if (PlayerRegistry.LocalPlayer.Movement)
            {
                PlayerRegistry.LocalPlayer.Movement.IsBusy--;
            }

            PlayerRegistry.LocalPlayer.PlayerCamera.MouseLook.enabled = true;
        }
        if (_currentAttackTarget)
        {
            _currentAttackTarget.beingPursude = false;
            _currentAttackTarget = null;
        }

        //go back to circling
        AdjustedSpeed = MaxSpeed;
        // When called from OnDestroy, or on leaving an attack for Dead, the state is left alone, so
        // no state transition runs on a dying object.
        if (!destroyed && !CurrentState.Equals(SwimBehaviour.Dead))
        {
            CurrentState = SwimBehaviour.CircleTarget;
        }


        MovementPosition = this.transform.position + this.transform.forward * (6f);
        MovementPosition = ClampToBounds(MovementPosition);
        // Cleared even when PlayerEngaged was false, so any bait pursuit lock is released.
        PlayerTarget.beingPursude = false;
        if (_completed)
        {
            PlayerTarget.BaitDestroy();
        }
        PlayerEngaged = false;
    }
}
