/*
 * Collects water over game time, up to five units, and lets the player pour it into a bottle,
 * skin, bucket or coconut flask, one serving per use. A repeating invoke adds one unit per game
 * hour. The HourChanged event adds one unit for each whole hour it reports. On load, Initialize
 * adds the units missed while away and shortens the first invoke to the rest of the current hour.
 * Save stores the water count, the save time and the last refill time.
 */
using System;
using System.Linq;
using UnityEngine;
using Prinelix;
using Prinelix.Serialization.Json;
using Prinelix.Crafting;
using Prinelix.Utilities;

public class Constructing_STILL : Constructing, IInteractable, IHaveAttribute
{
    /// <summary>
    /// Game hours between refills. Both the invoke period and the catch-up on load divide by it, so
    /// changing it rescales both.
    /// </summary>
    private const float REFILL_INTERVAL_HOURS = 1.0f;
    private const int MAX_WATER = 5;

    [Header("INTERACTING")]
    [SerializeField] private bool _canInteract;

    [Header("ATTRIBUTE")]
    [SerializeField] private IconType _type;

    [SerializeField] private AudioSource _collectingAudio;

    private int _water;
    /// <summary>
    /// Game time of the latest refill. It is saved so that Load can measure elapsed time from it
    /// rather than from the save time.
    /// </summary>
    private DateTime _lastRefillTime;

    public bool CanInteract { get { return _canInteract; } set { _canInteract = value; } }
    
    string IInteractable.GetInteractionDescription(IBase obj)
    {
        if (obj.IsNullOrDestroyed()) return string.Empty;
        return IsRefillable(obj) ? "COLLECT" : string.Empty;
    }

    IconType IHaveAttribute.Type { get { return _type; } }

    /// <summary>
    /// Fill fraction from 0 to 1; for example, 3 units gives 0.6.
    /// </summary>
    float IHaveAttribute.GetValue() { return _water / (float)MAX_WATER; }

    protected override void Start()
    {
        base.Start();

        // While loading, Load calls Initialize with the elapsed time instead, so the subscription
        // and the invoke are set up only once.
        if (LevelLoader.IsLoading) return;

        Initialize(0.0f);
    }

    private void Initialize(float elapsed)
    {
        GameTime.Instance.HourChanged += this.GameTime_HourChanged;
        _lastRefillTime = GameTime.Now;

        var hourMultiplier = 1.0f;
        // Under one hour away, no water is added and the first tick comes early. For example,
        // elapsed 0.25 gives multiplier 0.75, so the next unit arrives 0.75 game hours later, and
        // the last refill is dated 0.25 hours back. An elapsed time of exactly 0 or 1 matches
        // neither branch and waits a full hour.
        if (elapsed > 0.0f && elapsed < REFILL_INTERVAL_HOURS)
        {
            var normTime = elapsed / REFILL_INTERVAL_HOURS;
            hourMultiplier = 1.0f * (1.0f - normTime);

            var remainder = normTime * REFILL_INTERVAL_HOURS;
            _lastRefillTime = GameTime.Now.RemoveHours(remainder);
        }
        else if (elapsed > REFILL_INTERVAL_HOURS)
        {
            _water += Mathf.FloorToInt(elapsed / REFILL_INTERVAL_HOURS);
            _water = Mathf.Clamp(_water, 0, MAX_WATER);

            var remainder = (elapsed / REFILL_INTERVAL_HOURS);
            var approximation = remainder - Mathf.FloorToInt(remainder);
            var finalRemainder = approximation * REFILL_INTERVAL_HOURS;

            _lastRefillTime = GameTime.Now.RemoveHours(finalRemainder);

            hourMultiplier = 1.0f - finalRemainder;
        }

        // InvokeRepeating finds the method by this string name, so renaming the method stops
        // refills without an error. Both the delay and the period are scaled by
        // GameTime.OneGameHour.
        this.InvokeRepeating("PollWater_InvokeRepeating", hourMultiplier * GameTime.OneGameHour, REFILL_INTERVAL_HOURS * GameTime.OneGameHour);
    }

    private void OnDestroy()
    {
        // Unity's bool check skips unsubscribing when the GameTime instance is already gone, for
        // example during scene teardown.
        if (GameTime.Instance)
        {
            GameTime.Instance.HourChanged -= this.GameTime_HourChanged;
        }
    }

    /// <summary>
    /// A bare-hand interaction never collects anything; it only shows a hint and returns false.
    /// </summary>
    public bool Interact(IPlayer player)
    {
        NotificationSystem.Instance.KillCurrentNotification();
        NotificationSystem.Instance.NewNotification("I need a water bottle or flask to collect this water.", 2.0f);
        return false;
    }

    public bool InteractWithObject(IPlayer player, IBase obj)
    {
        // The checks run in order: empty still, then container type, then a full container. A
        // success moves exactly one unit into one serving.
        if (_water > 0)
        {
            var food = obj as InteractiveObject_FOOD;
            if (food)
            {
                if (IsRefillable(food))
                {
                    if (food.Servings < food.OriginalServings)
                    {
                        food.Servings++;

                        food.Servings = Mathf.Clamp(food.Servings, 0, food.OriginalServings);
                        _water--;
                        return true;
                    }
                    else
                    {
                        NotificationSystem.Instance.KillCurrentNotification();
                        NotificationSystem.Instance.NewNotification("This cant hold any more water.", 2.0f);
                        return false;
                    }
                }
            }

            // Reached when obj isn't a food object or isn't one of the refillable types.
            NotificationSystem.Instance.KillCurrentNotification();
            NotificationSystem.Instance.NewNotification("I need a waterbottle or flask to collect this water.", 2.0f);
            return false;
        }
        else
        {
            NotificationSystem.Instance.KillCurrentNotification();
            NotificationSystem.Instance.NewNotification("It's empty!", 2.0f);
            return false;
        }
    }

    private void PollWater_InvokeRepeating()
    {
        // The collecting sound plays on each tick, even when the still is already at MAX_WATER.
        if (!_collectingAudio.isPlaying) _collectingAudio.Play();

        _water++;
        _water = Mathf.Min(_water, MAX_WATER);
        _lastRefillTime = GameTime.Now;
    }

    private void GameTime_HourChanged(float hours)
    {
        // Whole hours only; for example, 3.7 adds 3 and 0.5 adds nothing. The refill time is reset
        // either way.
        _water += Mathf.FloorToInt(hours / REFILL_INTERVAL_HOURS);
        _water = Mathf.Min(_water, MAX_WATER);
        _lastRefillTime = GameTime.Now;
    }

    private bool IsRefillable(IBase obj)
    {
        return (obj.CraftingType.InteractiveType == InteractiveType.FOOD_WATER_BOTTLE || obj.CraftingType.InteractiveType == InteractiveType.FOOD_WATER_SKIN || obj.CraftingType.InteractiveType == InteractiveType.TOOLS_BUCKET)
           || obj.CraftingType.InteractiveType == InteractiveType.FOOD_COCONUT_FLASK;
    }

    public override JObject Save()
    {
        var json = base.Save();

        // The count is written as a float and read back as an int in Load.
        json.AddField("Water", (float)_water);
        // The current game time at save. Load falls back to it when LastRefillTime is absent.
        json.AddField("TimeLeft", JSerializer.Serialize(GameTime.Now));
        json.AddField("LastRefillTime", JSerializer.Serialize(_lastRefillTime));

        return json;
    }

    public override void Load(JObject data)
    {
        base.Load(data);

        var water = data.GetField("Water").GetValue<int>();
        _water = water;

        var timeLeftData = data.GetField("TimeLeft");
        var timeLeft = JSerializer.Deserialize<DateTime>(timeLeftData);
        var elapsed = GameTime.GetHoursSince(timeLeft);

        var lastRefillData = data.GetField("LastRefillTime");
        // Saves without LastRefillTime measure elapsed time from the save time instead.
        if (lastRefillData != null)
        {
            var timeSince = JSerializer.Deserialize<DateTime>(lastRefillData);
            elapsed = GameTime.GetHoursSince(timeSince);
        }

        Initialize(elapsed);
    }
}
