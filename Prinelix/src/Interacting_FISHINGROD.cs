/*
 * Drives a held fishing rod: it casts a bobber taken from the player's storage, lets line spool
 * out, then runs a reel-in tension game whenever the bobber hooks a fish found through
 * FishingManager. UseSecondary starts a cast, FixedUpdate then calls Reel_Line each physics step
 * while the rod is held and a bobber is out, and CollectBobber, FishEscape or LineSnap end the
 * round. These share mutable state: the active bobber, the hooked fishable, line tension, fish
 * endurance and several timers. ResetBobber puts that state back to its defaults. Reload and
 * ValidateSecondary prepare the next bobber from storage.
 */
#nullable disable

using Prinelix;
using Prinelix.Crafting;
using Prinelix.Utilities;
using RootMotion.FinalIK;
using UnityEngine;

public class Interacting_FISHINGROD : ConstructionObject, IChargeable, IUseable, IAnimatablePrimary, IBase, IReloadable, IAnimatableSecondary, IGameInputHandler
{
    #region IGameInputHandler

    /// <summary>
    /// Empty. The rod is still set as the player's current input handler while a bobber is out, and
    /// ResetBobber clears that.
    /// </summary>
    void IGameInputHandler.Initialize(IGameInputController controller)
    {

    }
    void IGameInputHandler.CheckInput()
    {

    }
    #endregion
    #region IReloadable
    [SerializeField]
    private bool _canUseSecondary;

    /// <summary>
    /// True only after ValidateSecondary found a bobber in storage. A cast or putting the rod away
    /// sets it back to false. Read through Reloaded.
    /// </summary>
    private bool _reloaded;
    #endregion

    #region IAnimatablePrimary

    [Header("SECONDARY ANIMATIONS")]
    [SerializeField]
    private AnimationType _secondaryIdle;

    [SerializeField]
    private AnimationType _secondary;
    
    [SerializeField]
    private AnimationType _reloadAnimation;
    #endregion

    #region IChargeable

    [Header("SECONDARY AUDIO")]
    [SerializeField]
    private AudioClip _secondaryChargeClip;

    [SerializeField]
    private AudioClip _secondaryUseClip;
    #endregion

    #region Properties
    /// <summary>
    /// Size of the impulse applied along the bobber's forward axis when it is cast.
    /// </summary>
    [SerializeField]
    private float _bobberCastSpeed = 1.5f;
    [SerializeField]
    private RenderableProxy _bobberProxy;
    [SerializeField]
    private RenderableProxy _fishProxyPrefab;
    /// <summary>
    /// Casting stops at this distance, and the reel rope scale reaches 0.1 here. Past it, tension
    /// rises while the fish pulls, and at 1.5 times this length the stuck timer starts counting.
    /// </summary>
    [SerializeField]
    private float MaxLineLength = 15f;
    /// <summary>
    /// Places the fish proxy half a unit below the bobber.
    /// </summary>
    private static readonly Vector3 FISH_PROXY_BOBBER_Y_OFFSET = Vector3.down * 0.5f;

    [SerializeField]
    private CCDIK _fishingRodIK;
    [SerializeField]
    private Transform _fishingRodIKTarget;
    /// <summary>
    /// Clamped to 0..1 in Reel_Line. Reaching 1 snaps the line or lets the fish escape. ResetBobber
    /// and CatchFish set it back to 0.5.
    /// </summary>
    private float _lineTension = 0.5f;
    /// <summary>
    /// Set to the fish's Strength when hooked and drained while the player reels during a pull. It
    /// is clamped to 0..Strength, and at 0 the fish stops pulling and never starts again.
    /// </summary>
    private float _fishEndurance = 1;

    private Interacting_FISHING_BOBBER _activeBobber;
    private RenderableProxy _fishProxy;

    [SerializeField]
     private VerletLine _fishingLine;
    [SerializeField]
    private Transform _fishingReel;
    [SerializeField]
    private Transform _fishingReelRope;
    private float _fishResistTimer;
    private float _fishRecoverTimer;
    private float _castingTimer;
    private float _bobberStuckTimer;
    /// <summary>
    /// Counts only while a bobber is out and nothing is hooked, and CatchFish is its only reset.
    /// Since it starts at 0, the first hook needs 5 seconds of such time.
    /// </summary>
    private float _lastCaughtTimer;
    private bool _castingReel = false;
    private bool _fishPulling;
    /// <summary>
    /// Starts at 10 so the first ZigZagWaypoint call picks a direction at once whenever DodgeRate
    /// is below 10.
    /// </summary>
    private float _fishAvoidTimer = 10f;
    private bool _isHolding;
    [SerializeField]
    private AudioSource _reelAudio;
    [SerializeField]
    private AudioSource _tensionAudio;
    /// <summary>
    /// Smoothed value sent to the animator's FishingTension parameter.
    /// </summary>
    private float _animLerp = 0;
    private Vector3 _previousBobberPos;
    [SerializeField]
    private AudioClip _reelIn;
    [SerializeField]
    private AudioClip _reelOut;
    [SerializeField]
    private AudioClip _reelSnap;
    [SerializeField]
    private AudioClip _reelLoose;
    [SerializeField]
    private AudioClip _fishCaught;
    [SerializeField]
    private GameObject _fishParticle;

    /// <summary>
    /// Sideways drift for the hooked fish, perpendicular to the player-to-bobber line.
    /// </summary>
    private Vector3 _fishRandomDir;
    /// <summary>
    /// Position of the rod tip target while no bobber is out, fed back into SpringVector every
    /// step.
    /// </summary>
    private Vector3 _springPos;

    private IFishable _currentFishable;
    #endregion

    private IPlayer _player;

    #region Construction
    protected override void Awake()
    {
        base.Awake();
        // Every other method reads _player, so it must be set here before any of them runs.
        _player = PlayerRegistry.LocalPlayer;

    }
    /// <summary>
    /// Picking the rod up points the IK solver at its target. Putting it down releases a hooked
    /// fish, forgets the bobber, hides the IK, line, proxy and particle, and stops both audio
    /// sources.
    /// </summary>
    public override void Hold(bool holding)
    {
        if(holding == true)
        {
            this._fishingRodIK.solver.target = this._fishingRodIKTarget;
        }
        base.Hold(holding);
        _isHolding = holding;
        if (holding == false)
        {
            // Clean up
            if (_currentFishable != null)
            {
                _currentFishable.Hook(false);
            }
            ResetBobber();
            this._fishingRodIK.gameObject.SetActive(false);
            this._fishingLine.gameObject.SetActive(false);
            this._bobberProxy.gameObject.SetActive(false);
            _fishParticle.gameObject.SetActive(false);
            this._reloaded = false;
            this._reelAudio.Stop();
            this._tensionAudio.Stop();
        }
    }
    #endregion
    #region IUseable
    /// <summary>
    /// Empty; casting goes through UseSecondary.
    /// </summary>
    public override void Use(IPlayer player)
    {
        
    }
    #endregion

    private void FixedUpdate()
    {
        if(LevelLoader.IsLoading) { return; }
        // Reset to -1 every step. Reel_Line overwrites it only on its reel-in path.
        _player.Character.AnimatorController.SetFloat("FishingTension", -1);
        // Runs before the holding check, so the particle follows whether a fish proxy exists even
        // when the rod is not held.
        _fishParticle.gameObject.SetActive(_fishProxy != null);
        if(_isHolding == false) { return; }
        if (_activeBobber == null)
        {
            // With no bobber out, the rod tip rests 1.5 units along the rod's up axis and springs
            // toward that point.
            Vector3 target = transform.position + transform.up * 1.5f;

            // With time 0.1, Spring returns about 0.313, so each step closes roughly 31% of the
            // gap. For example, a 1 unit gap shrinks to about 0.69 after one step.
            _springPos = SpringVector(_springPos, target, 0.1f);
            if (_tensionAudio.isPlaying)
            {
                _tensionAudio.Stop();
            }
            if(_fishingRodIK.gameObject.activeSelf == false)
            {
                _fishingRodIK.gameObject.SetActive(true);
            }

            _fishingRodIKTarget.transform.position = _springPos;
            this._fishingRodIK.solver.IKPositionWeight = 0.2f;
            if (_fishingLine.gameObject.activeSelf)
            {
                this._fishingLine.gameObject.SetActive(false);
            }
        }
        else
        {
            if (_activeBobber != null)
            {
                // While a bobber is out, the rod claims the player's input handler.
                _player.GameInput.CurrentHandler = this;
            }

            // Don't catch a fish if:
            // we just caught a fish
            if (this._lastCaughtTimer > 5f)
            {
                // we're using the bobber
                // and we're not in water
                // and the bobber is far enough away
                if (_currentFishable == null && !_castingReel)
                {
                    if (_tensionAudio.isPlaying)
                    {
                        _tensionAudio.Stop();
                    }
                    // A hook is attempted only with the player out of water and the bobber more
                    // than 5 units away, compared squared (25). CatchFish still does nothing if
                    // the manager finds no fish.
                    if (_player.Movement.inWater == false && (_activeBobber.transform.position - _player.transform.position).sqrMagnitude > 5f.Sqr())
                    {
                        CatchFish();
                    }
                }
            }
            else
            {
                if(_currentFishable == null)
                {
                    // Only counts while nothing is hooked, so time spent fighting a fish does not
                    // count toward the 5 second wait.
                    _lastCaughtTimer += Time.deltaTime;
                }
            }

            if (this._fishingLine.gameObject.activeSelf)
            {
                this._fishingLine.gameObject.SetActive(false);
            }
            if (this._fishingLine.gameObject.activeSelf == false)
            {
                // The line ends every step active. If it was already active, it is disabled and
                // re-enabled within the same step.
                this._fishingLine.gameObject.SetActive(true);
            }
            Reel_Line();
        }
    }

    /// <summary>
    /// Asks FishingManager for a fish interested in the bobber's position and for its renderer, and
    /// returns early if either is missing (also when there is no manager). The recover timer starts
    /// at RecoverTime, so the first Reel_Line step pushes it past that and the fish begins pulling
    /// almost at once. The downward velocity change dunks the bobber as a hook cue.
    /// </summary>
    private void CatchFish()
    {
        IFishable fishable = FishingManager.Instance?.GetInterestedFishableAt(_activeBobber.transform.position);
        IFishRenderer renderer = FishingManager.Instance?.GetFishableRenderable(fishable);

        if (fishable == null || renderer == null)
            return;

        _currentFishable = fishable;
        _currentFishable.Hook(true);

        _fishProxy = CreateFishProxy(renderer.FishTemplate.Renderable);
        _fishProxy.transform.position = renderer.Renderer.transform.position;
        _fishProxy.transform.rotation = renderer.Renderer.transform.rotation;

        _lineTension = 0.5f;
        _lastCaughtTimer = 0;
        _fishRecoverTimer = _currentFishable.FishingData.RecoverTime;
        _fishEndurance = _currentFishable.FishingData.Strength;

        _activeBobber.rigidbody.AddForce(new Vector3(0, -5, 0), ForceMode.VelocityChange);
        AudioManager.Instance.PlaySound(_fishCaught, 1f);
    }
    /// <summary>
    /// Instantiates the proxy prefab and gives it the template's shared mesh and material. The
    /// caller places it, and ResetBobber destroys it.
    /// </summary>
    private RenderableProxy CreateFishProxy(Renderable template)
    {
        RenderableProxy proxy = Instantiate(_fishProxyPrefab);
        proxy.MeshFilter.sharedMesh = template.Mesh;
        proxy.MeshRenderer.sharedMaterial = template.Material;

        return proxy;
    }
    private void Reel_Line()
    {
        // Get distance from bobber
        // If bobber is close to player, set cabled length to player calf height + a tad
        Vector3 calfPos = new Vector3(_fishingLine.CableStart.position.x, _player.transform.position.y, _fishingLine.CableStart.position.z);
        // The distance is measured to a point under the line start at the player's feet height,
        // not to the rod tip.
        float dist = (_activeBobber.transform.position - calfPos).magnitude;
        // Start reel in ideal pitch
        float idealPitch = 1f;
        
        // Line tension reel speed
        float reelSpeed = 100;

        // Calculating bobber speed for determining if the fish is still hooked
        var bobberSpeed = (_activeBobber.transform.position - _previousBobberPos).magnitude / Time.deltaTime;
        // Bobber speed comes from its movement since the last step; for example, 0.06 units over a
        // 0.02 s step gives 3 units per second.
        _previousBobberPos = _activeBobber.transform.position;

        // Calculate and scale the fishing reel rope
        float reelScale = Mathf.Clamp01((1.0f - (dist / MaxLineLength) * 0.9f));
        // Shrinks the rope as line pays out. With MaxLineLength 15: dist 0 gives 1, dist 7.5 gives
        // 0.55, dist 15 gives 0.1, and from about 16.7 on it clamps to 0.
        _fishingReelRope.localScale = new Vector3(reelScale, 1, 1);

        Vector3 delta = new Vector3(_activeBobber.transform.position.x, _activeBobber.transform.position.y, _activeBobber.transform.position.z) - _player.PlayerCamera.transform.position;
        delta.Normalize();
        // Limits the camera view toward the bobber once it is more than half a unit from the
        // player.
        if (Vector3.Distance(_activeBobber.transform.position, _player.transform.position) > 0.5f) _player.PlayerCamera.MouseLook.ClampViewToPosUpdate(delta, 90, 0f);

        if (_reelAudio.isPlaying == false)
        {
            _reelAudio.Play();
        }
        // If we're casting, let the line spool out
        if (_castingReel)
        {
            // While casting, pitch eases toward 1.2, the reel spins backward by pitch times 100
            // degrees per step, and the line length follows the bobber.
            idealPitch = 1.2f;
            _reelAudio.pitch = Mathf.Lerp(_reelAudio.pitch, idealPitch, Time.deltaTime);
            _reelAudio.clip = _reelOut;
            _fishingReel.transform.Rotate(-_reelAudio.pitch * reelSpeed, 0, 0.0f);
            _fishingLine.CableEnd = _activeBobber.transform;
            _fishingRodIK.solver.IKPositionWeight = 0;
            _fishingLine.CableLength = dist;
            // Casting ends in one of three ways. Reaching full length stops the bobber and sets
            // the line length to 1. Slowing below 3 units per second plays the catch clip.
            // Otherwise a 5 second cap ends it.
            if (dist >= MaxLineLength)
            {
                _fishingLine.CableLength = 1f;
                _activeBobber.rigidbody.velocity = Vector3.zero;
                _castingReel = false;
            }
            else if(bobberSpeed < 3)
            {
                AudioManager.Instance.PlaySound(_fishCaught, 1f);
                _castingReel = false;
            }
            _castingTimer += Time.deltaTime;
            if (_castingTimer > 5f)
            {
                _castingTimer = 0;
                _castingReel = false;
            }
        }
        else
        {
            // Reeling in
            var reel = _player.Input.GetButton(7);

            bool applyTension = false;

            // Counts while the line is over 1.5 times max, or while reeling a bobber that moves
            // under 0.2 units per second with no fish pulling.
            if (dist > MaxLineLength * 1.5f || (!_fishPulling && reel && bobberSpeed < 0.2f))
            {
                _bobberStuckTimer += Time.deltaTime;  
            }
            else
            {
                _bobberStuckTimer = 0;
            }
            if(_bobberStuckTimer > 2f)
            {
                // After 2 stuck seconds, tension climbs 10 per second. From 0.5 at 0.02 s steps it
                // goes 0.7, 0.9, 1.1, and the line snaps on the third step.
                _lineTension += 10f * Time.deltaTime;
                if (_lineTension >= 1)
                {

                    LineSnap();
                    return;
                }
            }
            if (reel)
            {
                // Within 2 units horizontally, or 1 unit of the calf point, reeling collects the
                // bobber, and the return skips the rest of the step.
                if (_activeBobber.transform.position.SqrDistanceOnAxis(_player.transform.position, Vector3Tools.xz) < 2.0f.Sqr() || dist < 1.0f)
                {
                    CollectBobber();
                    return;
                }
            }

            if (this._player.Movement.inWater)
            {
                // Runs after the collect check, so a player in water can still collect but cannot
                // reel the bobber or fish in.
                reel = false;
            }

            // Sends the value from the previous step, since _animLerp is updated further down.
            _player.Character.AnimatorController.SetFloat("FishingTension", _animLerp);


            if (_currentFishable == null)
            {
                _animLerp = Mathf.Lerp(_animLerp, reel ? 0.5f : 0, Time.deltaTime);

                // With nothing hooked, the IK target eases toward the bobber at ten times the
                // frame time.
                _fishingRodIKTarget.transform.position = Vector3.Lerp(_fishingRodIKTarget.transform.position, _activeBobber.transform.position, Time.deltaTime * 10);

                if (reel)
                {
                    // Yank bobber towards player
                    Vector3 dir = (calfPos - _activeBobber.transform.position).normalized;
                    // Pulls the bobber toward the player's feet with acceleration 100 and keeps
                    // the line one unit shorter than the current distance.
                    _activeBobber.rigidbody.AddForce(dir * reelSpeed, ForceMode.Acceleration);

                    this._fishingRodIK.solver.IKPositionWeight = Mathf.Lerp(_fishingRodIK.solver.IKPositionWeight, 0.02f, Time.deltaTime);
                    // Set cable length
                    this._fishingLine.CableLength = dist - 1f;
                    this._reelAudio.clip = _reelIn;
                }
                else
                {
                    // When idle, the rod bend eases almost to zero and the reel sound stops.
                    this._fishingRodIK.solver.IKPositionWeight = Mathf.Lerp(_fishingRodIK.solver.IKPositionWeight, 0.001f, Time.deltaTime * 2f);
                    if (_reelAudio.isPlaying)
                    {
                        _reelAudio.Stop();
                    }
                }
                if (_tensionAudio.isPlaying)
                {
                    _tensionAudio.Stop();
                }
            }

            else
            {
                if (reel)
                {
                    if (!_fishPulling)
                    {
                        if(this._lineTension > 0.7f)
                            idealPitch += (1.01f - this._lineTension);
                    }
                    else
                    {
                        idealPitch += (1.01f - this._lineTension);
                    }
                }

                if (!_tensionAudio.isPlaying)
                {
                    _tensionAudio.Play();
                }
                this._fishingLine.CableLength = 1f;
                // Rod bend follows tension; at tension 0.5 the target weight is 0.02 + 0.1 = 0.12.
                this._fishingRodIK.solver.IKPositionWeight = Mathf.Lerp(_fishingRodIK.solver.IKPositionWeight, 0.02f + 0.2f * _lineTension, Time.deltaTime);
                
                // Reeling a hooked fish shakes the IK target within a sphere whose radius equals
                // the tension.
                _fishingRodIKTarget.transform.position = 
                    Vector3.Lerp(_fishingRodIKTarget.transform.position, _activeBobber.transform.position + (reel ? Random.insideUnitSphere * (_lineTension * 1f) : Vector3.zero), Time.deltaTime * 10);

                _animLerp = Mathf.Lerp(_animLerp, _lineTension, Time.deltaTime);

                // Increased tension
                float lineTensionMult = 0.3f;

                // Pull phase. It ends once endurance is gone or ResistTime has passed. Reeling
                // during a pull costs 0.1 endurance and adds 0.3 tension per second, so from 0.5
                // about 1.7 s of steady reeling reaches 1 and snaps the line.
                if (_fishPulling)
                {
                    // Increase the resist timer up to the resist time
                    _fishResistTimer += Time.deltaTime;

                    if (_fishEndurance <= 0 || _fishResistTimer > _currentFishable.FishingData.ResistTime)
                    {
                        // Reset the timer
                        _fishResistTimer = 0;
                        _fishPulling = false;
                    }

                    if (reel)
                    {
                        _fishEndurance -= Time.deltaTime * 0.1f;
                        _lineTension += Time.deltaTime * (lineTensionMult);
                        this._reelAudio.clip = _reelIn;
                        _tensionAudio.volume = _lineTension;
                    }

                    else
                    {
                        applyTension = true;
                    }
                }

                else if (!_fishPulling)
                {
                    // Rest phase. The fish starts a new pull once RecoverTime has passed and it
                    // still has endurance. Reeling now drags the bobber in without raising
                    // tension.
                    _fishRecoverTimer += Time.deltaTime;
                    // Once the fish has recovered, give the player a few seconds and then start the fish resist timer
                    if (_fishEndurance > 0 && _fishRecoverTimer > _currentFishable.FishingData.RecoverTime)
                    {
                        _fishRecoverTimer = 0;
                        _fishPulling = true;
                    }

                    if (reel)
                    {
                        // The fish is not pulling, allow reeling in
                        Vector3 dir = (calfPos - _activeBobber.transform.position).normalized;
                        _activeBobber.rigidbody.AddForce(dir * reelSpeed, ForceMode.Acceleration);
                        this._reelAudio.clip = _reelIn;
                    }

                    else
                    {
                        applyTension = true;
                    }
                }

                // When the player is not reeling, the fish drags the bobber sideways and along the
                // player's forward axis. It pulls at full force during a pull and 30% at rest.
                if (applyTension)
                {
                    float tapMult = 0.3f;
                    if (_fishPulling)
                    {
                        tapMult = 1;
                        ZigZagWaypoint(_currentFishable.FishingData.DodgeRate);
                    }
                    _activeBobber.rigidbody.AddForce(tapMult * _currentFishable.FishingData.DodgeSpeed * _fishRandomDir, ForceMode.Acceleration);
                    _activeBobber.rigidbody.AddForce(tapMult * _currentFishable.FishingData.Strength * _player.transform.forward, ForceMode.Acceleration);
                    // Tension eases 0.3 per second. Past MaxLineLength it instead rises by a net
                    // 0.3 per second (0.6 added minus 0.3), so a fish that runs far can still
                    // break free.
                    _lineTension -= Time.deltaTime * lineTensionMult;
                    if (dist > MaxLineLength)
                    {
                        _lineTension += Time.deltaTime * (lineTensionMult * 2);
                    }
                    _tensionAudio.volume -= Time.deltaTime;
                    this._reelAudio.clip = _reelOut;
                }

                _fishEndurance = Mathf.Clamp(_fishEndurance, 0, _currentFishable.FishingData.Strength);

                if (_fishProxy != null)
                {

                    Vector3 heading = _activeBobber.rigidbody.velocity;
                    heading.y = 0;
                    heading.Normalize();
                    Vector3 awayFromPlayer = _activeBobber.transform.position - calfPos;
                    awayFromPlayer.y = 0;
                    awayFromPlayer.Normalize();

                    // Maps heading against the away-from-player direction from -1..1 onto 0..1.
                    // Swimming away puts the fish 1.7 units ahead of the bobber along its heading,
                    // swimming toward the player puts it 1.7 behind, and swimming sideways puts it
                    // level with the bobber.
                    float dot = Vector3.Dot(heading, awayFromPlayer) * 0.5f + 0.5f;

                    Vector3 offset = heading;
                    offset *= Mathf.Lerp(-1.7f, 1.7f, dot);
                    Vector3 pos = _activeBobber.transform.position + offset + FISH_PROXY_BOBBER_Y_OFFSET;

                    Vector3 fishPointDir = _activeBobber.rigidbody.velocity.normalized;

                    _fishProxy.transform.position = Vector3.Lerp(_fishProxy.transform.position, pos, Time.deltaTime * 7);
                    _fishProxy.transform.rotation = Quaternion.Lerp(_fishProxy.transform.rotation, Quaternion.LookRotation(fishPointDir), Time.deltaTime * 10);
                    // Keeps the particle over the fish, 0.3 above the bobber's height.
                    _fishParticle.transform.position = new Vector3(_fishProxy.transform.position.x, _activeBobber.transform.position.y + 0.3f,  _fishProxy.transform.position.z);
                }

                if (_player.Movement.inWater)
                {
                    // A fish hooked while the player stands in water always escapes.
                    FishEscape();
                }
            }
            _lineTension = Mathf.Clamp01(_lineTension);
            // Full tension snaps the line if the player is reeling, and otherwise lets the fish
            // go.
            if (_lineTension >= 1)
            {
                this._fishingLine.CableLength = dist;
                this._fishingRodIK.solver.IKPositionWeight = 0;
                if (reel)
                {
                    LineSnap();
                }
                else
                {
                    FishEscape();
                }
            }
            


            if (applyTension)
            {
                // Pitch follows how fast the fish drags line out, clamped 0.3..1; for example 1
                // unit per second gives 0.5. Otherwise pitch is 1 while the bobber moves over 0.1
                // units per second and 0 when it is still.
                idealPitch = Mathf.Clamp(bobberSpeed * 0.5f, 0.3f, 1f);
            }
            else if (bobberSpeed > 0.1f)
            {
                idealPitch = 1f;
            }
            else
            {
                idealPitch = 0f;
            }
            _reelAudio.pitch = Mathf.Lerp(_reelAudio.pitch, idealPitch, Time.deltaTime * 2);
            // The reel turns back 10 degrees per unit of spin while line goes out, and forward 5
            // while the player reels in freely.
            float reelSpin = Mathf.Clamp(bobberSpeed * 0.5f, 0, 1);
            if (applyTension)
            {
                _fishingReel.transform.Rotate(-(reelSpin * 10), 0, 0.0f);
            }
            else if (reel && !_fishPulling)
            {
                _fishingReel.transform.Rotate((reelSpin * 5), 0, 0.0f);
            }
        }
    }
    
    /// <summary>
    /// Dunks the bobber and releases the fish. ResetBobber(false) keeps the bobber attached, so the
    /// player can still reel it back and collect it.
    /// </summary>
    private void FishEscape()
    {
        this._activeBobber?.rigidbody.AddForce(new Vector3(0, -7, 0), ForceMode.VelocityChange);
        if (_currentFishable != null)
        {
            _currentFishable.Hook(false);
            _currentFishable = null;
        }
        ResetBobber(false);
        AudioManager.Instance.PlaySound(_reelLoose, 1f);
        NotificationSystem.Instance.KillCurrentNotification();
        NotificationSystem.Instance.NewNotification("The fish got away!", 2f);
    }
    /// <summary>
    /// Same as FishEscape but with a snap sound, and the bobber is detached. The rod then returns
    /// to its idle state and no longer tracks or collects that bobber.
    /// </summary>
    private void LineSnap()
    {
        this._activeBobber?.rigidbody.AddForce(new Vector3(0, -7, 0), ForceMode.VelocityChange);
        if (_currentFishable != null)
        {
            _currentFishable.Hook(false);
            _currentFishable = null;
        }
        ResetBobber();
        AudioManager.Instance.PlaySound(_reelSnap, 1f);
        NotificationSystem.Instance.KillCurrentNotification();
        NotificationSystem.Instance.NewNotification("The line snapped!", 2f);
    }

    /// <summary>
    /// Returns the bobber to storage and awards any fish. CheckBobber must run before ResetBobber,
    /// which clears _currentFishable. Reload then shows the next bobber if storage has one.
    /// </summary>
    private void CollectBobber()
    {
        if (this._activeBobber == null)
            return;
        _player.Holder.Storage.Push(this._activeBobber);
        CheckBobber();
        ResetBobber();
        Reload();
    }

    // Check the bobber to see if we caught something
    private void CheckBobber()
    {
        if(this._currentFishable == null)
        {
            return;
        }

        _currentFishable.Catch();
        

        NotificationSystem.Instance.KillCurrentNotification();
        NotificationSystem.Instance.NewNotification($"Caught a {_currentFishable.FishingData.FishType} fish!", 2f);

        var fish = Instantiate(_currentFishable.FishingData.FishPrefab);
        if (_player.Holder.Storage.CanPush(fish))
        {
            _player.Holder.Storage.Push(fish);
        }
        else
        {
            NotificationSystem.Instance.NewNotification("Not enough room in inventory.", 2f);
            fish.transform.position = _player.transform.position;
        }
    }

    /// <summary>
    /// Does not unhook the fish itself, so callers do that first. It releases the input handler
    /// only if this rod currently holds it. Passing false keeps the bobber tracked.
    /// </summary>
    private void ResetBobber(bool detachBobber = true)
    {
        if(detachBobber) this._activeBobber = null;
        if (this._fishProxy != null)
        {
            BravaNia.Destroy(this._fishProxy.gameObject);
            this._fishProxy = null;
        }
        _currentFishable = null;
        _fishingReelRope.localScale = Vector3.one;
        this._reelAudio.pitch = 1f;
        this._reelAudio.Stop();
        this._bobberStuckTimer = 0;
        this._lineTension = 0.5f;
        this._fishPulling = false;
        if (_player.GameInput.CurrentHandler == (IGameInputHandler)this)
        {
            _player.GameInput.CurrentHandler = null;
        }
    }

    #region IReloadable
    public bool CanReloadWith(IPickupable pickupable)
    {
        return pickupable.CraftingType.InteractiveType == InteractiveType.TOOLS_BOBBER;
    }

    /// <summary>
    /// Clears round state, then shows a bobber on the rod and sets _reloaded if one is available.
    /// </summary>
    public void Reload()
    {
        ResetBobber();

        // Set validity
        _reloaded = ValidateSecondary(null);
    }
    
    /// <summary>
    /// Returns false while a bobber is out; the obj argument is not read. Otherwise it copies the
    /// mesh and material of a stored bobber onto the rod's display proxy and shows it.
    /// </summary>
    public bool ValidateSecondary(IBase obj)
    {
        // If there's a bobber out, we don't need to reload right now.
        if(_activeBobber != null)
        {
            return false;
        }

        Interacting_FISHING_BOBBER activeBobber = _player.Holder.Storage.Get<Interacting_FISHING_BOBBER>();
        if (activeBobber != null)
        {
            _bobberProxy.MeshFilter.sharedMesh = activeBobber.Proxy.MeshFilter.sharedMesh;
            _bobberProxy.MeshRenderer.sharedMaterial = activeBobber.Proxy.MeshRenderer.sharedMaterial;
            _bobberProxy.gameObject.SetActive(true);
            return true;
        }

        return false;
    }

    public void PreSecondary()
    {

    }

    /// <summary>
    /// Takes a bobber from storage and aims it at a point 5 units along the camera ray. The impulse
    /// is applied before its up axis is reset to world up, so the launch direction is kept. The
    /// cast starts with a fresh 5 second casting timer.
    /// </summary>
    public void UseSecondary()
    {
        var storage = _player.Holder.Storage;
        var nextBobber = storage.Get<Interacting_FISHING_BOBBER>();

        if (nextBobber != null)
        {
            // Remove the bobber from storage
            storage.Pop(nextBobber);

            // Set the bobber's position
            nextBobber.transform.position = _bobberProxy.transform.position;
            PrinelixRay ray = _player.PlayerCamera.GetRay(5);
            nextBobber.transform.LookAt(ray.EndPoint);
            // Ignore it's own collider
            Physics.IgnoreCollision(nextBobber.GetComponent<Collider>(), GetComponent<Collider>(), true);

            _activeBobber = nextBobber;
            nextBobber.rigidbody.AddForce(nextBobber.transform.forward * _bobberCastSpeed, ForceMode.Impulse);
            nextBobber.transform.up = Vector3.up;
            nextBobber.rigidbody.constraints = RigidbodyConstraints.FreezeRotationZ;
            nextBobber.rigidbody.constraints = RigidbodyConstraints.FreezeRotationX;
            _castingReel = true;
            _castingTimer = 0;
            _bobberProxy.gameObject.SetActive(false);
            this._reloaded = false;
        }
    }

    public void PostSecondary()
    {

    }
    #endregion
   
    public bool Reloaded { get => _reloaded; }
    public AnimationType SecondaryIdle { get => _secondaryIdle; }
    public AnimationType Secondary { get => _secondary; }
    public AnimationType ReloadAnimation { get => _reloadAnimation; }
    public AudioClip SecondaryChargeClip { get => _secondaryChargeClip; }
    public AudioClip SecondaryUseClip { get => _secondaryUseClip; }
    public bool CanUseSecondary { get => _canUseSecondary; set => _canUseSecondary = value; }
    GameObject IBase.gameObject { get => base.gameObject; }

    /// <summary>
    /// Every dodgeRate seconds, picks left or right at 50/50, perpendicular to the horizontal
    /// player-to-bobber line. With rate 1.5 at 0.02 s steps, that is about every 75 steps.
    /// </summary>
    private void ZigZagWaypoint(float dodgeRate)
    {
        _fishAvoidTimer += Time.deltaTime;
        if (_fishAvoidTimer > dodgeRate)
        {
            _fishAvoidTimer = 0;
            Vector3 normal = _player.transform.position - _activeBobber.transform.position;
            normal.y = 0;
            normal.Normalize();
            Vector3 randomCross = Vector3.Cross(normal, Vector3.up);
            _fishRandomDir = UnityEngine.Random.value < 0.5f ? -randomCross : randomCross;
        }
    }
    /// <summary>
    /// Eased curve from start to end, with value clamped to 0..1. It returns start at 0 and end at
    /// 1, but it overshoots in between: at 0.5 the factor is about 1.05, and at 0.1 it is about
    /// 0.313.
    /// </summary>
    private float Spring(float start, float end, float value)
    {
        value = Mathf.Clamp01(value);
        value = (Mathf.Sin(value * Mathf.PI * (0.2f + 2.5f * value * value * value)) * Mathf.Pow(1f - value, 2.2f) + value)
                * (1 + (1.2f * (1f - value)));
        return start + (end - start) * value;
    }

    /// <summary>
    /// Applies Spring with the same time to each axis independently.
    /// </summary>
    private Vector3 SpringVector(Vector3 from, Vector3 to, float time)
    {
        return new Vector3(
            Spring(from.x, to.x, time),
            Spring(from.y, to.y, time),
            Spring(from.z, to.z, time));
    }
}
