/*
 * Drives an AudioSource from a vehicle's Operated event through three MEC coroutines. Starting
 * plays the start clip once, then loops the run clip, whose pitch and volume follow engine load
 * while the engine runs. Stopping either keeps following the load through StopVehicle_Sequence
 * while EngineIsRunning still reports true, or stops at once and plays the stop clip. Each handle
 * is killed before its slot is reused and again in OnDestroy, so no sequence touches the source
 * after the component is gone.
 */
namespace Prinelix
{
    using MEC;
    using System.Collections.Generic;
    using UnityEngine;

    [RequireComponent(typeof(AudioSource))]
    public class VehicleAudio<TMovement> : MonoBehaviour where TMovement : VehicleMovementBase
    {
        protected TMovement VehicleMovement => _vehicleMovement;

        protected AudioSource Audio => _audio;

        [PREFAB_PROCESSOR_GetComponent]
        [SerializeField]
        private TMovement _vehicleMovement = null;
        [PREFAB_PROCESSOR_GetComponent]
        [SerializeField]
        private AudioSource _audio = null;

        [SerializeField]
        private AudioClip _startAudioClip = null;
        [SerializeField]
        private AudioClip _stopAudioClip = null;
        [SerializeField]
        private AudioClip _runAudioClip = null;

        private CoroutineHandle
            _startSequence,
            _stopSequence,
            _runSequence;

        /// <summary>
        /// Smoothed absolute engine load, carried over between sequences so the pitch resumes from
        /// its last value.
        /// </summary>
        private float _pitch;

        protected virtual void Start()
        {
            if (_vehicleMovement != null)
            {
                _vehicleMovement.Operated += VehicleMovement_Operated;
                _vehicleMovement.Using += VehicleMovement_Using;
            }
        }

        protected virtual void OnDestroy()
        {
            Timing.KillCoroutines(_startSequence);
            Timing.KillCoroutines(_stopSequence);
            Timing.KillCoroutines(_runSequence);
            if (_vehicleMovement != null)
            {
                _vehicleMovement.Operated -= VehicleMovement_Operated;
                _vehicleMovement.Using -= VehicleMovement_Using;
            }
        }

        protected virtual void VehicleMovement_Operated(bool active)
        {
            if (active)
            {
                StartVehicle();
            }
            else
            {
                StopVehicle();
            }
        }

        protected virtual void VehicleMovement_Using() { }

        private void StartVehicle()
        {
            // All three sequences are killed first, so a restart in the middle of a sequence never
            // leaves two coroutines setting the same source.
            Timing.KillCoroutines(_startSequence);
            Timing.KillCoroutines(_stopSequence);
            Timing.KillCoroutines(_runSequence);

            _startSequence = Timing.RunCoroutine(StartVehicle_Sequence());
        }

        private void StopVehicle()
        {
            Timing.KillCoroutines(_startSequence);
            Timing.KillCoroutines(_runSequence);

            // The base Operate clears Operator before raising Operated(false), so with the base
            // EngineIsRunning this is false and the stop clip plays; only an override that keeps
            // reporting the engine as running takes the wind-down path.
            if (_vehicleMovement.EngineIsRunning())
            {
                _stopSequence = Timing.RunCoroutine(StopVehicle_Sequence());
            }
            else
            {
                _audio.Stop();

                if (_stopAudioClip)
                {
                    _audio.pitch = 1f;
                    _audio.volume = 0.35f;
                    _audio.clip = _stopAudioClip;
                    _audio.loop = false;
                    _audio.Play();
                }
            }
        }

        private IEnumerator<float> StartVehicle_Sequence()
        {
            if (_startAudioClip)
            {
                _audio.pitch = 1f;
                _audio.volume = 0.35f;
                _audio.clip = _startAudioClip;
                _audio.loop = false;
                _audio.Play();
                // The run loop begins once the start clip has had time to finish; a StopVehicle
                // call in between kills this sequence, so the run loop never starts.
                yield return Timing.WaitForSeconds(_startAudioClip.length);
            }

            _audio.Stop();

            if (_runAudioClip)
            {
                _audio.pitch = 0.3f;
                _audio.volume = 0.2f;
                _audio.clip = _runAudioClip;
                _audio.loop = true;
                _audio.Play();
            }

            _runSequence = Timing.RunCoroutine(RunVehicle_Sequence());
        }

        private IEnumerator<float> RunVehicle_Sequence()
        {
            while (_vehicleMovement.EngineIsRunning())
            {
                // Lerp moves a fraction deltaTime * 0.4 of the way each frame, about 0.0067 at 60
                // fps, so pitch lags load by seconds; a load of 1 maps to pitch 1.0 and a load of
                // 0 to pitch 0.3.
                _pitch = Mathf.Lerp(_pitch, Mathf.Abs(_vehicleMovement.GetEngineLoad()), Time.deltaTime * 0.4f);

                _audio.pitch = 0.3f + (0.7f * _pitch);
                _audio.volume = 0.3f + (0.7f * Mathf.Abs(_vehicleMovement.GetEngineLoad()));
                yield return 0f;
            }
        }

        private IEnumerator<float> StopVehicle_Sequence()
        {
            while (_vehicleMovement.EngineIsRunning())
            {
                _pitch = Mathf.Lerp(_pitch, Mathf.Abs(_vehicleMovement.GetEngineLoad()), Time.deltaTime * 0.4f);

                _audio.pitch = 0.3f + (0.7f * _pitch);
                // Unlike in the run loop, volume has no 0.3 floor here, so the sound fades with
                // the load until the engine stops.
                _audio.volume = Mathf.Abs(_vehicleMovement.GetEngineLoad());
                yield return 0f;
            }

            _audio.Stop();
        }
    }
}
