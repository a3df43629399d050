namespace Prinelix
{
    /// <summary>
    /// An effect on the player, known by name (arm effects and the watch match on it).
    /// </summary>
    public class PlayerEffect : IPlayerEffect
    {
        public PlayerEffect(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>
    /// The local player's sun exposure. It builds up over daylight hours spent out of the water
    /// without sunblock, and a full exposure gives sunstroke. A jump of the clock while Shelter is
    /// set (a night in a shelter bed) doesn't count; the flag holds for one jump.
    /// </summary>
    public class Sunburn : PlayerEffect
    {
        private const float HOURS_TO_SUNSTROKE = 6f;

        // The part of the time to sunstroke spent in the sun, 0 to 1.
        private float _sunExposureTime;

        public Sunburn() : base("Sunburn")
        {
            Instance = this;
        }

        public static Sunburn Instance { get; private set; }

        public bool Shelter { get; set; }

        internal float Exposure
        {
            get => _sunExposureTime;
            set => _sunExposureTime = UnityEngine.Mathf.Clamp01(value);
        }

        public void ResetExposure()
        {
            _sunExposureTime = 0f;
        }

        // Out of the sun the exposure wears off at half the rate. True once it is full.
        internal bool Expose(float hours, bool inSun)
        {
            Exposure += (inSun ? hours : -hours * 0.5f) / HOURS_TO_SUNSTROKE;
            return _sunExposureTime >= 1f;
        }
    }
}
