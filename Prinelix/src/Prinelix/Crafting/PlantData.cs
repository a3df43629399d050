/*
 * Per-type plant settings: harvest time, prefabs, and how many plants a crop gets.
 */
using System;
using UnityEngine;

namespace Prinelix.Crafting
{
    [Serializable]
    public class PlantData
    {
        public float HarvestTime;
        public GameObject PlantPrefab;
        public GameObject HarvestedPrefab;
        public int Quantity = 4;
    }
}
