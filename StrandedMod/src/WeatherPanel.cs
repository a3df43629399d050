/*
 * Drives the weather panel: a time-of-day slider and label, day and night speed groups, and four
 * weather toggles. Awake finds the controls, hooks the slider to set game time without events,
 * tags it with WeatherSlider so dragging can be seen, and gives each speed panel a
 * WeatherTimeScale. OnEnable selects the toggle that matches the running weather event. Start
 * wires the toggles to clear and start events, and Update keeps the label and slider following the
 * clock while the weather feature is on.
 */
using Prinelix;
using StrandedMod.Settings;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace StrandedMod;

public class WeatherPanel : MonoBehaviour
{
    private Text timeOfDayText;
    private Slider timeOfDaySlider;
    private Toggle[] toggles;

    private static void TimeOfDay(float value)
    {
        // Unity's object truth test skips the write while no GameTime instance exists.
        if (Singleton<GameTime>.Instance)
            Singleton<GameTime>.Instance.MilitaryTime_NoEvents = value;
    }

    private void Awake()
    {
        var timeSettingsPanel = transform.SearchTransform<RectTransform>("TimeSettingsPanel");
        timeOfDayText = timeSettingsPanel.SearchTransform<Text>("TimeOfDayText");
        timeOfDaySlider = timeSettingsPanel.SearchTransform<Slider>("TimeOfDaySlider");
        // The WeatherSlider component lets Update stop pulling the slider to the clock while the
        // player holds it.
        timeOfDaySlider.gameObject.AddComponent<WeatherSlider>();

        if (!string.IsNullOrEmpty(GameTime.GetFormattedTime()))
            timeOfDayText.text = GameTime.GetFormattedTime();

        timeOfDaySlider.onValueChanged.AddListener(TimeOfDay);

        var dayTimePanel = transform.SearchTransform<RectTransform>("DayTimePanel");
        var nightTimePanel = transform.SearchTransform<RectTransform>("NightTimePanel");

        // GetOrAddComponent keeps one WeatherTimeScale per panel, and DayTime is set here before
        // that component's Start reads it.
        dayTimePanel.GetOrAddComponent<WeatherTimeScale>().DayTime = true;
        nightTimePanel.GetOrAddComponent<WeatherTimeScale>().DayTime = false;

        // Found here, as OnEnable runs before Start. Toggle order follows the hierarchy.
        var weatherSettingsPanel = transform.SearchTransform("WeatherSettingsPanel").gameObject;
        toggles = weatherSettingsPanel.GetComponentsInChildren<Toggle>();
    }

    private void OnEnable()
    {
        // With no current weather event the toggles are left as they are; known event object names
        // select toggles 1 to 3, and any other name selects toggle 0.
        if (!Singleton<AtmosphereStorm>.Instance.CurrentWeatherEvent)
            return;

        // On the first enable, Start has not yet added listeners, so this only shows the state. On
        // later enables, turning a toggle on runs its listener, which clears the weather and
        // restarts that event.
        switch (Singleton<AtmosphereStorm>.Instance.CurrentWeatherEvent.gameObject.name)
        {
            case "Light Rain":
                toggles[1].isOn = true;
                break;
            case "Rain":
                toggles[2].isOn = true;
                break;
            case "Dust Storm":
                toggles[3].isOn = true;
                break;
            default:
                toggles[0].isOn = true;
                break;
        }
    }

    private void Start()
    {
        // Toggle 2 starts WeatherEvents[2] and toggle 3 starts WeatherEvents[1], so event indices do
        // not follow toggle order.
        toggles[0].onValueChanged.AddListener(delegate(bool value)
        {
            if (value)
                Singleton<AtmosphereStorm>.Instance.ClearWeatherEvent();
        });

        toggles[1].onValueChanged.AddListener(delegate(bool value)
        {
            if (!value)
                return;
            Singleton<AtmosphereStorm>.Instance.ClearWeatherEvent();
            // StartTime is set to the current clock before StartEvent is called.
            Singleton<AtmosphereStorm>.Instance.WeatherEvents[0].StartTime = Singleton<GameTime>.Instance.MilitaryTime;
            Singleton<AtmosphereStorm>.Instance.WeatherEvents[0].StartEvent();
        });

        toggles[2].onValueChanged.AddListener(delegate(bool value)
        {
            if (!value)
                return;
            Singleton<AtmosphereStorm>.Instance.ClearWeatherEvent();
            Singleton<AtmosphereStorm>.Instance.WeatherEvents[2].StartTime = Singleton<GameTime>.Instance.MilitaryTime;
            Singleton<AtmosphereStorm>.Instance.WeatherEvents[2].StartEvent();
        });

        toggles[3].onValueChanged.AddListener(delegate(bool value)
        {
            if (!value)
                return;
            Singleton<AtmosphereStorm>.Instance.ClearWeatherEvent();
            Singleton<AtmosphereStorm>.Instance.WeatherEvents[1].StartTime = Singleton<GameTime>.Instance.MilitaryTime;
            Singleton<AtmosphereStorm>.Instance.WeatherEvents[1].StartEvent();
        });
    }

    private void Update()
    {
        // The label and slider stop updating while the weather feature is off in GeneralSettings.
        if (!ModSettingsManager.ModSettings.GeneralSettings.WeatherSettings)
            return;

        // Update time
        if (!string.IsNullOrEmpty(GameTime.GetFormattedTime()))
            timeOfDayText.text = GameTime.GetFormattedTime();

        // While WeatherSlider.Drag is set the slider is left alone, so the clock doesn't fight the
        // player's drag; otherwise setting the value fires TimeOfDay, which writes the same time
        // back.
        if (!WeatherSlider.Drag) timeOfDaySlider.value = Singleton<GameTime>.Instance.MilitaryTime;
    }
}
