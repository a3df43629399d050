/*
 * Gives a watch controller one set of setters for the face's readouts (mode, temperature,
 * heatwave, UV index, clock, date, days and the four stat bars) and a second adapter for the 3D
 * screen. UWatchViewAdapter turns those calls into label text, bar fills and one active mode
 * panel. UWatchScreenViewAdapter puts the face's texture on the screen material and switches the
 * backlight. Each Null variant, reached through its static Instance, accepts every call and does
 * nothing. SetController lets a face reach the controller that drives it.
 */
using UnityEngine;

namespace Prinelix.UI
{
    // The watch's 2D face, rendered by its own camera into the texture the 3D watch shows.
    public abstract class WatchViewAdapterBase : ViewAdapterBase
    {
        // Raised when the view shows or hides on its own; Show and Hide don't raise them, as their
        // caller already knows.
        public event EmptyEventHandler ShowView;
        public event EmptyEventHandler HideView;

        protected WatchController Controller { get; private set; }

        public abstract Camera Camera { get; }

        public void SetController(WatchController controller)
        {
            Controller = controller;
        }

        public abstract void SetWatchMode(int mode);
        public abstract void CycleWatchModeForward();
        public abstract void CycleWatchModeBackward();
        public abstract void SetTemperatureUnits(Temperature units);
        public abstract void SetTemperature(float celsius);
        public abstract void SetHeatwave(bool heatwave);
        public abstract void SetUVIndex(string uvIndex);
        public abstract void SetClock(string time);
        public abstract void SetDate(string date);
        public abstract void SetDays(string days);
        public abstract void SetHealth(float value);
        public abstract void SetHunger(float value);
        public abstract void SetThirst(float value);
        public abstract void SetSleep(float value);
    }

    // One panel per watch mode (only the current one active), labels for the readouts and filled bars
    // for the four stats.
    public class UWatchViewAdapter : WatchViewAdapterBase
    {
        [SerializeField] private Camera _camera;
        [SerializeField] private GameObject[] _modes;
        [SerializeField] private TMPLabelViewAdapter _temperature;
        [SerializeField] private GameObjectViewAdapter _heatwave;
        [SerializeField] private TMPLabelViewAdapter _uvIndex;
        [SerializeField] private TMPLabelViewAdapter _clock;
        [SerializeField] private TMPLabelViewAdapter _date;
        [SerializeField] private TMPLabelViewAdapter _days;
        [SerializeField] private UImageViewAdapter _health;
        [SerializeField] private UImageViewAdapter _hunger;
        [SerializeField] private UImageViewAdapter _thirst;
        [SerializeField] private UImageViewAdapter _sleep;

        /// <summary>
        /// After SetWatchMode this always lies in 0.._modes.Length-1, or is 0 when there are no
        /// modes; it is 0 before any call.
        /// </summary>
        private int _mode;
        /// <summary>
        /// Holds the enum's default value until SetTemperatureUnits is called.
        /// </summary>
        private Temperature _units;

        public override Camera Camera => _camera;

        public override void SetWatchMode(int mode)
        {
            // C# % keeps the sign, so the length is added and % taken again: with 3 modes, -1
            // gives 2 and 4 gives 1; an empty array gives 0 and the loop does nothing.
            _mode = _modes.Length == 0 ? 0 : (mode % _modes.Length + _modes.Length) % _modes.Length;
            for (int i = 0; i < _modes.Length; i++)
                _modes[i].SetActive(i == _mode);
        }

        /// <summary>
        /// Cycling wraps both ways: forward from the last mode goes to 0, backward from 0 goes to
        /// the last.
        /// </summary>
        public override void CycleWatchModeForward() => SetWatchMode(_mode + 1);
        public override void CycleWatchModeBackward() => SetWatchMode(_mode - 1);
        /// <summary>
        /// Only stores the units; the shown text changes at the next SetTemperature call.
        /// </summary>
        public override void SetTemperatureUnits(Temperature units) => _units = units;

        public override void SetTemperature(float celsius)
        {
            // Input is always Celsius: 25 shows "25°C", or 25*9/5+32 = 77 as "77°F" for any units
            // other than CELSIUS; RoundToInt sends halves to the even number, so 20.5 shows 20.
            _temperature.Text = _units == Temperature.CELSIUS ? Mathf.RoundToInt(celsius) + "°C" : Mathf.RoundToInt(celsius * 9f / 5f + 32f) + "°F";
        }

        public override void SetHeatwave(bool heatwave) => _heatwave.Active = heatwave;
        public override void SetUVIndex(string uvIndex) => _uvIndex.Text = uvIndex;
        public override void SetClock(string time) => _clock.Text = time;
        public override void SetDate(string date) => _date.Text = date;
        public override void SetDays(string days) => _days.Text = days;
        /// <summary>
        /// The four stat bars take their value as the image's fill amount.
        /// </summary>
        public override void SetHealth(float value) => _health.Fill = value;
        public override void SetHunger(float value) => _hunger.Fill = value;
        public override void SetThirst(float value) => _thirst.Fill = value;
        public override void SetSleep(float value) => _sleep.Fill = value;
    }

    public class NullWatchViewAdapter : WatchViewAdapterBase
    {
        public static NullWatchViewAdapter Instance { get; } = new NullWatchViewAdapter();

        /// <summary>
        /// No camera, so no face texture is rendered.
        /// </summary>
        public override Camera Camera => null;
        public override void SetWatchMode(int mode) { }
        public override void CycleWatchModeForward() { }
        public override void CycleWatchModeBackward() { }
        public override void SetTemperatureUnits(Temperature units) { }
        public override void SetTemperature(float celsius) { }
        public override void SetHeatwave(bool heatwave) { }
        public override void SetUVIndex(string uvIndex) { }
        public override void SetClock(string time) { }
        public override void SetDate(string date) { }
        public override void SetDays(string days) { }
        public override void SetHealth(float value) { }
        public override void SetHunger(float value) { }
        public override void SetThirst(float value) { }
        public override void SetSleep(float value) { }
    }

    // The 3D watch: its screen shows the 2D face's texture, lit at night.
    public abstract class WatchScreenViewAdapterBase : ViewAdapterBase
    {
        public abstract void SetWatchTexture(Texture texture);
        public abstract void SetBacklight(bool on);
    }

    public class UWatchScreenViewAdapter : WatchScreenViewAdapterBase
    {
        [SerializeField] private Renderer _screen;
        [SerializeField] private Light _backlight;

        /// <summary>
        /// Reading material gives this renderer its own copy of it; the face texture goes into the
        /// shader's main texture slot.
        /// </summary>
        public override void SetWatchTexture(Texture texture) => _screen.material.SetTexture("_MainTex", texture);
        /// <summary>
        /// Switches only the Light component, leaving its object active.
        /// </summary>
        public override void SetBacklight(bool on) => _backlight.enabled = on;
    }

    public class NullWatchScreenViewAdapterBase : WatchScreenViewAdapterBase
    {
        public static NullWatchScreenViewAdapterBase Instance { get; } = new NullWatchScreenViewAdapterBase();

        public override void SetWatchTexture(Texture texture) { }
        public override void SetBacklight(bool on) { }
    }
}
