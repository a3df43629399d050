/*
 * Drives a single plant by pairing a PlantModel, which picks the visible growth or dead stage,
 * with a PlantFruit, which spawns and tracks fruit. Initialize must run first, because every other
 * member uses the two objects it builds. Poll forwards to both, but fruit is only polled while the
 * plant is alive. Save and Load keep the growth start time, the last harvest time and the
 * reference ids of the attached fruit.
 */
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using System;
using UnityEngine;

#pragma warning disable 0649

namespace Prinelix.Crafting
{
	public class Plant : FullInspector.BaseBehavior, IPoll
	{
        [SerializeField]
        private Transform[] _fruitPositions;

        [SerializeField]
        private GameObject[] _plantStages;

        [SerializeField]
        private GameObject _deadStage;

        private PlantModel _plantModel;
        private PlantFruit _plantFruit;
        private PlantType _plantType;

        private float _growthTime;

        public PlantType PlantType => _plantType;

        /// <summary>
        /// Both helpers get the same growthTime in days, so the plant's stages and its fruit cycle
        /// run on one scale.
        /// </summary>
        public void Initialize(IFruitFactory fruitFactory, PlantType plantType, float growthTime)
        {
            _plantType = plantType;
            _growthTime = growthTime;
            _plantModel = new PlantModel(_plantStages, _deadStage, _growthTime);
            _plantFruit = new PlantFruit(fruitFactory, _plantType, _fruitPositions, _growthTime);
        }

        /// <summary>
        /// Restarts both clocks at the current game time and brings a dead plant back to its
        /// growing stages.
        /// </summary>
        public void Reset()
        {
            _plantModel.StartedGrowingTime = GameTime.Now;
            _plantFruit.LastHarvestedTime = GameTime.Now;
            _plantModel.Dead = false;
            _plantModel.UpdateStage();
        }

        public void Poll()
        {
            _plantModel.Poll();
            if (!_plantModel.Dead)
                _plantFruit.Poll();
        }

        /// <summary>
        /// Spoils and releases the fruit before switching to the dead stage; after this, Poll only
        /// updates the model.
        /// </summary>
        public void Kill()
        {
            _plantFruit.ClearFruit(true);
            _plantModel.Dead = true;
            _plantModel.UpdateStage();
        }

        /// <summary>
        /// Releases the fruit without spoiling it, so fruit still attached when a crop is cleared
        /// stays usable.
        /// </summary>
        public void Clear()
        {
            _plantFruit.ClearFruit();
        }

        public JObject Save()
        {
            JObject jObj = new JObject();

			jObj.AddField("StartedGrowingTime", JSerializer.Serialize(_plantModel.StartedGrowingTime));
			jObj.AddField("LastHarvestedTime", JSerializer.Serialize(_plantFruit.LastHarvestedTime));

			JObject fruitsObj = new JObject();
			// Keys follow list order ("[0]Fruit", "[1]Fruit", ...), which is the form Load reads
			// back.
			for (int i = 0; i < _plantFruit.Fruits.Count; i++)
			{
				fruitsObj.AddField("[" + i + "]Fruit", _plantFruit.Fruits[i].ReferenceId);
			}
			jObj.AddField("Fruits", fruitsObj);

            return jObj;
        }

        public void Load(JObject data)
        {
            _plantModel.StartedGrowingTime = JSerializer.Deserialize<DateTime>(data.GetField("StartedGrowingTime"));
            _plantFruit.LastHarvestedTime = JSerializer.Deserialize<DateTime>(data.GetField("LastHarvestedTime"));

			JObject fruitsData = data.GetField("Fruits");
			if (fruitsData && !fruitsData.IsNull())
			{
				// The fruit objects are found by reference id in a queued action on the level
				// loader, so the lookup runs when that list is processed and not during this call.
				LevelLoader.CurrentLoader.DeferredLoading.Add(() =>
				{
					for (int i = 0; i < fruitsData.Children.Count; i++)
					{
						string refId = fruitsData.GetField(string.Format("[{0}]Fruit", i)).GetValue<string>();
						InteractiveObject_FOOD food = SavingUtilities.FindObjectByReferenceIdOfType<InteractiveObject_FOOD>(refId);
						// Each fruit is anchored to its own loaded transform and not to a fruit
						// position, so it keeps its saved placement.
						_plantFruit.AddFruit(food, food.transform);
					}
				});
			}
		}
	}
}
