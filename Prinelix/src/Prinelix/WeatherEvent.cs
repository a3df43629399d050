/*
 * Runs one timed weather episode in game minutes through three phases: build, hold and dissipate.
 * StartEvent records the game-time start and runs a per-frame coroutine that ramps a fade value
 * from 0 to 1 over the build time and then holds it. Started is raised once the build time has
 * passed. When build plus duration has elapsed, that coroutine calls StopEvent, whose coroutine
 * raises Stopped and ramps the fade back down over the dissipate time before shutting everything
 * off. Each frame the fade value drives gradient colors, shader globals and the attached effect
 * objects, and the Get*Color methods let callers blend their own colors toward the weather's.
 */
using Prinelix.Serialization.Json;
using MEC;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix
{
	public class WeatherEvent : MonoBehaviour
    {
        #region Delegates

        /// <summary>
        /// Raised by DelayedStartEvent after the build phase, passing this instance.
        /// </summary>
        public event WeatherEventHandler Started;
        protected virtual void OnStarted(WeatherEvent weather)
        {
            Started?.Invoke(weather);
        }

        /// <summary>
        /// Raised from CeaseEvent, either when dissipation begins or when a running event is reset.
        /// </summary>
        public event EmptyEventHandler Stopped;
        protected virtual void OnStopped()
        {
            Stopped?.Invoke();
        }

        #endregion

        #region Serialized Variables

        [SerializeField, HideInInspector]
		private int _percentage;

        [SerializeField, HideInInspector]
        private float _buildTime;

        [SerializeField, HideInInspector]
        private float _duration;

        [SerializeField, HideInInspector]
        private float _dissipateTime;

        [SerializeField, HideInInspector]
        private float _temperature;

        [SerializeField, HideInInspector]
        private float _humidity;

        [SerializeField, HideInInspector]
        private bool _affectSpecular;

        [SerializeField, HideInInspector]
        private float _specularPower = 1.0f;

        [SerializeField, HideInInspector]
        private bool _affectLights;

        [SerializeField, HideInInspector]
        private Gradient _sunColorGradient;

        /// <summary>
        /// These evaluated colors are not serialized; they are recomputed every frame from the time
        /// of day.
        /// </summary>
        private Color _sunColor;

        [SerializeField, HideInInspector]
        private Gradient _moonColorGradient;

        private Color _moonColor;

        [SerializeField, HideInInspector]
        private Gradient _ambientSkyColorGradient;

        private Color _ambientSkyColor;

        [SerializeField, HideInInspector]
        private Gradient _ambientGroundColorGradient;

        private Color _ambientGroundColor;

        [SerializeField]
        private List<WeatherEventEffectBase> _effects;

        #endregion

        #region Properties

        public int Percentage
		{
			get { return _percentage; }
		}

        public float BuildTime
		{
			get { return _buildTime; }
		}

        public float Duration
		{
			get { return _duration; }
		}

        public float DissipateTime
		{
			get { return _dissipateTime; }
		}

        /// <summary>
        /// All three phase lengths are in game minutes, so build 30, duration 60 and dissipate 30
        /// give 120 minutes, which TotalEventHours reports as 2.
        /// </summary>
        public float TotalEventMinutes
		{
			get { return _buildTime + _duration + _dissipateTime; }
		}

        public float TotalEventHours
		{
			get { return TotalEventMinutes / 60.0f; }
		}

        public float Temperature
		{
			get { return _temperature; }
		}

        public float TemperatureC
		{
			// Converts Fahrenheit to Celsius; 212 gives 180 * 0.555555, just under 100.
			get { return (_temperature - 32.0f) * 0.555555f; }
		}

        public float Humidity
		{
			get { return _humidity; }
		}

        public bool AffectSpecular
		{
			get { return _affectSpecular; }
		}

        public float SpecularPower
		{
			get { return _specularPower; }
		}

        public bool AffectLights
		{
			get { return _affectLights; }
		}

        public float StartTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }

        public DateTime StartedTime
        {
            get { return _startedTime; }
            set { _startedTime = value; }
        }

        public float NormalizedFadeValue
        {
            // During build and hold this reports the build ramp; once CeaseEvent clears _fading it
            // reports the dissipate ramp, so the value rises to 1 and later falls back to 0
            // without a jump.
            get { return _fading ? _normalizedBuildTime : _normalizedDissipateTime; }
        }

        public bool IsActive
        {
            get { return _isActive; }
        }

        public bool HasStarted
        {
            get { return _hasStarted; }
        }

        #endregion

        #region Variables

        private float _startTime;
        private DateTime _startedTime;
        private bool _isActive;
        private bool _hasStarted;
        /// <summary>
        /// Fraction of the build phase elapsed, clamped to 0..1.
        /// </summary>
        private float _normalizedBuildTime;
        /// <summary>
        /// Starts at 1 and falls to 0 across the dissipate phase.
        /// </summary>
        private float _normalizedDissipateTime;
        /// <summary>
        /// True from InitializeEvent until CeaseEvent, and selects which ramp NormalizedFadeValue
        /// exposes.
        /// </summary>
        private bool _fading;
        /// <summary>
        /// The handles are kept so a running sequence can be killed before another one starts.
        /// </summary>
        private CoroutineHandle _startSequence;
        private CoroutineHandle _stopSequence;

        #endregion

        #region Events

        private void OnDestroy()
        {
            // Drops all subscribers so no handler is called or kept referenced through this
            // destroyed object.
            Started = null;
            Stopped = null;
        }

        #endregion

        #region Public Functions

        public void StartEvent()
        {
            // Both sequences and any pending Started call are cancelled first, so a restart never
            // leaves two coroutines writing the fade values.
            Timing.KillCoroutines(_startSequence);
            Timing.KillCoroutines(_stopSequence);
            CancelInvoke("DelayedStartEvent");

            _startedTime = GameTime.Now;
            _startSequence = Timing.RunCoroutine(StartEvent_Sequence());
            // Invoke takes seconds, so the build length in game minutes is scaled by
            // GameTime.OneGameMinute; Started therefore fires about when the build ramp reaches 1.
            Invoke("DelayedStartEvent", _buildTime * GameTime.OneGameMinute);
        }

        public void StopEvent()
        {
            Timing.KillCoroutines(_startSequence);
            Timing.KillCoroutines(_stopSequence);
            // Cancelling the pending call means that stopping during the build phase never raises
            // Started.
            CancelInvoke("DelayedStartEvent");

            _stopSequence = Timing.RunCoroutine(StopEvent_Sequence());
        }

        private void DelayedStartEvent()
        {
            OnStarted(this);
        }

        #endregion

        #region Coroutines

        private IEnumerator<float> StartEvent_Sequence()
        {
            // Marks the event as started and initializes the effects before the first frame's
            // update uses them.
            InitializeEvent();

            var elapsedMinutes = 0.0f;
            // Elapsed time is measured from _startedTime on each pass instead of being added up,
            // so a resumed event carries on from the right point. With build 30 and duration 60:
            // at 15 minutes the build ramp is 0.5 and IsActive is false, at 45 the ramp is 1 and
            // IsActive is true, and at 90 the loop ends.
            while (elapsedMinutes < _buildTime + _duration)
            {
                elapsedMinutes = GameTime.GetMinutesSince(_startedTime);

                // The reflection probe is refreshed only during build, while the look is still
                // changing.
                if (elapsedMinutes < _buildTime)
                    Singleton<Atmosphere>.Instance.UpdateEnvironmentReflectionProbe();

                _isActive = elapsedMinutes > _buildTime;
                _normalizedBuildTime = Mathf.Clamp01(elapsedMinutes / _buildTime);

                var timeOfDay = Singleton<GameTime>.Instance.NormalizedTime;
                UpdateLights(timeOfDay);
                UpdateAmbient(timeOfDay);
                UpdateSpecular();
                UpdateEffects();

                yield return 0f;
            }

            // Hands over to the dissipate phase, and StopEvent also kills this coroutine's handle.
            StopEvent();
        }

        private IEnumerator<float> StopEvent_Sequence()
        {
            // Raises Stopped and switches NormalizedFadeValue over to the dissipate ramp before
            // the first update.
            CeaseEvent();

            var elapsedMinutes = 0.0f;
            while (elapsedMinutes < TotalEventMinutes)
            {
                elapsedMinutes = GameTime.GetMinutesSince(_startedTime);

                Singleton<Atmosphere>.Instance.UpdateEnvironmentReflectionProbe();

                // Continuing the example with dissipate 30: at 105 minutes, 1 - (105 - 30 - 60) /
                // 30 = 0.5; at 120 the ramp is 0 and the loop exits.
                _normalizedDissipateTime = 1.0f - Mathf.Clamp01((elapsedMinutes - _buildTime - _duration) / _dissipateTime);

                var timeOfDay = Singleton<GameTime>.Instance.NormalizedTime;
                UpdateLights(timeOfDay);
                UpdateAmbient(timeOfDay);
                UpdateSpecular();
                UpdateEffects();

                yield return 0f;
            }

            // Shader globals and effects are restored only after the fade reaches zero; then the
            // storm link is cleared and the object is hidden.
            CeaseSpecular();
            CeaseEffects();

            Singleton<AtmosphereStorm>.Instance?.ClearWeatherEvent();

            gameObject.SetActive(false);
            _hasStarted = false;
        }

        #endregion

        #region Private Functions

        private void InitializeEvent()
        {
            // The ?. skips the registration when Instance is null.
            Singleton<AtmosphereStorm>.Instance?.SetWeatherEvent(this);

            // The object is activated here because the stop sequence deactivates it at the end.
            gameObject.SetActive(true);
            _hasStarted = true;
            _fading = true;
            _normalizedBuildTime = 0.0f;
            _normalizedDissipateTime = 1.0f;

            InitializeEffects();
        }

        private void CeaseEvent()
        {
            // Resets both ramps to their starting values; with _fading now false,
            // NormalizedFadeValue reads the dissipate ramp, which is 1, so nothing drops visually
            // before the stop sequence's first update.
            _normalizedBuildTime = 0.0f;
            _normalizedDissipateTime = 1.0f;
            _isActive = false;
            _fading = false;

            OnStopped();
        }

        #region Save / Load

        /// <summary>
        /// A running event is shut down at once, with Stopped raised and the shader and effects
        /// restored; in every case the storm link is then cleared and the object hidden.
        /// </summary>
        public void ResetEvent()
        {
            if (_hasStarted)
            {
                Timing.KillCoroutines(_startSequence);
                Timing.KillCoroutines(_stopSequence);
                CancelInvoke("DelayedStartEvent");
                CeaseEvent();
                CeaseSpecular();
                CeaseEffects();
            }

            Singleton<AtmosphereStorm>.Instance?.ClearWeatherEvent();
            gameObject.SetActive(false);
            _hasStarted = false;
        }

        /// <summary>
        /// Carries on from the saved _startedTime: within build plus duration the start sequence
        /// restarts and skips ahead by the elapsed time. Past that point the event is initialized
        /// and the dissipate sequence runs, finishing after one pass if the whole event time has
        /// already gone by. Unlike StartEvent, no DelayedStartEvent call is scheduled here.
        /// </summary>
        public void ResumeEvent()
        {
            float minutesSinceStart = GameTime.GetMinutesSince(_startedTime);

            if (minutesSinceStart < _buildTime + _duration)
            {
                _startSequence = Timing.RunCoroutine(StartEvent_Sequence());
                Singleton<Atmosphere>.Instance.UpdateEnvironmentReflectionProbe();
            }
            else if (minutesSinceStart >= _buildTime + _duration)
            {
                InitializeEvent();
                _stopSequence = Timing.RunCoroutine(StopEvent_Sequence());
            }
        }

        #endregion

        #region Effect Functions

        private void InitializeEffects()
        {
            for (int i = 0; i < _effects.Count; i++)
            {
                // Each effect receives this event once per initialization, then UpdateEffect with
                // the fade value every frame, then Cease at the end.
                _effects[i].InitializeEffect(this);
            }
        }

        private void UpdateEffects()
        {
            for (int i = 0; i < _effects.Count; i++)
            {
                _effects[i].UpdateEffect(NormalizedFadeValue);
            }
        }

        private void CeaseEffects()
        {
            for (int i = 0; i < _effects.Count; i++)
            {
                _effects[i].Cease();
            }
        }

        #endregion

        #region Update Functions

        private void UpdateLights(float normalizedTimeOfDay)
        {
            _sunColor = _sunColorGradient.Evaluate(normalizedTimeOfDay);
            _moonColor = _moonColorGradient.Evaluate(normalizedTimeOfDay);
        }

        private void UpdateAmbient(float normalizedTimeOfDay)
        {
            _sunColor = _sunColorGradient.Evaluate(normalizedTimeOfDay);
            _moonColor = _moonColorGradient.Evaluate(normalizedTimeOfDay);
            _ambientSkyColor = _ambientSkyColorGradient.Evaluate(normalizedTimeOfDay);
            _ambientGroundColor = _ambientGroundColorGradient.Evaluate(normalizedTimeOfDay);
        }

        private void UpdateSpecular()
        {
            if (!_affectSpecular) return;
            
            // The rain amount follows the fade value, so it rises to 1 during build and falls to 0
            // during dissipation.
            Shader.SetGlobalFloat("_AfsRainamount", 1.0f * NormalizedFadeValue);
            Shader.SetGlobalFloat("_AfsSpecPower", _specularPower);
        }

        private void CeaseSpecular()
        {
            if (!_affectSpecular) return;
            
            // Puts the globals back to zero rain and a specular power of 1.
            Shader.SetGlobalFloat("_AfsRainamount", 0.0f);
            Shader.SetGlobalFloat("_AfsSpecPower", 1.0f);
        }

        #endregion

        #region Return Functions

        public Color GetSunColor(Color sunColor)
        {
            // Returns the caller's color unchanged unless lights are affected and the event has
            // started; otherwise it blends by the fade value, so a fade of 0.25 moves a quarter of
            // the way toward the weather color.
            if (!_affectLights || !_hasStarted) return sunColor;
            return Color.Lerp(sunColor, _sunColor, NormalizedFadeValue);
        }

        public Color GetMoonColor(Color moonColor)
        {
            if (!_affectLights || !_hasStarted) return moonColor;
            return Color.Lerp(moonColor, _moonColor, NormalizedFadeValue);
        }

        public Color GetAmbientSkyColor(Color skyColor)
        {
            // Ambient colors are blended whenever the event has started, whatever AffectLights
            // says.
            if (!_hasStarted) return skyColor;
            return Color.Lerp(skyColor, _ambientSkyColor, NormalizedFadeValue);
        }

        public Color GetAmbientGroundColor(Color groundColor)
        {
            if (!_hasStarted) return groundColor;
            return Color.Lerp(groundColor, _ambientGroundColor, NormalizedFadeValue);
        }

        #endregion

        #region Serialization

        public JObject Save()
        {
            var obj = new JObject();
            // Only the start state is saved; phase progress is rebuilt on load by comparing
            // StartedTime with the game clock.
            obj.AddField("HasStarted", JSerializer.Serialize(_hasStarted));
            obj.AddField("StartTime", JSerializer.Serialize(_startTime));
            obj.AddField("StartedTime", JSerializer.Serialize(_startedTime));
            return obj;
        }

        public void Load(JObject data)
        {
            var hasStartedObj = data.GetField("HasStarted");
            var startedTimeObj = data.GetField("StartedTime");
            var startTimeObj = data.GetField("StartTime");

            // If any field is missing, the saved data is ignored and the current state is left as
            // it is.
            if (hasStartedObj == null || startedTimeObj == null || startTimeObj == null) return;

            _hasStarted = hasStartedObj.GetValue<bool>();
            _startTime = startTimeObj.GetValue<float>();

            if (_hasStarted)
            {
                // StartedTime is read back only for an event that was running, since resuming
                // measures from it.
                _startedTime = JSerializer.Deserialize<DateTime>(startedTimeObj);
                ResumeEvent();
            }
            else
            {
                // An event that had not started is handed to AtmosphereStorm instead of being
                // resumed.
                Singleton<AtmosphereStorm>.Instance?.NewWeatherEvent(this);
            }
        }

        #endregion

        #endregion
    }
}
