/*
 * Drives a first-person character each frame through a CharacterController, picking one movement
 * mode per frame: seated in a vehicle, god mode, ledge climb, ladder or tree climb, floating or
 * diving in the ocean, walking, or falling. Update reads input, refreshes the capsule probes and
 * the water state, and builds _targetVelocity for the active mode. It then carries the player
 * along any raft below, applies gravity, moves the controller and finds the surface underfoot for
 * the next frame. Jump, Sprint, Crouch and Land change the shared speed, flags and fall start
 * height, and raise Jumped, Landed and ClimbChanged. SetPlayer has to run before the first Update,
 * and Save and Load keep the transform, the crouch state and the flipper and goggle flags.
 */
using Prinelix.Crafting;
using Prinelix.Events;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using Ceto;
using System;
using UnityEngine;

namespace Prinelix
{
    /// <summary>
    /// RequireComponent makes Unity add a CharacterController along with this component, so Awake
    /// can fetch it and configure it directly.
    /// </summary>
    [RequireComponent(typeof(CharacterController))]
    public class Movement : MonoBehaviour, INeedPlayerComponent, ISaveable
    {
        /// <summary>
        /// Window in seconds for two forward presses to start auto-walk. The same 0.2 value is
        /// reused as a speed threshold for sliding in Update and for ending a toggled sprint in
        /// Sprint.
        /// </summary>
        const float DOUBLE_TAP_TIME = 0.2f;

        /// <summary>
        /// Serialized base flags. The Underwater and Floating bits are rewritten on every read of
        /// UsingConstraints, so only the other bits set here persist.
        /// </summary>
        [SerializeField, BitMask(typeof(UsingConstraint))]
        UsingConstraint _usingContraints;
        public UsingConstraint UsingConstraints
        {
            // Recomputes the two water bits from inWater and isFloating before returning. Because
            // Underwater follows inWater alone, a floating player reports both Underwater and
            // Floating.
            get
            {
                if (inWater)
                {
                    _usingContraints |= UsingConstraint.Underwater;
                }
                else
                {
                    _usingContraints &= ~UsingConstraint.Underwater;
                }

                if (isFloating)
                {
                    _usingContraints |= UsingConstraint.Floating;
                }
                else
                {
                    _usingContraints &= ~UsingConstraint.Floating;
                }

                return _usingContraints;
            }
        }

        CharacterController _characterController;
        public CharacterController CharacterController
        {
            // Fetches the component again if the cached reference is missing or destroyed; Awake
            // normally fills it first.
            get
            {
                if (!_characterController)
                {
                    _characterController = GetComponent<CharacterController>();
                }

                return _characterController;
            }
            set
            {
                _characterController = value;
            }
        }
        public bool CanSprint { get; set; }

        /// <summary>
        /// True only when the player is under the surface, not while floating on it.
        /// </summary>
        public bool IsUnderwater
        {
            get { return inWater && !isFloating; }
        }

        public string CurrentState;

        /// <summary>
        /// ClimbLedge increments this and FinishLedgeClimb decrements it. While it tests true,
        /// Update zeroes movement input and skips Crouch, Sprint and the grounded Jump call, and
        /// AddVelocity ignores pushes.
        /// </summary>
        public Condition IsBusy;

        IDragger _dragger;
        IHolder _holder;

        [SerializeField]
        LayerMask clipMask;
        /// <summary>
        /// Current speed shared by all modes. Sprint, Crouch, the swim branch and the ladder branch
        /// overwrite it, and the grounded branch builds its velocity from the value left by the
        /// previous frame.
        /// </summary>
        float _playerSpeed;
        public bool inWater;
        public bool isFloating;
        public bool grounded;
        public bool crouched;
        public bool sprinting;
        public bool sliding;
        public bool falling;
        public bool touchingWater;
        public bool canJump = true;

        bool _debug = false;
        /// <summary>
        /// Counts up to about 4 seconds in CheckOceanHeight and is reset to zero on each frame
        /// spent in water.
        /// </summary>
        float _aboveWaterTime;
        float _diveFallTime;
        /// <summary>
        /// Surface height under the player. CheckOceanHeight refreshes it each frame, before
        /// CheckInWater reads it.
        /// </summary>
        float _oceanHeight;
        /// <summary>
        /// Capsule centre in world space. Update refreshes it before any CheckCollisionUp or
        /// CheckCollisionDown call.
        /// </summary>
        Vector3 _playerPosition;
        float capsuleRadius;
        float capsuleHeight;
        /// <summary>
        /// Velocity built by the active mode. Its vertical part carries over between frames, so
        /// gravity accumulates while airborne.
        /// </summary>
        Vector3 _targetVelocity = Vector3.zero;
        float walkSpeed = 3f;
        float walkBackwardSpeed = 2f;
        float runSpeed = 5.5f;
        float crouchSpeed = 1.5f;
        float swimSpeed = 2.5f;
        float swimBackwardSpeed = 1.5f;
        float diveSpeed = 2.5f;
        float slideSpeed = 5f;
        float ladderClimbSpeed = 0.8f;
        float treeSnapOffset = 0.45f;
        float ladderSnapOffset = 0.3f;
        public bool terrainGrounded;
        /// <summary>
        /// Height the current fall is measured from. Update holds it at the player's height while
        /// grounded or climbing and not falling.
        /// </summary>
        float _fallStartLevel;
        /// <summary>
        /// Half the controller height plus the skin width. This is how far the up and down sphere
        /// probes reach from the capsule centre.
        /// </summary>
        float _CCRayDist;
        float _playerControllerHeight = 1.8f;
        float _crouchControllerHeight = 1.2f;
        float _swimHeight = 1.2f;
        /// <summary>
        /// Seconds since the last jump. Jump counts it up and caps it near 1.5 times _jumpInterval.
        /// </summary>
        float _jumpTimer;
        public float _jumpHeight = 5.5f;
        float _jumpInterval = 0.5f;
        float _inAirTime;
        public float _gravity = -20f;
        /// <summary>
        /// Downward component added to ground movement before it is scaled by speed. At walk speed
        /// 3 this pushes the player down at about 2.25 units per second, which keeps contact on
        /// slopes and steps.
        /// </summary>
        float _antiBumpFactor = 0.75f;
        float _playerFloatOffset = 0f;
        /// <summary>
        /// Set from the last controller hit, with its y made non-negative. OnControllerColliderHit
        /// fills it during Move.
        /// </summary>
        public Vector3 groundNormal = Vector3.zero;

        /// <summary>
        /// Transform of the raft found under the player this frame. It is cleared before each
        /// detection, so it stays set only while the player stands on a raft.
        /// </summary>
        public Transform activePlatform;
        bool _activePlatformSucess;
        MovingPlatform _previousPlatform;
        /// <summary>
        /// Raft velocity from the carry step, derived as the distance the raft moved divided by the
        /// frame time.
        /// </summary>
        Vector3 _lastPlatformVelocity;
        /// <summary>
        /// World and raft-local copies of the player's position, taken after the move. On the next
        /// frame the local point is transformed back to world space, and the difference is how far
        /// the raft moved.
        /// </summary>
        Vector3 _activeGlobalPlatformPoint;
        Vector3 _activeLocalPlatformPoint;
        public Ladders activeLadder;
        public bool isClimbingLadder = false;
        bool _isFacingLadder = false;
        /// <summary>
        /// Rotation captured when the climb snaps onto the ladder. It is reused as the facing on
        /// every later climbing frame.
        /// </summary>
        Quaternion _ladderRot;
        public bool climbingLedge;
        bool _canLedgeClimb;
        public Player_Ledge activeLedge;
        public Player_Ledge currentLedge;
        /// <summary>
        /// Seconds button 4 has been held while a climb is offered. A ledge climb starts after 0.1
        /// s and a ladder climb after 0.3 s.
        /// </summary>
        float _spacebarHeldTimerLedge;
        float _spacebarHeldTimerLadder;

        public bool GodMode;
        /// <summary>
        /// When set, Update pins the player to the vehicle seat and skips all other movement.
        /// </summary>
        public IVehicle Vehicle;
        public bool boatControl;

        IPlayer _player;
        IPlayer INeedPlayerComponent.Player
        {
            get { return _player; }
        }

        bool _climbAvailable;
        /// <summary>
        /// Raises ClimbChanged only when the value actually changes, so listeners are not called on
        /// every frame.
        /// </summary>
        protected bool ClimbAvailable
        {
            get { return _climbAvailable; }
            set
            {
                if (_climbAvailable != value)
                {
                    _climbAvailable = value;
                    OnClimbChanged(_climbAvailable);
                }
            }
        }

        /// <summary>
        /// Raised from Jump after a jump succeeds.
        /// </summary>
        public event Action Jumped;
        protected virtual void OnJumped()
        {
            if (Jumped != null)
            {
                Jumped();
            }
        }

        /// <summary>
        /// Raised from Land with Water for a water landing, or with Ground when a ground landing is
        /// not cut short by a climb.
        /// </summary>
        public event Action<LandType> Landed;
        protected virtual void OnLanded(LandType land)
        {
            if (Landed != null)
            {
                Landed(land);
            }
        }

        public event Action<bool> ClimbChanged;
        protected virtual void OnClimbChanged(bool value)
        {
            if (ClimbChanged != null)
            {
                ClimbChanged(value);
            }
        }

        /// <summary>
        /// Configures the controller capsule. _jumpTimer starts at _jumpInterval, so the first jump
        /// needs no wait.
        /// </summary>
        void Awake()
        {
            _characterController = GetComponent<CharacterController>();
            _characterController.radius = 0.25F;
            _characterController.slopeLimit = 60F;
            _characterController.stepOffset = 0.2F;
            _characterController.skinWidth = 0.03F;
            _playerSpeed = walkSpeed;
            _jumpTimer = _jumpInterval;
        }

        /// <summary>
        /// Subscribes to options changes and then reads the current options, so later changes
        /// reload the toggles through the same LoadOptions call.
        /// </summary>
        void Start()
        {
            EventManager.AddListener<OptionsAppliedEvent>(EventManager_OptionsAppliedEvent);

            LoadOptions();
        }

        /// <summary>
        /// Update reads _player on its first line with no null check, so this has to run before the
        /// first frame. It also caches the dragger that platform detection enables and disables.
        /// </summary>
        public void SetPlayer(IPlayer player)
        {
            _player = player;
            _dragger = _player.GameInput.Dragger;
        }

        /// <summary>
        /// Clears all event subscribers and unsubscribes the options handler, so the handler is not
        /// called after this component is destroyed.
        /// </summary>
        void OnDestroy()
        {
            Jumped = null;
            Landed = null;
            ClimbChanged = null;
            EventManager.RemoveListener<OptionsAppliedEvent>(EventManager_OptionsAppliedEvent);
        }

        bool _crouchToggle;
        public bool CrouchToggle
        {
            get { return _crouchToggle; }
            set { _crouchToggle = value; }
        }
        bool _sprintToggle;
        /// <summary>
        /// Enables the double-tap forward auto-walk handled near the start of Update.
        /// </summary>
        bool _autoWalk = true;

        /// <summary>
        /// Reads the three input toggles. Turning auto-walk off also cancels an active auto-walk,
        /// so forward input stops being forced to full.
        /// </summary>
        public void LoadOptions()
        {
            _crouchToggle = (Options.InputSettings.CrouchToggle == Quality_OFF_ON.ON);
            _sprintToggle = (Options.InputSettings.SprintToggle == Quality_OFF_ON.ON);
            _autoWalk = (Options.InputSettings.AutoWalk == Quality_OFF_ON.ON);
            if (!_autoWalk) { _doubleTap = false; }

            Debug.Log("Movement:: Loaded settings");
        }

        void EventManager_OptionsAppliedEvent(OptionsAppliedEvent e)
        {
            LoadOptions();
        }

        /// <summary>
        /// Ends a climb started by ClimbLedge. It puts the player on the ladder's or ledge's
        /// landing point, raised by half the controller height so the capsule bottom rests on that
        /// point. It then re-enables the controller, releases the camera clamp and decrements
        /// IsBusy to balance ClimbLedge. With neither a ladder being climbed nor a current ledge,
        /// it only clears the state.
        /// </summary>
        public void FinishLedgeClimb()
        {
            if (activeLadder && isClimbingLadder)
            {
                transform.position = activeLadder.LandPos.position + (Vector3.up * (_characterController.height / 2));
                activeLadder = null;
                isClimbingLadder = false;
                currentLedge = null;
            }
            else if (currentLedge)
            {
                transform.position = currentLedge.LandPos.position + (Vector3.up * (_characterController.height / 2));
                currentLedge = null;
            }

            climbingLedge = false;
            activeLedge = null;
            _characterController.enabled = true;
            _player.PlayerCamera.MouseLook.ClampLedge = false;
            _targetVelocity = Vector3.zero;
            IsBusy--;
        }

        /// <summary>
        /// Starts a scripted climb only if none is running. It aims the camera, disables the
        /// controller so the teleport is not blocked by collisions, marks the component busy,
        /// starts the character's climb coroutine and moves the player to climbPosition. Calling it
        /// without a ledge takes the facing from activeLadder, so activeLadder must be set then.
        /// </summary>
        void ClimbLedge(Vector3 climbPosition, Player_Ledge aLedge = null)
        {
            if (!climbingLedge)
            {
                if (_debug) { CurrentState = "Ledge Climb"; }

                Vector3 lookDir = Vector3.zero;
                // For a raft, the landing point is rebuilt from the player's side. It lies 0.45
                // from the player's horizontal position toward the raft centre, at raft height,
                // lifted 0.1 above the top of the raft's box collider. The player is then placed
                // 0.7 above that point and 0.45 along the raft's forward.
                if (aLedge != null && aLedge.IsRaft)
                {
                    _player.PlayerCamera.transform.LookAt(aLedge.transform.position);
                    _player.PlayerCamera.MouseLook.transform.LookAt(aLedge.transform.position);

                    Vector3 c = new Vector3(transform.position.x, aLedge.transform.position.y, transform.position.z);
                    lookDir = aLedge.transform.position - c;
                    aLedge.LandPos.position = Vector3.MoveTowards(c, aLedge.transform.position, 0.45f) + (Vector3.up * (0.1f + (aLedge.GetComponent<BoxCollider>().size.y / 2)));
                    climbPosition = aLedge.LandPos.position + new Vector3(0f, 0.7f, 0f) + (aLedge.transform.forward * 0.45f);
                }
                else
                {
                    // Ledges face away from the climber, so the camera looks along the negated
                    // ledge forward. A ladder exit keeps the ladder's own forward.
                    _player.PlayerCamera.transform.forward = (aLedge == null) ? activeLadder.Trans.forward : -aLedge.transform.forward;
                    _player.PlayerCamera.MouseLook.transform.forward = (aLedge == null) ? activeLadder.Trans.forward : -aLedge.transform.forward;
                    lookDir = (aLedge == null) ? activeLadder.Trans.forward : -aLedge.transform.forward;
                }

                // The look direction is normalised before MouseLook clamps the view around it.
                lookDir.Normalize();
                _player.PlayerCamera.MouseLook.ClampLedge = true;
                _player.PlayerCamera.MouseLook.ClampViewToPos(lookDir);

                climbingLedge = true;
                crouched = false;
                inWater = false;
                isFloating = false;
                _characterController.enabled = false;
                _targetVelocity = Vector3.zero;
                IsBusy++;
                _player.Character.StartCoroutine(_player.Character.ClimbAnimation());
                transform.position = climbPosition;
            }
        }

        bool _doubleTap;
        float _lastTapTime;

        public float GetHorizontalInput()
        {
            return _player.Input.GetAxis(0);
        }

        /// <summary>
        /// While auto-walk is active, forward input is forced to full regardless of the axis value.
        /// </summary>
        public float GetVerticalInput()
        {
            return (_doubleTap) ? 1f : _player.Input.GetAxis(1);
        }

        /// <summary>
        /// Every early return below skips the rest of the frame, including the controller move and
        /// platform detection. This applies to the vehicle, loading, god mode and starting a climb.
        /// </summary>
        void Update()
        {
            // The target facing uses only the camera's yaw, so the body stays upright. Ladder
            // climbing replaces it with _ladderRot.
            Quaternion targetRot = Quaternion.Euler(new Vector3(0f, _player.PlayerCamera.Camera.transform.eulerAngles.y, 0f));

            // A seated player is pinned to the seat each frame with ground-like flags.
            // _fallStartLevel follows the seat, so leaving the vehicle is not counted as a fall.
            if (Vehicle != null)
            {
                if (_debug) { CurrentState = "Vehicle"; }
                falling = false;
                grounded = true;
                inWater = false;
                _activePlatformSucess = false;
                activeLadder = null;
                isClimbingLadder = false;
                climbingLedge = false;

                VehicleSeatOrientation seat = Vehicle.VehicleMovement.GetSeatOrientation(_player);

                transform.position = seat.Position;
                transform.rotation = targetRot;
                _fallStartLevel = transform.position.y;

                if (Vehicle.VehicleMovement.IsOverturned())
                {
                    Vehicle.VehicleMovement.Eject(_player);
                }
                return;
            }

            // Nothing moves while a level loads, though the vehicle path above still runs.
            if (LevelLoader.IsLoading)
            {
                return;
            }

            // A climb is offered when a ledge climb is possible, or when the player faces a ladder
            // not yet being climbed.
            ClimbAvailable = _canLedgeClimb || (activeLadder && _isFacingLadder && !isClimbingLadder);
            terrainGrounded = false;
            sliding = false;
            sprinting = false;

            // Once the player is off every ladder, the ladder view clamp is released, which
            // re-arms the snap step for the next ladder. While canJump is false the clamp stays
            // on.
            if (!activeLadder && !isClimbingLadder)
            {
                if (canJump)
                {
                    _player.PlayerCamera.MouseLook.ClampLadder = false;
                }
            }

            // A forward press within DOUBLE_TAP_TIME of the previous one turns auto-walk on, and a
            // slower press turns it off. A backward press always turns it off. For example,
            // presses at 10.00 s and 10.15 s start it, and a third press at 11.0 s stops it.
            if (_autoWalk)
            {
                if (_player.Input.GetNegativeButtonDown(1))
                {
                    _doubleTap = false;
                }
                else if (_player.Input.GetButtonDown(1))
                {
                    _doubleTap = (Time.time < _lastTapTime + DOUBLE_TAP_TIME);
                    _lastTapTime = Time.time;
                }
            }

            float inputX = GetHorizontalInput();
            float inputY = GetVerticalInput();
            // Full diagonal input is scaled by 0.7071, so (1,1) becomes about (0.707,0.707) with
            // length 1 and is no faster than one axis. Partial stick input is left unscaled.
            float inputMagnitude = 1f;
            if (Mathf.Abs(inputX) == 1f && Mathf.Abs(inputY) == 1f)
            {
                inputMagnitude = (!Mathf.Approximately(inputX, 0f) && !Mathf.Approximately(inputY, 0f)) ? 0.7071f : 1f;
            }

            // Measures velocity from the actual change in position since the last frame. A zero
            // frame time would divide by zero, so velocity is set to zero instead and
            // _previousPosition is kept.
            if (Mathf.Approximately(Time.deltaTime, 0f))
            {
                calculatedVelocity = Vector3.zero;
            }
            else
            {
                calculatedVelocity = (transform.position - _previousPosition) / Time.deltaTime;
                _previousPosition = transform.position;
            }


            // God mode only turns the body toward the camera and skips all movement.
            // _fallStartLevel is held at 0, so a fall after leaving god mode is measured from
            // height 0.
            if (GodMode)
            {
                if (_debug) { CurrentState = "GodMode"; }
                _fallStartLevel = 0f;
                transform.rotation = targetRot;
                return;
            }

            // A busy player still runs the rest of the frame with zero input, so gravity, water
            // and platform handling continue.
            if (IsBusy)
            {
                inputX = 0f;
                inputY = 0f;
                inputMagnitude = 0f;
            }

            // Crouch input is read and the capsule height adjusted before the probe values below
            // are taken from the controller.
            ToggleCrouch();

            capsuleRadius = _characterController.radius;
            capsuleHeight = _characterController.height;
            // At full height 1.8 with skin width 0.03 this gives 0.93, so the probes reach from
            // the capsule centre to just past the head and the feet.
            _CCRayDist = _characterController.height * 0.5f + _characterController.skinWidth;
            _playerPosition = transform.position + _characterController.center;
            // The ocean height has to be sampled before CheckInWater compares against it.
            CheckOceanHeight();
            CheckInWater();


            // A ledge climb is offered only when three tests pass. The landing point plus its up
            // vector must be above the player. The player must face the ledge, meaning the dot
            // product of the flat forward and the ledge-to-player direction is below -0.2. The
            // ledge must be nearly level, with its up within about 26 degrees of world up (dot
            // above 0.9). Airborne time is reset while near a ledge, so the player is not flagged
            // as falling there.
            _canLedgeClimb = false;
            //Ledge Stuff:
            if (activeLedge && !climbingLedge)
            {
                _inAirTime = 0f;
                if (!inWater || inWater && isFloating)
                {
                    if ((activeLedge.LandPos.position + activeLedge.LandPos.up).y > transform.position.y) // check player head is below the ledge forward at eye level
                    {
                        Vector3 fwd = transform.forward;
                        fwd.y = 0f;
                        fwd.Normalize();
                        Vector3 d2 = transform.position - activeLedge.LandPos.position;
                        d2.y = 0f;
                        d2.Normalize();
                        if (Vector3.Dot(fwd, d2) < -0.2f)
                        {
                            float ledgeAngle = Vector3.Dot(activeLedge.transform.up, Vector3.up);
                            if (ledgeAngle > 0.9f)
                            {
                                _canLedgeClimb = true;
                            }
                        }
                    }
                }

                // Button 4 must be held for more than 0.1 s while the climb is offered. Releasing
                // it, or losing the offer, resets the timer.
                if (_player.Input.GetButton(4) && _canLedgeClimb)
                {
                    _spacebarHeldTimerLedge += Time.deltaTime;
                }
                else
                {
                    _spacebarHeldTimerLedge = 0f;
                }

                if (_spacebarHeldTimerLedge > 0.1f)
                {
                    _spacebarHeldTimerLedge = 0f;
                    if (_debug) { CurrentState = "Ledge Climb"; }
                    // The target sits 0.9 above the landing point and 0.45 along the ledge's
                    // forward. Returning skips the controller move for this frame.
                    ClimbLedge(activeLedge.LandPos.position + new Vector3(0f, 0.9f, 0f) + (activeLedge.transform.forward * 0.45f), activeLedge);
                    return;
                }
            }
            else
            {
                _spacebarHeldTimerLedge = 0f;
            }

            if (climbingLedge)
            {
                _targetVelocity = Vector3.zero;
            }

            // For a ladder not yet climbed, Update takes the point on the ladder's axis at the
            // player's distance from its base and compares it with the player. Facing counts when
            // the flat forward points toward that point within about 41 degrees (dot below -0.75).
            // The ladder must also lean less than about 46 degrees from vertical (up.y above 0.7).
            // Once the player is climbing, facing is assumed.
            _isFacingLadder = false;
            if (activeLadder && !crouched)
            {
                if (_player.Input.GetButton(4))
                {
                    _spacebarHeldTimerLadder += Time.deltaTime;
                }
                else
                {
                    _spacebarHeldTimerLadder = 0f;
                }

                if (!isClimbingLadder)
                {
                    float d = Vector3.Distance(transform.position, activeLadder.Trans.position);
                    Vector3 p2 = activeLadder.Trans.position + (activeLadder.Trans.up * d);
                    Vector3 cfwd = transform.forward;
                    cfwd.y = 0f;
                    cfwd.Normalize();
                    Vector3 dP2 = transform.position - p2;
                    dP2.y = 0f;
                    dP2.Normalize();
                    if (activeLadder.Trans.up.y > 0.7f)
                    {
                        if (Vector3.Dot(cfwd, dP2) < -0.75f)
                        {
                            _isFacingLadder = true;
                        }
                    }
                }
                else if (isClimbingLadder)
                {
                    _isFacingLadder = true;
                }
            }
            else
            {
                _spacebarHeldTimerLadder = 0f;
            }

            // Leaving the ladder, or crouching, drops any climb in progress.
            if (!_isFacingLadder) { isClimbingLadder = false; }

            // A climb starts once button 4 has been held for more than 0.3 s while facing the
            // ladder. After that it continues every frame.
            if (_isFacingLadder && (_spacebarHeldTimerLadder > 0.3f || isClimbingLadder))
            {
                _spacebarHeldTimerLadder = 0f;

                _inAirTime = 0f;
                isClimbingLadder = true;
                if (crouched) { crouched = false; }
                BoxCollider col = activeLadder.LadderCollider;

                // The snap runs once per ladder. ClampLadder is false only until this block sets
                // it, and it is cleared again after the player leaves the ladder.
                if (!_player.PlayerCamera.MouseLook.ClampLadder)
                {
                    if (activeLadder.LandPos != null)
                    {
                        // A player entering from above the landing point is dropped to 0.5 below
                        // it, which is inside the 0.8 band used by the top exit check further
                        // down.
                        if (transform.position.y > activeLadder.LandPos.position.y && !climbingLedge)
                        {
                            transform.position = new Vector3(transform.position.x, activeLadder.LandPos.position.y - 0.5f, transform.position.z);
                        }
                    }                    

                    float d = Vector3.Distance(transform.position, activeLadder.Trans.position);
                    Vector3 pos = activeLadder.Trans.position + (activeLadder.Trans.up * d);
                    Vector3 ladderPos = pos + new Vector3(col.center.x, 0f, col.center.z);
                    Vector3 dir = new Vector3(ladderPos.x, transform.position.y, ladderPos.z) - transform.position;
                    dir.Normalize();
                    // On a tree, the player turns toward the trunk axis; on a ladder, the player
                    // uses the ladder's own forward.
                    if (!activeLadder.isTree) { dir = activeLadder.Trans.forward; }

                    // _ladderRot turns the current facing onto dir and is kept for the rest of the
                    // climb.
                    _ladderRot = Quaternion.FromToRotation(transform.forward, dir) * transform.rotation;
                    targetRot = _ladderRot;
                    transform.rotation = targetRot;
                    if (activeLadder.isTree)
                    {
                        if (_debug) { CurrentState = "Tree Climb"; }
                        // Trees keep the player 0.45 from the trunk axis. At 0.6 away the player
                        // steps 0.15 forward, and at 0.3 away 0.15 back.
                        float dist = Vector3.Distance(new Vector3(pos.x, transform.position.y, pos.z), transform.position);
                        if (dist > treeSnapOffset) { transform.position += transform.forward * (dist - treeSnapOffset); }
                        else { transform.position += -transform.forward * (treeSnapOffset - dist); }
                    }
                    else
                    {
                        if (_debug) { CurrentState = "Ladder Climb"; }
                        // Ladders place the player 0.3 behind the ladder origin, opposite dir, at
                        // the player's current height.
                        transform.position = new Vector3(activeLadder.Trans.position.x, transform.position.y, activeLadder.Trans.position.z) + (-dir * ladderSnapOffset);
                    }

                    // The character's reference transform switches to the ladder helper and is
                    // tilted to the ladder's up. The climb velocity below follows that tilt.
                    _player.Character.CurrentCharacterPosition = _player.Character.LadderHelperPosition;
                    _player.Character.CurrentCharacterPosition.up = activeLadder.Trans.up;
                    _player.Character.CurrentCharacterPosition.rotation = _player.Character.CurrentCharacterPosition.rotation * _ladderRot;
                    _player.PlayerCamera.MouseLook.ClampLadder = true;
                    _player.PlayerCamera.MouseLook.ClampViewToPos(dir);
                }

                targetRot = _ladderRot;
                _playerSpeed = ladderClimbSpeed;
                // Climb velocity runs along the tilted up at 0.8 units per second times the
                // forward input, so backward input climbs down.
                _targetVelocity = _player.Character.CurrentCharacterPosition.up * (inputY * inputMagnitude * _playerSpeed);
                // Trees stop upward movement once the player is above the trunk collider's height.
                // Ladders with a landing point hand over to ClimbLedge when the player moves up
                // within 0.8 of that point.
                if (activeLadder.isTree)
                {
                    Vector3 topPos = activeLadder.Trans.position + (activeLadder.Trans.up * col.size.y);
                    if (transform.position.y > topPos.y)
                    {
                        if (inputY > 0f)
                        {
                            _targetVelocity = Vector3.zero;
                        }
                    }
                }
                else
                {
                    if (activeLadder.LandPos != null)
                    {
                        if (inputY > 0f && Mathf.Abs(transform.position.y - activeLadder.LandPos.position.y) < 0.8f && !climbingLedge)
                        {
                            ClimbLedge(activeLadder.LandPos.position + new Vector3(0f, 0.9f, 0f) + (-activeLadder.Trans.forward * 0.45f));
                            return;
                        }
                    }
                }

                // A successful jump from the ladder pushes the player 0.9 away from it, sets speed
                // 4 and ends the climb.
                if (!inWater && !IsBusy && canJump)
                {
                    if (Jump())
                    { 
                        transform.position += -_player.Character.CurrentCharacterPosition.forward * (treeSnapOffset * 2f);
                        _playerSpeed = 4f;
                        activeLadder = null;
                        isClimbingLadder = false;
                    }
                }

                // A fall that ends on a ladder still goes through Land, which skips damage while
                // climbing.
                if (falling)
                {
                    falling = false;
                    Land();
                }
            }
            else
            {
                // Away from ladders, the character reference returns to its normal transform.
                _player.Character.CurrentCharacterPosition = _player.Character.PlayerCharacterPosition;
                if (inWater)
                {
                    if (crouched)
                    {
                        if (CheckCollisionUp() == false)
                        {
                            crouched = false;
                        }
                    }

                    // With the default values, backward swimming moves at 1.5, and forward
                    // movement at 2.5 both floating and diving.
                    _playerSpeed = (inputY < 0f) ? swimBackwardSpeed : (isFloating) ? swimSpeed : diveSpeed;

                    _aboveWaterTime = 0f;
                    // Floating moves in the body's flat plane and holds the player on the surface.
                    // If MouseLook.RotationY is above 25 with forward input, or the player has
                    // been airborne for over 0.35 s, movement becomes camera-relative instead and
                    // the surface hold is skipped.
                    if (isFloating)
                    {
                        if (_debug) { CurrentState = "Swim Float"; }
                        Vector3 t = new Vector3(inputX * inputMagnitude, 0f, inputY * inputMagnitude);
                        t = transform.TransformDirection(t);
                        t *= _playerSpeed;

                        if (_player.PlayerCamera.MouseLook.RotationY > 25f && inputY > 0 || _inAirTime > 0.35f)
                        {
                            t = new Vector3(inputX * inputMagnitude, 0f, inputY * inputMagnitude);
                            t = _player.PlayerCamera.Camera.transform.TransformDirection(t);
                            t *= _playerSpeed;
                        }
                        else
                        {
                            _inAirTime = 0f;
                            // The player is snapped to _oceanHeight when above the surface with
                            // nothing below, or when at or below it with nothing overhead. The &&
                            // operators bind tighter than ||.
                            if (_oceanHeight < transform.position.y &&
                                (!grounded && !CheckCollisionDown()) || _oceanHeight >= transform.position.y
                                && !CheckCollisionUp())
                            {
                                transform.position = new Vector3(transform.position.x, _oceanHeight, transform.position.z);
                            }
                        }
                        // Lerping at 1.2 times the frame time eases input in with a time constant
                        // of about 0.8 s instead of applying it at once.
                        _targetVelocity = Vector3.Lerp(_targetVelocity, t, Time.deltaTime * 1.2f);
                    }
                    else
                    {
                        // Diving steers along the camera. Button 4 adds 0.5 upward and button 5
                        // adds 0.5 downward before the vector is scaled by speed.
                        if (_debug) { CurrentState = "Swim Dive"; }
                        _inAirTime = 0f;
                        _aboveWaterTime = 0f;
                        Vector3 t = new Vector3(inputX * inputMagnitude, 0f, inputY * inputMagnitude);
                        t = _player.PlayerCamera.Camera.transform.TransformDirection(t);
                        if (_player.Input.GetButton(4))
                        {
                            t.y += 0.5f;
                        }
                        else if (_player.Input.GetButton(5))
                        {
                            t.y -= 0.5f;
                        }
                        t *= _playerSpeed;
                        Vector3 v = _characterController.velocity;
                        // The drag rate grows with the controller's speed and is clamped to 1
                        // through 20. At 2 units per second the lerp factor is 3 times the frame
                        // time, so faster divers respond faster.
                        float divingDragSpeed = Mathf.Clamp(Mathf.Abs(v.magnitude) * 1.5f, 1f, 20f);
                        _targetVelocity = Vector3.Lerp(_targetVelocity, t, Time.deltaTime * divingDragSpeed);
                    }

                    // Falling into water ends through Land(true). It applies no damage, and it
                    // raises Landed with Water unless the player ended above the fall start.
                    if (falling)
                    {
                        falling = false;
                        Land(true);
                    }
                }
                else
                {
                    if (grounded)
                    {
                        _inAirTime = 0f;
                        if (falling)
                        {
                            falling = false;
                            Land();
                        }

                        // project starts as the normal with its y flipped. OrthoNormalize
                        // normalises groundNormal and turns project into the unit direction
                        // straight down the slope.
                        Vector3 project = new Vector3(groundNormal.x, -groundNormal.y, groundNormal.z);
                        Vector3.OrthoNormalize(ref groundNormal, ref project);
                        // Sliding needs three things: a slope steeper than TooSteep allows, a
                        // measured speed above 0.2, and no obstacle within half the capsule height
                        // down the slope.
                        if (TooSteep() && groundNormal.y != 0f && calculatedVelocity.magnitude > DOUBLE_TAP_TIME && !Physics.Raycast(transform.position, project, capsuleHeight * 0.5f, clipMask.value, QueryTriggerInteraction.Ignore))
                        {
                            if (_debug) { CurrentState = "Sliding"; }
                            sliding = true;
                        }

                        if (_debug)
                        {
                            if (groundNormal.y != 0f)
                            {
                                Debug.DrawRay(transform.position, _targetVelocity, Color.red);
                            }
                        }

                        if (sliding)
                        {
                            // Sliding moves down the slope at 5 units per second. Jump is still
                            // checked, so the player can jump out of the slide.
                            _targetVelocity = project;
                            _targetVelocity *= slideSpeed;
                            Jump();
                        }
                        else
                        {
                            if (crouched) { _playerSpeed = crouchSpeed; }
                            // Ground velocity is built in body space and then scaled by speed and
                            // by groundNormal.y. On a slope whose normal has y 0.8, the player
                            // moves at 80 percent.
                            _targetVelocity = new Vector3(inputX * inputMagnitude, -_antiBumpFactor, inputY * inputMagnitude);
                            _targetVelocity = transform.TransformDirection(_targetVelocity);
                            _targetVelocity *= _playerSpeed;
                            if (groundNormal.y != 0f)
                            {
                                _targetVelocity *= Mathf.Clamp01(groundNormal.y);
                            }
                        }

                        // Crouch, Sprint and Jump run after this frame's velocity is built, so
                        // their speed changes apply from the next frame. Jump sets vertical
                        // velocity directly, so a jump applies this frame.
                        if (IsBusy == false)
                        {
                            Crouch();
                            if (crouched)
                            {
                                if (_debug) { CurrentState = "Crouched"; }
                            }

                            Sprint(inputY);
                            if (sprinting)
                            {
                                if (_debug) { CurrentState = "Sprinting"; }
                            }

                            Jump();
                            // Sprint has just reset the speed, so wading divides it only once.
                            // Walking at 3 becomes about 2.31 while the player's position minus
                            // 0.8 is below the surface.
                            if (!crouched)
                            {
                                if (touchingWater)
                                {
                                    if (transform.position.y - 0.8f < _oceanHeight)
                                    {
                                        _playerSpeed /= 1.3f;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // In the air, vertical velocity carries over so gravity accumulates, and a
                        // ceiling hit stops upward motion. Falling is flagged after 0.3 s in the
                        // air.
                        _inAirTime += Time.deltaTime;
                        if (CheckCollisionUp()) { _targetVelocity.y = 0f; }
                        if (_debug) { CurrentState = "Falling"; }
                        if (!falling && _inAirTime > 0.3f) { falling = true; }
                        if (!sliding && IsBusy == false)
                        {
                            // Air control is 65 percent of the current speed, about 3.6 units per
                            // second at run speed 5.5.
                            _targetVelocity.x = inputX * (_playerSpeed * 0.65f) * inputMagnitude;
                            _targetVelocity.z = inputY * (_playerSpeed * 0.65f) * inputMagnitude;
                            _targetVelocity = transform.TransformDirection(_targetVelocity);
                        }
                    }
                }
            }

            // Carry step: the raft-local point saved last frame is turned back into world space,
            // and the controller moves by the raft's displacement before the player's own move.
            if (activePlatform != null && _activePlatformSucess)
            {
                Vector3 tmp = activePlatform.TransformPoint(_activeLocalPlatformPoint);
                Vector3 tmp2 = tmp - _activeGlobalPlatformPoint;
                _characterController.Move(tmp2);
                _lastPlatformVelocity = (tmp - _activeGlobalPlatformPoint) / Time.deltaTime;
            }
            else
            {
                _lastPlatformVelocity = Vector3.zero;
            }
            

            // Gravity adds 20 units per second squared downward; it is skipped in water and while
            // climbing. After 0.5 s of falling from rest, vertical velocity is -10.
            if (!inWater && !isClimbingLadder && !climbingLedge)
            {
                _targetVelocity.y += _gravity * Time.deltaTime;
            }

            // grounded comes from this move's collision flags, and the next frame's mode choice
            // uses that value. Pushes from AddVelocity are added here and then decay toward zero
            // at a rate of 2 per second.
            grounded = (_characterController.Move((_targetVelocity + _extraVelocity) * Time.deltaTime) & CollisionFlags.Below) != 0;
            _extraVelocity = Vector3.Lerp(_extraVelocity, Vector3.zero, Time.deltaTime * 2);

            // Once falling is set, the fall is measured from the last supported height.
            if ((grounded || isClimbingLadder || climbingLedge) && !falling)
            {
                _fallStartLevel = transform.position.y;
            }

            // Climbing counts as grounded. On the ground or in water, backward input releases the
            // ladder.
            if (isClimbingLadder)
            {
                if (grounded || inWater)
                {
                    if (inputY < 0f)
                    {
                        activeLadder = null;
                        isClimbingLadder = false;
                    }
                }
                grounded = true;
            }

            // Remembers the MovingPlatform of the raft underfoot, so it can be told OnExit once
            // the player steps off.
            if (activePlatform && _previousPlatform != activePlatform)
            {
                _previousPlatform = activePlatform.GetComponent<MovingPlatform>();
            }

            // Platform, terrain and drag state are rebuilt from scratch each frame. A sphere of
            // capsule radius is cast up to 2 units down from the capsule centre, only when
            // grounded and not climbing.
            _activePlatformSucess = false;
            activePlatform = null;
            _dragger.CanDrag = true;
            RaycastHit hit;
            if (grounded && Physics.SphereCast(_playerPosition, capsuleRadius, -transform.up, out hit, 2f, clipMask.value, QueryTriggerInteraction.Ignore) && !climbingLedge && !isClimbingLadder)
            {
                // Terrain counts only outside water. A rigidbody tagged Raft becomes the active
                // platform and gets OnEnter while it is not calibrated. Standing on the rigidbody
                // currently being dragged disables dragging.
                if (hit.collider.gameObject.CompareTag("Terrain") && !inWater)
                {
                    terrainGrounded = true;
                }
                else if (hit.rigidbody)
                {
                    bool platform = hit.rigidbody.CompareTag("Raft");
                    if (platform)
                    {
                        Transform t = hit.rigidbody.transform;
                        MovingPlatform t2 = t.GetComponent<MovingPlatform>();
                        activePlatform = t;
                        _activePlatformSucess = true;
                        if (!t2.Calibrated)
                        {
                            t2.OnEnter();
                        }
                    }
                    else if (_dragger.Draggable != null)
                    {
                        var dragRB = _dragger.Draggable.rigidbody;
                        if (dragRB == hit.rigidbody)
                        {
                            _dragger.CanDrag = false;
                        }
                    }
                }
            }

            // The post-move position is stored in world and raft-local form for the next frame's
            // carry step. Leaving the raft calls OnExit once and then forgets it.
            if (activePlatform)
            {
                _activeGlobalPlatformPoint = transform.position;
                _activeLocalPlatformPoint = activePlatform.InverseTransformPoint(transform.position);
            }
            else if (_previousPlatform && _previousPlatform != activePlatform)
            {
                _previousPlatform.OnExit();
                _previousPlatform = null;
            }

            // Facing is applied after the move, so this frame's body-space directions used the
            // previous facing. The ladder snap is the exception, because it sets rotation earlier.
            transform.rotation = targetRot;
            _player.Character.Moving(inputX, inputY);
        }

        /// <summary>
        /// Vibrates on every landing, then measures the fall distance from _fallStartLevel and
        /// returns early when landing above the start. Damage is 25 per unit fallen: a 6-unit fall
        /// deals 150, and a 12-unit fall deals 300 plus broken bones. Falls of 4 or less deal no
        /// damage, and those above 1 play the lighter landing clip.
        /// </summary>
        void Land(bool inWater = false)
        {
            _player.Input.SetVibration(0, 0.08f, 0.1f);
            float fallLimitMin = 4; // don't take fall damage if falling less than this
            float fallDist = _fallStartLevel - transform.position.y;
            if (_fallStartLevel < transform.position.y) return;
            float fallDamage = fallDist * 25;

            _player.Character.Fall_Land();

            if (inWater)
            {
                _diveFallTime = Time.time;
                OnLanded(LandType.Water);
            }
            else
            {
                // A landing that ends in a climb returns here, without damage or the Ground event.
                if (climbingLedge) { return; }

                if (isClimbingLadder) { return; }

                if (fallDist > fallLimitMin)
                {
                    _player.Statistics.ApplyDamage(fallDamage, "Falling");
                    if (fallDist > 10)
                    {
                        _player.Statistics.ApplyStatusEffect(StatusEffect.BROKEN_BONES);
                    }
                    _player.PlayerCamera.CameraMovement.PlayAnimationClip("Land_High", true, 0.1f);
                }
                else if (fallDist > 1)
                {
                    _player.PlayerCamera.CameraMovement.PlayAnimationClip("Land", true, 0.1f);
                }

                OnLanded(LandType.Ground);
            }
        }

        Vector3 calculatedVelocity;
        Vector3 _previousPosition;
        /// <summary>
        /// Holds pushes from AddVelocity, which fade out in Update.
        /// </summary>
        Vector3 _extraVelocity;
        /// <summary>
        /// Turns the measured velocity back into a per-frame displacement by multiplying it by the
        /// current frame time.
        /// </summary>
        public Vector3 GetVelocity()
        {
            return calculatedVelocity * Time.deltaTime;
        }

        /// <summary>
        /// Pushes are ignored while seated, climbing or busy. Otherwise they add up, so two pushes
        /// of force 5 in the same direction give 10.
        /// </summary>
        public void AddVelocity(Vector3 dir, float force)
        {
            if (Vehicle != null || isClimbingLadder || IsBusy ||
                climbingLedge)
            { return; }

            _extraVelocity += (dir * force);
        }


        /// <summary>
        /// Refuses to jump while a ledge climb or an unclimbed ladder is offered, so button 4 goes
        /// to the climb hold instead. _jumpTimer counts only on frames that call Jump and stops
        /// near 0.75 s, and a jump needs 0.5 s on it.
        /// </summary>
        bool Jump()
        {
            if (_canLedgeClimb || (activeLadder && !isClimbingLadder)) { return false; }

            if (_jumpTimer < _jumpInterval * 1.5f)
            {
                _jumpTimer += 1f * Time.deltaTime;
            }

            if (canJump && _jumpTimer >= _jumpInterval)
            {
                if (_player.Input.GetButtonDown(4))
                {
                    // A blocked head prevents jumps off the ground. On a ladder the jump still
                    // plays and returns true, which makes the ladder branch push the player off,
                    // but upward velocity is given only when there is clear space above.
                    bool collisionTop = CheckCollisionUp();
                    if (!collisionTop || isClimbingLadder)
                    {
                        _player.Character.Jump();
                        if (isClimbingLadder)
                        {
                            if (!collisionTop)
                            {
                                _targetVelocity.y = _jumpHeight;
                            }
                        }
                        else
                        {
                            _targetVelocity.y = _jumpHeight;
                        }
                        _player.PlayerCamera.CameraMovement.PlayAnimationClip("Jump", true, 0.1f);
                        crouched = false;
                        // Resetting the timer starts the 0.5 s wait before the next jump.
                        _jumpTimer = 0f;
                        if (_debug) { CurrentState = "Jump"; }
                        OnJumped();
                        return true;
                    }
                }
            }

            return false;
        }

        bool _sprint;
        /// <summary>
        /// In toggle mode, button 6 switches sprint on, and a second press or slowing to a squared
        /// speed below PrinelixMath.Sqr(DOUBLE_TAP_TIME) switches it off. In hold mode, sprint
        /// follows the button. Sprinting needs CanSprint and forward input, and from a crouch it
        /// also needs clear headroom. Without sprint, speed resets to walk or backward walk unless
        /// the player is crouched.
        /// </summary>
        void Sprint(float inputY)
        {
            if (_sprintToggle)
            {
                if (_sprint == false && _player.Input.GetButtonDown(6))
                {
                    _sprint = true;
                }
                else if (_sprint && (_player.Input.GetButtonDown(6) || CharacterController.velocity.sqrMagnitude < PrinelixMath.Sqr(DOUBLE_TAP_TIME)))
                {
                    _sprint = false;
                }
            }
            else
            {
                _sprint = _player.Input.GetButton(6);
            }

            if (CanSprint && inputY > 0f && _sprint)
            {
                if (crouched)
                {
                    if (CheckCollisionUp() == false)
                    {
                        _playerSpeed = runSpeed;
                        crouched = false;
                        sprinting = true;
                    }
                }
                else
                {
                    _playerSpeed = runSpeed;
                    sprinting = true;
                }
            }
            else if (!crouched)
            {
                _playerSpeed = (inputY < 0f) ? walkBackwardSpeed : walkSpeed;
            }
        }

        /// <summary>
        /// Runs only on grounded frames when not busy, so a toggled press latched by ToggleCrouch
        /// waits through jumps and falls.
        /// </summary>
        void Crouch()
        {
            // In toggle mode a press is kept until Crouch reads it. Standing up only happens when
            // the space overhead is clear.
            if (_crouchToggle)
            {
                if (_crouchButtonDown)
                {
                    _crouchButtonDown = false;
                    if (crouched)
                    {
                        if (!CheckCollisionUp())
                        {
                            crouched = false;
                            _playerSpeed = walkSpeed;
                        }
                    }
                    else
                    {
                        crouched = true;
                        _playerSpeed = crouchSpeed;
                    }
                }
            }
            else
            {
                // In hold mode crouch follows the held button and stands up whenever the head is
                // clear.
                if (_crouchButtonDown)
                {
                    crouched = true;
                    _playerSpeed = crouchSpeed;
                }
                else if (CheckCollisionUp() == false)
                {
                    crouched = false;
                    _playerSpeed = walkSpeed;
                }
            }
        }
        bool _crouchButtonDown;
        /// <summary>
        /// Reads button 5 for crouch, the same button that steers downward while diving. It then
        /// sets the capsule height by priority: full height during a ledge climb, 1.2 when crouched
        /// or seated, the 1.2 swim height in water, and otherwise full height except while on a
        /// ladder.
        /// </summary>
        void ToggleCrouch()
        {
            if (_crouchToggle)
            {
                if (_player.Input.GetButtonDown(5))
                {
                    _crouchButtonDown = true;
                }
            }
            else
            {
                _crouchButtonDown = _player.Input.GetButton(5);
            }

            if (climbingLedge)
            {
                if (_characterController.height != _playerControllerHeight)
                { CrouchController(_playerControllerHeight); }
            }
            else if (crouched || Vehicle != null)
            {
                if (_characterController.height != _crouchControllerHeight)
                { CrouchController(_crouchControllerHeight); }
            }
            else if (inWater)
            {
                if (_characterController.height != _swimHeight)
                { CrouchController(_swimHeight); }
            }
            else if (_characterController.height != _playerControllerHeight && !isClimbingLadder)
            {
                CrouchController(_playerControllerHeight);
            }
        }

        /// <summary>
        /// Moves the player up 0.1 and offsets the centre so the capsule bottom stays in the same
        /// place. For height 1.2 the centre drops to -0.3, and its bottom at -0.3 - 0.6 = -0.9
        /// matches the full capsule's 0 - 0.9.
        /// </summary>
        void CrouchController(float height)
        {
            transform.position += transform.up * 0.1f;
            _characterController.height = height;
            _characterController.center = new Vector3(0f, -(_playerControllerHeight - height) / 2f, 0f);
        }

        /// <summary>
        /// Reads the current grounded flag and capsule centre, so _oceanHeight and _playerPosition
        /// must already be fresh. touchingWater compares the feet of a full-height capsule
        /// (position minus 0.9) with the surface.
        /// </summary>
        void CheckInWater()
        {
            touchingWater = (transform.position.y - _playerControllerHeight * 0.5f) < _oceanHeight;
            // With the capsule centre at or below the surface, the player is in water when nothing
            // is below, or when standing with the camera under the surface. While the player is
            // airborne above the surface, inWater keeps its previous value.
            if (transform.position.y + _characterController.center.y <= _oceanHeight) // is player below the water surface?
            {
                if (isFloating) // floating on the surface
                {
                    inWater = !grounded && !CheckCollisionDown() ? true : false;
                }
                else if (!grounded && !CheckCollisionDown())
                {
                    inWater = true;
                }
                else
                {
                    if (_player.PlayerCamera.transform.position.y <= _oceanHeight)
                    {
                        inWater = true;
                    }
                    else
                    {
                        inWater = false;
                    }
                }
            }
            else
            {
                if(grounded || CheckCollisionDown())
                    inWater = false;
            }

            // Floating means in water and not grounded with the camera above the surface; a
            // submerged camera means diving.
            if (!grounded && inWater)
            {
                if (_player.PlayerCamera.transform.position.y <= _oceanHeight)
                {
                    isFloating = false;
                }
                else
                {
                    isFloating = true;
                }
            }
            else
            {
                isFloating = false;
            }
        }

        /// <summary>
        /// Returns the wave height under the player plus a bob of up to 0.1 that repeats about
        /// every 3.14 s. _aboveWaterTime grows here and stops near 4.
        /// </summary>
        void CheckOceanHeight()
        {
            _oceanHeight = Ocean.Instance.QueryWaves(transform.position.x, transform.position.z) + _playerFloatOffset;
            _oceanHeight += Mathf.Cos(Time.time * 2f) * 0.1f;
            if (_aboveWaterTime < 4f)
            {
                _aboveWaterTime += Time.deltaTime;
            }
        }

        /// <summary>
        /// Sweeps a sphere of the controller's radius from the capsule centre until its far edge
        /// reaches _CCRayDist, just past the head. With the full capsule, the sphere travels 0.68.
        /// </summary>
        bool CheckCollisionUp()
        {
            return Physics.SphereCast(new Ray(_playerPosition, transform.up),
                _characterController.radius, _CCRayDist - _characterController.radius, clipMask.value, QueryTriggerInteraction.Ignore);
        }

        /// <summary>
        /// The same sweep pointed downward, reaching just below the feet.
        /// </summary>
        bool CheckCollisionDown()
        {
            return Physics.SphereCast(new Ray(_playerPosition, -transform.up),
                _characterController.radius, _CCRayDist - _characterController.radius, clipMask.value, QueryTriggerInteraction.Ignore);
        }

        /// <summary>
        /// Unity calls this for each controller hit during Move. The last hit wins, and its
        /// normal's y is made positive.
        /// </summary>
        void OnControllerColliderHit(ControllerColliderHit hit)
        {
            groundNormal = new Vector3(hit.normal.x, Mathf.Abs(hit.normal.y), hit.normal.z);
        }

        [SerializeField]
        double debugSlopeLimit = 0;
        /// <summary>
        /// With slopeLimit 60 the limit is cos 60° - 0.05 = 0.45. Normals with y below 0.45, which
        /// means slopes steeper than about 63 degrees, count as too steep. The serialized field
        /// shows the last limit computed.
        /// </summary>
        bool TooSteep()
        {
            debugSlopeLimit = Mathf.Cos(_characterController.slopeLimit * Mathf.Deg2Rad) - 0.05f;
            if (groundNormal.y < debugSlopeLimit)
                return true;
            return false;
        }

        #region Flippers
        /// <summary>
        /// Set by SetFlippers and persisted by Save and Load; nothing else in this class reads it.
        /// </summary>
        public bool HasFlippers;
        #endregion

        #region Diving Goggles
        public bool HasGoggles;
        #endregion

        public void SetFlippers()
        {
            HasFlippers = true;
        }

        public void SetGoggles()
        {
            HasGoggles = true;
        }

        /// <summary>
        /// Slows walking, running and swimming but leaves crouch and ladder speeds as they are, and
        /// disables jumping. With canJump false, ladder jumps are also off and the ladder view
        /// clamp is no longer released.
        /// </summary>
        public void IntroSceneSetup()
        {
            walkSpeed = 1f;
            walkBackwardSpeed = 0.5f;
            runSpeed = 1f;

            swimSpeed = 1f;
            diveSpeed = 1f;

            canJump = false;
        }

        /// <summary>
        /// Stores the transform under the name of its runtime type, plus three flags. Load reads
        /// the same keys.
        /// </summary>
        public JObject Save()
        {
            JObject jData = new JObject();

            jData.AddField(transform.GetType().Name, JSerializer.Serialize(transform));

            jData.AddField("crouched", JSerializer.Serialize(crouched));
            jData.AddField("hasFlippers", JSerializer.Serialize(HasFlippers));
            jData.AddField("hasGoggles", JSerializer.Serialize(HasGoggles));

            return jData;
        }

        /// <summary>
        /// Restores the same fields. _fallStartLevel is reset to 0, so the first landing measures
        /// from height 0, and above that height Land returns before any damage.
        /// </summary>
        public void Load(JObject data)
        {
            JObject tData = data.GetField(transform.GetType().Name);
            JSerializer.DeserializeInto(tData, transform);

            bool cData = data.GetField("crouched").GetValue<bool>();
            crouched = cData;

            bool fData = data.GetField("hasFlippers").GetValue<bool>();
            HasFlippers = fData;

            bool gData = data.GetField("hasGoggles").GetValue<bool>();
            HasGoggles = gData;

            _fallStartLevel = 0f;

            Debug.Log("PlayerMovement:: Loaded.");
        }
    }
}
