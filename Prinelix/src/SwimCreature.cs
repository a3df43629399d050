/*
 * Drives a swimming creature kinematically: each UPDATE_MOVEMENT call steers its rigidbody toward
 * MovementPosition, scaling speed and turning by Time.deltaTime. Waypoints can be set by
 * SetCircleWaypoint, Avoid or the avoidance raycasts, and ClampToBounds keeps them inside a
 * horizontal circle around the spawn point and a fixed height band. Start waits for level loading
 * to end before Initialize caches the local player and sets up colliders and the rigidbody. Damage
 * lowers the interactive object's health and switches the state to Dead, whose entry coroutine
 * removes the creature.
 */
using Prinelix;
using Prinelix.Crafting;
using Prinelix.Utilities;
using System.Collections;
using UnityEngine;
using Rewired;

public class SwimCreature : StateMachine<SwimCreature>
{
    // Variables
    [SerializeField]
    private bool _debug;
    [SerializeField]
    private SwimBehaviour DebugCurrentState;
    [PREFAB_PROCESSOR_GetComponent]
    [SerializeField]
    private InteractiveObject _interactiveObject;
    [PREFAB_PROCESSOR_GetComponent]
    [SerializeField]
    private Rigidbody _rigidBody;

    /// <summary>
    /// Radius, in world units, of the horizontal circle around _boundsCenter that ClampToBounds
    /// keeps waypoints inside.
    /// </summary>
    [SerializeField]
    private float _boundsSize = 30;
    /// <summary>
    /// Chance from 0 to 1 that SetCircleWaypoint picks a random point around the centre instead of
    /// following the circle's edge.
    /// </summary>
    [SerializeField]
    private float _randCircleFreq = 0.5f;
    [SerializeField]
    private float _circleRadius = 15;
    [SerializeField]
    private float _minSpeed = 3;
    [SerializeField]
    private float _maxSpeed = 10;
    [SerializeField]
    private float _waypointDistance = 20;
    /// <summary>
    /// Together with _waypointHeightMax, the y range that every ClampToBounds result is clamped
    /// into: -10 to -1 by default.
    /// </summary>
    [SerializeField]
    private float _waypointHeightMin = -10;
    [SerializeField]
    private float _waypointHeightMax = -1;
    [SerializeField]
    private float _waypointArrivalDist = 2;

    private Vector3 _boundsCenter;
    private float _currentSpeed;
    private float _adjustedSpeed;
    /// <summary>
    /// UPDATE_MOVEMENT counts this up only while it is at or below _attackRate; starting at 100
    /// leaves it above the default rate of 0.
    /// </summary>
    private float _lastAttack = 100;
    private IPlayer _player;
    private PiscusBait _playerTarget;
    private Vector3 _movementPosition;
    private float _distanceToWaypoint;
    [SerializeField]
    private LayerMask _colisionMask;
    [SerializeField]
    private int _wideRayDistance = 6;
    /// <summary>
    /// Length of the two side rays in SteerAvoidance; the forward ray is 1.5 times this, truncated
    /// to an int (6 gives 9).
    /// </summary>
    [SerializeField]
    private int _tightRayDistance = 6;
    [SerializeField]
    private int _sideRayDistance = 2;
    [SerializeField]
    private float _attackRate = 0;
    /// <summary>
    /// Multiplies the turn factor for the animation model only, so at 0.5 the model turns at half
    /// the body's rate.
    /// </summary>
    [SerializeField]
    private float _modelTurnSpeed = 0.5f;
    private float _attackMetre;
    private bool _playerInWater;
    private AudioSource _audioSource;
    [SerializeField]
    private Animator _animatorController;
    [SerializeField]
    private Transform _animationModel;
    /// <summary>
    /// Angle in degrees that the left and right avoidance rays fan out to from forward.
    /// </summary>
    private float _tightRayAngle = 20f;
    private float _wideRayAngle = 90f;
    /// <summary>
    /// Smoothed rotation applied to the animation model, trailing behind the rigidbody's own
    /// rotation.
    /// </summary>
    private Quaternion _slowLook;

    protected float BoundsSize => _boundsSize;
    protected Vector3 BoundsCenter => _boundsCenter;

    public float CircleRadius
    {
        get => _circleRadius;
        set { _circleRadius = value; }
    }
    public float MinSpeed
    {
        get => _minSpeed;
        set { _minSpeed = value; }
    }
    public float MaxSpeed
    {
        get => _maxSpeed;
        set { _maxSpeed = value; }
    }
    public float CurrentSpeed
    {
        get => _currentSpeed;
        set { _currentSpeed = value; }
    }
    public float AdjustedSpeed
    {
        get => _adjustedSpeed;
        set { _adjustedSpeed = value; }
    }
    public IPlayer Player
    {
        get => _player;
        set { _player = value; }
    }
    public PiscusBait PlayerTarget
    {
        get => _playerTarget;
        set { _playerTarget = value; }
    }
    public Vector3 MovementPosition
    {
        get => _movementPosition;
        set { _movementPosition = value; }
    }
    public float WaypointDistance
    {
        get => _waypointDistance;
        set { _waypointDistance = value; }
    }
    public float WaypointArrivalDist
    {
        get => _waypointArrivalDist;
        set { _waypointArrivalDist = value; }
    }
    public float DistanceToWaypoint
    {
        get => _distanceToWaypoint;
        set { _distanceToWaypoint = value; }
    }
    public LayerMask ColisionMask
    {
        get => _colisionMask;
        set { _colisionMask = value; }
    }
    public float AttackRate
    {
        get => _attackRate;
        set { _attackRate = value; }
    }
    public float AttackMetre
    {
        get => _attackMetre;
        set { _attackMetre = value; }
    }
    public float LastAttack
    {
        get => _lastAttack;
        set { _lastAttack = value; }
    }
    public bool PlayerInWater => _playerInWater;
    public Animator AnimatorController => _animatorController;
    public Transform AnimationModel => _animationModel;

    private IEnumerator Start()
    {
        // A creature restored from a save starts once the load has put it back in its place.
        while (LevelLoader.IsLoading)
        {
            yield return null;
        }
        Initialize();
    }

    /// <summary>
    /// Must run before UPDATE_MOVEMENT, which reads _player and _boundsCenter set here.
    /// </summary>
    public virtual void Initialize()
    {
        // Turns on the debug visual
        _debug = true;
        // Grabs the player movement and transform
        _player = PlayerRegistry.LocalPlayer;
        _playerTarget = _player.transform.GetComponent<PiscusBait>();
        // Ignores collisions between the player and the creature's colliders
        foreach (Collider c in _interactiveObject.AllColliders)
        {
            Physics.IgnoreCollision(PlayerRegistry.LocalPlayer.Movement.CharacterController, c);
        }

        // Set the mesh colliders to triggers so they don't physically mess up the subs collider
        gameObject.GetComponent<CapsuleCollider>().isTrigger = true;
        // The AudioSource is optional; _audioSource then stays null, and SteerAvoidance checks for
        // null before touching it.
        if (gameObject.GetComponent<AudioSource>())
        {
            _audioSource = gameObject.GetComponent<AudioSource>();
        }
        // The bounds centre is the spawn point flattened to y 0; only its x and z feed the circle
        // clamp.
        _boundsCenter = new Vector3(transform.position.x, 0, transform.position.z);
        // Kinematic, so MovePosition and MoveRotation in UPDATE_MOVEMENT place the body directly
        // without physics forces acting on it.
        _rigidBody.isKinematic = true;

    }

    /// <summary>
    /// Fires the Dead trigger if an animator is set, waits one second, then disintegrates the
    /// interactive object when it implements IDisintegratable and is not destroyed, and otherwise
    /// destroys it.
    /// </summary>
    public IEnumerator Dead_EnterState()
    {
        if (_animatorController != null)
        {
            _animatorController.SetTrigger("Dead");
        }
        yield return new WaitForSeconds(1f);
        // The as cast yields null when the object does not implement IDisintegratable.
        IDisintegratable subject = _interactiveObject as IDisintegratable;
        if (!BravaNia.IsNullOrDestroyed(subject))
        {
            subject.Disintegrate();
        }
        else
        {
            _interactiveObject.Destroy();
        }
    }

    /// <summary>
    /// The particle, sound and animation trigger play on every hit, including hits after health has
    /// already reached zero.
    /// </summary>
    public virtual void ApplyDamage(float damageTaken)
    {
        ParticleManager.CreateParticle(ParticleManager.Instance.underwaterBloodHit, transform.position, Vector3.zero);
        AudioManager.Instance.PlaySound(_interactiveObject.DamageSound, 1);
        if (_animatorController != null)
        {
            _animatorController.SetTrigger("TakeDamage");
        }
        _interactiveObject.HealthPoints -= damageTaken;
        if (_interactiveObject.HealthPoints <= 0)
        {
            // A hit of 30 on 25 health leaves -5, which sets Dead; any later hit sets Dead again.
            CurrentState = SwimBehaviour.Dead;
        }
    }

    /// <summary>
    /// With avoidance false, the terrain and obstacle checks are skipped and MovementPosition is
    /// left as the caller set it.
    /// </summary>
    public void UPDATE_MOVEMENT(bool avoidance = true)
    {
        // Debug state
        if (_debug)
        {
            // Debug rays show the way to the waypoint in green and to the bounds centre in red;
            // Initialize forces _debug on.
            DebugCurrentState = (SwimBehaviour)CurrentState;
            Debug.DrawRay(transform.position, _movementPosition - transform.position, Color.green);
            Debug.DrawRay(transform.position, _boundsCenter - transform.position, Color.red);
        }

        // Check player
        _playerInWater = _player.Movement.inWater;
        // Increases attack meter if attack isn't ready
        if (_lastAttack <= _attackRate)
        {
            // Once it exceeds _attackRate it stops growing until something lowers it.
            _lastAttack += Time.deltaTime;
        }
        // Avoidance routing
        if (avoidance)
        {
            CheckTerrainBounds();
            SteerAvoidance();
        }
        // Lerp between the latest speed and the desired speed
        if (cornerTrapTimer > 0f)
        {
            // While a corner trap is being timed the speed eases toward 0.2 instead of the target;
            // a factor of 2 × deltaTime closes about 3% of the gap per frame at 60 frames per
            // second.
            _currentSpeed = Mathf.Lerp(_currentSpeed, 0.2f, Time.deltaTime * 2);
        }
        else
        {
            _currentSpeed = Mathf.Lerp(_currentSpeed, _adjustedSpeed, Time.deltaTime * 2);
        }
        // Turning grows with speed but stays between min + 1 and max + 1: with defaults a stopped
        // creature turns at factor 4 and one at 12 units per second at 11.
        float turnFactor = (Mathf.Clamp(_currentSpeed, _minSpeed, _maxSpeed)) + 1f;
        _rigidBody.MoveRotation(Quaternion.Lerp(transform.localRotation, Quaternion.LookRotation(_movementPosition - transform.position), turnFactor * Time.deltaTime));
        if (_animationModel)
        {
            _slowLook = Quaternion.Lerp(_slowLook, Quaternion.LookRotation((_movementPosition - transform.position).normalized), turnFactor * _modelTurnSpeed * Time.deltaTime);
            _animationModel.transform.rotation = _slowLook;
        }
        // Movement always goes along transform.forward, not straight at the waypoint, so reaching
        // it depends on the turning above.
        Vector3 moveDistance = transform.forward * _currentSpeed * Time.deltaTime;
        _rigidBody.MovePosition(transform.position + moveDistance);
        _distanceToWaypoint = (transform.position - _movementPosition).magnitude;

        // Lingering within 5 units for more than 10 seconds forces DistanceToWaypoint to 0 for
        // this call, which passes any less-than check against WaypointArrivalDist (2 by default).
        if (_distanceToWaypoint < 5f)
        {
            _waypointStuckTimer += 1f * Time.deltaTime;
        }
        else
        {
            _waypointStuckTimer = 0;
        }
        if (_waypointStuckTimer > 10f)
        {
            _waypointStuckTimer = 0;
            _distanceToWaypoint = 0;

        }
        Animation_Movement();
    }

    private float _waypointStuckTimer;
    /// <summary>
    /// The ray starts 21 units above the creature and reaches 20 units down on the terrain layer,
    /// so it only hits terrain surface lying 1 to 21 units above the creature. Ten continuous
    /// seconds of hits disable avoidance; a single miss resets the timer and turns avoidance back
    /// on.
    /// </summary>
    private void CheckTerrainBounds()
    {
        if (Physics.Raycast(transform.position + Vector3.up * 21f, -Vector3.up, out RaycastHit hit, 20f, 1 << Layers.TERRAIN, QueryTriggerInteraction.Ignore))
        {
            _underTerrainTime += Time.deltaTime;
        }
        else
        {
            _underTerrainTime = 0f;
        }

        if (_underTerrainTime > 10f)
        {
            _disableAvoidance = true;
        }
        else
        {
            _disableAvoidance = false;
        }
    }

    private float _underTerrainTime = 0f;
    [SerializeField]
    private bool _disableAvoidance = false;
    /// <summary>
    /// Current fan angles of the side rays; they start at 0 and ease toward _tightRayAngle, so the
    /// first frames cast the side rays almost straight ahead.
    /// </summary>
    private float _fanAngleTightRight;
    private float _fanAngleTightLeft;

    /// <summary>
    /// Casts left, right and forward rays from just below the centre and, on any hit, replaces
    /// MovementPosition with a point 6 units ahead shifted sideways away from the obstacle, and up
    /// or down when blocked ahead.
    /// </summary>
    private void SteerAvoidance()
    {
        bool isRight = false;
        bool isLeft = false;
        bool isFront = false;
        Vector3 normal = transform.forward;
        Vector3 rayOrigin = transform.position + -transform.up * 0.2f;
        float right = 0f;
        float left = 0f;
        int length = (int)(_tightRayDistance * 1.5f);
        float sideLength = _tightRayDistance;

        if (_audioSource != null)
        {
            // The creature's audio stays off for as long as CheckTerrainBounds keeps avoidance
            // disabled.
            _audioSource.enabled = !_disableAvoidance;
        }

        if (_disableAvoidance)
        {
            return;
        }

        if (Physics.Raycast(rayOrigin, Quaternion.AngleAxis(-_fanAngleTightLeft, transform.up) * normal, out RaycastHit hit, sideLength, _colisionMask, QueryTriggerInteraction.Ignore))
        {
            // Closer hits weigh more: a hit at 1.5 of 6 units gives 0.75, and a hit at the far end
            // gives 0.
            left = Mathf.Lerp(1f, 0f, hit.distance / sideLength);
            isLeft = true;
            if (_debug)
            {
                Debug.DrawRay(rayOrigin, Quaternion.AngleAxis(-_fanAngleTightLeft, transform.up) * normal * sideLength, Color.red);
            }
        }
        else
        {
            if (_debug)
            {
                Debug.DrawRay(rayOrigin, Quaternion.AngleAxis(-_fanAngleTightLeft, transform.up) * normal * sideLength, Color.green);
            }
        }


        if (Physics.Raycast(rayOrigin, Quaternion.AngleAxis(_fanAngleTightRight, transform.up) * normal, out RaycastHit rightHit, sideLength, _colisionMask, QueryTriggerInteraction.Ignore))
        {
            // Right hits give the mirrored negative weight, so equal hits on both sides cancel
            // out.
            right = Mathf.Lerp(-1f, 0f, rightHit.distance / sideLength);
            isRight = true;
            if (_debug)
            {
                Debug.DrawRay(rayOrigin, Quaternion.AngleAxis(_fanAngleTightRight, transform.up) * normal * sideLength, Color.red);
            }
        }
        else
        {
            if (_debug)
            {
                Debug.DrawRay(rayOrigin, Quaternion.AngleAxis(_fanAngleTightRight, transform.up) * normal * sideLength, Color.green);
            }
        }


        if (Physics.Raycast(rayOrigin, normal, out RaycastHit frontHit, length, _colisionMask, QueryTriggerInteraction.Ignore))
        {
            isFront = true;
            if (_debug)
            {
                Debug.DrawRay(rayOrigin, normal * length, Color.red);
            }
        }
        else
        {
            if (_debug)
            {
                Debug.DrawRay(rayOrigin, Quaternion.AngleAxis(0, transform.up) * normal * length, Color.green);
            }
        }


        // Both sides blocked with the way ahead open counts as a corner; otherwise the timer
        // drains at the same rate.
        if (isLeft && isRight && !isFront)
        {
            cornerTrapTimer += Time.deltaTime;
        }
        else if (cornerTrapTimer > 0)
        {
            cornerTrapTimer -= Time.deltaTime;
        }


        if (cornerTrapTimer > 3f)
        {
            cornerTrapTimer = 0;
            // After 3 seconds trapped, the creature turns around and aims 6 units along its new
            // forward, clamped in height only.
            transform.Rotate(0, 180, 0);
            normal = transform.forward;
            _movementPosition = transform.position + normal * 6f;
            _movementPosition = ClampToBounds(_movementPosition, true, false);
        }

        // If any collisions have been found, apply correction
        if (isLeft || isRight || isFront)
        {
            // Set an adjusted movement position in front of the object
            _movementPosition = transform.position + normal * 6f;
            // Modify the angle by the lerp values
            float rotateAngle = left + right;
            // Fully blocked, the sideways offset becomes 6 plus ten times that for the front hit,
            // 66 units to the right; a left hit of 0.75 with a front hit gives 0.75 + 7.5 = 8.25.
            if (isLeft && isRight && isFront)
            {
                rotateAngle = 6f;
            }
            // Apply the direction
            _movementPosition += transform.right * (rotateAngle + (isFront ? rotateAngle * 10f : 0));
            // On a front hit, the up-forward diagonal is tried first and then down-forward, adding
            // one unit up or down along the first clear one; if both are blocked the height stays
            // as it is.
            if (isFront)
            {
                Vector3 height = Vector3.zero;
                if (!Physics.Raycast(rayOrigin, normal + transform.up, out RaycastHit hitHigh, length, _colisionMask, QueryTriggerInteraction.Ignore))
                {
                    height = transform.up;
                    if (_debug)
                    {
                        Debug.DrawRay(rayOrigin, normal * length + transform.up, Color.yellow);
                    }
                }
                else if (!Physics.Raycast(rayOrigin, normal + -transform.up, out RaycastHit hitLow, length, _colisionMask, QueryTriggerInteraction.Ignore))
                {
                    height = -transform.up;
                    if (_debug)
                    {
                        Debug.DrawRay(rayOrigin, normal * length + -transform.up, Color.yellow);
                    }
                }
                _movementPosition += height;
            }
            // Only the height band is applied here, not the horizontal bounds circle, so avoidance
            // can steer outside it.
            _movementPosition = ClampToBounds(_movementPosition, false, false);
        }
        else
        {
            // A frame with no hits clears the corner timer outright instead of draining it.
            cornerTrapTimer = 0f;
        }
        // The fan angles ease toward _tightRayAngle by a factor of 2 × deltaTime on each call that
        // gets this far.
        _fanAngleTightLeft = Mathf.Lerp(_fanAngleTightLeft, _tightRayAngle, Time.deltaTime * 2);
        _fanAngleTightRight = Mathf.Lerp(_fanAngleTightRight, _tightRayAngle, Time.deltaTime * 2);
    }


    /// <summary>
    /// With probability _randCircleFreq, picks a point up to 1.5 radii from circleCenter in a
    /// direction blended 40% from forward toward a random vector. Otherwise it takes a point 6
    /// units ahead, pushes it onto the circle's edge if it lies outside, and eases the height
    /// toward the centre's.
    /// </summary>
    public void SetCircleWaypoint(Vector3 circleCenter)
    {
        if (Random.value < _randCircleFreq)
        {
            float direction = Random.value < 0.5f ? 1 : -1;
            Vector3 tanDirection = Vector3.Lerp(transform.forward, Random.insideUnitSphere * direction, 0.4f);
            // With the default radius of 15, a blended direction of length 1 lands 22.5 units from
            // the centre before bounds clamping.
            _movementPosition = circleCenter + (tanDirection * _circleRadius * 1.5f);
            _movementPosition = ClampToBounds(_movementPosition);
        }
        else
        {
            Vector3 flatPosition = transform.position + transform.forward * 6f;
            Vector2 circlePosition = ClampPositionToCircle(new Vector2(circleCenter.x, circleCenter.z), _circleRadius, new Vector2(flatPosition.x, flatPosition.z));
            // Only the previous waypoint's y carries over, eased toward circleCenter.y by 8 ×
            // deltaTime.
            Vector3 tempTarget = new Vector3(circlePosition.x, Mathf.Lerp(_movementPosition.y, circleCenter.y, 8f * Time.deltaTime), circlePosition.y);
            _movementPosition = tempTarget;
            _movementPosition = ClampToBounds(_movementPosition);

        }
    }

    /// <summary>
    /// Returns a point dist units from the creature, directly away from targetPos, shifted sideways
    /// by a random amount up to zigzag; a target 4 units straight ahead gives a point 6 units
    /// behind, then up to 1 unit left or right. It only computes the point, and the caller assigns
    /// it.
    /// </summary>
    public Vector3 Avoid(Vector3 targetPos, float dist = 6f, float zigzag = 1f)
    {
        Vector3 distCalc = transform.position - targetPos;
        Vector3 finalPos = transform.position + distCalc.normalized * dist + transform.right * Random.Range(-zigzag, zigzag);
        return finalPos;
    }

    /// <summary>
    /// Clamps a point to the bounds of the world.
    /// </summary>
    /// <param name="point"></param>
    /// <returns></returns>
    public Vector3 ClampToBounds(Vector3 point, bool minClamp = true, bool boundsClamp = true)
    {
        // The horizontal clamp to the _boundsSize circle is skipped when boundsClamp is false, but
        // y is always clamped to the height band; with defaults, (45, 0, 0) around a centre at the
        // origin becomes (30, -1, 0).
        Vector2 clamped = ClampPositionToCircle(new Vector2(_boundsCenter.x, _boundsCenter.z), _boundsSize, new Vector2(point.x, point.z));
        if (!boundsClamp)
        {
            clamped = new Vector2(point.x, point.z);
        }

        Vector3 tempClamp = point;
        tempClamp.y = Mathf.Clamp(tempClamp.y, _waypointHeightMin, _waypointHeightMax);

        return new Vector3(clamped.x, tempClamp.y, clamped.y);
    }
    /// <summary>
    /// Clamps the passed in position to a circle by pushing it to the edge of the provided radius 
    /// </summary>
    /// <param name="center"></param>
    /// <param name="radius"></param>
    /// <param name="position"></param>
    /// <returns></returns>
    public Vector2 ClampPositionToCircle(Vector2 center, float radius, Vector2 position)
    {
        Vector2 currentPositionRelative = position - center;
        float currentPositionDistance = currentPositionRelative.magnitude;
        // Points inside or on the circle come back unchanged; a point outside moves along the line
        // from the centre to the edge, so centre (0, 0), radius 15 and (30, 40) at distance 50
        // give (9, 12).
        if (radius < currentPositionDistance)
        {
            Vector2 movementDirection = currentPositionRelative / currentPositionDistance;
            position = center + movementDirection * radius;
        }
        return position;
    }

    private void Animation_Movement()
    {
        float direction = 0;

        Vector3 localTargetPosition = transform.InverseTransformPoint(_movementPosition);
        // Align to face target
        direction = Mathf.Lerp(direction, Mathf.Atan2(localTargetPosition.x, localTargetPosition.z), 4 * Time.deltaTime);

        if (_animatorController)
        {
            // _normalDirection smooths that value further across frames before it reaches the
            // animator.
            _normalDirection = Mathf.Lerp(_normalDirection, direction, Time.deltaTime * 2);
            _animatorController.SetFloat("Direction", _normalDirection);
            float tempCurrentSpeed = Mathf.Clamp(_currentSpeed - _minSpeed, 0.01f, _maxSpeed);

            // Speed above the minimum over the speed range: with min 3 and max 10, a speed of 6.5
            // gives 3.5 / 7 = 0.5, and speeds at or below the minimum give 0.01 / 7.
            float normalizeSpeed = tempCurrentSpeed / (_maxSpeed - _minSpeed);
            _animatorController.SetFloat("Speed", normalizeSpeed);
        }
    }

    private float _normalDirection;

    /// <summary>
    /// Seconds spent with both side rays blocked and the front clear; above 0 it slows the creature
    /// in UPDATE_MOVEMENT, and above 3 SteerAvoidance turns it around.
    /// </summary>
    private float cornerTrapTimer = 0f;

    public enum SwimBehaviour
    {
        Idle,
        CircleTarget,
        AttackPlayer,
        AttackingPlayer,
        AttackRaft,
        AttackJump,
        Dead,
    }


}
