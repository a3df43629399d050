/*
 * A plant that regrows over game time and drops a harvest when hit enough. A start timestamp
 * decides whether 48 game hours have passed. An hourly poll shows the full or harvested model and
 * enables the colliders only when grown, and Damage lowers health only while grown. Emptying
 * health spawns the harvest prefabs, restores health and restarts the timer; the timestamp is
 * saved and restored.
 */
using System;
using Prinelix;
using Prinelix.Crafting;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using UnityEngine;

public class InteractiveObject_HARVESTPLANT : InteractiveObject
{
    private const float HOURS_TO_GROW = 48f;

    [SerializeField]
    private GameObject[] _harvestPrefabs;

    [SerializeField]
    private int _rewardAmount = 1;

    [SerializeField]
    private Transform _harvestPrefabsPosition;

    [SerializeField]
    private GameObject _fullModel;

    [SerializeField]
    private GameObject _harvestedModel;

    private DateTime _startedTime;

    protected override void Start()
    {
        base.Start();

        if (LevelLoader.IsLoading) return;

        // The plant is placed already grown, since dating its start 96 hours back puts it well
        // past HOURS_TO_GROW.
        _startedTime = GameTime.Now.RemoveHours(HOURS_TO_GROW * 2.0f);
        Initialize();
    }

    private void Initialize()
    {
        // The first poll runs at once, so the model matches the state straight after spawning or
        // loading.
        this.InvokeRepeating("PollGrowth", 0f, 1f * GameTime.OneGameHour);
    }

    public override void OnCustomMapLoaded()
    {
        base.OnCustomMapLoaded();

        _startedTime = GameTime.Now.RemoveHours(HOURS_TO_GROW * 2.0f);
        Initialize();
    }

    public override void Damage(float damage)
    {
        // The sound plays even on an ungrown plant, which takes no damage.
        Singleton<AudioManager>.Instance.PlaySound(DamageSound, 1.0f);

        bool grown = GameTime.GetHoursSince(_startedTime) > HOURS_TO_GROW;

        if (grown)
        {
            HealthPoints -= damage;

            if (HealthPoints <= 0.0f)
            {
                SpawnHarvest();
            }
        }
    }

    private void PollGrowth()
    {
        bool grown = GameTime.GetHoursSince(_startedTime) > HOURS_TO_GROW;
        UpdateTree(grown);
    }

    private void SpawnHarvest()
    {
        HealthPoints = OriginalHealthPoints;

        // Every prefab spawns _rewardAmount times; for example, two prefabs with a reward of 3
        // give six items. Each item is offset by up to 0.2 sideways and 0.2 upward.
        for (var pref = 0; pref < _harvestPrefabs.Length; pref++)
        {
            for (var r = 0; r < _rewardAmount; r++)
            {
                Instantiate(_harvestPrefabs[pref],
                    _harvestPrefabsPosition.position + new Vector3(UnityEngine.Random.Range(-0.2f, 0.2f), UnityEngine.Random.Range(0.0f, 0.2f), UnityEngine.Random.Range(-0.2f, 0.2f)),
                    _harvestPrefabsPosition.rotation);
            }
        }

        transform.CheckForProjectilesInChildren();
        // Hides the full model and disables the colliders at once, rather than waiting for the
        // next hourly poll.
        UpdateTree(false);

        _startedTime = GameTime.Now;
    }

    private void UpdateTree(bool grown)
    {
        _fullModel.SetActive(grown);

        if (_harvestedModel) _harvestedModel.SetActive(!grown);

        for (var col = 0; col < colliders.Length; col++)
        {
            colliders[col].enabled = grown;
        }
    }

    public override JObject Save()
    {
        var json = base.Save();
        json.AddField("StartedTime", JSerializer.Serialize(_startedTime));
        return json;
    }

    public override void Load(JObject data)
    {
        base.Load(data);

        var startedData = data.GetField("StartedTime");
        // Saves without a start time load as already grown.
        if (startedData)
        {
            _startedTime = JSerializer.Deserialize<DateTime>(startedData);
        }
        else
        {
            _startedTime = GameTime.Now.RemoveHours(HOURS_TO_GROW * 2.0f);
        }

        Initialize();
    }
}
