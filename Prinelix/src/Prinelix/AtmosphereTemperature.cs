using UnityEngine;

namespace Prinelix
{
    // Air and sea temperatures in Celsius and the sun's UV index, from the clock and the weather.
    // One day in five is a hot day, peaking HOT_DAY_EXTRA degrees above a normal afternoon.
    public class AtmosphereTemperature : Singleton<AtmosphereTemperature>
    {
        private const float MIN_TEMPERATURE = 24f;
        private const float MAX_TEMPERATURE = 32f;
        private const float HOT_DAY_EXTRA = 6f;
        private const float HEATWAVE_TEMPERATURE = 35f;
        private const float SURFACE_OCEAN_TEMPERATURE = 27f;
        private const float DEEP_OCEAN_TEMPERATURE = 4f;
        private const float MAX_UV_INDEX = 12f;

        // Coolest at 03:00, warmest at 15:00, lerped towards the weather's own temperature as it
        // builds.
        public float ApparentTemperature
        {
            get
            {
                float hour = Singleton<GameTime>.Instance.MilitaryTime;
                float warmth = 0.5f + 0.5f * Mathf.Cos((hour - 15f) / 24f * 2f * Mathf.PI);
                float temperature = Mathf.Lerp(MIN_TEMPERATURE, MAX_TEMPERATURE, warmth);
                if (IsHotDay())
                {
                    temperature += HOT_DAY_EXTRA * warmth;
                }
                WeatherEvent weather = Singleton<AtmosphereStorm>.Instance?.CurrentWeatherEvent;
                if (weather != null)
                {
                    temperature = Mathf.Lerp(temperature, weather.TemperatureC, weather.NormalizedFadeValue);
                }
                return temperature;
            }
        }

        public bool Heatwave => ApparentTemperature >= HEATWAVE_TEMPERATURE;

        // Loses about 0.23 degrees per unit of depth below the surface, down to the deep water's.
        public float GetOceanTemperatureForDepth(float height)
        {
            float depth = Mathf.Max(0f, -height);
            return Mathf.Lerp(SURFACE_OCEAN_TEMPERATURE, DEEP_OCEAN_TEMPERATURE, depth / 100f);
        }

        // Follows the sun's height; cloudy (humid) weather blocks up to 70 % of it.
        public float GetUVIndex()
        {
            float uv = MAX_UV_INDEX * Mathf.Pow(Mathf.Clamp01(Atmosphere.SunElevation), 1.5f);
            WeatherEvent weather = Singleton<AtmosphereStorm>.Instance?.CurrentWeatherEvent;
            if (weather != null)
            {
                uv *= 1f - 0.7f * weather.NormalizedFadeValue * Mathf.Clamp01(weather.Humidity / 100f);
            }
            return uv;
        }

        private static bool IsHotDay()
        {
            int day = Singleton<GameCalendar>.Instance.DaysElapsed;
            return new System.Random(StrandedWorld.WORLD_SEED + day * 7919).Next(5) == 0;
        }
    }
}
