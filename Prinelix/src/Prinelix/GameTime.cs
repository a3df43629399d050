using System;
using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix
{
    // The game's clock. TIME_SCALE game seconds pass per (scaled) real second while not paused;
    // HourTick fires each time the clock passes a whole hour, HourChanged when it is set forward.
    public class GameTime : Singleton<GameTime>, IPersistentSaveable
    {
        public static float TIME_SCALE = 36f;

        public static readonly DateTime START = new DateTime(2000, 6, 1, 9, 0, 0);

        public static DateTime Now { get; private set; } = START;

        // Real seconds a game minute or hour lasts at the current scale.
        public static float OneGameMinute => 60f / TIME_SCALE;
        public static float OneGameHour => 3600f / TIME_SCALE;

        // Game hours that pass this frame.
        public static float DeltaTimeHour => Instance != null && Instance.Paused ? 0f : Time.deltaTime * TIME_SCALE / 3600f;

        public static float GetMinutesSince(DateTime time) => (float)(Now - time).TotalMinutes;
        public static float GetHoursSince(DateTime time) => (float)(Now - time).TotalHours;
        public static float GetDaysSince(DateTime time) => (float)(Now - time).TotalDays;

        public static string GetFormattedTime() => Now.ToString("HH:mm");

        public event EmptyEventHandler HourTick;
        public event Action<float> HourChanged;

        public bool Paused { get; set; }

        public float NormalizedTime => MilitaryTime / 24f;

        // Setting it moves the clock forward to that hour (the next day if it is earlier), with
        // the time events; 31 is 07:00 the next day. The hour read back (a float) is the present,
        // not a day ahead.
        public float MilitaryTime
        {
            get => (float)Now.TimeOfDay.TotalHours;
            set
            {
                DateTime time = Now.Date.AddHours(value);
                while (time < Now.AddSeconds(-1))
                {
                    time = time.AddDays(1);
                }
                // The hour read back as a float is a few milliseconds off the clock; the step is
                // kept to whole seconds, so whole hours stay whole.
                time = Now.AddSeconds(Math.Round((time - Now).TotalSeconds));
                float hours = (float)(time - Now).TotalHours;
                Advance(time);
                HourChanged?.Invoke(hours);
            }
        }

        // Sets the hour of the current day without any event.
        public float MilitaryTime_NoEvents
        {
            get => MilitaryTime;
            set => Now = Now.Date.AddHours(Mathf.Repeat(value, 24f));
        }

        // Each game scene makes its own clock: a new game starts on the first day, a load sets it.
        private void Awake()
        {
            Now = START;
        }

        private void Update()
        {
            if (!Paused)
            {
                Advance(Now.AddHours(Time.deltaTime * TIME_SCALE / 3600f));
            }
        }

        private void Advance(DateTime time)
        {
            DateTime before = Now;
            Now = time;
            if (Now.Date != before.Date || Now.Hour != before.Hour)
            {
                HourTick?.Invoke();
            }
        }

        public JObject Save()
        {
            var data = new JObject();
            data.AddField("Now", JSerializer.Serialize(Now));
            return data;
        }

        public void Load(JObject data)
        {
            JObject now = data.GetField("Now");
            if (now != null && !now.IsNull())
            {
                Now = JSerializer.Deserialize<DateTime>(now);
            }
        }
    }
}
