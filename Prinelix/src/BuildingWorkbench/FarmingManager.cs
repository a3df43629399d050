/*
 * Keeps a pool of plant objects for each plant type, and answers lookups for plant settings and
 * harvested fruit. Awake fills each type's stack with six instances built from that type's prefab.
 * CreatePlant pops one, or instantiates a fresh one when the stack is empty, and resets it before
 * handing it out. DestroyPlant pushes it back under the pool parent. The pool only grows, because
 * returned plants are kept rather than destroyed. With two types configured, Awake creates twelve
 * plants.
 */
using FullInspector;
using Prinelix.Crafting;
using System.Collections.Generic;
using UnityEngine;

namespace BuildingWorkbench
{
    public class FarmingManager : BaseBehavior, IPlantDataProvider, IPlantFactory, IFruitFactory
    {
        [SerializeField] private Transform _pooledPlantsParent;

        [SerializeField] private Dictionary<PlantType, PlantData> _plantData;

        /// <summary>
        /// Holds one stack for each PlantType in _plantData. PopPlant and PushPlant index it
        /// directly, so a type missing from _plantData throws KeyNotFoundException.
        /// </summary>
        private Dictionary<PlantType, Stack<Plant>> _plantStacks = new Dictionary<PlantType, Stack<Plant>>();

        /// <summary>
        /// This is how many instances each type gets at Awake; it is not a cap.
        /// </summary>
        private const int PLANT_POOL_SIZE = 6;

        #region Update and Destroy

        private void Awake()
        {
            InitializePlantStacks();
        }

        private void InitializePlantStacks()
        {
            foreach (var kvp in _plantData)
            {
                var plantType = kvp.Key;

                if (!_plantStacks.ContainsKey(plantType))
                {
                    _plantStacks.Add(plantType, new Stack<Plant>());
                }

                for (int i = 0; i < PLANT_POOL_SIZE; i++)
                {
                    GameObject newPlant = Instantiate(_plantData[plantType].PlantPrefab);
                    var newPlantScript = newPlant.GetComponent<Plant>();
                    // Each pooled plant receives this manager, its type and its harvest time once,
                    // when it is created; later reuse only calls Reset.
                    newPlantScript.Initialize(this, plantType, _plantData[plantType].HarvestTime);
                    PushPlant(newPlantScript);
                }
            }
        }
        #endregion

        #region IPlantDataProvider
        public PlantData RetrieveDataFor(PlantType type)
        {
            PlantData plantData;
            // An unknown type leaves plantData at its default value, so callers get null back
            // rather than an exception.
            _plantData.TryGetValue(type, out plantData);

            return plantData;
        }
        #endregion

        #region IFruitFactory
        public GameObject CreateFruit(PlantType type)
        {
            PlantData plantData;

            _plantData.TryGetValue(type, out plantData);

            if (plantData != null)
            {
                GameObject fruit = GameObject.Instantiate(plantData.HarvestedPrefab);
                return fruit;
            }
            return null;
        }
        #endregion

        #region IPlantFactory

        public Plant CreatePlant(PlantType plantType)
        {
            return PopPlant(plantType);
        }

        public void DestroyPlant(Plant plant)
        {
            PushPlant(plant);
        }

        private Plant PopPlant(PlantType plantType)
        {
            Plant plant;

            if (_plantStacks[plantType].Count > 0)
            {
                plant = _plantStacks[plantType].Pop();
            }
            else
            {
                // We need to create a new one.
                var newPlant = Instantiate(_plantData[plantType].PlantPrefab);
                plant = newPlant.GetComponent<Plant>();
                plant.Initialize(this, plantType, _plantData[plantType].HarvestTime);
            }

            // Reset runs on both reused and freshly made plants, so every plant handed out starts
            // from the same state.
            plant.Reset();
            return plant;
        }

        private void PushPlant(Plant plant)
        {
            plant.transform.parent = _pooledPlantsParent;
            _plantStacks[plant.PlantType].Push(plant);
        }
        #endregion
    }
}
