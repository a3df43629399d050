/*
 * Keeps GameTime.TIME_SCALE in step with the weather settings, using the day multiplier while the
 * atmosphere reports daytime and the night multiplier otherwise. Update copies both multipliers
 * from settings into the properties, whose setters reapply the scale only on a real change. Update
 * also reapplies the scale when the day flag flips. Start waits for loading to end, then two more
 * seconds, before recording the first day state.
 */
using System.Collections;
using Prinelix;
using StrandedMod.Settings;
using UnityEngine;

namespace StrandedMod;

public class WeatherHelper : MonoBehaviour
{
    private int dayTimeMultiplier;
    private int nightTimeMultiplier;
    private bool dayNightCycle;
    private bool previousCycle;

    public int DayTimeMultiplier
    {
        get => dayTimeMultiplier;
        set
        {
            if (dayTimeMultiplier == value)
                return;
            dayTimeMultiplier = value;
            UpdateTimeScale(Singleton<GameTime>.Instance.MilitaryTime);
        }
    }

    public int NightTimeMultiplier
    {
        get => nightTimeMultiplier;
        set
        {
            if (nightTimeMultiplier == value)
                return;
            nightTimeMultiplier = value;
            UpdateTimeScale(Singleton<GameTime>.Instance.MilitaryTime);
        }
    }

    private IEnumerator Start()
    {
        while (LevelLoader.IsLoading)
            yield return null;

        yield return new WaitForSeconds(2);

        dayNightCycle = Singleton<Atmosphere>.Instance.DayTime;
        previousCycle = dayNightCycle;
    }

    /// <summary>
    /// Reads the multipliers from settings, not from the backing fields. It writes the passed time
    /// back to the clock without events and stores 0 for day or 1 for night in DayNightCycle.
    /// </summary>
    private static void UpdateTimeScale(float value)
    {
        GameTime.TIME_SCALE = Singleton<Atmosphere>.Instance.DayTime
            ? ModSettingsManager.ModSettings.WeatherSettings.DayTimeMultiplier
            : ModSettingsManager.ModSettings.WeatherSettings.NightTimeMultiplier;

        Singleton<GameTime>.Instance.MilitaryTime_NoEvents = value;

        ModSettingsManager.ModSettings.WeatherSettings.DayNightCycle =
            Singleton<Atmosphere>.Instance.DayTime ? 0 : 1;
    }

    private void Update()
    {
        if (Singleton<Atmosphere>.Instance == null)
            return;

        if (DayTimeMultiplier != ModSettingsManager.ModSettings.WeatherSettings.DayTimeMultiplier)
            DayTimeMultiplier = ModSettingsManager.ModSettings.WeatherSettings.DayTimeMultiplier;

        if (NightTimeMultiplier != ModSettingsManager.ModSettings.WeatherSettings.NightTimeMultiplier)
            NightTimeMultiplier = ModSettingsManager.ModSettings.WeatherSettings.NightTimeMultiplier;

        // Sunrise and sunset switch between the two multipliers.
        dayNightCycle = Singleton<Atmosphere>.Instance.DayTime;
        // Both flags stay false until Start's delayed read, so a daytime frame before then counts
        // as a change and applies the scale.
        if (previousCycle == dayNightCycle) return;
        UpdateTimeScale(Singleton<GameTime>.Instance.MilitaryTime);
        previousCycle = dayNightCycle;
    }
}
