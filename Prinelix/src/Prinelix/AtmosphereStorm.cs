using System.Collections.Generic;
using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix
{
    // Runs the weather, one WeatherEvent at a time: the next one is picked with the events'
    // Percentage as weights and starts when the clock reaches its StartTime. Rain counts the
    // rainfalls so far (events at full humidity); plots compare it with a zone's saved count.
    // Without events of its own it takes the shipped ones (Resources/AtmosphereStorm), in the
    // order Light Rain, Dust Storm, Rain.
    public class AtmosphereStorm : Singleton<AtmosphereStorm>, IPersistentSaveable
    {
        private const string DEFAULT_WEATHER = "AtmosphereStorm";
        private const float MIN_HOURS_BETWEEN = 4f;
        private const float MAX_HOURS_BETWEEN = 20f;

        [SerializeField] private List<WeatherEvent> _weatherEvents = new List<WeatherEvent>();

        private WeatherEvent _currentWeatherEvent;
        private WeatherEvent _nextWeatherEvent;
        private readonly HashSet<WeatherEvent> _started = new HashSet<WeatherEvent>();
        private float _lastHour;
        private bool _resetting;

        public event WeatherEventHandler WeatherStarted;
        public event EmptyEventHandler WeatherStopped;

        public IList<WeatherEvent> WeatherEvents => _weatherEvents;

        public WeatherEvent CurrentWeatherEvent => _currentWeatherEvent;

        public int Rain { get; private set; }

        private void Awake()
        {
            if (_weatherEvents.Count == 0)
            {
                GameObject template = Resources.Load<GameObject>(DEFAULT_WEATHER);
                if (template != null)
                {
                    GameObject weather = Instantiate(template, transform);
                    _weatherEvents.AddRange(weather.GetComponentsInChildren<WeatherEvent>(true));
                }
            }
            foreach (WeatherEvent weather in _weatherEvents)
            {
                weather.Started += Weather_Started;
                weather.Stopped += () => Weather_Stopped(weather);
            }
        }

        // From the clock the scene starts with (a new game sets its hour after the world is made),
        // unless a load came first.
        private void Start()
        {
            _lastHour = Singleton<GameTime>.Instance.MilitaryTime;
            if (_currentWeatherEvent == null && _nextWeatherEvent == null)
            {
                ScheduleNext();
            }
        }

        protected override void OnDestroy()
        {
            WeatherStarted = null;
            WeatherStopped = null;
            base.OnDestroy();
        }

        private void Update()
        {
            float hour = Singleton<GameTime>.Instance.MilitaryTime;
            if (_currentWeatherEvent == null && _nextWeatherEvent != null && Passed(_lastHour, hour, _nextWeatherEvent.StartTime))
            {
                WeatherEvent next = _nextWeatherEvent;
                _nextWeatherEvent = null;
                next.StartEvent();
            }
            _lastHour = hour;
        }

        // Whether the clock went past the hour between two readings, across midnight too.
        private static bool Passed(float from, float to, float hour)
        {
            return from <= to ? hour > from && hour <= to : hour > from || hour <= to;
        }

        // Called by an event as it begins; any other running event is stopped, so only the
        // current one ever ends itself.
        public void SetWeatherEvent(WeatherEvent weather)
        {
            ResetEvents(_weatherEvents.FindAll(other => other != weather && other.HasStarted).ToArray());
            _currentWeatherEvent = weather;
            _nextWeatherEvent = null;
        }

        // Takes an event that is not running as the next one, at its StartTime.
        public void NewWeatherEvent(WeatherEvent weather)
        {
            if (_currentWeatherEvent == null)
            {
                _nextWeatherEvent = weather;
            }
        }

        // Ends the current event at once and schedules the next; the event calls it itself from
        // its last step.
        public void ClearWeatherEvent()
        {
            WeatherEvent weather = _currentWeatherEvent;
            _currentWeatherEvent = null;
            if (_resetting)
            {
                return;
            }
            if (weather != null && weather.HasStarted)
            {
                ResetEvents(weather);
            }
            ScheduleNext();
        }

        private void ResetEvents(params WeatherEvent[] events)
        {
            _resetting = true;
            foreach (WeatherEvent weather in events)
            {
                weather.ResetEvent();
            }
            _resetting = false;
        }

        private void ScheduleNext()
        {
            _nextWeatherEvent = null;
            int total = 0;
            foreach (WeatherEvent weather in _weatherEvents)
            {
                total += Mathf.Max(0, weather.Percentage);
            }
            if (total == 0)
            {
                return;
            }
            int pick = Random.Range(0, total);
            foreach (WeatherEvent weather in _weatherEvents)
            {
                pick -= Mathf.Max(0, weather.Percentage);
                if (pick < 0)
                {
                    _nextWeatherEvent = weather;
                    break;
                }
            }
            float hours = Random.Range(MIN_HOURS_BETWEEN, MAX_HOURS_BETWEEN);
            _nextWeatherEvent.StartTime = Mathf.Repeat(Singleton<GameTime>.Instance.MilitaryTime + hours, 24f);
        }

        // WeatherStarted once an event has built up (a start that comes after the event was
        // stopped, as the clock jumped, is ignored); WeatherStopped once for each started one.
        private void Weather_Started(WeatherEvent weather)
        {
            if (weather != _currentWeatherEvent)
            {
                return;
            }
            _started.Add(weather);
            if (Mathf.Approximately(weather.Humidity, 100))
            {
                Rain++;
            }
            WeatherStarted?.Invoke(weather);
        }

        private void Weather_Stopped(WeatherEvent weather)
        {
            if (_started.Remove(weather))
            {
                WeatherStopped?.Invoke();
            }
        }

        public JObject Save()
        {
            var data = new JObject();
            data.AddField("Rain", Rain);
            data.AddField("Next", _nextWeatherEvent != null ? _nextWeatherEvent.name : null);
            var events = new JObject();
            foreach (WeatherEvent weather in _weatherEvents)
            {
                events.AddField(weather.name, weather.Save());
            }
            data.AddField("Events", events);
            return data;
        }

        // Every event is reset before any is loaded, so a resumed one stays current.
        public void Load(JObject data)
        {
            JObject rain = data.GetField("Rain");
            Rain = rain ? rain.GetValue<int>() : 0;
            ResetEvents(_weatherEvents.ToArray());
            _currentWeatherEvent = null;
            _nextWeatherEvent = null;
            JObject events = data.GetField("Events");
            foreach (WeatherEvent weather in _weatherEvents)
            {
                JObject eventData = events ? events.GetField(weather.name) : null;
                if (eventData)
                {
                    weather.Load(eventData);
                }
            }
            string next = data.GetField("Next")?.GetValue<string>();
            if (_currentWeatherEvent != null)
            {
                // A resumed event doesn't start again, but will stop.
                _started.Add(_currentWeatherEvent);
            }
            else
            {
                _nextWeatherEvent = _weatherEvents.Find(weather => weather.name == next);
                if (_nextWeatherEvent == null)
                {
                    ScheduleNext();
                }
            }
            _lastHour = Singleton<GameTime>.Instance.MilitaryTime;
        }
    }
}
