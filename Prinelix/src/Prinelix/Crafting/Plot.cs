/*
 * Runs the crop on one farm plot. It builds and destroys plants through the FarmingManager, keeps
 * a water level from 0 to 5 and drains one unit every 9.6 game hours. Full-humidity weather
 * refills the water, and the crop dies when the water reaches zero. The same timer interval polls
 * each plant's growth. Awake finds the manager, Start subscribes to weather and waits for level
 * loading to end before a first growth poll, and Save and Load persist the crop type, the water
 * and each plant.
 */
using BuildingWorkbench;
using Prinelix.Serialization.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.Crafting
{
	[RequireComponent(typeof(Farming_PLOT))]
	public class Plot : FullInspector.BaseBehavior
	{
		/// <summary>
		/// Five water units drained one per 9.6 game hours last 48 game hours, which is this value.
		/// </summary>
		private const float HOURS_TO_DIE = 48f;

		private const int MAX_WATER = 5;
		private const float POLL_WATER_INTERVAL = 9.6f;

		[SerializeField]
        private PlantPosition[] _plantPositions;

        [SerializeField]
        private bool _repositionPlantPositions;

        private List<Plant> _plants = new List<Plant>();
        private IPlantFactory _plantFactory;
        private IPlantDataProvider _plantDataProvider;
        private PlantType _plantType;
        /// <summary>
        /// The water starts full, while ClearCrop and KillCrop set it to 0.
        /// </summary>
        private int _water = MAX_WATER;
        private bool _growing;

		private bool _isRaining;

		public float GetNormalizedWater()
		{
			return _water / (float)MAX_WATER;
		}

        /// <summary>
        /// Carries the PlantType name of a newly created crop; Farming_PLOT uses it for its display
        /// name prefix.
        /// </summary>
        public event Action<string> Planted;

        protected virtual void OnPlanted(string name)
        {
            Planted?.Invoke(name);
        }

        protected override void Awake()
        {
            base.Awake();
            // The one FarmingManager serves as both the plant factory and the plant data provider.
            FarmingManager farmingManager = FindObjectOfType<FarmingManager>();
            _plantFactory = farmingManager;
            _plantDataProvider = farmingManager;
        }

        /// <summary>
        /// Weather is hooked up first, then the plot waits for loading to end before one growth
        /// poll, so plants rebuilt by Load show their right stage.
        /// </summary>
        private IEnumerator Start()
        {
            if (AtmosphereStorm.Instance != null)
            {
                AtmosphereStorm.Instance.WeatherStarted += AtmosphereStorm_WeatherStarted;
                AtmosphereStorm.Instance.WeatherStopped += AtmosphereStorm_WeatherStopped;

				// Weather that is already running when the plot starts is handled as if it had
				// just begun.
				if (AtmosphereStorm.Instance.CurrentWeatherEvent)
				{
					AtmosphereStorm_WeatherStarted(AtmosphereStorm.Instance.CurrentWeatherEvent);
				}
            }

			while (LevelLoader.IsLoading)
				yield return null;

			PollGrowth();
		}

        private void OnDestroy()
        {
			// Drops every Planted subscriber along with the plot.
			Planted = null;

            if (AtmosphereStorm.Instance != null)
            {
                AtmosphereStorm.Instance.WeatherStarted -= AtmosphereStorm_WeatherStarted;
                AtmosphereStorm.Instance.WeatherStopped -= AtmosphereStorm_WeatherStopped;
            }
        }

        private void AtmosphereStorm_WeatherStarted(WeatherEvent weather)
        {
            // Only 100% humidity counts as rain: it fills the water at once, and PollWater keeps
            // it full until the weather stops.
            if (Mathf.Approximately(weather.Humidity, 100))
            {
                _water = MAX_WATER;
                _isRaining = true;
            }
        }

        private void AtmosphereStorm_WeatherStopped()
        {
            _isRaining = false;
        }

        public void Place()
        {
            RepositionPlantPositions();
        }

        public bool Plant(Plantable plantable)
        {
            // A dead crop is no longer growing, so it can be planted over, and CreateCrop removes
            // the dead plants.
            if (_growing)
            {
                return false;
            }

            CreateCrop(plantable.PlantType);

            return true;
        }

        private void CreateCrop(PlantType plantType)
        {
            // Plants from a dead crop are cleared away before the new crop is made.
            ClearCrop();

            _plantType = plantType;

            PlantData plantData = _plantDataProvider.RetrieveDataFor(_plantType);

            for (int i = 0; i < plantData.Quantity; i++)
            {
                Plant plant = _plantFactory.CreatePlant(_plantType);
                plant.transform.parent = gameObject.transform;
                // The position set is chosen by crop size: Quantity 4 uses set 3 and its positions
                // 0 to 3, so set Quantity-1 needs at least Quantity entries.
                plant.transform.position = _plantPositions[plantData.Quantity - 1].Positions[i].position;
                _plants.Add(plant);
            }

            _water = MAX_WATER;
            _growing = true;

            // Water first drains one interval after planting, while growth is polled at once and
            // then on each interval; the interval is 9.6 game hours given in seconds.
            InvokeRepeating("PollWater", POLL_WATER_INTERVAL * GameTime.OneGameHour, POLL_WATER_INTERVAL * GameTime.OneGameHour);
            InvokeRepeating("PollGrowth", 0, POLL_WATER_INTERVAL * GameTime.OneGameHour);

            OnPlanted(_plantType.ToString());
        }

        public bool ClearCrop()
        {
            // Returns false with no plants, so a hoe on an empty plot leaves the name prefix
            // alone.
            if (_plants.Count == 0)
            {
                return false;
            }

            CancelInvoke("PollWater");
            CancelInvoke("PollGrowth");

            for (int i = 0; i < _plants.Count; i++)
            {
                _plants[i].Clear();
                _plantFactory.DestroyPlant(_plants[i]);
            }

            _plants.Clear();

            _water = 0;
            _growing = false;
            _plantType = PlantType.NONE;

            return true;
        }

        /// <summary>
        /// The dead plants stay in _plants, and _plantType is kept, so a later ClearCrop or replant
        /// removes them.
        /// </summary>
        private void KillCrop()
        {
            CancelInvoke("PollWater");
            CancelInvoke("PollGrowth");

            for (int i = 0; i < _plants.Count; i++)
            {
                _plants[i].Kill();
            }

            _water = 0;
            _growing = false;
        }

        public bool WaterCrop(int amount, bool salty)
        {
            if (_growing && _water < MAX_WATER)
            {
                // Salty water takes water away: 4 units plus 1 fresh gives 5, and 4 units with 1
                // salty gives 3; a full or non-growing plot refuses both and returns false.
                _water += salty ? -amount : amount;
                _water = Mathf.Clamp(_water, 0, MAX_WATER);
                return true;
            }

            return false;
        }

        private void PollGrowth()
        {
            // Polls fired while a level is loading are skipped, so plants are not updated with
            // half-loaded times.
            if (LevelLoader.IsLoading) return;

            for (int i = 0; i < _plants.Count; i++)
            {
                _plants[i].Poll();
            }
        }

        private void PollWater()
        {
			if (LevelLoader.IsLoading) return;

            if (_isRaining)
            {
                _water = MAX_WATER;
            }
            else
            {
                // Starting full, five polls bring 5 to 0, and the crop is then killed, which also
                // stops both timers.
                _water--;
                _water = Mathf.Clamp(_water, 0, MAX_WATER);
                if (_water == 0)
                {
                    KillCrop();
                }
            }
        }

        private void RepositionPlantPositions()
        {
            if (!_repositionPlantPositions)
            {
                return;
            }

            for (int i = 0; i < _plantPositions.Length; i++)
            {
                for (int j = 0; j < _plantPositions[i].Positions.Length; j++)
                {
                    Vector3 position = _plantPositions[i].Positions[j].position;
                    // A ray from 5 units above each spot, straight down and against the terrain
                    // layer only, drops the spot to ground height; the transforms are moved in
                    // place.
                    Physics.Raycast(position + (Vector3.up * 5), Vector3.down, out RaycastHit hit, float.PositiveInfinity, 1 << Layers.TERRAIN);
                    position.y = hit.point.y;
                    _plantPositions[i].Positions[j].position = position;
                }
            }
        }

        public JObject Save()
        {
            JObject jObj = new JObject();

            jObj.AddField("PlantType", JSerializer.Serialize(_plantType));

            // An empty plot saves only its PlantType.
            if (_plantType == PlantType.NONE)
            {
                return jObj;
            }

            JObject plantsObj = new JObject();
            for (int i = 0; i < _plants.Count; i++)
            {
                try
                {
                    JObject plantData = _plants[i].Save();
                    // Keys follow list order ("[0]Plant", ...), and a plant that fails to save is
                    // logged and left out.
                    plantsObj.AddField(string.Format("[{0}]Plant", i), plantData);
                }
                catch (Exception e)
                {
                    Debug.LogError(string.Format("Plot::Save:: Error saving a plant [{0}]\n {1}", _plants[i].name, e));
                }
            }

            jObj.AddField("Plants", plantsObj);

            // Stored as a float; Load reads it back as an int.
            jObj.AddField("Water", (float)_water);

            return jObj;
        }

        public void Load(JObject data)
        {
            // Spots are placed on the terrain before CreateCrop uses them to place the rebuilt
            // plants.
            RepositionPlantPositions();

            _plantType = JSerializer.Deserialize<PlantType>(data.GetField("PlantType"));

            if (_plantType == PlantType.NONE)
            {
                return;
            }

            // The crop is rebuilt fresh, with full water, timers and a Planted event, and then the
            // saved values are applied on top.
            CreateCrop(_plantType);

			// While the current weather has more rain than the zone normally does, the plot is
			// treated as freshly watered instead of using the saved water.
			int extraRain = AtmosphereStorm.Instance.Rain - StrandedWorld.Instance.CurrentZone.Rain;
			if (extraRain > 0)
			{
				WaterCrop(MAX_WATER, false);
			}
			else
			{
				JObject waterData = data.GetField("Water");
				if (waterData != null)
				{
					_water = waterData.GetValue<int>();
				}
			}

			JObject plantsData = data.GetField("Plants");
            // Plants are matched to saved entries by index, so each plant gets the entry saved at
            // its list position.
            for (int i = 0; i < _plants.Count; i++)
            {
                try
                {
                    JObject plantData = plantsData.GetField(string.Format("[{0}]Plant", i));
                    _plants[i].Load(plantData);
                }
                catch (Exception e)
                {
                    Debug.LogError(string.Format("Plot::Load:: Error loading a plant [{0}]\n{1}", _plants[i].name, e));
                }
            }
        }
    }
}
