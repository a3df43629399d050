/*
 * Drives an underwater predator as a behaviour state machine that wanders a circular biome,
 * circles the nearby local player, bites or grabs them, rams their raft and flees when hurt or
 * repelled. The methods named after each PiscusBehaviour value with _EnterState, _FixedUpdate and
 * _ExitState suffixes write a shared _movementPosition waypoint and a target _adjustedSpeed, then
 * call UPDATE_MOVEMENT. UPDATE_MOVEMENT steers around terrain, moves the rigidbody and records
 * _distanceToMovePos, which states use to detect arrival. Waypoints pass through ClampToBounds. An
 * attack metre filled while circling gates attacks, and FinishAttack is the shared exit that
 * releases the player.
 */
using System.Collections;
using Prinelix;
using UnityEngine;
using Ceto;
using StrandedMod.Settings;

public class Piscus_Creature : StateMachine<Piscus_Creature>
{
    /// <summary>
    /// Start forces this to false, so the debug rays in UPDATE_MOVEMENT and SteerAvoidance appear
    /// only if it is switched on again after Start.
    /// </summary>
    [SerializeField] private bool _debug;
    
    /// <summary>
    /// Mirror of CurrentState for the inspector; it is written only while _debug is on.
    /// </summary>
    [SerializeField] private PiscusBehaviour DebugCurrentState;
    
    public enum PiscusBehaviour
    {
        Explore,
        CircleTarget,
        AttackPlayer,
        AttackingPlayer,
        AttackRaft,
        Flee,
        Die
    }
    
    /// <summary>
    /// Supplies the health ratio used by ApplyDamage and CircleTarget, and the colliders that Start
    /// sets to ignore the player's CharacterController.
    /// </summary>
    [Prinelix.PREFAB_PROCESSOR_GetComponent] [SerializeField] private InteractiveObject_PISCUS _interactiveObject;
    [Prinelix.PREFAB_PROCESSOR_GetComponent] [SerializeField] private Rigidbody _rigidBody;
    [SerializeField] private Transform _animationModel;
    /// <summary>
    /// Rotation of the animation model, eased at half the body's turn rate so the visible model
    /// lags behind the physics body.
    /// </summary>
    private Quaternion _slowLook;

    //This is used for the inspection manager and to set the piscus species - Horrendous - Arterial Bite - Beast - Ferocious - Voracious
    public PiscusInspectionManager.PiscusType Species;
    
#region SHARED SETTINGS
    /// <summary>
    /// When set, SetupPosition spawns the creature at the manager and takes the biome centre from
    /// it; when null, the parent transform is the centre.
    /// </summary>
    [HideInInspector] public PiscusManager Manager;
    /// <summary>
    /// Radius in the XZ plane around _biomeCenter. Waypoints are clamped inside it and the player
    /// is only targeted inside it; SetupPosition sets 122.5 when there is no Manager.
    /// </summary>
    [HideInInspector] public float BiomeSize;
    /// <summary>
    /// Has y forced to 0, so the Vector3.Distance checks against it also count the player's height.
    /// </summary>
    private Vector3 _biomeCenter;

    [SerializeField] private bool _attackHumans;
    [SerializeField] private bool _attackRafts;

    [SerializeField] private AudioClip _raftHit;
#endregion

#region CIRCLING SETTINGS
    
    /// <summary>
    /// Besides gating targeting, this also sets the distance at which fleeing ends and how far the
    /// circle radius can grow with damage.
    /// </summary>
    [SerializeField] private float _engagePlayerDistance;

    [SerializeField] private float _attackDamage;
    [SerializeField] private float _mainAttackDamage;
    /// <summary>
    /// Probability, per landed bite, of switching to the held AttackingPlayer grab instead of a
    /// single AttackPlayerNudge; it needs _mouthPlayerPosition.
    /// </summary>
    [SerializeField] private float _attackEventChance;
    /// <summary>
    /// Attack metre gain per second while circling: 20 fills the metre from 0 to 100 in 5 seconds
    /// at the full rate.
    /// </summary>
    [SerializeField] private float _aggression;

    [SerializeField] private float _circleRadius;
    /// <summary>
    /// Chance checked at each reached circling waypoint to jump to a random point on a wider ring
    /// instead of following the circle.
    /// </summary>
    [SerializeField] private float _randCircleFreq;
    /// <summary>
    /// Seconds of circling before the creature gives up and flees; -1 disables the timer, and 0
    /// stops SEARCH_FOR_PLAYER from entering CircleTarget at all.
    /// </summary>
    [SerializeField] private float _circleTargetTime;
    private float _currentCircleTime;
    /// <summary>
    /// Circle radius in use, widened in CircleTarget as health drops and reset to _circleRadius on
    /// exit.
    /// </summary>
    private float _dynamicCircleRadius;
#endregion
    
#region PHYSICS SETTINGS
    [SerializeField] private float _minSpeed;
    [SerializeField] private float _maxSpeed;
    /// <summary>
    /// Speed actually applied, eased toward _adjustedSpeed each tick; forward motion uses it
    /// unclamped.
    /// </summary>
    private float _currentSpeed;
    /// <summary>
    /// Target speed written by the states; UPDATE_MOVEMENT eases _currentSpeed toward it.
    /// </summary>
    private float _adjustedSpeed;
    /// <summary>
    /// Set by SteerAvoidance when both side feelers hit with the front clear, easing speed toward
    /// 0.2 instead of _adjustedSpeed.
    /// </summary>
    private bool _slowSpeed;
#endregion

#region MOVEMENT SETTINGS
    private Transform _player;

    /// <summary>
    /// The single waypoint shared by every state; SteerAvoidance and the clamps may overwrite it in
    /// the same tick it was set.
    /// </summary>
    private Vector3 _movementPosition;
    /// <summary>
    /// Distance to the waypoint measured after each move; states treat a value under
    /// _waypointArrivalDist as arrival, and the stuck check forces it to 0.
    /// </summary>
    private float _distanceToMovePos;
    
    /// <summary>
    /// The player's bait component cached in Start; _currentTarget points at it whenever the player
    /// is being hunted.
    /// </summary>
    private PiscusBait _playerTarget;
    private PiscusBait _currentTarget;

    [SerializeField] private float _minExploreDepth;
    [SerializeField] private float _maxExploreDepth;
    /// <summary>
    /// Upper y limit for waypoints, _maxExploreDepth minus the body size so the body stays under
    /// that height.
    /// </summary>
    private float _clampedHeight;
    
    [SerializeField] private float _waypointDistance;
    /// <summary>
    /// Lower y limit for waypoints, set to _minExploreDepth when Explore is entered.
    /// </summary>
    private float _curWaypointHeight;
    [SerializeField] private float _waypointArrivalDist;
    private float _raycastDistance;
#endregion
    
#region ATTACKING SETTINGS
    /// <summary>
    /// Cooldown in seconds; UPDATE_MOVEMENT counts _lastAttack up to it and AttemptAttack refuses
    /// while _lastAttack is below it.
    /// </summary>
    [SerializeField] private float _attackRate;
    /// <summary>
    /// Runs from 0 to 101 while circling; reaching 100 triggers an attack attempt, and completed
    /// attacks reset it to 0.
    /// </summary>
    [SerializeField] private float _attackMetre;
    
    private float _lastAttack;
    private float _attackingTime;
    /// <summary>
    /// Seconds spent within 5 units of the current waypoint; past 10 the waypoint counts as
    /// reached.
    /// </summary>
    private float _wayPointStuckTime;
    /// <summary>
    /// Seconds of continuous terrain overhead; past 10 avoidance and audio are switched off.
    /// </summary>
    private float _underTerrainTime;
    /// <summary>
    /// Accumulated seconds the player has been on terrain or outside the biome while circled; 15
    /// makes the creature flee.
    /// </summary>
    private float _targetOutOfReachTime;

    private float _lastDamagedTime;
#endregion
    
    /// <summary>
    /// Shared by the spawn sphere cast, the attack line-of-sight cast and the avoidance feelers.
    /// </summary>
    [SerializeField] private LayerMask _attackingCollisionLayermask;
    /// <summary>
    /// Radius for the spawn-free sphere casts toward targets and the margin taken off
    /// _maxExploreDepth.
    /// </summary>
    [SerializeField] private float _piscusBoundsSize;
    [SerializeField] private int _wideRayDistance;
    /// <summary>
    /// Length of the two fanned feelers; the forward feeler is 1.5 times this, truncated to an int.
    /// </summary>
    [SerializeField] private int _tightRayDistance;
    [SerializeField] private int _sideRayDistance;

    #region ANIMATION
    [SerializeField] private Animation _anim;
    [SerializeField] private Transform _mouthPosition;
    /// <summary>
    /// Anchor the player is pinned to during the grab; when null, bites always fall back to
    /// AttackPlayerNudge.
    /// </summary>
    [SerializeField] private Transform _mouthPlayerPosition;
    
    [SerializeField] private Animator _animatorController;
    #endregion
    
    #region AUDIO
    private AudioSource _audioSource;
    #endregion
    
    #region TARGETING
    
    /// <summary>
    /// Set only when AttemptAttack launches an attack on the player; while it is non-null,
    /// ApplyDamage plays effects but skips fleeing and retaliation.
    /// </summary>
    private PiscusBait _currentAttackTarget;
    private bool _attackSetup;
    /// <summary>
    /// True once the grab has disabled player controls, so FinishAttack knows to restore them
    /// through PlayerAttackRecover.
    /// </summary>
    private bool _playerEngaged;
    /// <summary>
    /// Threat to swim away from; Flee falls back to the current target when this is null and clears
    /// it when far enough away.
    /// </summary>
    private Transform _fleeAwayFrom;

    public bool AttackHumans => _attackHumans;

    public bool AttackRafts => _attackRafts;

    public float EngagePlayerDistance
    {
        get
        {
            return _engagePlayerDistance;
        }
        set
        {
            _engagePlayerDistance = value;
        }
    }
    
    public PiscusBait CurrentTarget => _currentTarget;
    #endregion
    #region AVOIDANCE
    
    /// <summary>
    /// Rewritten on every movement tick by CheckTerrainBounds, so values set from outside last only
    /// until the next tick.
    /// </summary>
    [HideInInspector] public bool _disableAvoidance;
    /// <summary>
    /// The fanned feeler angles ease toward this value each SteerAvoidance call.
    /// </summary>
    private float _tightRayAngle;
    private float _wideRayAngle;
    private float _fanAngleTightRight;
    private float _fanAngleTightLeft;

    #endregion

    #region TRAPPED IN CORNER
    /// <summary>
    /// Grows while the creature is wedged between two side hits and decays otherwise; at 3 seconds
    /// the creature turns around.
    /// </summary>
    private float cornerTrapTimer;
    /// <summary>
    /// Smoothed steering bearing fed to the Animator "Direction" parameter.
    /// </summary>
    private float _normalDirection;
    #endregion

    #region ANIMATOR

    public Animator AnimatorController => _animatorController;
    #endregion
    
    /// <summary>
    /// Runs once before any state logic and caches what every state relies on, so the player
    /// registry must already hold the local player here.
    /// </summary>
    private void Start()
    { 
        _debug = false;
        
        _player = PlayerRegistry.LocalPlayer.transform; 
        
        // The player's PiscusBait is what the creature hunts; SEARCH_FOR_PLAYER only targets it
        // when its baitReady flag is set.
        _playerTarget = _player.GetComponent<PiscusBait>();
        
        //This makes the player not collide with the collider of the piscus to prevent the player it from being thrown off raft by the piscus
        foreach (Collider c in _interactiveObject.AllColliders)
        {
            Physics.IgnoreCollision(PlayerRegistry.LocalPlayer.Movement.CharacterController, c);
        }

        // The audio source is optional; SteerAvoidance toggles it with avoidance when present.
        if (gameObject.GetComponent<AudioSource>() != null)
        {
            _audioSource = gameObject.GetComponent<AudioSource>();
        }

        // Registers with the inspection manager when one exists; OnDestroy removes the entry
        // again.
        if (Singleton<PiscusInspectionManager>.Instance != null)
        {
            Singleton<PiscusInspectionManager>.Instance.piscuses.Add(this);
        }
        
        // Example: max depth -10 and bounds size 3 give a waypoint ceiling of -13.
        _clampedHeight = _maxExploreDepth - _piscusBoundsSize;
        _dynamicCircleRadius = _circleRadius;
        
        // The capsule is made a trigger, so movement relies on MovePosition and the avoidance
        // feelers rather than physical contacts with it.
        gameObject.GetComponent<CapsuleCollider>().isTrigger = true;
        if (_anim != null)
        {
            // Swimming loops on the base layer; the damage clips on layer 1 play once over it, and
            // the attack clips on layer 2 override both, with Attack holding its last frame.
            _anim.wrapMode = WrapMode.Loop;
            if (_anim["Attack"])
            {
                _anim["Attack"].layer = 2;
                _anim["Attack"].wrapMode = WrapMode.ClampForever;
            }
            if (_anim["Damage_Left"])
            {
                _anim["Damage_Left"].layer = 1;
                _anim["Damage_Left"].wrapMode = WrapMode.Once;
            }
            if (_anim["Damage_Right"])
            {
                _anim["Damage_Right"].layer = 1;
                _anim["Damage_Right"].wrapMode = WrapMode.Once;
            }
            if (_anim["Attacking"])
            {
                _anim["Attacking"].wrapMode = WrapMode.Once;
                _anim["Attacking"].layer = 2;
            }
        }
        
        // Position setup must precede the first Explore waypoint, since the waypoint is clamped
        // around _biomeCenter.
        SetupPosition();
        
        // Entering Explore sets the lower waypoint height and picks the first waypoint.
        CurrentState = PiscusBehaviour.Explore;
    }
    
    /// <summary>
    /// Fixes the biome centre at y 0 and places the creature, either at its manager or, when placed
    /// at the parent's origin, at a random seabed spot.
    /// </summary>
    private void SetupPosition()
    {
        if (Manager)
        {
            _biomeCenter = new Vector3(Manager.transform.position.x, 0, Manager.transform.position.z);
            transform.position = Manager.transform.position;
            // With a manager the rigidbody is kinematic, so MovePosition and MoveRotation drive it
            // without physics forces.
            _rigidBody.isKinematic = true;
        }
        else
        {
            _biomeCenter = new Vector3(transform.parent.position.x, 0, transform.parent.position.z);
            BiomeSize = 122.5f;
            // Only a creature sitting exactly at its parent's XZ origin is relocated; hand-placed
            // ones keep their position.
            if (transform.localPosition.x == 0 && transform.localPosition.z == 0)
            {
                StartCoroutine(SetupPiscusRandomPosition());
            }
        }
    }
    
    /// <summary>
    /// Samples random columns within BiomeSize of the current position until one reaches ground
    /// below y -5. All attempts run in one frame, and after 21 failures the creature is destroyed.
    /// </summary>
    private IEnumerator SetupPiscusRandomPosition()
    {
        var nudge = 0;
        while (true)
        {
            // Each sample starts 50 units above the creature's current height and casts a 4-unit
            // sphere straight down.
            var _position = transform.position + new Vector3(Random.Range(-BiomeSize, BiomeSize), 50, Random.Range(-BiomeSize, BiomeSize));
            if (Physics.SphereCast(_position, 4f, -Vector3.up, out RaycastHit hit, Mathf.Infinity, _attackingCollisionLayermask))
            {
                // Ground must be below y -5. Example with _minExploreDepth -40: a hit at -60
                // places the creature at -40, while a hit at -20 places it at -15, 5 units above
                // the ground.
                if (hit.point.y < -5)
                {
                    if(hit.point.y < _minExploreDepth)
                    {
                        transform.position = new Vector3(hit.point.x, _minExploreDepth, hit.point.z);
                    }
                    else
                    {
                        transform.position = hit.point + Vector3.up * 5;
                    }
                    yield break;
                }
            }
            // The counter rises only after a failed sample, so the 21st failure triggers removal.
            if(++nudge > 20)
            {
                Destroy(gameObject);
                yield break;
            }
        }
    }

    private void OnDestroy()
    {
        // Releases the player and bait flags without changing state, because destroyed is true.
        FinishAttack(false, true);
        if (Singleton<PiscusInspectionManager>.Instance != null)
        {
            Singleton<PiscusInspectionManager>.Instance.piscuses.Remove(this);
        }
    }

    /// <summary>
    /// Plays hit effects, then, unless an attack is already under way, either flees below 20%
    /// health or swims off and may retaliate.
    /// </summary>
    public void ApplyDamage(float damageTaken)
    {
        _lastDamagedTime = 0;
        ParticleManager.CreateParticle(Singleton<ParticleManager>.Instance.underwaterBloodHit, transform.position, new Vector3(0, 0, 0));
        if (_anim != null)
        {
            float angleY = 0.0f;
            // Atan2 of the player's local x and z is a signed bearing in radians: negative plays
            // the left flinch, positive the right, and within 0.05 the left one.
            Vector3 targetPos = transform.InverseTransformPoint(_player.position);
            angleY = Mathf.Atan2(targetPos.x, targetPos.z);
            if (angleY < -0.05f && _anim["Damage_Left"])
            {
                _anim.CrossFade("Damage_Left", 0.2f);
            }
            else if (angleY > 0.05f && _anim["Damage_Right"])
            {
                _anim.CrossFade("Damage_Right", 0.2f);
            }
            else if (_anim["Damage_Left"])
            {
                _anim.CrossFade("Damage_Left", 0.2f);
            }
        }
        
        if(_animatorController)
        {
            _animatorController.SetTrigger("TakeDamage");
        }

        // During an attack, hits only play effects and leave the attack running.
        if (_currentAttackTarget != null)
        {
            return;
        }

        // Example: 15 of 100 health gives 0.15, under 0.2, so the creature flees from the player
        // or from a threat it already had.
        float healthAmount = (_interactiveObject.HealthPoints / _interactiveObject.OriginalHealthPoints);
        
        if (healthAmount < 0.2f)
        {
            _adjustedSpeed = _maxSpeed;
            if (_fleeAwayFrom == null)
            {
                _fleeAwayFrom = _player;
            }
            CurrentState = PiscusBehaviour.Flee;
        }
        else
        {
            _adjustedSpeed = _maxSpeed;
            // Aims 10 units away from where the player will be after one second of their current
            // velocity, with up to 1 unit of sideways jitter.
            _movementPosition = Avoid(_player.position + PlayerRegistry.LocalPlayer.Movement.CharacterController.velocity, 10, 1);
            _movementPosition = ClampToBounds(_movementPosition);
            if (_attackHumans)
            {
                // Filling _lastAttack to _attackRate satisfies the cooldown. Half the time the
                // creature bites back at once with a full metre; otherwise the metre gains 35.
                _lastAttack = _attackRate;
                bool attackBack = Random.value < 0.5f;
                if (attackBack)
                {
                    _attackMetre = 100;
                    AttemptAttack(true);
                }
                else
                {
                    _attackMetre += 35;
                }
            }
        }
    }

    /// <summary>
    /// Checks the local player's status, whatever the current target is.
    /// </summary>
    bool CheckTargetRepellent()
    {
        return PlayerRegistry.LocalPlayer.Statistics.HasStatusEffect(StatusEffect.SHARK_REPELLENT);
    }

    /// <summary>
    /// Resets to wandering: slow speed, the minimum-depth floor for waypoints and no target.
    /// </summary>
    private IEnumerator Explore_EnterState()
    {
        _adjustedSpeed = _minSpeed;
        _curWaypointHeight = _minExploreDepth;
        _currentTarget = null;
        
        NewExploreWaypoint();
        yield break;
    }
    
    private void Explore_FixedUpdate()
    {
        // Movement is frozen while a level loads.
        if (LevelLoader.IsLoading)
        {
            return;
        }
        if (_distanceToMovePos < _waypointArrivalDist)
        {
            NewExploreWaypoint();
        }

        // The search may switch to CircleTarget or Flee, but this tick's movement still runs on
        // the explore waypoint.
        SEARCH_FOR_PLAYER();
        UPDATE_MOVEMENT();
    }

    /// <summary>
    /// Picks a first waypoint 100 units from the target at the creature's height, snaps it onto the
    /// circle around the target and then steps only 6 units toward that circle point.
    /// </summary>
    private IEnumerator CircleTarget_EnterState()
    {
        if (_currentTarget == null)
        {
            CurrentState = PiscusBehaviour.Explore;
            yield break;
        }
        _movementPosition = Avoid(new Vector3(_currentTarget.transform.position.x,transform.position.y,_currentTarget.transform.position.z) , 100f);
        Vector2 posOnCircleRadius = ClampPositionToCircle(new Vector2(_currentTarget.transform.position.x, _currentTarget.transform.position.z), _dynamicCircleRadius, new Vector2(_movementPosition.x, _movementPosition.z));
        var dirToNewPos = new Vector3(posOnCircleRadius.x,transform.position.y,posOnCircleRadius.y) - transform.position;
        _movementPosition = transform.position + dirToNewPos.normalized * 6;
        _movementPosition = ClampToBounds(_movementPosition);
       
        yield break;
        
    }

    private void CircleTarget_FixedUpdate()
    {
        // The circle widens as health drops. Example: radius 10, engage distance 30 and 75% health
        // lost give 10 + 20 * 0.75 = 25.
        float dynamicValue = Mathf.Clamp(_engagePlayerDistance - _circleRadius, 0, _circleRadius * 2.2f);
        float healthRatio = 1.0f - (_interactiveObject.HealthPoints / _interactiveObject.OriginalHealthPoints);
        _dynamicCircleRadius = _circleRadius + (dynamicValue * healthRatio);
        
        // Circling time uses Time.deltaTime, which reads as the fixed step inside FixedUpdate.
        if (_circleTargetTime != -1)
        {
            if (_currentCircleTime > _circleTargetTime)
            {
                _currentCircleTime = 0;
                _adjustedSpeed = _minSpeed;
                CurrentState =  PiscusBehaviour.Flee;
                return;
            }
            _currentCircleTime += Time.deltaTime;
        }
        
        if(_currentTarget == null)
        {
            CurrentState =  PiscusBehaviour.Explore;
        }
        else
        {
            // The player counts as out of reach while standing on terrain or outside the biome; 15
            // accumulated seconds of that makes the creature flee at low speed.
            if (_currentTarget != null && PlayerRegistry.LocalPlayer.Movement)
            {
                //Range of the target from the center of the spawn biome
                bool targetInBiome = Vector3.Distance(_player.transform.position, _biomeCenter) < BiomeSize; 
                
                if (_currentTarget.transform == _player 
                    && (PlayerRegistry.LocalPlayer.Movement.terrainGrounded || !targetInBiome))
                {
                    _targetOutOfReachTime += Time.deltaTime;
                    if (_targetOutOfReachTime >= 15)
                    {
                        _targetOutOfReachTime = 0;
                        _adjustedSpeed = _minSpeed;
                        CurrentState =  PiscusBehaviour.Flee;
                        return;
                    }
                }
                else
                {
                    _targetOutOfReachTime = 0;
                }
            }
            
            // Angle between where the target faces and the direction to the creature; above 60 the
            // creature is off to the side or behind. Non-player targets are always treated as 100.
            float angleFromFacing = Vector3.Angle(_currentTarget.transform.forward, transform.position - _currentTarget.transform.position);
            if (_currentTarget.transform != _player)
            {
                angleFromFacing = 100f;
            }
            if (_distanceToMovePos < _waypointArrivalDist)
            {
                _attackMetre = Mathf.Clamp(_attackMetre, 0, 100);
                if (angleFromFacing > 60)
                {
                    float playerSpeed = 0;
                    if (_currentTarget == _playerTarget && PlayerRegistry.LocalPlayer.Movement)
                    {
                        playerSpeed = PlayerRegistry.LocalPlayer.Movement.CharacterController.velocity.magnitude;
                    }
                    // Clamp01 limits the metre's speed boost to 1. Example: min 4, max 10, metre
                    // 50 gives 3 clamped to 1, so speed 5, plus the player's speed when the
                    // creature is out of view.
                    float adjustFactor = Mathf.Clamp01((_maxSpeed - _minSpeed) * (_attackMetre / 100));
                    _adjustedSpeed = Mathf.Clamp(_minSpeed + adjustFactor + playerSpeed, _minSpeed, _maxSpeed);
                }
                else
                {
                    float adjustFactor = Mathf.Clamp01((_maxSpeed - _minSpeed) * (_attackMetre / 100));
                    _adjustedSpeed = Mathf.Clamp(_minSpeed + adjustFactor, _minSpeed, _maxSpeed);
                }

                // Random redirect: a direction 40% of the way from forward toward a random one,
                // placed 1.5 circle radii from the target.
                if (Random.value < _randCircleFreq) //Chance every waypoint to change the direction of the circling
                {
                    float flip = Random.value < 0.5f ? 1 : -1;
                    Vector3 normalToUse = Vector3.Lerp(transform.forward, Random.insideUnitSphere * flip, 0.4f);
                    _movementPosition = _currentTarget.transform.position + (normalToUse * _dynamicCircleRadius * 1.5f);
                    _movementPosition = ClampToBounds(_movementPosition);
                }
                else
                {
                    // Normal circling projects a point 6 units ahead onto the ring around the
                    // target, easing the height toward the target's height.
                    Vector3 unitDir = transform.position + transform.forward * 6;
                    Vector2 posOnCircleRadius = ClampPositionToCircle(new Vector2(_currentTarget.transform.position.x, _currentTarget.transform.position.z), _dynamicCircleRadius, new Vector2(unitDir.x, unitDir.z));
                    Vector3 pointPos = new Vector3(posOnCircleRadius.x, Mathf.Lerp(_movementPosition.y, _currentTarget.transform.position.y, 8 * Time.deltaTime), posOnCircleRadius.y);
                    _movementPosition = pointPos;
                    _movementPosition = ClampToBounds(_movementPosition);
                }
                
                if (CheckTargetRepellent())
                {
                    CurrentState =  PiscusBehaviour.Flee;
                }
            }
            // The metre builds every tick, not only at waypoints, and may switch state before
            // movement runs.
            CalculateAttack();
            // Within 3 units the creature slows and backs off 5 units from the player's position.
            if ((transform.position - _currentTarget.transform.position).magnitude < 3)
            {
                _adjustedSpeed = _minSpeed;
                _movementPosition = Avoid(_player.position, 5);
                _movementPosition = ClampToBounds(_movementPosition);
            }
            UPDATE_MOVEMENT();
        }
    }

    private IEnumerator CircleTarget_ExitState()
    {
        _dynamicCircleRadius = _circleRadius;
        yield break;
    }

    /// <summary>
    /// Fills the attack metre and, once it reaches 100, launches either a raft attack or a bite
    /// attempt.
    /// </summary>
    private void CalculateAttack()
    {
        if (!_attackHumans)
        {
            return;
        }
        
        float angleFromFacing = Vector3.Angle(_currentTarget.transform.forward, transform.position - _currentTarget.transform.position);
        
        bool perpendicular = angleFromFacing > 60;
        // A target above y 0.5 (for example on a raft) only builds the metre at a quarter rate and
        // only once it is above 0; otherwise the rate is full when the creature is off to the
        // target's side and a quarter when in view.
        bool inWaterTarget = _currentTarget.transform.position.y > 0.5f;

        if (inWaterTarget)
        {
            if (_attackMetre > 0)
                _attackMetre += _aggression * 0.25f * Time.deltaTime;
        }
        else
        {
            if (_attackMetre < 101)
                _attackMetre += _aggression * (perpendicular ? 1.0f : 0.25f) * Time.deltaTime;
        }

        // The cap is 101 rather than 100 so the threshold check below can be reached and held.
        _attackMetre = Mathf.Clamp(_attackMetre, 0, 101);

        // With an elevated target but no raft attacks or platform, AttemptAttack runs and rejects
        // any aim point above y 0.
        if (_attackMetre >= 100)
        {
            if (inWaterTarget && _attackRafts && PlayerRegistry.LocalPlayer.Movement)
            {
                Transform raft = PlayerRegistry.LocalPlayer.Movement.activePlatform;
                if (raft != null)
                {
                    if (AttemptRaftAttack(raft))
                    {
                        // The ram starts only from more than 5 units below the raft; otherwise the
                        // creature circles at twice the radius, heading for 7 units under the
                        // raft.
                        if (transform.position.y < raft.position.y - 5)
                        {
                            CurrentState = PiscusBehaviour.AttackRaft;
                        }
                        else
                        {
                            Vector3 unitDir = transform.position + transform.forward * _waypointDistance;
                            Vector2 posOnCircleRadius = ClampPositionToCircle(new Vector2(raft.transform.position.x, raft.transform.position.z), _dynamicCircleRadius * 2, new Vector2(unitDir.x, unitDir.z));
                            _movementPosition = new Vector3(posOnCircleRadius.x, Mathf.Lerp(_movementPosition.y, raft.transform.position.y - 7, 8 * Time.deltaTime), posOnCircleRadius.y);
                            _movementPosition = ClampToBounds(_movementPosition);
                        }
                    }
                }
            }
            else
                AttemptAttack();
        }
    }

    /// <summary>
    /// Allows a ram when the raft sits at or below y 5 and no terrain lies on a body-sized sphere
    /// cast from the creature to the raft.
    /// </summary>
    bool AttemptRaftAttack(Transform raft)
    {
        if (raft == null)
            return false;

        if (raft.transform.position.y > 5)
            return false;

        bool canAttack = true;
        RaycastHit wideHit;
        Vector3 dir = raft.position - transform.position;
        if (Physics.SphereCast(transform.position, _piscusBoundsSize, dir, out wideHit, dir.magnitude, 1 << Layers.TERRAIN, QueryTriggerInteraction.Ignore))
        {
            if (wideHit.collider)
            {
                canAttack = false;
            }
        }
        
        return canAttack;
    }
    /// <summary>
    /// Launches the AttackPlayer lunge when the target is free, the cooldown has passed, the aim
    /// point is underwater, the target is roughly ahead and the path is clear.
    /// </summary>
    void AttemptAttack(bool retaliation = false)
    {
        if(_currentTarget == null)
        {
            return;
        }
        // The flag lives on the shared bait component, so another creature already pursuing the
        // player blocks this one.
        if (_currentTarget.beingPursude)
        {
            return;
        }
        if (_lastAttack < _attackRate)
        {
            return;
        }
        
        Vector3 targetVelocity = Vector3.zero;
        if (_currentTarget == _playerTarget && PlayerRegistry.LocalPlayer.Movement)
        {
            targetVelocity = PlayerRegistry.LocalPlayer.Movement.CharacterController.velocity;            
        }
        // Leads the target by one second of the player's velocity; other targets are aimed at
        // directly.
        Vector3 attackPosition = _currentTarget.transform.position + targetVelocity;
        if (attackPosition.y > 0)
        {
            return;
        }

        // More than 100 degrees off the creature's heading cancels the attack; a retaliation in
        // that case turns into a fast flee.
        float angleFromTarget = Vector3.Angle(transform.forward, _currentTarget.transform.position - transform.position);
        if (angleFromTarget > 100)
        {
            if (retaliation)
            {
                _adjustedSpeed = _maxSpeed;
                CurrentState =  PiscusBehaviour.Flee;
            }
            return;
        }

        bool canAttack = true;
        RaycastHit wideHit;
        Vector3 dir = attackPosition - transform.position;
        // The path counts as blocked unless the first collider hit belongs to the target's or this
        // creature's own GameObject.
        if (Physics.SphereCast(transform.position, _piscusBoundsSize, dir, out wideHit, dir.magnitude, _attackingCollisionLayermask, QueryTriggerInteraction.Ignore))
        {
            if (wideHit.collider.gameObject.transform != _currentTarget.transform && wideHit.collider.gameObject.transform != transform)
            {
                canAttack = false;
            }
        }
        if (canAttack)
        {
            // Only the player target starts a lunge; marking it pursued keeps other attackers off
            // until FinishAttack clears it.
            if(_currentTarget.transform == _player)
            {
                _currentTarget.beingPursude = true;
                _currentAttackTarget = _currentTarget;
                CurrentState = PiscusBehaviour.AttackPlayer;
            }
        }
    }

    /// <summary>
    /// Aims once at the raft's position plus one second of its rigidbody velocity; the waypoint is
    /// not updated during the ram.
    /// </summary>
    private IEnumerator AttackRaft_EnterState()
    {
        if (_currentTarget == null)
        {
            FinishAttack();
            yield break;
        }
        // With no active platform the previous waypoint stays in place, and the FixedUpdate
        // handler ends the attack on its first tick.
        Transform raft = PlayerRegistry.LocalPlayer.Movement.activePlatform;
        if (raft != null)
        {
            Vector3 targetsVelocity = Vector3.zero;
            if (raft.GetComponent<Rigidbody>())
            {
                targetsVelocity = raft.GetComponent<Rigidbody>().velocity;
            }
            _movementPosition = raft.transform.position + targetsVelocity;
            _movementPosition = ClampToBounds(_movementPosition);
        }
        
        yield break;
    }

    private void AttackRaft_FixedUpdate()
    {
        Transform raft = PlayerRegistry.LocalPlayer.Movement.activePlatform;
        if (raft == null)
        {
            FinishAttack();
            return;
        }
        
        // Rams at full speed; the bite animation starts within 5 units of the mouth.
        _adjustedSpeed = _maxSpeed;
        if ((_mouthPosition.position - raft.transform.position).magnitude < 5)
        {
            if (_anim != null && _anim["Attack"])
            {
                _anim.CrossFade("Attack");
                _anim["Attack"].enabled = true;
            }
            
            if(_animatorController)
            {
                _animatorController.SetTrigger("Attack");
            }
        }
        // On arrival the ram ends whether or not it hit; a hit needs the mouth within 3 units and
        // pushes the raft forward and up at the mouth point.
        if (_distanceToMovePos < _waypointArrivalDist)
        {
            if((_mouthPosition.position - raft.transform.position).magnitude < 3)
            {
                if (raft.GetComponent<Rigidbody>())
                {
                    raft.GetComponent<Rigidbody>().AddForceAtPosition(transform.forward * 10 + Vector3.up * 2, _mouthPosition.position, ForceMode.Impulse);
                }

                if (_raftHit)
                {
                    Singleton<AudioManager>.Instance.PlaySound(_raftHit, 2f);
                }

                //We touched the raft, so hit it
                _lastAttack = 0;
                // A landed ram resets the cooldown and metre directly, so FinishAttack runs
                // without the completed flag and leaves the bait intact.
                _attackMetre = 0;
            }
            FinishAttack();
        }
        UPDATE_MOVEMENT();
    }

    /// <summary>
    /// Leads the player by one second of their velocity and locks that waypoint for the whole
    /// lunge.
    /// </summary>
    private IEnumerator AttackPlayer_EnterState()
    {
        if (_currentTarget == null)
        {
            FinishAttack();
            yield break;
        }
        
        Vector3 targetsVelocity = Vector3.zero;
        if (_currentTarget == _playerTarget)
        {
            targetsVelocity = PlayerRegistry.LocalPlayer.Movement.CharacterController.velocity;
        }
        _movementPosition = _currentTarget.transform.position + targetsVelocity;
        _movementPosition = ClampToBounds(_movementPosition, false);
    }

    private void AttackPlayer_FixedUpdate()
    {
        if (_currentTarget == null)
        {
            FinishAttack();
            return;
        }
        float playerSpeed = 0;
        if (_currentTarget == _playerTarget)
        {
            playerSpeed = PlayerRegistry.LocalPlayer.Movement.CharacterController.velocity.magnitude;
        }
        // Adding the player's speed lets the lunge exceed _maxSpeed.
        _adjustedSpeed = _maxSpeed + playerSpeed;
        // The legacy clip starts within 5 units of the mouth and the Animator trigger within 8.
        if ((_mouthPosition.position - _currentTarget.transform.position).magnitude < 5)
        {
            if (_anim != null && _anim["Attack"])
            {
                _anim.CrossFade("Attack");
                _anim["Attack"].enabled = true;
            }
        }
        
        if ((_mouthPosition.position - _currentTarget.transform.position).magnitude < 8)
        {
            if(_animatorController)
            {
                _animatorController.SetTrigger("Attack");
            }
        }
        
        // The lunge resolves on reaching the fixed waypoint: a hit needs the mouth within 3 units
        // and the target less than 90 degrees off the heading, and anything else ends the attack
        // as a miss.
        if (_distanceToMovePos < _waypointArrivalDist)
        {
            if ((_mouthPosition.position - _currentTarget.transform.position).magnitude < 3)
            {
                float angleFromTarget = Vector3.Angle(transform.forward, _currentTarget.transform.position - transform.position);
                if (angleFromTarget < 90)
                {
                    if (_currentTarget != null)
                    {
                        _currentTarget.BaitAttacked();
                    }
                
                    // A landed bite becomes either the held grab or a single damaging nudge.
                    if (Random.value < _attackEventChance && _mouthPlayerPosition)
                    {
                        CurrentState = PiscusBehaviour.AttackingPlayer;
                    }
                    else
                    {
                        AttackPlayerNudge();
                    }    
                }
                else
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

    /// <summary>
    /// Skips FinishAttack when CurrentState reads AttackingPlayer, so the grab keeps the target and
    /// pursuit flags set by the lunge.
    /// </summary>
    private IEnumerator AttackPlayer_ExitState()
    {
        if (!CurrentState.Equals( PiscusBehaviour.AttackingPlayer))
        {
            FinishAttack();
        }

        yield break;
    }
    
    /// <summary>
    /// Single bite: damage with a 10% bleeding chance, then a completed finish that resets the
    /// cooldown and metre and calls BaitDestroy on the target.
    /// </summary>
    private void AttackPlayerNudge()
    {
        if (_currentTarget == null)
        {
            FinishAttack();
            return;
        }

        if (Random.value < 0.1f)
        {
            PlayerRegistry.LocalPlayer.Statistics.ApplyStatusEffect(StatusEffect.BLEEDING);
        }
        PlayerRegistry.LocalPlayer.Statistics.ApplyDamage(_attackDamage, transform.position, "Shark Bite");
        FinishAttack(true);
    }

    /// <summary>
    /// Starts the grab: takes control from the player, pins them to the mouth anchor, applies
    /// bleeding and main damage, and picks a waypoint to swim off with them.
    /// </summary>
    IEnumerator AttackingPlayer_EnterState()
    {
        _attackingTime = 0;
        _attackSetup = false;
        if(_currentTarget == null)
        {
            FinishAttack();
            yield break;
        }
        // Set before controls are taken away so FinishAttack can pair the IsBusy increment with
        // one decrement in PlayerAttackRecover.
        _playerEngaged = true;
        PlayerRegistry.LocalPlayer.Movement.IsBusy++;
        PlayerRegistry.LocalPlayer.PlayerCamera.MouseLook.enabled = false;

        // Pins the player so the bottom of their controller sits at the mouth anchor: half the
        // controller height along the anchor's up axis.
        _currentTarget.transform.position = _mouthPlayerPosition.position + _mouthPlayerPosition.up * (PlayerRegistry.LocalPlayer.Movement.CharacterController.height / 2);
        _currentTarget.transform.rotation = _mouthPlayerPosition.transform.rotation;

        if (_anim != null && _anim["Attacking"] && _anim["Attack"])
        {
            _anim["Attacking"].enabled = true;
            _anim.CrossFade("Attacking");
            _anim["Attack"].enabled = false;
        }

        PlayerRegistry.LocalPlayer.Audio.PlaySound(PlayerRegistry.LocalPlayer.Audio.sharkAttack);

        GameObject go = ParticleManager.CreateParticle(Singleton<ParticleManager>.Instance.piscusAttackBlood, _mouthPlayerPosition.position + _mouthPlayerPosition.transform.up * 0.7f, new Vector3(0, 0, 0));
        if (go != null)
        {
            // Parenting the blood effect to the player keeps it with them while they are carried.
            go.transform.parent = _currentTarget.transform;
        }

        PlayerRegistry.LocalPlayer.Statistics.ApplyStatusEffect(StatusEffect.BLEEDING);
        NewExploreWaypoint();
        
        PlayerRegistry.LocalPlayer.Statistics.ApplyDamage(_mainAttackDamage, transform.position, "Shark Bite");

        _attackSetup = true;
        yield break;
    }

    /// <summary>
    /// Holds the player at the mouth every tick while swimming between explore waypoints, and
    /// releases them as a completed attack after 6 seconds.
    /// </summary>
    private void AttackingPlayer_FixedUpdate()
    {
        if (_currentTarget == null)
        {
            FinishAttack();
            return;
        }
        _adjustedSpeed = _minSpeed;
        _currentTarget.transform.position = _mouthPlayerPosition.position + _mouthPlayerPosition.up * (PlayerRegistry.LocalPlayer.Movement.CharacterController.height / 2);
        if (_distanceToMovePos < _waypointArrivalDist)
        {
            NewExploreWaypoint();
        }
        _attackingTime += 1 * Time.deltaTime;
        if (_attackingTime > 6)
        {
            _attackingTime = 0;
            FinishAttack(true);
        }
        UPDATE_MOVEMENT();
    }

    /// <summary>
    /// Running FinishAttack on exit restores player controls when the grab is ended by a state
    /// change from elsewhere.
    /// </summary>
    private IEnumerator AttackingPlayer_ExitState()
    {
        FinishAttack();
        yield break;
    }

    /// <summary>
    /// Undoes what AttackingPlayer_EnterState took: the pursued flag, one IsBusy count and mouse
    /// look.
    /// </summary>
    void PlayerAttackRecover()
    {
        _playerTarget.beingPursude = false;
        if (PlayerRegistry.LocalPlayer.Movement)
        {
            PlayerRegistry.LocalPlayer.Movement.IsBusy--;
        }

        PlayerRegistry.LocalPlayer.PlayerCamera.MouseLook.enabled = true;
    }

    /// <summary>
    /// Common end of every attack. completed resets the cooldown and metre and consumes the bait;
    /// destroyed leaves the state alone because the object is going away.
    /// </summary>
    void FinishAttack(bool _completed = false, bool destroyed = false)
    {
        if (_completed)
        {
            _lastAttack = 0;
            _attackMetre = 0;
        }

        _attackSetup = false;
        if (_anim != null && _anim["Attacking"] && _anim["Attack"])
        {
            _anim["Attack"].enabled = false;
            _anim["Attacking"].enabled = false;
        }

        if (_playerEngaged)
        {
            PlayerAttackRecover();
        }

        // Frees the launched target so other attackers and ApplyDamage's reactions are no longer
        // blocked.
        if (_currentAttackTarget)
        {
            _currentAttackTarget.beingPursude = false;
            _currentAttackTarget = null;
        }

        _adjustedSpeed = _maxSpeed;

        if (!destroyed)
        {
            // The next state is chosen while _currentTarget is still set; it is cleared at the end
            // of this method.
            if (_currentTarget == null)
            {
                CurrentState = PiscusBehaviour.Explore;
            }
            else
            {
                CurrentState = PiscusBehaviour.CircleTarget;
            }
        }

        if (_currentTarget != null)
        {
            // Carries on 6 units ahead so the creature swims past instead of turning back onto the
            // target.
            _movementPosition = transform.position + transform.forward * 6;
            _movementPosition = ClampToBounds(_movementPosition);
        }

        if (_currentTarget != null)
        {
            _currentTarget.beingPursude = false;
            if(_completed) _currentTarget.BaitDestroy();
        }
        
        _currentTarget = null;
        _playerEngaged = false;
    }

    /// <summary>
    /// Entry point for other code to scare the creature away from a given transform at full speed.
    /// </summary>
    public void FleeFromPredator(Transform trans)
    {
        _fleeAwayFrom = trans;
        _adjustedSpeed = _maxSpeed;
        CurrentState = PiscusBehaviour.Flee;
    }
    IEnumerator Flee_EnterState()
    {
        // With nothing to flee from, the creature goes back to exploring.
        if (_currentTarget == null && _fleeAwayFrom == null)
        {
            CurrentState = PiscusBehaviour.Explore;
            yield break;
        }

        if (_fleeAwayFrom == null)
        {
            _fleeAwayFrom = _currentTarget.GetComponent<Transform>();
        }

        // Random.Range with int arguments excludes its upper bound, so the sideways jitter limit
        // is 1 to 5 units.
        _movementPosition = Avoid(_fleeAwayFrom.position, 6, Random.Range(1, 6));
        _movementPosition = ClampToBounds(_movementPosition);
        
        yield break;
    }
    
    void Flee_FixedUpdate()
    {
        if (_fleeAwayFrom == null)
        {
            CurrentState = PiscusBehaviour.Explore;
            return;
        }

        // Picks a fresh point away from the threat at each arrival, so the path zigzags outward.
        if (_distanceToMovePos < _waypointArrivalDist)
        {
            _movementPosition = Avoid(_fleeAwayFrom.position, 6, Random.Range(1, 6));
            _movementPosition = ClampToBounds(_movementPosition);
        }

        // Fleeing ends once the creature is farther from the threat than the larger of the engage
        // distance and the current circle radius.
        if ((transform.position - _fleeAwayFrom.position).magnitude > Mathf.Max(_dynamicCircleRadius, _engagePlayerDistance))
        {
            _fleeAwayFrom = null;
            CurrentState = PiscusBehaviour.Explore;
        }
        UPDATE_MOVEMENT();
    }

    #region MOVEMENT
    /// <summary>
    /// Per-tick movement shared by every state: cooldown, steering, speed easing, turning, moving,
    /// arrival distance and animation, in that order, since steering may rewrite the waypoint
    /// before the turn uses it.
    /// </summary>
    void UPDATE_MOVEMENT()
    {
        if (_debug)
        {
            DebugCurrentState = (PiscusBehaviour) CurrentState;
            Debug.DrawRay(transform.position, _movementPosition - transform.position, Color.green);
            Debug.DrawRay(transform.position, (_biomeCenter - transform.position), Color.red);
        }

        #region attack reload
        
        // The counter stops once it passes _attackRate, so it stays bounded while idle.
        if (_lastAttack <= _attackRate)
        {
            _lastAttack += Time.deltaTime;
        }

        #endregion

        DynamicCollision();
        
        if (_slowSpeed)
        {
            _currentSpeed = Mathf.Lerp(_currentSpeed, 0.2f, Time.deltaTime * 2);
        }
        else
        {
            _currentSpeed = Mathf.Lerp(_currentSpeed, _adjustedSpeed, Time.deltaTime * 2);    
        }

        // Turn rate grows with speed. Example: a clamped speed of 5 gives a blend fraction of 6 *
        // deltaTime toward facing the waypoint.
        float actualSpeed = Mathf.Clamp(_currentSpeed, _minSpeed, _maxSpeed) + 1;
        _rigidBody.MoveRotation(Quaternion.Lerp(transform.localRotation, Quaternion.LookRotation(_movementPosition - transform.position), actualSpeed * Time.deltaTime));
        if (_animationModel)
        {
            _slowLook = Quaternion.Lerp(_slowLook,Quaternion.LookRotation(_movementPosition - transform.position), actualSpeed * 0.5f * Time.deltaTime);
            _animationModel.transform.rotation = _slowLook;
        }

        // The body only moves along its facing, so reaching the waypoint depends on the rotation
        // above.
        Vector3 addForce = transform.forward * _currentSpeed * Time.deltaTime;
        _rigidBody.MovePosition(transform.position + addForce);

        _distanceToMovePos = (transform.position - _movementPosition).magnitude;
        // Hovering within 5 units for more than 10 seconds forces the distance to 0, so the state
        // treats the waypoint as reached on its next tick.
        if (_distanceToMovePos < 5)
        {
            _wayPointStuckTime += 1 * Time.deltaTime;
        }
        else
        {
            _wayPointStuckTime = 0;
        }

        if (_wayPointStuckTime > 10)
        {
            _wayPointStuckTime = 0;
            _distanceToMovePos = 0;
        }
        
        UpdateAnimation();
    }

    /// <summary>
    /// Terrain check first, because it decides whether SteerAvoidance runs at all.
    /// </summary>
    private void DynamicCollision()
    {
        _raycastDistance = 6f;
        CheckTerrainBounds();
        SteerAvoidance();
    }

    /// <summary>
    /// A terrain hit on a ray cast from 20 units above down to the creature means terrain lies
    /// overhead; 10 continuous seconds of that disable avoidance, and one clear tick re-enables it.
    /// </summary>
    private void CheckTerrainBounds()
    {
        RaycastHit hit;
        if (Physics.Raycast(transform.position + Vector3.up * 20, -Vector3.up, out hit, 20f, 1 << Layers.TERRAIN, QueryTriggerInteraction.Ignore))
        {
            _underTerrainTime += Time.deltaTime;
        }
        else
        {
            _underTerrainTime = 0;
        }
        
        if (_underTerrainTime > 10)
        {
            _disableAvoidance = true;
        }
        else
        {
            _disableAvoidance = false;
        }
    }

    /// <summary>
    /// Three feelers cast from just below centre: two fanned tight rays and a straight one 1.5
    /// times as long. Hits replace the waypoint with a point 6 units ahead, pushed sideways away
    /// from the hits and nudged up when the way above is clear.
    /// </summary>
    private void SteerAvoidance()
    {
        bool leftHitFlag = false;
        bool rightHitFlag = false;
        bool middleHitFlag = false;
        
        Vector3 forward = transform.forward;
        Vector3 lowerSphereStart = transform.position + transform.up * -0.2f;
        
        RaycastHit tightHit;
        RaycastHit middleHit;
        
        float normalLeftOffset = 0;
        float normalRightOffset = 0;
        
        int middleDistance = (int) (_tightRayDistance * 1.5f);
        
        float tightRayDist = _tightRayDistance;
        _slowSpeed = false;

        // Audio is switched off together with avoidance.
        if (_audioSource != null)
        {
            _audioSource.enabled = !_disableAvoidance;
        }

        if (_disableAvoidance)
        {
            return;
        }
        
        if ((Physics.Raycast(lowerSphereStart, Quaternion.AngleAxis(-_fanAngleTightLeft, transform.up) * forward, out tightHit, tightRayDist, _attackingCollisionLayermask, QueryTriggerInteraction.Ignore)))
        {
            // A left hit pushes right by 1 at contact down to 0 at full range. Example: range 4
            // and a hit at 1 give 0.75; a right hit gives the same values negated.
            normalLeftOffset = Mathf.Lerp(1, 0, tightHit.distance / tightRayDist);
            leftHitFlag = true;
            if (_debug)
            {
                Debug.DrawRay(lowerSphereStart, Quaternion.AngleAxis(-_fanAngleTightLeft, transform.up) * forward * tightRayDist, Color.red);
            }
        }
        else if (_debug)
        {
            Debug.DrawRay(lowerSphereStart, Quaternion.AngleAxis(-_fanAngleTightLeft, transform.up) * forward * tightRayDist, Color.green);
        }
        if ((Physics.Raycast(lowerSphereStart, Quaternion.AngleAxis(_fanAngleTightRight, transform.up) * forward, out tightHit, tightRayDist, _attackingCollisionLayermask, QueryTriggerInteraction.Ignore)))
        {
            normalRightOffset = Mathf.Lerp(-1, 0, tightHit.distance / tightRayDist);
            rightHitFlag = true;
            if (_debug)
            {
                Debug.DrawRay(lowerSphereStart, Quaternion.AngleAxis(_fanAngleTightRight, transform.up) * forward * tightRayDist, Color.red);
            }
        }
        else if (_debug)
        {
            Debug.DrawRay(lowerSphereStart, Quaternion.AngleAxis(_fanAngleTightRight, transform.up) * forward * tightRayDist, Color.green);
        }
        if (Physics.Raycast(lowerSphereStart, forward, out middleHit, middleDistance, _attackingCollisionLayermask, QueryTriggerInteraction.Ignore))
        {
            middleHitFlag = true;
            if (_debug)
            {
                Debug.DrawRay(lowerSphereStart, forward * middleDistance, Color.red);
            }
        }
        else if (_debug)
        {
            Debug.DrawRay(lowerSphereStart, Quaternion.AngleAxis(0, transform.up) * forward * middleDistance, Color.green);
        }

        // Both sides hit with the front clear means a narrow gap or corner: slow down and count
        // time trapped; the timer decays when this stops.
        if (leftHitFlag && rightHitFlag && middleHitFlag == false)
        {
            //corner feeler correction.
            _slowSpeed = true;
            cornerTrapTimer += Time.deltaTime;
        }
        else if (cornerTrapTimer > 0)
        {
            cornerTrapTimer -= Time.deltaTime;
        }

        // After 3 seconds trapped the creature turns 180 degrees and heads 6 units ahead, clamped
        // in height only.
        if (cornerTrapTimer > 3)
        {
            cornerTrapTimer = 0;
            transform.Rotate(0,180,0);
            forward = transform.forward;
            _movementPosition = transform.position + forward * 6;
            _movementPosition = ClampToBounds(_movementPosition, true, false);
        }
        
        if(leftHitFlag || rightHitFlag || middleHitFlag)
        {
            //Attempt to mix normal offsets, so that if they push toward a rock we can still move up and down to avoid it.
            //Perfectly flat cliff walls and for some reason it takes the average of the two vectors and returns a position between, 
            //we use only it in this case since an infinetly flat vertical wall will never avoid perfectly.
            _movementPosition = transform.position + forward * 6;
            // Example: left 0.75 and right -0.25 give 0.5 to the right; a front hit adds ten times
            // that, 5.5 in all. All three hitting forces 6, so 66 to the right. A front-only hit
            // gives 0 sideways.
            float mixedDistance = normalLeftOffset + normalRightOffset;
            if (leftHitFlag && rightHitFlag && middleHitFlag)
            {
                mixedDistance = 6f;
            }
            _movementPosition += transform.right * (mixedDistance + (middleHitFlag ? mixedDistance * 10 : 0));

            //lock height of attack just in case it causes the fish to move out of parameters set in the state machine.
            _movementPosition.y = transform.position.y;

            if (middleHitFlag)
            {
                //We don't take up and down into account for mixed offsets, as it can really change things because we are just trying to avoid some terrain close to us that
                //nudges us left and right, not up and down, the up and down logic is handled in the forward cast.
                Vector3 middleOffset = Vector3.zero;
                // If a ray angled 45 degrees upward is clear, the waypoint is raised by one unit
                // to go over the obstacle.
                if (!Physics.Raycast(lowerSphereStart, forward + transform.up, out middleHit, middleDistance, _attackingCollisionLayermask, QueryTriggerInteraction.Ignore))
                {
                    //target is above us so we nudge up.
                    middleOffset = transform.up;
                    if (_debug)
                    {
                        Debug.DrawRay(lowerSphereStart, forward * middleDistance + transform.up, Color.yellow);
                    }
                }

                _movementPosition += middleOffset;
            }
            _movementPosition = ClampToBounds(_movementPosition);
        }
        else
        {
            // No hits at all clears the corner timer at once.
            cornerTrapTimer = 0;
        }
        
        _fanAngleTightLeft = Mathf.Lerp(_fanAngleTightLeft, _tightRayAngle, Time.deltaTime * 2);
        _fanAngleTightRight = Mathf.Lerp(_fanAngleTightRight, _tightRayAngle, Time.deltaTime * 2);
    }

    /// <summary>
    /// Returns a point dist units from the creature, directly away from targetPos, plus random
    /// sideways jitter up to zigzag. Example: the target 10 units behind with dist 6 gives a point
    /// 6 ahead, give or take the jitter.
    /// </summary>
    Vector3 Avoid(Vector3 targetPos, float dist = 6f, float zigzag = 1f)
    {
        Vector3 _oppositeDirection = transform.position - targetPos;

        Vector3 movePos = transform.position + (_oppositeDirection.normalized * dist) + (transform.right * (Random.Range(-zigzag, zigzag)));

        return movePos;
    }
    
    /// <summary>
    /// Clears the target every call, then targets the player only when they are inside the biome,
    /// within engage distance and their bait is ready.
    /// </summary>
    void SEARCH_FOR_PLAYER()
    {
        if(_player == null)
        {
            return;
        }
        _currentTarget = null;
        
        //Check to see whether the player is close enough to the center of the biome or not to target them.
        bool t = Vector3.Distance(_player.transform.position, _biomeCenter) < BiomeSize;
        if (!t)
        {
            return;
        }

        if (Vector3.Distance(transform.position, _player.transform.position) < _engagePlayerDistance)
        {
            if (_playerTarget.baitReady)
            {
                _currentTarget = _playerTarget;
            }
        }
        
        if (_currentTarget == null)
        {
            return;
        }

        // With a circle time of 0 the target is still recorded but no state change happens.
        if (_circleTargetTime != 0)
        {
            if (CheckTargetRepellent())
            {
                CurrentState = PiscusBehaviour.Flee;
            }
            else
            {
                CurrentState = PiscusBehaviour.CircleTarget;
            }
        }
    }

    /// <summary>
    /// Heads _waypointDistance along a direction blended 40% from forward toward a random one,
    /// keeping wandering smooth, then keeps the point inside the biome circle and the height
    /// limits.
    /// </summary>
    void NewExploreWaypoint()
    {
        float flip = Random.value < 0.5f ? 1 : -1;
        Vector3 normalToUse = Vector3.Lerp(transform.forward, Random.insideUnitSphere * flip, 0.4f);
        Vector3 point = transform.position + normalToUse * _waypointDistance;
        
        Vector2 posOnCircleRadius = ClampPositionToCircle(new Vector2(_biomeCenter.x,_biomeCenter.z), BiomeSize, new Vector2(point.x,point.z));
        _movementPosition = new Vector3(posOnCircleRadius.x, point.y, posOnCircleRadius.y);
        _movementPosition = ClampToBounds(_movementPosition);
    }

    /// <summary>
    /// Returns the point with XZ clamped to the biome circle (unless boundsClamp is false) and y
    /// kept between the depth limits and under the wave troughs.
    /// </summary>
    Vector3 ClampToBounds(Vector3 point, bool minClamp = true, bool boundsClamp = true)
    {
        Vector2 posOnCircleRadius = boundsClamp ? ClampPositionToCircle(new Vector2(_biomeCenter.x, _biomeCenter.z), BiomeSize, new Vector2(point.x, point.z)) : new Vector2(point.x, point.z);
        
        Vector3 newTarget = point;
        newTarget.y = Mathf.Clamp(newTarget.y, _curWaypointHeight, _clampedHeight);
        
        // Example: ocean level 0 with a maximum wave displacement of 2 puts the limit at -2, so a
        // y of -1 becomes -2.
        float maxHeight = Ocean.Instance.FindMaxDisplacement(false);
        float surface = Ocean.Instance.level - maxHeight;
        if (surface < newTarget.y)
        {
            float range = newTarget.y - surface;
            newTarget.y -= range;
        }
        
        return new Vector3(posOnCircleRadius.x, newTarget.y, posOnCircleRadius.y);
    }

    /// <summary>
    /// Pulls a point outside the circle back onto its edge along the line from the centre. Example:
    /// centre (0,0), radius 10 and point (30,40) at distance 50 give (6,8); points inside are
    /// returned unchanged.
    /// </summary>
    Vector2 ClampPositionToCircle(Vector2 center, float radius, Vector2 position)
    {
        Vector2 dFromCenter = position - center;
        float distance = dFromCenter.magnitude;
        if (radius < distance)
        {
            Vector2 normalized = dFromCenter / distance;
            position = center + normalized * radius;
        }
        return position;
    }

    void UpdateAnimation()
    {
        float direction = 0;
        // The waypoint's bearing in local space: negative means left and positive right; values
        // within 0.05 choose the straight clip.
        Vector3 targetPosition = transform.InverseTransformPoint(_movementPosition);
        direction = Mathf.Lerp(direction, Mathf.Atan2(targetPosition.x, targetPosition.z), 4 * Time.deltaTime);

        if (_anim != null)
        {
            if (direction < -0.05f && _anim["Swimming_Left"])
            {
                // Clip speed follows swim speed: a speed of 6 plays at 1.5; the result is kept
                // between 0.5 and 2.
                _anim["Swimming_Left"].speed = Mathf.Clamp(_currentSpeed / 4, 0.5f, 2);
                _anim.CrossFade("Swimming_Left", 0.4f);
            }
            else if (direction > 0.05f && _anim["Swimming_Right"])
            {
                _anim["Swimming_Right"].speed = Mathf.Clamp(_currentSpeed / 4, 0.5f, 2);
                _anim.CrossFade("Swimming_Right", 0.4f);
            }
            else
            {
                _anim["Swimming"].speed = Mathf.Clamp(_currentSpeed / 4, 0.5f, 2);
                _anim.CrossFade("Swimming", 0.4f);
            }
        }
        
        if(_animatorController)
        {
            _normalDirection = Mathf.Lerp(_normalDirection, direction, Time.deltaTime * 2);
            _animatorController.SetFloat("Direction", _normalDirection);
            
            // Example: min 4, max 10 and current 7 give 0.5; the lunge can push this above 1.
            float normalizedSpeed = (_currentSpeed - _minSpeed) / (_maxSpeed - _minSpeed);
            _animatorController.SetFloat("Speed", normalizedSpeed);
        }
    }
    #endregion

    void Awake()
    {
        // When the SharkSettings value equals 2, the creature is destroyed as soon as it wakes.
        if(ModSettingsManager.ModSettings.GeneralSettings.SharkSettings == 2) Destroy(gameObject);
    }
}
