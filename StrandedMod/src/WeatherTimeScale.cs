/*
 * Binds a group of six toggles to either the day or the night time multiplier in the weather
 * settings, chosen by DayTime. Initialize turns on the toggle whose position matches the stored
 * value, in the order 1, 2, 4, 36, 72, 144. Each toggle's listener writes its value back when that
 * toggle turns on. WeatherHelper's Update then sees the changed setting and applies it to the game
 * clock.
 */
using Prinelix;
using StrandedMod.Settings;
using UnityEngine;
using UnityEngine.UI;

namespace StrandedMod;

public class WeatherTimeScale : MonoBehaviour
{
    /// <summary>
    /// Public field set by the component that adds this one; it decides whether the day or the
    /// night multiplier is read and written.
    /// </summary>
    public bool DayTime;
    private Toggle[] toggles;

    private void Awake()
    {
        // Toggles come in hierarchy order, and indices 0 to 5 must match the values 1, 2, 4, 36,
        // 72, 144 used below; with fewer than six toggles, Start throws IndexOutOfRangeException.
        toggles = GetComponentsInChildren<Toggle>();
    }

    private void Initialize()
    {
        if (DayTime)
        {
            // A stored value outside those six turns no toggle on; for example, a multiplier of 3
            // leaves every toggle as it was.
            if (ModSettingsManager.ModSettings.WeatherSettings.DayTimeMultiplier == 1)
                toggles[0].isOn = true;
            else if (ModSettingsManager.ModSettings.WeatherSettings.DayTimeMultiplier == 2)
                toggles[1].isOn = true;
            else if (ModSettingsManager.ModSettings.WeatherSettings.DayTimeMultiplier == 4)
                toggles[2].isOn = true;
            else if (ModSettingsManager.ModSettings.WeatherSettings.DayTimeMultiplier == 36)
                toggles[3].isOn = true;
            else if (ModSettingsManager.ModSettings.WeatherSettings.DayTimeMultiplier == 72)
                toggles[4].isOn = true;
            else if (ModSettingsManager.ModSettings.WeatherSettings.DayTimeMultiplier == 144)
                toggles[5].isOn = true;
        }
        else
        {
            if (ModSettingsManager.ModSettings.WeatherSettings.NightTimeMultiplier == 1)
                toggles[0].isOn = true;
            else if (ModSettingsManager.ModSettings.WeatherSettings.NightTimeMultiplier == 2)
                toggles[1].isOn = true;
            else if (ModSettingsManager.ModSettings.WeatherSettings.NightTimeMultiplier == 4)
                toggles[2].isOn = true;
            else if (ModSettingsManager.ModSettings.WeatherSettings.NightTimeMultiplier == 36)
                toggles[3].isOn = true;
            else if (ModSettingsManager.ModSettings.WeatherSettings.NightTimeMultiplier == 72)
                toggles[4].isOn = true;
            else if (ModSettingsManager.ModSettings.WeatherSettings.NightTimeMultiplier == 144)
                toggles[5].isOn = true;
        }
    }

    /// <summary>
    /// Initialize runs here, after the adder has set DayTime. Listeners are added after Initialize
    /// has set the toggles, so the initial selection writes nothing back to settings.
    /// </summary>
    private void Start()
    {
        Initialize();
        toggles[0].onValueChanged.AddListener(delegate(bool value)
        {
            // Only the turn-on event writes, so switching a toggle off never changes the setting.
            if (!value) return;
            if (DayTime)
                ModSettingsManager.ModSettings.WeatherSettings.DayTimeMultiplier = 1;
            else
                ModSettingsManager.ModSettings.WeatherSettings.NightTimeMultiplier = 1;
        });
        toggles[1].onValueChanged.AddListener(delegate(bool value)
        {
            if (!value) return;
            if (DayTime)
                ModSettingsManager.ModSettings.WeatherSettings.DayTimeMultiplier = 2;
            else
                ModSettingsManager.ModSettings.WeatherSettings.NightTimeMultiplier = 2;
        });
        toggles[2].onValueChanged.AddListener(delegate(bool value)
        {
            if (!value) return;
            if (DayTime)
                ModSettingsManager.ModSettings.WeatherSettings.DayTimeMultiplier = 4;
            else
                ModSettingsManager.ModSettings.WeatherSettings.NightTimeMultiplier = 4;
        });
        toggles[3].onValueChanged.AddListener(delegate(bool value)
        {
            if (!value) return;
            if (DayTime)
                ModSettingsManager.ModSettings.WeatherSettings.DayTimeMultiplier = 36;
            else
                ModSettingsManager.ModSettings.WeatherSettings.NightTimeMultiplier = 36;
        });
        toggles[4].onValueChanged.AddListener(delegate(bool value)
        {
            if (!value) return;
            if (DayTime)
                ModSettingsManager.ModSettings.WeatherSettings.DayTimeMultiplier = 72;
            else
                ModSettingsManager.ModSettings.WeatherSettings.NightTimeMultiplier = 72;
        });
        // For example, picking this toggle in the night group stores 144 as NightTimeMultiplier.
        toggles[5].onValueChanged.AddListener(delegate(bool value)
        {
            if (!value) return;
            if (DayTime)
                ModSettingsManager.ModSettings.WeatherSettings.DayTimeMultiplier = 144;
            else
                ModSettingsManager.ModSettings.WeatherSettings.NightTimeMultiplier = 144;
        });
    }
}
