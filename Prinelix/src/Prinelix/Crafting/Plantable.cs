/*
 * Marks a held object as the seed of a plant type for a plot.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
	public class Plantable : MonoBehaviour
	{
        [SerializeField]
        private PlantType _plantType;

        public PlantType PlantType => _plantType;
	}
}
