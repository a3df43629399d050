/*
 * Each frame compares the clock with the day window and raises SunsetEvent on either crossing, so
 * listeners must read DayTime to tell sunrise from sunset. It then recomputes the light colours
 * from SunElevation and lets the current weather event replace each one. The results go out as
 * shader globals and light intensities. The day state is first taken in Awake, so a scene that
 * starts at night raises nothing on its first frame.
 */
using UnityEngine;

namespace Prinelix
{
    // Day and night from the game clock: raises SunsetEvent when one turns into the other, and
    // lights the world (sun, moon, ambient shader globals) with the running weather's tint.
    public class Atmosphere : Singleton<Atmosphere>
    {
        public const float SUNRISE = 6f;
        public const float SUNSET = 18f;

        public event EmptyEventHandler SunsetEvent;

        [SerializeField] private Light _sun;
        [SerializeField] private Light _moon;

        private bool _dayTime;
        private Color _ambientSkyColor;

        public bool DayTime => _dayTime;

        // 1 at noon, 0 at sunrise and sunset and below 0 at night.
        public static float SunElevation
        {
            get
            {
                float hour = Singleton<GameTime>.Instance.MilitaryTime;
                // Period of 24 hours: 6:00 gives sin 0 = 0, 12:00 gives 1, 18:00 gives 0, 0:00
                // gives sin(-π/2) = -1, and 3:00 gives about -0.71.
                return Mathf.Sin((hour - SUNRISE) / (SUNSET - SUNRISE) * Mathf.PI);
            }
        }

        private void Awake()
        {
            _dayTime = IsDay();
        }

        private void Update()
        {
            bool day = IsDay();
            if (day != _dayTime)
            {
                _dayTime = day;
                SunsetEvent?.Invoke();
            }
            UpdateLighting();
        }

        private static bool IsDay()
        {
            float hour = Singleton<GameTime>.Instance.MilitaryTime;
            // The window is half-open, so 6:00 counts as day and 18:00 as night.
            return hour >= SUNRISE && hour < SUNSET;
        }

        private void UpdateLighting()
        {
            float elevation = SunElevation;
            // Daylight saturates at elevation 0.5: 9:00 gives about 0.71 and so 1, while 7:00
            // gives about 0.26 and so 0.52; any night hour gives 0.
            float light = Mathf.Clamp01(elevation * 2f);
            Color sun = Color.Lerp(new Color(1f, 0.5f, 0.25f), new Color(1f, 0.96f, 0.88f), light);
            Color moon = new Color(0.55f, 0.65f, 0.85f);
            Color sky = Color.Lerp(new Color(0.05f, 0.07f, 0.15f), new Color(0.55f, 0.7f, 0.9f), light);
            Color ground = Color.Lerp(new Color(0.03f, 0.03f, 0.05f), new Color(0.4f, 0.38f, 0.32f), light);

            // The storm singleton may be absent; each weather getter takes the clear-sky colour
            // and returns its tinted one.
            WeatherEvent weather = Singleton<AtmosphereStorm>.Instance?.CurrentWeatherEvent;
            if (weather != null)
            {
                sun = weather.GetSunColor(sun);
                moon = weather.GetMoonColor(moon);
                sky = weather.GetAmbientSkyColor(sky);
                ground = weather.GetAmbientGroundColor(ground);
            }

            Shader.SetGlobalColor("_SunColor", sun);
            Shader.SetGlobalColor("_MoonColor", moon);
            Shader.SetGlobalColor("_AmbientSkyColor", sky);
            Shader.SetGlobalColor("_AmbientGroundColor", ground);
            // Kept so UpdateEnvironmentReflectionProbe can reuse the final sky colour.
            _ambientSkyColor = sky;
            if (_sun != null)
            {
                _sun.intensity = light;
            }
            if (_moon != null)
            {
                // Zero by day, rising to 0.3 at elevation -0.5 or lower; at 3:00 the elevation is
                // about -0.71, which gives 0.3.
                _moon.intensity = Mathf.Clamp01(-elevation * 2f) * 0.3f;
            }
        }

        // The environment reflections follow the sky; weather calls this while it changes it.
        public void UpdateEnvironmentReflectionProbe()
        {
            // Recomputed first so the reflection colour matches the weather as it is now, not as
            // it was last frame.
            UpdateLighting();
            Shader.SetGlobalColor("_EnvironmentReflectionColor", _ambientSkyColor);
        }
    }
}
