/*
 * Keeps the date the game began and derives the day count and a date label from GameTime.Now; only
 * the start date goes into the save.
 */
using System;
using System.Globalization;
using Prinelix.Serialization.Json;

namespace Prinelix
{
    // The date on the game clock and the days survived since the game began.
    public class GameCalendar : Singleton<GameCalendar>, IPersistentSaveable
    {
        private DateTime _startDate = GameTime.START.Date;

        /// <summary>
        /// Counts midnights crossed rather than full 24-hour spans; a clock loaded earlier than the
        /// start gives 0, not a negative count.
        /// </summary>
        public int DaysElapsed => Math.Max(0, (GameTime.Now.Date - _startDate).Days);

        /// <summary>
        /// The invariant culture keeps the month abbreviation independent of the system locale.
        /// </summary>
        public string GetDate() => GameTime.Now.ToString("dd MMM", CultureInfo.InvariantCulture).ToUpperInvariant();

        public JObject Save()
        {
            var data = new JObject();
            data.AddField("StartDate", JSerializer.Serialize(_startDate));
            return data;
        }

        public void Load(JObject data)
        {
            JObject startDate = data.GetField("StartDate");
            // A missing or null field keeps the default start date.
            if (startDate != null && !startDate.IsNull())
            {
                _startDate = JSerializer.Deserialize<DateTime>(startDate);
            }
        }
    }
}
