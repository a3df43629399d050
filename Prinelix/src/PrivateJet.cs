/*
 * Runs the scripted plane-crash intro for the local player and then hands control to the game.
 * Start waits for level loading and a local player, parents every player under the scene container
 * and seats the local player. It then starts a chain of MEC coroutines in which each stage
 * launches the next: WakeUp, LoosingAltitude (which also starts the looping ToggleLighting),
 * CrashImpactWater, and LandedInWater (which starts LandedCrashExplosions). Update drives the
 * per-frame effects, starts EndScene once the crashed player reaches a fixed point, and lets the
 * player skip. LoadNewGame kills every stored stage and restores the global gravity and
 * pixel-light settings before loading the game level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Prinelix;
using Prinelix.Events;
using Prinelix.UI;
using Prinelix.Utilities;
using MEC;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PrivateJet : MonoBehaviour
{
    [SerializeField]
    private GameObject _jetCrashed;

    [SerializeField]
    private GameObject _jetNonCrashed;

    [SerializeField]
    private Transform _sittingPos;

    [SerializeField]
    private Transform _playerControllerPos;

    [SerializeField]
    private GameObject _jetComplete;

    [SerializeField]
    private GameObject _jetDamaged;

    [SerializeField]
    private GameObject _explosion;

    [SerializeField]
    private Transform _explosionPos;

    [SerializeField]
    private GameObject _monitor;

    [SerializeField]
    private GameObject _backLights;

    [SerializeField]
    private Light _backLight;

    [SerializeField]
    private Transform _playerCrashPosition;

    [SerializeField]
    private AudioSource _randomTurbulence;

    [SerializeField]
    private AudioClip _wakeAudio;

    [SerializeField]
    private AudioClip _crashAudio;

    [SerializeField]
    private AudioClip _beltWarning;

    [SerializeField]
    private AudioClip _underwaterScreamClip;

    [SerializeField]
    private GameObject _crashedMonitor;

    [SerializeField]
    private Transform _underwaterProps;

    [SerializeField]
    private GameObject explosion;

    [SerializeField]
    private GameObject[] explosionPositions;

    [SerializeField]
    private Light flameLight;

    [SerializeField]
    private AudioSource _jetEngine;

    [SerializeField]
    private Transform _finalExplosionPos;

    [SerializeField]
    private GameObject _turbine;

    /// <summary>
    /// Handles for every stage. LoadNewGame kills all of them, so a stage whose handle is not
    /// stored here would keep running after the intro ends.
    /// </summary>
    private CoroutineHandle _wakeUpSequence;

    private CoroutineHandle _loosingAltitudeSequence;

    private CoroutineHandle _toggleLightingSequence;

    private CoroutineHandle _crashImpactWaterSequence;

    private CoroutineHandle _landedInWaterSequence;

    private CoroutineHandle _landingCrashExplosionsSequence;

    private CoroutineHandle _endSceneSequence;

    /// <summary>
    /// Switches Update from in-flight effects to after-crash effects. Only LandedInWater sets it.
    /// </summary>
    private bool _crashed;

    private bool _backLightsOn;

    private bool _eventFlyPlayerForward;

    /// <summary>
    /// Becomes true 4 seconds into WakeUp. Until then the skip input is ignored.
    /// </summary>
    private bool _canSkipIntro;

    private GameObject _sceneContainer;

    private GameObject _camAnimation;

    private GameObject _player;

    private Prinelix.Movement _playerMovement;

    private PlayerCamera _playerCamera;

    /// <summary>
    /// Captured in Start before the count is raised to 10, and written back in LoadNewGame.
    /// </summary>
    private int _originalPixelLights;

    private float _originalMotionScale;

    private float _skipTimer;

    /// <summary>
    /// One-shot guard, so EndScene starts once even though the distance check passes on many
    /// frames.
    /// </summary>
    private bool _endSequence = true;

    private IEnumerator Start()
    {
        // The parent of this object is the scene container. It parents players and spawned
        // explosions, and LoadNewGame passes it to BravaNia.Destroy.
        _sceneContainer = base.transform.parent.gameObject;
        // Both loops poll once per frame. Every later step reads PlayerRegistry.LocalPlayer, so
        // nothing may run before loading ends and a local player exists.
        while (LevelLoader.IsLoading)
        {
            yield return null;
        }
        while (PlayerRegistry.LocalPlayer == null)
        {
            yield return null;
        }
        foreach (IPlayer allPlayer in PlayerRegistry.AllPlayers)
        {
            // With worldPositionStays false each player keeps its local transform values, so its
            // world placement now follows the container.
            allPlayer.transform.SetParent(_sceneContainer.transform, false);
            allPlayer.transform.SetAsFirstSibling();
        }
        // The character stays hidden during the flight and is shown again in LandedInWater.
        PlayerRegistry.LocalPlayer.Character.gameObject.SetActive(false);
        _camAnimation = PlayerRegistry.LocalPlayer.PlayerCamera.gameObject;
        _player = PlayerRegistry.LocalPlayer.Movement.gameObject;
        _player.transform.position = _playerControllerPos.position;
        // Paired with the IsBusy++ in LoosingAltitude and the reset in LandedInWater.
        _player.GetComponent<Prinelix.Movement>().IsBusy--;
        _playerMovement = PlayerRegistry.LocalPlayer.Movement;
        _playerCamera = PlayerRegistry.LocalPlayer.PlayerCamera;
        _playerMovement.IntroSceneSetup();
        PlayerRegistry.LocalPlayer.Statistics.Invincible = true;
        // The camera is anchored to the seat transform, which the tilt tween and the forward lerp
        // in Update later move.
        _playerCamera.CameraMovement.CurrentCameraPosition = _sittingPos;
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
        Singleton<GameTime>.Instance.MilitaryTime = 23f;
        Singleton<GameTime>.Instance.Paused = false;
        // This is a global quality setting. It is saved here and restored only in LoadNewGame.
        _originalPixelLights = QualitySettings.pixelLightCount;
        QualitySettings.pixelLightCount = 10;
        _jetEngine.pitch = 0.75f;
        _wakeUpSequence = Timing.RunCoroutine(WakeUp());
        _backLights.SetActive(value: false);
    }

    private void Update()
    {
        // This stays null until Start has finished, so nothing below runs while loading or while
        // waiting for the player.
        if (_playerMovement == null)
        {
            return;
        }
        // Skipping needs a short press of input 39, the skip window opened by WakeUp, and no level
        // load in progress.
        if (PlayerRegistry.LocalPlayer.Input.GetButtonShortPress(39) && _canSkipIntro && !LevelLoader.IsLoading)
        {
            LoadNewGame();
        }
        else
        {
            if (!_crashed)
            {
                // WakeUp sets the intensity to 0, and this adds 1 per second, so the light reaches
                // full intensity in about one second.
                if (_backLightsOn && _backLight.intensity < 1f)
                {
                    _backLight.intensity += Time.deltaTime;
                }
                if (_eventFlyPlayerForward)
                {
                    // Each frame closes about 6*deltaTime of the remaining gap, roughly 10% at 60
                    // fps. The target is one unit in front of the controller position, so the seat
                    // camera lurches forward on impact.
                    _sittingPos.position = Vector3.Lerp(_sittingPos.position, _playerControllerPos.position + _playerControllerPos.forward, Time.deltaTime * 6f);
                }
            }
            else
            {
                foreach (Transform item in _underwaterProps)
                {
                    // Iterating a Transform visits its direct children. Each child spins 16
                    // degrees per second about world X and 8 about world Y.
                    item.Rotate(new Vector3(16f * Time.deltaTime, 8f * Time.deltaTime, 0f), Space.World);
                }
                // Within 3 units of this fixed point, EndScene starts. Anywhere else the life-raft
                // flag is set, which releases the wait in PrivateJetTutorial.
                if (Vector3.Distance(_player.transform.position, new Vector3(-6.7f, 0f, 1.78f)) < 3f)
                {
                    if (_endSequence)
                    {
                        _endSequence = false;
                        _endSceneSequence = Timing.RunCoroutine(EndScene());
                    }
                }
                else
                {
                    Singleton<PrivateJetTutorial>.Instance.FindLifeRaft = true;
                }
            }
            if (_playerMovement.inWater)
            {
                // The filter muffles the engine while the player is submerged and not floating. It
                // is only updated while in water, so the last state stays after the player leaves
                // the water.
                _jetEngine.GetComponent<AudioLowPassFilter>().enabled = !_playerMovement.isFloating;
            }
        }
    }

    private IEnumerator<float> WakeUp()
    {
        ((Component)_playerCamera).transform.forward = _sittingPos.forward;
        ((Component)PlayerRegistry.LocalPlayer.PlayerCamera.MouseLook).transform.forward = _sittingPos.forward;
        // The camera and mouse look have just been turned to face the seat's forward. The view is
        // now clamped around the player's forward, and mouse look stays off until 4.5 seconds in.
        Vector3 rotationAngle = _player.transform.forward;
        rotationAngle.Normalize();
        PlayerRegistry.LocalPlayer.PlayerCamera.MouseLook.ClampIntro = true;
        PlayerRegistry.LocalPlayer.PlayerCamera.MouseLook.ClampViewToPos(rotationAngle);
        ((Behaviour)PlayerRegistry.LocalPlayer.PlayerCamera.MouseLook).enabled = false;
        yield return Timing.WaitForSeconds(2f);
        _playerCamera.CameraMovement.ShakeCamera(0.5f, 0.05f);
        GetComponent<AudioSource>().PlayOneShot(_wakeAudio);
        yield return Timing.WaitForSeconds(2f);
        GetComponent<AudioSource>().PlayOneShot(_beltWarning);
        // Skipping becomes possible 4 seconds after this sequence starts.
        _canSkipIntro = true;
        yield return Timing.WaitForSeconds(0.5f);
        ((Behaviour)PlayerRegistry.LocalPlayer.PlayerCamera.MouseLook).enabled = true;
        _backLights.SetActive(value: true);
        // Zeroed so that Update can ramp the light up from dark.
        _backLight.intensity = 0f;
        _backLightsOn = true;
        yield return Timing.WaitForSeconds(1f);
        // Starts the next stage 5.5 seconds after WakeUp began.
        _loosingAltitudeSequence = Timing.RunCoroutine(LoosingAltitude());
    }

    private IEnumerator<float> LoosingAltitude()
    {
        // Re-seats the player and marks movement busy for the rest of the flight.
        _player.transform.position = _playerControllerPos.position;
        _playerMovement.IsBusy++;
        _playerCamera.CameraMovement.CurrentCameraPosition = _sittingPos;
        yield return Timing.WaitForSeconds(8f);
        _randomTurbulence.Play();
        yield return Timing.WaitForSeconds(1f);
        _playerCamera.CameraMovement.ShakeCamera(2.4f, 0.1f);
        yield return Timing.WaitForSeconds(2f);
        GetComponent<AudioSource>().PlayOneShot(_crashAudio);
        yield return Timing.WaitForSeconds(0.5f);
        // Spawned explosions sit under the scene container with the rest of the intro.
        GameObject obj = UnityEngine.Object.Instantiate(_explosion, _explosionPos.position, Quaternion.identity);
        obj.transform.parent = _sceneContainer.transform;
        // Zoom punch. For example, from 60 the field of view tweens to 35 over 0.2 s, then the
        // next call reads about 35 and tweens back to about 60 over 0.35 s. Each call reads the
        // current value, so the view returns to the start only if the first tween has finished.
        CameraSpeedEffect(-25f, 0.2f);
        _playerCamera.CameraMovement.ShakeCamera(0.2f, 1f);
        yield return Timing.WaitForSeconds(0.2f);
        CameraSpeedEffect(25f, 0.35f);
        _jetDamaged.SetActive(value: true);
        _jetComplete.SetActive(value: false);
        // Global gravity is changed here and twice more. LandedInWater and LoadNewGame set it back
        // to (0, -9.81, 0), and any other exit from the intro must do the same.
        Physics.gravity = new Vector3(-3f, 3f, 10f);
        // Seat pitch -12 and roll 5. CameraTiltEffect later rolls it from 5 to 45 degrees over 9
        // seconds.
        _sittingPos.localEulerAngles = new Vector3(-12f, 0f, 5f);
        _playerCamera.CameraMovement.ShakeCamera(19f, 0.07f);
        yield return Timing.WaitForSeconds(0.7f);
        // Runs alongside this sequence until LandedInWater kills it.
        _toggleLightingSequence = Timing.RunCoroutine(ToggleLighting());
        yield return Timing.WaitForSeconds(9f);
        CameraTiltEffect(45f, 9f);
        Physics.gravity = new Vector3(-9f, 9f, 1f);
        yield return Timing.WaitForSeconds(9.5f);
        yield return Timing.WaitForSeconds(1f);
        // Starts about 31.9 seconds after LoosingAltitude began (8+1+2+0.5+0.2+0.7+9+9.5+1).
        _crashImpactWaterSequence = Timing.RunCoroutine(CrashImpactWater());
    }

    private void CameraSpeedEffect(float fov, float duration)
    {
        // The tween is relative to whatever field of view the camera has when called, so a
        // negative fov zooms in.
        LeanTween.value(base.gameObject, UpdateCameraSpeedEffect, Camera.main.fieldOfView, Camera.main.fieldOfView + fov, duration);
    }

    private void UpdateCameraSpeedEffect(float fov)
    {
        Camera.main.fieldOfView = fov;
    }

    private void CameraTiltEffect(float maxTilt, float duration)
    {
        // Tweens only the roll, from the seat's present z angle to maxTilt. The callback keeps
        // pitch at -12 and yaw at 0.
        LeanTween.value(base.gameObject, UpdateCameraTiltEffect, _sittingPos.localEulerAngles.z, maxTilt, duration);
    }

    private void UpdateCameraTiltEffect(float maxTilt)
    {
        _sittingPos.localEulerAngles = new Vector3(-12f, 0f, maxTilt);
    }

    private IEnumerator<float> ToggleLighting()
    {
        // A random fixed coordinate on the Perlin plane, so each run flickers in a different
        // pattern.
        float random = UnityEngine.Random.Range(0f, int.MaxValue);
        while (true)
        {
            // Scaling time by 3 sets the flicker speed. Lerp clamps the noise to 0..1, and the 0.5
            // threshold switches the back lights and monitor together.
            float noise = Mathf.PerlinNoise(random, Time.time * 3f);
            float onoff = Mathf.Lerp(0f, 1f, noise);
            _backLights.SetActive(onoff > 0.5f);
            _monitor.SetActive(onoff > 0.5f);
            // Yielding 0 resumes on the next frame.
            yield return 0f;
        }
    }

    private IEnumerator<float> CrashImpactWater()
    {
        PlayerRegistry.LocalPlayer.Statistics.ApplyDamage(0f, "");
        _eventFlyPlayerForward = true;
        // The look target is 5 units to the seat's left and 5 ahead of it.
        _playerCamera.CameraMovement.LookAtPosition(((Component)_sittingPos).transform.position + -((Component)_sittingPos).transform.right * 5f + ((Component)_sittingPos).transform.forward * 5f, 2f, 6f);
        Physics.gravity = new Vector3(3f, 0f, -12f);
        _playerCamera.CameraMovement.ShakeCamera(1f, 0.15f);
        yield return Singleton<Fader>.Instance.FadeOut_Async(0.3f, null, FadeType.Black);
        yield return Timing.WaitForSeconds(3f);
        _landedInWaterSequence = Timing.RunCoroutine(LandedInWater());
    }

    private IEnumerator<float> LandedInWater()
    {
        // From here on, Update runs the underwater branch.
        _crashed = true;
        ((Component)PlayerRegistry.LocalPlayer.Character).gameObject.SetActive(value: true);
        ((Behaviour)PlayerRegistry.LocalPlayer.PlayerCamera.MouseLook).enabled = false;
        _camAnimation.transform.eulerAngles = Vector3.zero;
        // Moves the camera from the seat back to the player's normal camera position and releases
        // the intro view clamp.
        _playerCamera.CameraMovement.CurrentCameraPosition = _playerCamera.CameraMovement.PlayerCameraPosition;
        PlayerRegistry.LocalPlayer.PlayerCamera.MouseLook.ClampIntro = false;
        ((Behaviour)PlayerRegistry.LocalPlayer.PlayerCamera.MouseLook).enabled = true;
        // The player is moved while the screen is still black from the fade-out started in
        // CrashImpactWater.
        _player.transform.position = _playerCrashPosition.position;
        Physics.gravity = new Vector3(0f, -9.81f, 0f);
        _jetNonCrashed.SetActive(value: false);
        _jetCrashed.SetActive(value: true);
        // Stops the in-flight flicker before the crashed models take over.
        Timing.KillCoroutines(_toggleLightingSequence);
        yield return Singleton<Fader>.Instance.FadeIn_Async(2f, null, FadeType.Black);
        _playerMovement.GetComponent<AudioSource>().PlayOneShot(_underwaterScreamClip, 3f);
        // IsBusy is set to its default value instead of undoing the increment made in
        // LoosingAltitude.
        _playerMovement.IsBusy = default(Condition);
        _playerCamera.CameraMovement.ShakeCamera(1f, 0.05f);
        _landingCrashExplosionsSequence = Timing.RunCoroutine(LandedCrashExplosions());
        // Loops until LoadNewGame kills it. This flicker works like ToggleLighting, but time is
        // scaled by 2, so the crashed monitor flickers more slowly.
        float random = UnityEngine.Random.Range(0f, int.MaxValue);
        while (true)
        {
            float noise = Mathf.PerlinNoise(random, Time.time * 2f);
            float onoff = Mathf.Lerp(0f, 1f, noise);
            _crashedMonitor.SetActive(onoff > 0.5f);
            yield return 0f;
        }
    }

    private IEnumerator<float> LandedCrashExplosions()
    {
        while (true)
        {
            // The int overload of Random.Range excludes its maximum, so waits are 5 to 14 whole
            // seconds. The index below always falls inside explosionPositions, which must hold at
            // least one entry.
            yield return Timing.WaitForSeconds(UnityEngine.Random.Range(5, 15));
            GameObject obj = UnityEngine.Object.Instantiate(explosion, explosionPositions[UnityEngine.Random.Range(0, explosionPositions.Length)].transform.position, Quaternion.identity);
            obj.transform.parent = _sceneContainer.transform;
            _playerCamera.CameraMovement.ShakeCamera(1.5f, 0.015f);
        }
    }

    private IEnumerator<float> EndScene()
    {
        // Locks movement and mouse look so the scripted camera moves are not overridden.
        _playerMovement.IsBusy++;
        ((Behaviour)PlayerRegistry.LocalPlayer.PlayerCamera.MouseLook).enabled = false;
        _playerCamera.CameraMovement.LookAtPosition(_finalExplosionPos.position, 10f, 0.5f);
        _playerCamera.CameraMovement.ShakeCamera(1f, 0.5f);
        GameObject obj = UnityEngine.Object.Instantiate(explosion, _finalExplosionPos.position, Quaternion.identity);
        obj.transform.parent = _sceneContainer.transform;
        _jetEngine.Stop();
        CameraSpeedEffect(25f, 0.2f);
        yield return Timing.WaitForSeconds(0.3f);
        PlayerRegistry.LocalPlayer.Statistics.ApplyDamage(0f, "");
        // Turns the camera toward a point 50 units along the final explosion's forward.
        _playerCamera.CameraMovement.LookAtPosition(_finalExplosionPos.position + _finalExplosionPos.forward * 50f, 10f, 10f);
        _playerMovement.GetComponent<AudioSource>().Stop();
        Singleton<Fader>.Instance.FadeOut(0.25f, null, FadeType.Black);
        // Lowers the global listener volume by 0.25 per second, one frame at a time, so going from
        // full volume takes about 4 seconds.
        while (AudioListener.volume > 0f)
        {
            AudioListener.volume -= 0.25f * Time.deltaTime;
            yield return 0f;
        }
        yield return Timing.WaitForSeconds(1f);
        // Records completion. The skip path in Update reaches LoadNewGame without setting this.
        PlayerPrefs.SetInt("Completed_Tutorial", 1);
        LoadNewGame();
    }

    private void LoadNewGame()
    {
        // Kills every stored stage, including EndScene when it is the caller, before the container
        // is handed to BravaNia.Destroy.
        Timing.KillCoroutines(_wakeUpSequence);
        Timing.KillCoroutines(_loosingAltitudeSequence);
        Timing.KillCoroutines(_toggleLightingSequence);
        Timing.KillCoroutines(_crashImpactWaterSequence);
        Timing.KillCoroutines(_landedInWaterSequence);
        Timing.KillCoroutines(_landingCrashExplosionsSequence);
        Timing.KillCoroutines(_endSceneSequence);
        Singleton<Fader>.Instance.ResetFade(FadeDirection.In);
        // Restores the global settings this class changed before the level load.
        Physics.gravity = new Vector3(0f, -9.81f, 0f);
        QualitySettings.pixelLightCount = _originalPixelLights;
        BravaNia.Destroy(_sceneContainer);
        Game.State = GameState.InGame;
        // If no MainMenuPresenter exists, nothing is loaded. Otherwise level 2 is loaded
        // additively.
        UnityEngine.Object.FindObjectOfType<MainMenuPresenter>()?.LoadLevel(2, LoadSceneMode.Additive);
    }
}
